/*
 * Keeps process-wide static state for Octane proxies attached to Rhino block instances. It holds a
 * map from Rhino object id to ProxyInfo, a map of proxy material nodes keyed by name, and the ids
 * of objects marked for live geometry. Proxy entries are rebuilt from the
 * "OctaneProxy_ObjFilename" user string stored on Rhino geometry when a scene is loaded or objects
 * are pasted, then pruned when their object is gone or the string is empty. SetupProxyButton reads
 * the Rhino selection, sets m_CurrentSelectedElementIndex and then enables and fills the setup
 * form, and AddProxy and ReplaceOctaneApiNode depend on that selection. At render time
 * ConnectAllProxiesToGeometryGroup builds Octane placement nodes for each proxy, and
 * ClearAllApiNodeReferences later zeroes the stored handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Display;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// All members are static, so every caller shares one set of maps and one current selection.
    /// </summary>
    class ProxyManager
    {
        /// <summary>
        /// SetupProxyButton sets this to the single selected meshable object, or to null when none
        /// or several are selected. AddProxy and ReplaceOctaneApiNode read it directly, so it must
        /// be set before they run.
        /// </summary>
        static public ElementIndex m_CurrentSelectedElementIndex = null;
        /// <summary>
        /// Keyed by the Rhino object id of the proxy's block instance, the same value as the
        /// entry's m_ElementIndex.m_ProxyIndex. SetupProxyButton looks entries up by the selected
        /// instance's Id.
        /// </summary>
        static public Dictionary<Guid, ProxyInfo> m_Proxys = new Dictionary<Guid, ProxyInfo>();
        /// <summary>
        /// Only the keys are read in this class, and SetLiveGeometryObject always stores -1 as the
        /// value.
        /// </summary>
        static public Dictionary <Guid,int> m_LiveGeometryObjects = new Dictionary<Guid, int>();
        static public Dictionary<Guid, int> m_LiveGeometryReferences = new Dictionary<Guid, int>();
        /// <summary>
        /// DeleteUnusedMaterials removes entries by the node's m_PinName, so each key is expected
        /// to equal its node's m_PinName. A key is a proxy's OBJ mesh name, one separator character
        /// and then the mesh's material pin name.
        /// </summary>
        static public Dictionary<string, Node> m_ProxyMaterials = new Dictionary<string, Node>();
        /// <summary>
        /// Label texts that describe the proxy status of the current selection.
        /// </summary>
        static public string IS_PROXY_STRING = "Is a proxy";
        static public string NOT_PROXY_STRING = "Not a proxy";
        static public string ELEMENT_NOT_AN_OBJECT_STRING = "Not an Object";
        static public string NO_ELEMENT_SELECTED_STRING = "None";
        static public string MULTIPLE_ELEMENTS_SELECTED_STRING = "Multiple";
        /// <summary>
        /// Holds a fresh empty list from CreateBlankMissingGeometryList until the end of
        /// LoadProxiesFromSceneSaveData or LoadAllProxies, and null at all other times.
        /// </summary>
        static public List<string> m_MissingGeometryWarningDisplayed = null;

        /// <summary>
        /// Proxies whose m_MeshApiNode is zero are skipped and use no group pin. The others take
        /// consecutive pins from firstPinNum. For example, with three loaded proxies and
        /// firstPinNum 2, their scatter nodes go to pins 2, 3 and 4.
        /// </summary>
        static public void ConnectAllProxiesToGeometryGroup(IntPtr geometryGroupApiNode, int firstPinNum)
        {
            int pinNum = firstPinNum;
            foreach (ProxyInfo proxy in m_Proxys.Values)
            {
                if (proxy.m_MeshApiNode != IntPtr.Zero)
                {
                    // Each call creates new placement and transform nodes. Only locals hold them,
                    // so the proxy keeps just its float3 value nodes.
                    IntPtr translationPlacementNode = OctaneWrapper.CreateNode((int)NodeType.NT_GEO_PLACEMENT);
                    IntPtr scaleRotationPlacementNode = OctaneWrapper.CreateNode((int)NodeType.NT_GEO_PLACEMENT);
                    IntPtr hostRotationPlacementNode = OctaneWrapper.CreateNode((int)NodeType.NT_GEO_PLACEMENT);
                    IntPtr octaneTransformApi = OctaneWrapper.CreateNode((int)NodeType.NT_TRANSFORM_VALUE);
                    IntPtr octaneHostOffsetTransformApi = OctaneWrapper.CreateNode((int)NodeType.NT_TRANSFORM_VALUE);
                    IntPtr octaneOffsetToCorrectOvershootApi = OctaneWrapper.CreateNode((int)NodeType.NT_TRANSFORM_VALUE);

                    // These four handles are stored on the proxy and replaced on every call.
                    // UpdateLiveParameters runs after the chain is wired, so it sees the new
                    // nodes.
                    proxy.m_RotationApiNode = OctaneWrapper.CreateNode((int)NodeType.NT_FLOAT3_TEX);
                    proxy.m_ScaleApiNode = OctaneWrapper.CreateNode((int)NodeType.NT_FLOAT3_TEX);
                    proxy.m_HostRotationApiNode= OctaneWrapper.CreateNode((int)NodeType.NT_FLOAT3_TEX);
                    proxy.m_TranslationApiNode = OctaneWrapper.CreateNode((int)NodeType.NT_FLOAT3_TEX);

                    OctaneWrapper.SetPinNodeByPinName(octaneTransformApi, "rotation", proxy.m_RotationApiNode);
                    OctaneWrapper.SetPinNodeByPinName(octaneTransformApi, "scale", proxy.m_ScaleApiNode);

                    // The innermost placement applies the proxy's own scale and rotation directly
                    // to the mesh.
                    OctaneWrapper.SetPinNodeByPinName(scaleRotationPlacementNode, "transform", octaneTransformApi);
                    OctaneWrapper.SetPinNodeByPinName(scaleRotationPlacementNode, "geometry", proxy.m_MeshApiNode);

                    // The second placement wraps the first, so the host rotation is applied after
                    // the proxy's own scale and rotation.
                    OctaneWrapper.SetPinNodeByPinName(octaneHostOffsetTransformApi, "rotation", proxy.m_HostRotationApiNode);
                    OctaneWrapper.SetPinNodeByPinName(hostRotationPlacementNode, "transform", octaneHostOffsetTransformApi);
                    OctaneWrapper.SetPinNodeByPinName(hostRotationPlacementNode, "geometry", scaleRotationPlacementNode);

                    // The outermost placement applies translation last, and it is the node handed
                    // to the scatter.
                    OctaneWrapper.SetPinNodeByPinName(octaneOffsetToCorrectOvershootApi, "translation", proxy.m_TranslationApiNode);
                    OctaneWrapper.SetPinNodeByPinName(translationPlacementNode, "transform", octaneOffsetToCorrectOvershootApi);
                    OctaneWrapper.SetPinNodeByPinName(translationPlacementNode, "geometry", hostRotationPlacementNode);

                    // The scatter's pin 0 takes the whole placement chain, and the scatter itself
                    // fills the next group pin.
                    OctaneWrapper.SetPinNodeByPinNumber(proxy.m_ScatterApiNode, 0, translationPlacementNode);
                    OctaneWrapper.SetPinNodeByPinNumber(geometryGroupApiNode, pinNum++, proxy.m_ScatterApiNode);

                    proxy.UpdateLiveParameters();
                }
            }
        }

        /// <summary>
        /// Both maps are replaced with new instances rather than cleared. Any code still holding
        /// the old dictionaries keeps seeing the old entries.
        /// </summary>
        static public void ClearAllProxies()
        {
            m_Proxys = new Dictionary<Guid, ProxyInfo>();
            m_ProxyMaterials = new Dictionary<string, Node>(); 
        }

        static public void ClearAllLiveGeometryGuids()
        {
            m_LiveGeometryObjects = new Dictionary<Guid, int>();
            m_LiveGeometryReferences = new Dictionary<Guid, int>();
        }

        /// <summary>
        /// Zeroes the Octane handles kept on every proxy and asks every material node to do the
        /// same. Nothing is deleted in Octane, and the ProxyInfo and material entries all stay.
        /// Afterwards ConnectAllProxiesToGeometryGroup skips every proxy until m_MeshApiNode is set
        /// again.
        /// </summary>
        static public void ClearAllApiNodeReferences()
        {
            foreach (ProxyInfo proxy in m_Proxys.Values)
            {
                proxy.m_MeshApiNode = IntPtr.Zero;
                proxy.m_ScatterApiNode = IntPtr.Zero;
                proxy.m_HostRotationApiNode = IntPtr.Zero;
                proxy.m_RotationApiNode = IntPtr.Zero;
                proxy.m_ScaleApiNode = IntPtr.Zero;
                proxy.m_TranslationApiNode = IntPtr.Zero;
            }
            foreach (Node node in m_ProxyMaterials.Values)
            {
                node.ClearAllOctaneApiNodeReferences();
            }
        }

        /// <summary>
        /// Requires m_CurrentSelectedElementIndex to be non-null. Dictionary.Add throws
        /// ArgumentException if that id already has an entry.
        /// </summary>
        static public void AddProxy()
        {
            m_Proxys.Add(m_CurrentSelectedElementIndex.m_ProxyIndex, new ProxyInfo());
            // The proxy shares the same ElementIndex object as m_CurrentSelectedElementIndex, not
            // a copy.
            m_Proxys[m_CurrentSelectedElementIndex.m_ProxyIndex].m_ElementIndex = m_CurrentSelectedElementIndex;
        }

        /// <summary>
        /// Decides from the form's OBJ filename box, not from m_Proxys. Any non-empty text counts
        /// as a proxy, whitespace included.
        /// </summary>
        static public bool ElementIsAProxy()
        {
            if (UiManager.GetSetupForm().objFileTextBox.Text.Length>0)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Toggles the controls for choosing, deleting and replicating the OBJ or ORBX file. The
        /// filename text box itself is left as it is.
        /// </summary>
        static public void SetProxyObjNameEnabled(bool enabled)
        {
            UiManager.GetSetupForm().objFilenameLabel.Enabled = enabled;
            UiManager.GetSetupForm().objDeleteButton.Enabled = enabled;
            UiManager.GetSetupForm().objSelectFileButton.Enabled = enabled;
            UiManager.GetSetupForm().objSelectORBXButton.Enabled = enabled;
            UiManager.GetSetupForm().objReplicateButton.Enabled = enabled;
        }

        /// <summary>
        /// Enables or disables the hide, CSV, scale and rotation controls and then refills their
        /// values. The two ignore flags are raised while the values are written, so the form's
        /// text-changed and scale-changed handlers can tell these writes apart from user edits.
        /// </summary>
        static public void SetProxyOtherFieldsEnabled(bool enabled)
        {
            try
            {
                UiManager.GetSetupForm().m_IgnoreProxyTextChangedEvent = true;
                UiManager.GetSetupForm().m_IgnoreObjScaleChangedEvent = true;

                UiManager.GetSetupForm().scaleAllAxisCheckBox.Enabled = enabled;
                UiManager.GetSetupForm().scaleAllAxisLabel.Enabled = enabled;
                UiManager.GetSetupForm().proxyHideCheckBox.Enabled = enabled;
                UiManager.GetSetupForm().proxyHideLabel.Enabled = enabled;
                
                UiManager.GetSetupForm().xScaleLabel.Enabled = enabled;
                UiManager.GetSetupForm().xScaleTextBox.Enabled = enabled;
                UiManager.GetSetupForm().xScaleTrackBar.Enabled = enabled;
                
                UiManager.GetSetupForm().yScaleLabel.Enabled = enabled;
                UiManager.GetSetupForm().yScaleTextBox.Enabled = enabled;
                UiManager.GetSetupForm().yScaleTrackBar.Enabled = enabled;

                UiManager.GetSetupForm().zScaleLabel.Enabled = enabled;
                UiManager.GetSetupForm().zScaleTextBox.Enabled = enabled;
                UiManager.GetSetupForm().zScaleTrackBar.Enabled = enabled;

                UiManager.GetSetupForm().xRotationLabel.Enabled = enabled;
                UiManager.GetSetupForm().xRotationTextBox.Enabled = enabled;
                UiManager.GetSetupForm().xRotationTrackBar.Enabled = enabled;

                UiManager.GetSetupForm().yRotationLabel.Enabled = enabled;
                UiManager.GetSetupForm().yRotationTextBox.Enabled = enabled;
                UiManager.GetSetupForm().yRotationTrackBar.Enabled = enabled;

                UiManager.GetSetupForm().zRotationLabel.Enabled = enabled;
                UiManager.GetSetupForm().zRotationTextBox.Enabled = enabled;
                UiManager.GetSetupForm().zRotationTrackBar.Enabled = enabled;

                UiManager.GetSetupForm().csvFileLabel.Enabled = enabled;
                UiManager.GetSetupForm().csvFileTextBox.Enabled = enabled;
                UiManager.GetSetupForm().csvSelectFileButton.Enabled = enabled;
                UiManager.GetSetupForm().csvDeleteButton.Enabled = enabled;

                UiManager.GetSetupForm().objScaleLabel.Enabled = enabled;
                UiManager.GetSetupForm().objScaleComboBox.Enabled = enabled;

                // When enabling there are three cases. With no selection a message is shown and
                // the fields keep their previous values. With a saved proxy the fields are filled
                // from its ProxyInfo. Otherwise they get defaults.
                if (enabled)
                {
                    if (m_CurrentSelectedElementIndex == null)
                    {
                        MessageBox.Show("Unable to populate proxy info - no proxy selected");
                    }
                    else if (m_Proxys.ContainsKey(m_CurrentSelectedElementIndex.m_ProxyIndex))
                    {
                        ProxyInfo proxy = m_Proxys[m_CurrentSelectedElementIndex.m_ProxyIndex];

                        UiManager.GetSetupForm().objFileTextBox.Text = proxy.m_ObjFilename;
                        UiManager.GetSetupForm().csvFileTextBox.Text = proxy.m_CsvFilename;
                        UiManager.GetSetupForm().xScaleTextBox.Text = proxy.m_XScale.ToString();
                        UiManager.GetSetupForm().yScaleTextBox.Text = proxy.m_YScale.ToString();
                        UiManager.GetSetupForm().zScaleTextBox.Text = proxy.m_ZScale.ToString();
                        UiManager.GetSetupForm().xRotationTextBox.Text = proxy.m_XRotation.ToString();
                        UiManager.GetSetupForm().yRotationTextBox.Text = proxy.m_YRotation.ToString();
                        UiManager.GetSetupForm().zRotationTextBox.Text = proxy.m_ZRotation.ToString();

                        UiManager.GetSetupForm().scaleAllAxisCheckBox.Checked = proxy.m_ScaleAllAxis;
                        UiManager.GetSetupForm().proxyHideCheckBox.Checked = proxy.m_HideProxyItem;
                        // m_OctaneScale is 1-based and the combo index is 0-based. For example,
                        // m_OctaneScale 4 selects index 3, the same index the defaults use.
                        UiManager.GetSetupForm().objScaleComboBox.SelectedIndex = proxy.m_OctaneScale - 1;

                        // Track bars take integers, so the values are truncated. A scale of 100.7
                        // shows as 100.7 in the text box but sets the bar to 100. A value outside
                        // a bar's Minimum..Maximum throws ArgumentOutOfRangeException, which the
                        // catch below reports.
                        UiManager.GetSetupForm().xScaleTrackBar.Value = (int)proxy.m_XScale;
                        UiManager.GetSetupForm().yScaleTrackBar.Value = (int)proxy.m_YScale;
                        UiManager.GetSetupForm().zScaleTrackBar.Value = (int)proxy.m_ZScale;
                        UiManager.GetSetupForm().xRotationTrackBar.Value = (int)proxy.m_XRotation;
                        UiManager.GetSetupForm().yRotationTrackBar.Value = (int)proxy.m_YRotation;
                        UiManager.GetSetupForm().zRotationTrackBar.Value = (int)proxy.m_ZRotation;
                    }
                    else  //no saved proxy data for this rhino object- fill with default values
                    {
                        // The defaults are an empty OBJ and CSV name, all axes linked, visible,
                        // scale 100, rotation 0 and combo index 3.
                        UiManager.GetSetupForm().objFileTextBox.Text = "";
                        UiManager.GetSetupForm().csvFileTextBox.Text = "";

                        UiManager.GetSetupForm().scaleAllAxisCheckBox.Checked = true;
                        UiManager.GetSetupForm().proxyHideCheckBox.Checked = false;

                        UiManager.GetSetupForm().xScaleTextBox.Text = "100";
                        UiManager.GetSetupForm().yScaleTextBox.Text = "100";
                        UiManager.GetSetupForm().zScaleTextBox.Text = "100";
                        UiManager.GetSetupForm().xRotationTextBox.Text = "0";
                        UiManager.GetSetupForm().yRotationTextBox.Text = "0";
                        UiManager.GetSetupForm().zRotationTextBox.Text = "0";

                        UiManager.GetSetupForm().objScaleComboBox.SelectedIndex = 3;

                        UiManager.GetSetupForm().xScaleTrackBar.Value = 100;
                        UiManager.GetSetupForm().yScaleTrackBar.Value = 100;
                        UiManager.GetSetupForm().zScaleTrackBar.Value = 100;
                        UiManager.GetSetupForm().xRotationTrackBar.Value = 0;
                        UiManager.GetSetupForm().yRotationTrackBar.Value = 0;
                        UiManager.GetSetupForm().zRotationTrackBar.Value = 0;
                    }
                }
                else
                {
                    // Disabling resets the fields to the same defaults used for a selection with
                    // no saved proxy.
                    UiManager.GetSetupForm().objFileTextBox.Text = "";
                    UiManager.GetSetupForm().csvFileTextBox.Text = "";

                    UiManager.GetSetupForm().scaleAllAxisCheckBox.Checked = true;
                    UiManager.GetSetupForm().proxyHideCheckBox.Checked = false;

                    UiManager.GetSetupForm().xScaleTextBox.Text = "100";
                    UiManager.GetSetupForm().yScaleTextBox.Text = "100";
                    UiManager.GetSetupForm().zScaleTextBox.Text = "100";
                    UiManager.GetSetupForm().xRotationTextBox.Text = "0";
                    UiManager.GetSetupForm().yRotationTextBox.Text = "0";
                    UiManager.GetSetupForm().zRotationTextBox.Text = "0";

                    UiManager.GetSetupForm().objScaleComboBox.SelectedIndex = 3;

                    UiManager.GetSetupForm().xScaleTrackBar.Value = 100;
                    UiManager.GetSetupForm().yScaleTrackBar.Value = 100;
                    UiManager.GetSetupForm().zScaleTrackBar.Value = 100;
                    UiManager.GetSetupForm().xRotationTrackBar.Value = 0;
                    UiManager.GetSetupForm().yRotationTrackBar.Value = 0;
                    UiManager.GetSetupForm().zRotationTrackBar.Value = 0;
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining assignments, so the form can be left partly
                // filled.
                UiManager.DisplayException("SetProxyOtherFieldsEnabled", e);
            }
            // These resets sit outside the try block, so the flags are cleared even after an
            // exception.
            UiManager.GetSetupForm().m_IgnoreProxyTextChangedEvent = false;
            UiManager.GetSetupForm().m_IgnoreObjScaleChangedEvent = false;
        }

        /// <summary>
        /// Refreshes the setup panel from the current Rhino selection. The proxy fields are only
        /// editable when the selection's one meshable object is a block instance.
        /// </summary>
        static public void SetupProxyButton()
        {
            // instancedObjects is a subset of meshableObjects, because block instances pass the
            // same meshable test first.
            List<RhinoObject> meshableObjects = new List<RhinoObject>();
            List<RhinoObject> instancedObjects = new List<RhinoObject>();
            List<LightObject> rectangularLights = new List<LightObject>();
            int selectedLive = 0;

            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Objects)
            {
                if( (r.IsSelected(true)>0) && (!r.IsDeleted) && r.IsMeshable(MeshType.Default) )
                {
                    meshableObjects.Add(r);
                    if (m_LiveGeometryObjects.ContainsKey(r.Id))
                    {
                        selectedLive++;
                    }
                    if (r as InstanceObject != null)
                    {
                        instancedObjects.Add(r);
                    }
                }
            }

            // Lights are scanned separately from the object table. The emitter button is enabled
            // only when exactly one rectangular light is selected.
            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Lights)
            {
                if( r.IsSelected(true)>0 )
                {
                    LightObject lo = r as LightObject;
                    if (lo != null)
                    {
                        if( (!lo.IsDeleted) && (lo.LightGeometry.IsRectangularLight) )
                        {
                            rectangularLights.Add(lo);
                        }
                    }
                }
            }
            UiManager.GetSetupForm().createEmitterButton.Enabled = rectangularLights.Count == 1;

            // Block instances also count here, so the current element is set whenever exactly one
            // meshable object is selected.
            if ( meshableObjects.Count == 1)
            {
                m_CurrentSelectedElementIndex = new ElementIndex(meshableObjects[0].Id);
            }            
            else
            {
                m_CurrentSelectedElementIndex = null;
            }

            // The flag stays raised while Checked is set below, so the checkbox handler can ignore
            // this programmatic change.
            UiManager.GetSetupForm().m_IgnoreLiveUpdateCheckboxChange = true;
            // Live update is unavailable if any block instance is selected, if nothing meshable is
            // selected, or if the selection mixes live and non-live objects. For example, 3
            // meshable with 1 live disables it. 3 with 3 live enables it and checks it. 3 with 0
            // live enables it unchecked.
            if ((instancedObjects.Count > 0) || (meshableObjects.Count < 1))
            {
                UiManager.GetSetupForm().liveUpdateCheckBox.Enabled = false;
                UiManager.GetSetupForm().liveUpdateLabel.Enabled = false;
            }
            else if ((meshableObjects.Count != selectedLive) && (selectedLive > 0))
            {
                UiManager.GetSetupForm().liveUpdateCheckBox.Enabled = false;
                UiManager.GetSetupForm().liveUpdateLabel.Enabled = false;
            }
            else
            {
                UiManager.GetSetupForm().liveUpdateCheckBox.Enabled = true;
                UiManager.GetSetupForm().liveUpdateLabel.Enabled = true;
                if (selectedLive == 0)
                {
                    UiManager.GetSetupForm().liveUpdateCheckBox.Checked = false;
                }
                else
                {
                    UiManager.GetSetupForm().liveUpdateCheckBox.Checked = true;
                }
            }
            UiManager.GetSetupForm().m_IgnoreLiveUpdateCheckboxChange = false;

            // With no instance selected, the proxy name is cleared and every proxy control is
            // disabled.
            if (instancedObjects.Count<1)
            {
                UiManager.GetSetupForm().objFileTextBox.Text = "";
                SetProxyObjNameEnabled(false);
                SetProxyOtherFieldsEnabled(false);
                return;
            }

            // With several meshable objects selected, the proxy controls are disabled even when
            // one of them is an instance.
            if (meshableObjects.Count>1)
            {
                SetProxyObjNameEnabled(false);
                SetProxyOtherFieldsEnabled(false);
                return;
            }

            // From here exactly one meshable object is selected and it is an instance. So
            // instancedObjects[0] is meshableObjects[0], the object that
            // m_CurrentSelectedElementIndex was built from.
            SetProxyObjNameEnabled(true);

            // An entry with an empty OBJ filename is dropped, so it can be rebuilt below from the
            // object's stored user string.
            if ((m_Proxys.ContainsKey(instancedObjects[0].Id)) && (m_Proxys[instancedObjects[0].Id].m_ObjFilename.Length == 0))
            {
                m_Proxys.Remove(instancedObjects[0].Id);
            }

            if (!m_Proxys.ContainsKey(instancedObjects[0].Id))
            {
                RhinoObject r = RhinoDoc.ActiveDoc.Objects.Find(instancedObjects[0].Id);
                if (r != null)
                {
                    // Proxy settings stored on the geometry are read into a new ProxyInfo, keyed
                    // by its loaded element index, and its OBJ is then loaded.
                    if ((r.Geometry.GetUserString("OctaneProxy_ObjFilename") != null) && (r.Geometry.GetUserString("OctaneProxy_ObjFilename") != ""))
                    {
                        if (!m_Proxys.ContainsKey(r.Id))
                        {
                            ProxyInfo newProxy = new ProxyInfo();
                            newProxy.LoadFromRhinoObject(r);
                            m_Proxys.Add(newProxy.m_ElementIndex.m_ProxyIndex, newProxy);
                            m_Proxys[newProxy.m_ElementIndex.m_ProxyIndex].LoadObj();
                        }
                    }
                }
            }

            // With an entry present, SetProxyOtherFieldsEnabled(true) fills the fields from the
            // entry keyed by m_CurrentSelectedElementIndex.m_ProxyIndex.
            if (m_Proxys.ContainsKey(instancedObjects[0].Id))
            {
                SetProxyOtherFieldsEnabled(true);
                m_Proxys[instancedObjects[0].Id].FillMaterialComboBox();
            }
            else
            {
                SetProxyOtherFieldsEnabled(false);
            }
            // The form's own button and text box states are refreshed last, after the field values
            // are in place.
            UiManager.GetSetupForm().EnableScaleTextBoxes();
            UiManager.GetSetupForm().SetObjButtonStatus();
            UiManager.GetSetupForm().SetCsvButtonStatus();
        }

        /// <summary>
        /// Ids that are already present keep their stored value, so repeating the call for the same
        /// selection changes nothing.
        /// </summary>
        static public void SetLiveGeometryObject()
        {
            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Objects)
            {
                if ((r.IsSelected(true) > 0) && r.IsMeshable(MeshType.Default) && (!m_LiveGeometryObjects.ContainsKey(r.Id)))
                {
                    m_LiveGeometryObjects.Add(r.Id, -1);
                }
            }
        }

        /// <summary>
        /// Only ids of objects that are selected now are removed. Live ids of unselected objects
        /// stay.
        /// </summary>
        static public void RemoveLiveGeometryObject()
        {
            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Objects)
            {
                if ((r.IsSelected(true) > 0) && r.IsMeshable(MeshType.Default) && m_LiveGeometryObjects.ContainsKey(r.Id))
                {
                    m_LiveGeometryObjects.Remove(r.Id);
                }
            }
        }

        /// <summary>
        /// Drops only the reference map and keeps the live object ids, unlike
        /// ClearAllLiveGeometryGuids.
        /// </summary>
        static public void ClearLiveGeometryIndexes()
        {
            m_LiveGeometryReferences = new Dictionary<Guid, int>();
        }

        /// <summary>
        /// Scans the document's objects, including hidden and locked ones but not grips or lights.
        /// Every object with a non-empty OBJ filename user string becomes a ProxyInfo and has its
        /// OBJ loaded. m_Proxys must not already hold those ids, because Add throws on a duplicate
        /// key.
        /// </summary>
        static public void LoadProxiesFromSceneSaveData()
        {
            CreateBlankMissingGeometryList();
            var settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.IncludeLights = false;
            settings.HiddenObjects = true;
            settings.LockedObjects = true;

            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Objects.GetObjectList(settings))
            {
                if ((r.Geometry.GetUserString("OctaneProxy_ObjFilename") != null) && (r.Geometry.GetUserString("OctaneProxy_ObjFilename") != ""))
                {
                    ProxyInfo newProxy = new ProxyInfo();
                    newProxy.LoadFromRhinoObject(r);
                    m_Proxys.Add(newProxy.m_ElementIndex.m_ProxyIndex, newProxy);
                    m_Proxys[newProxy.m_ElementIndex.m_ProxyIndex].LoadObj();
                }
            }
            // Materials are pruned first, against the mesh names of every proxy in m_Proxys at
            // that moment. Proxies with no object or an empty user string are then removed.
            DeleteUnusedMaterials();
            DeleteUnusedProxies();
            m_MissingGeometryWarningDisplayed = null;
        }

        /// <summary>
        /// Loads only proxy objects whose id is not yet in m_Proxys, so existing entries are never
        /// replaced. Hidden and locked objects follow the enumerator's default settings, and no
        /// missing-geometry list is created for these loads.
        /// </summary>
        static public void CheckPastedProxy()
        {
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.IncludeLights = false;

            foreach (RhinoObject r in RhinoDoc.ActiveDoc.Objects.GetObjectList(settings))
            {
                if ((r.Geometry.GetUserString("OctaneProxy_ObjFilename") != null) && (r.Geometry.GetUserString("OctaneProxy_ObjFilename") != "") && (!m_Proxys.ContainsKey(r.Id)))
                {
                        ProxyInfo newProxy = new ProxyInfo();
                        newProxy.LoadFromRhinoObject(r);
                        m_Proxys.Add(newProxy.m_ElementIndex.m_ProxyIndex, newProxy);
                        m_Proxys[newProxy.m_ElementIndex.m_ProxyIndex].LoadObj();
                }
            }
        }

        static private void CreateBlankMissingGeometryList()
        {
            m_MissingGeometryWarningDisplayed = new List<string>();
        }

        static public void SaveProxiesToSceneSaveData(ElementIndex viewElementId)
        {
        }

        /// <summary>
        /// A linear search over every material value, compared with Node's Equals.
        /// </summary>
        static public bool NodeIsAMaterial(Node node)
        {
            return (m_ProxyMaterials.ContainsValue(node));
        }

        /// <summary>
        /// Replaces the first entry whose value is oldNode, then rewires the Octane meshes using
        /// newNode.m_PinName. The new node must therefore carry the same name as the key it
        /// replaces. Returning right after the write also ends the enumeration of Keys at that
        /// point.
        /// </summary>
        static public void ReplaceNode(Node oldNode, Node newNode)
        {
            foreach (string materialName in m_ProxyMaterials.Keys)
            {
                if (m_ProxyMaterials[materialName] == oldNode)
                {
                    m_ProxyMaterials[materialName] = newNode;
                    ReplaceOctaneApiNode(newNode.m_PinName, newNode);
                    return;
                }
            }
            // Reached only when no material entry holds oldNode.
            MessageBox.Show("Internal Error - node not found in ReplaceNode.");
        }

        /// <summary>
        /// Pruning runs first, so every remaining entry's object exists and Find returns non-null
        /// in the loop. Only proxies on visible layers load their OBJ.
        /// </summary>
        static public void LoadAllProxies()
        {
            CreateBlankMissingGeometryList();
            DeleteUnusedProxies();
            foreach (ProxyInfo proxy in m_Proxys.Values)
            {
                RhinoObject r = RhinoDoc.ActiveDoc.Objects.Find(proxy.m_ElementIndex.m_ProxyIndex);
                int layerIndex = r.Attributes.LayerIndex;
                Rhino.DocObjects.Layer layer= r.Document.Layers[layerIndex];
                if (layer.IsVisible)
                {
                    proxy.LoadObj();
                }
            }
            m_MissingGeometryWarningDisplayed = null;
        }

        /// <summary>
        /// The mesh name comes from the currently selected proxy, so that proxy must be in m_Proxys
        /// or the indexer throws KeyNotFoundException. The pin name is what follows the mesh name
        /// and one separator character. For example, mesh "chair" and material "chair_seat" give
        /// pin "seat". Every loaded proxy with mesh name "chair" then gets its "seat" pin set to
        /// newNode's Octane node. A material name no longer than the mesh name makes Substring
        /// throw.
        /// </summary>
        static public void ReplaceOctaneApiNode(string materialName, Node newNode)
        {
            string meshNameOfMaterialToReplace = m_Proxys[m_CurrentSelectedElementIndex.m_ProxyIndex].GetObjMeshName();
            string pinNameToReplace = materialName.Substring(meshNameOfMaterialToReplace.Length + 1);
            foreach (ProxyInfo proxy in m_Proxys.Values)
            {
                if ((proxy.m_MeshApiNode != IntPtr.Zero) && (proxy.GetObjMeshName() == meshNameOfMaterialToReplace))
                {
                    for (int i = 0; i < OctaneWrapper.GetPinCount(proxy.m_MeshApiNode); i++)
                    {
                        string pinName = OctaneWrapper.GetPinName(proxy.m_MeshApiNode, i);
                        if (pinName == pinNameToReplace)
                        {
                            OctaneWrapper.SetPinNodeByPinNumber(proxy.m_MeshApiNode, i, newNode.m_OctaneApiNode);
                            // The change manager is updated once for each pin that matches, not
                            // once per call.
                            RenderManager.UpdateChangeManager(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the map entry is removed. No Octane node is touched here.
        /// </summary>
        static public void DeleteMaterialNode(string materialName)
        {
            if (!m_ProxyMaterials.ContainsKey(materialName))
            {
                MessageBox.Show("Error deleting proxy material - material not found.");
                return;
            }
            m_ProxyMaterials.Remove(materialName);
        }

        /// <summary>
        /// The indexer adds a new entry or overwrites an existing one under the same name.
        /// </summary>
        static public void AppendMaterialNode(Node newMaterialNode, string materialName)
        {
            m_ProxyMaterials[materialName] = newMaterialNode;
        }
        /// <summary>
        /// materialName must already be a key in m_ProxyMaterials, or the indexer throws
        /// KeyNotFoundException and the catch reports it. When no file name is given, the file is
        /// looked up in the plugin's Defaults folder under LocalApplicationData, as the cleansed
        /// material name plus ".xml". On success the loaded tree is stored under materialName and
        /// returned. On any failure null is returned.
        /// </summary>
        static public Node LoadNodesFromMaterialFile(string materialName, string fileName = null)
        {
            try
            {
                Node nodeToReplace = null;
                if (materialName != null)
                {
                    nodeToReplace = m_ProxyMaterials[materialName];
                }
                else
                {
                    MessageBox.Show("Error in LoadNodesFromMaterialFile - no material name provided");
                    return (null);
                }
                string loadFilename = "";
                if (fileName != null)
                {
                    loadFilename = fileName;
                }
                else
                {
                    string settingsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    settingsDirectory += "\\OctaneRender for Rhinoceros \\Defaults";

                    loadFilename = Node.CleanseFileName(materialName);

                    loadFilename = settingsDirectory + "\\" + loadFilename;
                    loadFilename += ".xml";
                }

                Node loadedNodes = Node.LoadNodeTreeFromXmlFile(loadFilename);
                if (loadedNodes == null)
                {
                    return (null);
                }

                // The old entry is removed only once the file has loaded, so a missing or
                // unreadable file leaves the material as it was.
                if ((materialName != null) && (nodeToReplace != null))
                {
                    DeleteMaterialNode(materialName);
                }

                IntPtr octaneMaterialApiNode = loadedNodes.m_OctaneApiNode;

                // When the loaded tree has an Octane node, the tree built from the XML is
                // discarded. A new tree is then built from the Octane nodes under materialName,
                // and its pin name is set so the entry's key matches its m_PinName.
                if (octaneMaterialApiNode != IntPtr.Zero)
                {
                    loadedNodes.DeleteThisAndAllChildNodes();
                    loadedNodes = Node.CreateNodesFromOctaneApiNodes(octaneMaterialApiNode, materialName, null);
                    loadedNodes.m_PinName = materialName;
                }

                AppendMaterialNode(loadedNodes, materialName);

                return (loadedNodes);
            }
            catch (Exception e)
            {
                // Any exception, including a missing key or an XML error, is shown in a message
                // box, and the method falls through to return null.
                MessageBox.Show("Exception in LoadNodesFromMaterialFile : " + e.ToString());
            }
            return (null);
        }

        /// <summary>
        /// An entry is dropped when its Rhino object is gone or its OBJ filename user string is
        /// null or empty.
        /// </summary>
        static public void DeleteUnusedProxies()
        {
            List<Guid> proxiesToDelete = new List<Guid>();

            foreach (Guid proxyKey in m_Proxys.Keys)
            {
                RhinoObject r = RhinoDoc.ActiveDoc.Objects.Find(proxyKey);
                if( r==null )
                {
                    proxiesToDelete.Add(proxyKey);
                }
                else if ((r.Geometry.GetUserString("OctaneProxy_ObjFilename") == null) || (r.Geometry.GetUserString("OctaneProxy_ObjFilename") == ""))
                {
                    proxiesToDelete.Add(proxyKey);
                }
            }

            // Ids are collected first and removed in this second loop, so m_Proxys is not changed
            // while its Keys are being enumerated.
            foreach (Guid proxyKeyToDelete in proxiesToDelete)
            {
                m_Proxys.Remove(proxyKeyToDelete);
            }

        }

        /// <summary>
        /// Marks every material unused, then marks it used when some proxy's mesh name is a strict
        /// prefix of its m_PinName. For example, with a mesh named "chair", "chair_seat" is kept,
        /// while "table_top" and "chair" itself, which is not longer than the mesh name, are
        /// removed.
        /// </summary>
        static public void DeleteUnusedMaterials()
        {
            //clear materials reference numbers
            foreach (Node materialNode in m_ProxyMaterials.Values)
            {
                materialNode.m_NodeReferenceNumber = 0;
            }

            //tally reference numbers for each material that is actually being used
            foreach (ProxyInfo proxy in m_Proxys.Values)
            {
                string meshNameOfMaterialToKeep = proxy.GetObjMeshName();
                foreach (Node materialNode in m_ProxyMaterials.Values)
                {
                    if (materialNode.m_PinName.Length > meshNameOfMaterialToKeep.Length)
                    {
                        // The length check above guarantees that this Substring stays within the
                        // pin name.
                        string nameOfProxyMeshBeingUsed = materialNode.m_PinName.Substring(0, meshNameOfMaterialToKeep.Length);
                        if (nameOfProxyMeshBeingUsed == meshNameOfMaterialToKeep)
                        {
                            materialNode.m_NodeReferenceNumber = 1;
                        }                    
                    }
                }
            }

            //remove any unused materials
            List<string> materialsToDelete = new List<string>();
            // Removal happens in a separate pass keyed by m_PinName, so the map is not changed
            // while its values are being enumerated.
            foreach (Node materialNode in m_ProxyMaterials.Values)
            {
                if (materialNode.m_NodeReferenceNumber == 0)
                {
                    materialsToDelete.Add(materialNode.m_PinName);
                }
            }
            foreach (string materialKeyToDelete in materialsToDelete)
            {
                m_ProxyMaterials.Remove(materialKeyToDelete);
            }
        }

        /// <summary>
        /// Returns the first material node whose Octane handle equals apiNode, or null when none
        /// does.
        /// </summary>
        static public Node FindMaterialNodeByApiNode(IntPtr apiNode)
        {
            foreach (Node proxyMaterialNode in ProxyManager.m_ProxyMaterials.Values)
            {
                if (proxyMaterialNode.m_OctaneApiNode.Equals(apiNode))
                {
                    return (proxyMaterialNode);
                }
            }
            return (null);

        }
    }
}
