/*
 * Holds the settings of one geometry proxy (mesh file, optional transform CSV, scale, rotation and
 * hide flag) and ties them to Octane API node handles and a Rhino object. LoadFromRhinoObject
 * reads the settings from user strings on the object's geometry, SaveToSceneData writes the same
 * keys back and DeleteSceneData clears them. LoadObj loads the mesh from an ORBX or OBJ file and
 * creates a scatter node that LoadCsv fills with transforms. For OBJ meshes it then binds each
 * material pin to an Octane material found or created by name. UpdateLiveParameters pushes scale,
 * rotation and translation to whichever of those node handles are set, and LoadObj branches on
 * m_IsOrbx, so SetIsOrbx needs to run after m_ObjFilename is set.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Render;
using System;
using System.Windows.Forms;
using System.IO;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    class ProxyInfo
    {
        /// <summary>
        /// Cap on the rows LoadCsv accepts; its buffer holds 12 floats per row, so 12 million
        /// floats at this value.
        /// </summary>
        public static int MAX_TRANSFORMS = 1000000;


        /// <summary>
        /// An empty string makes LoadObj do nothing; a ".orbx" ending, as found by SetIsOrbx,
        /// selects the ORBX loader.
        /// </summary>
        public string m_ObjFilename = "";
        /// <summary>
        /// Empty means LoadCsv writes one identity transform, and UpdateLiveParameters takes
        /// translation from the Rhino instance instead of zeroing it.
        /// </summary>
        public string m_CsvFilename = "";
        public bool m_ScaleAllAxis = true;
        /// <summary>
        /// Scales are percentages: UpdateLiveParameters divides by 100, so 100 means 1.0. m_Scale
        /// is only saved and restored in this class.
        /// </summary>
        public double m_Scale = 100.0;
        public double m_XScale = 100.0;
        public double m_YScale = 100.0;
        public double m_ZScale = 100.0;
        /// <summary>
        /// Rotations go to the rotation node unconverted.
        /// </summary>
        public double m_XRotation;
        public double m_YRotation;
        public double m_ZRotation;
        /// <summary>
        /// When true, LoadObj loads no mesh and creates no scatter node.
        /// </summary>
        public bool m_HideProxyItem;

        /// <summary>
        /// Passed to LoadObjectMesh for OBJ files only; the ORBX loader does not take it.
        /// </summary>
        public int m_OctaneScale = 4;  // The closest scale to 4 cm/unit

        /// <summary>
        /// IntPtr.Zero means the node does not exist; UpdateLiveParameters skips any zero scale,
        /// rotation or translation handle.
        /// </summary>
        public IntPtr m_MeshApiNode = IntPtr.Zero;
        public IntPtr m_ScatterApiNode = IntPtr.Zero;
        public IntPtr m_ScaleApiNode = IntPtr.Zero;
        public IntPtr m_RotationApiNode = IntPtr.Zero;
        public IntPtr m_HostRotationApiNode = IntPtr.Zero;
        public IntPtr m_TranslationApiNode = IntPtr.Zero;

        public bool m_IsOrbx;
        /// <summary>
        /// Its m_ProxyIndex locates the Rhino object in the active document; LoadFromRhinoObject
        /// rebuilds it from the object's Id.
        /// </summary>
        public ElementIndex m_ElementIndex = new ElementIndex(HostManager.NullElementId());


        /// <summary>
        /// Case-insensitive check of the last five characters. The length guard keeps Substring
        /// from throwing on short names; for "a.orbx" (length 6) Substring(1) yields ".orbx".
        /// </summary>
        public void SetIsOrbx()
        {
            m_IsOrbx = false;
            if (m_ObjFilename.Length > 4)
            {
                if (m_ObjFilename.Substring(m_ObjFilename.Length - 5).ToLower() == ".orbx")  // Case independent comparison
                {
                    m_IsOrbx = true;
                }
            }
        }


        /// <summary>
        /// Writes 12 floats, three rows of four forming an identity, so the scatter node places the
        /// mesh once untransformed. m_ScatterApiNode must already exist.
        /// </summary>
        private void CreateUnitTransform()
        {
            float[] tranformArray = { 1, 0, 0, 0,
                        0, 1, 0, 0,
                        0, 0, 1, 0 };
            OctaneWrapper.SetFloatArrayParam(m_ScatterApiNode, 0, ref tranformArray[0], 12);
        }


        /// <summary>
        /// Falls back to the identity transform on an empty path, a missing file or too many rows.
        /// Each line is split on commas and its first 12 fields parsed with Node.m_FloatFormat;
        /// extra fields are ignored. A line with fewer fields, including a blank line, throws on
        /// values[11] or earlier and is reported by the catch with line number i + 1. The catch
        /// does not write an identity transform.
        /// </summary>
        public void LoadCsv()
        {
            int i = 0;
            try
            {
                if (m_CsvFilename.Length == 0)
                {
                    CreateUnitTransform();
                    return;
                }

                if (!(File.Exists(m_CsvFilename)))
                {
                    MessageBox.Show("Unable to load transform file " + m_CsvFilename);
                    CreateUnitTransform();
                    return;
                }

                string[] lines = File.ReadAllLines(m_CsvFilename);
                // Allocated at full capacity whatever the row count; only the first i * 12 floats
                // are sent.
                float[] tranformArray = new float[(12 * MAX_TRANSFORMS)];

                foreach (string line in lines)
                {
                    string[] values = line.Split(','); // Assume there are 12 values per line
                    tranformArray[i * 12 + 0] = float.Parse(values[0], Node.m_FloatFormat);
                    tranformArray[i * 12 + 1] = float.Parse(values[1], Node.m_FloatFormat);
                    tranformArray[i * 12 + 2] = float.Parse(values[2], Node.m_FloatFormat);
                    tranformArray[i * 12 + 3] = float.Parse(values[3], Node.m_FloatFormat);
                    tranformArray[i * 12 + 4] = float.Parse(values[4], Node.m_FloatFormat);
                    tranformArray[i * 12 + 5] = float.Parse(values[5], Node.m_FloatFormat);
                    tranformArray[i * 12 + 6] = float.Parse(values[6], Node.m_FloatFormat);
                    tranformArray[i * 12 + 7] = float.Parse(values[7], Node.m_FloatFormat);
                    tranformArray[i * 12 + 8] = float.Parse(values[8], Node.m_FloatFormat);
                    tranformArray[i * 12 + 9] = float.Parse(values[9], Node.m_FloatFormat);
                    tranformArray[i * 12 + 10] = float.Parse(values[10], Node.m_FloatFormat);
                    tranformArray[i * 12 + 11] = float.Parse(values[11], Node.m_FloatFormat);
                    i++;
                    if (i > MAX_TRANSFORMS)
                    {
                        MessageBox.Show("Too many transforms.  Limit is " + MAX_TRANSFORMS);
                        CreateUnitTransform();
                        return;
                    }
                }
                // Count is rows times 12; an empty file gives i = 0 and a count of zero.
                OctaneWrapper.SetFloatArrayParam(m_ScatterApiNode, 0, ref tranformArray[0], (UInt32)(i * 12));
            }
            catch (Exception)
            {
                // A file with MAX_TRANSFORMS rows loads fully. One more row writes to index 12 *
                // MAX_TRANSFORMS, which throws with i equal to MAX_TRANSFORMS, so this test
                // reports the limit rather than a format error.
                if (i + 1 >= MAX_TRANSFORMS)
                {
                    MessageBox.Show("Too many transforms to load.  The current limit is " + MAX_TRANSFORMS);
                }
                else
                {
                    MessageBox.Show("Unable to load " + m_CsvFilename + " due to a transform formating error in line " + (i + 1)
                                + ".  Transforms need to be 12 comma separated numbers per line.");
                }
            }
        }
        /// <summary>
        /// Strips the extension and any backslash-separated folders, e.g. "C:\models\tree.obj"
        /// gives "tree". Forward slashes are kept, and a name with no dot makes Substring(0, -1)
        /// throw.
        /// </summary>
        public string GetObjMeshName()
        {
            string name = m_ObjFilename;
            int index = name.LastIndexOf('.');
            name = name.Substring(0, index);
            index = name.LastIndexOf('\\');
            if (index >= 0)
            {
                name = name.Substring(index + 1);
            }
            return name;
        }

        public void LoadObj()
        {
            if (m_ObjFilename != "" && !m_HideProxyItem)
            {
                if (!(File.Exists(m_ObjFilename)))
                {
                    // With the shared set present, each missing path is reported once; without it,
                    // every call shows the message.
                    if (ProxyManager.m_MissingGeometryWarningDisplayed != null)
                    {
                        if (!(ProxyManager.m_MissingGeometryWarningDisplayed.Contains(m_ObjFilename)))
                        {
                            MessageBox.Show("Cannot find geometry proxy file " + m_ObjFilename + ".");
                            ProxyManager.m_MissingGeometryWarningDisplayed.Add(m_ObjFilename);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Cannot find geometry proxy file " + m_ObjFilename + ".");
                    }
                    return;
                }
                if (m_IsOrbx)
                {
                    m_MeshApiNode = OctaneWrapper.LoadMeshFromORBX(m_ObjFilename);
                    // On failure the method continues, so a scatter node is still created and
                    // LoadCsv still runs.
                    if (m_MeshApiNode == IntPtr.Zero)
                    {
                        MessageBox.Show("Error loading ORBX File " + m_ObjFilename + ".  Either zero, or multiple disconnected Mesh nodes were found.", "Error");
                    }
                }
                else
                {
                    m_MeshApiNode = OctaneWrapper.LoadObjectMesh(m_ObjFilename, m_OctaneScale);
                }
                // Must come before LoadCsv, which writes into m_ScatterApiNode.
                m_ScatterApiNode = OctaneWrapper.CreateNode(OctaneWrapper.NodesEnum.NT_SCATTER);
                LoadCsv();

                if (!m_IsOrbx)
                {
                    // Each pin of the OBJ mesh node is a material slot. The material name is mesh
                    // name plus pin name, e.g. tree.obj with pin "bark" gives "tree_bark". An
                    // existing material of that name is reused and connected as is; otherwise one
                    // is built from the pin's API node, registered as persistent render content,
                    // then connected.
                    for (int i = 0; i < OctaneWrapper.GetPinCount(m_MeshApiNode); i++)
                    {
                        string pinName = OctaneWrapper.GetPinName(m_MeshApiNode, i);
                        IntPtr nodeApi = OctaneWrapper.GetPinNode(m_MeshApiNode, i);
                        string materialName = GetObjMeshName() + "_" + pinName;

                        OctaneRenderMaterial material = OctaneRenderMaterial.FindOctaneRenderMaterialByName(materialName);
                        if (material == null)
                        {
                            material = RenderContent.Create(typeof(OctaneRenderMaterial), RenderContent.ShowContentChooserFlags.None, RhinoDoc.ActiveDoc) as OctaneRenderMaterial;
                            material.Name = materialName;
                            material.CreateNodesFromApiNodes(nodeApi);
                            RenderContent.AddPersistentRenderContent(material);
                            material.ConnectToMesh(m_MeshApiNode, pinName);
                        }
                        else
                        {
                            material.ConnectToMesh(m_MeshApiNode, pinName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Key names must match those read in LoadFromRhinoObject and cleared in DeleteSceneData.
        /// Values use ToString with the current culture, which Double.Parse on load also uses by
        /// default.
        /// </summary>
        public void SaveToSceneData()
        {
            try
            {
                RhinoObject rObj = RhinoDoc.ActiveDoc.Objects.Find(m_ElementIndex.m_ProxyIndex);
                if (rObj != null)
                {
                    rObj.Geometry.SetUserString("OctaneProxy_ObjFilename", m_ObjFilename);
                    rObj.Geometry.SetUserString("OctaneProxy_CsvFilename", m_CsvFilename);
                    rObj.Geometry.SetUserString("OctaneProxy_ScaleAllAxis", m_ScaleAllAxis.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_Scale", m_Scale.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_XScale", m_XScale.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_YScale", m_YScale.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_ZScale", m_ZScale.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_XRotation", m_XRotation.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_YRotation", m_YRotation.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_ZRotation", m_ZRotation.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_HideProxyItem", m_HideProxyItem.ToString());
                    rObj.Geometry.SetUserString("OctaneProxy_OctaneScale", m_OctaneScale.ToString());
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("SaveToSceneData", e);
            }
        }

        /// <summary>
        /// Sets the same keys as SaveToSceneData to null so no proxy settings stay on the geometry.
        /// </summary>
        public void DeleteSceneData()
        {
            try
            {
                RhinoObject rObj = RhinoDoc.ActiveDoc.Objects.Find(m_ElementIndex.m_ProxyIndex);
                if (rObj != null)
                {
                    rObj.Geometry.SetUserString("OctaneProxy_ObjFilename", null);
                    rObj.Geometry.SetUserString("OctaneProxy_CsvFilename", null);
                    rObj.Geometry.SetUserString("OctaneProxy_ScaleAllAxis", null);
                    rObj.Geometry.SetUserString("OctaneProxy_Scale", null);
                    rObj.Geometry.SetUserString("OctaneProxy_XScale", null);
                    rObj.Geometry.SetUserString("OctaneProxy_YScale", null);
                    rObj.Geometry.SetUserString("OctaneProxy_ZScale", null);
                    rObj.Geometry.SetUserString("OctaneProxy_XRotation", null);
                    rObj.Geometry.SetUserString("OctaneProxy_YRotation", null);
                    rObj.Geometry.SetUserString("OctaneProxy_ZRotation", null);
                    rObj.Geometry.SetUserString("OctaneProxy_HideProxyItem", null);
                    rObj.Geometry.SetUserString("OctaneProxy_OctaneScale", null);
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("SaveToSceneData", e);
            }
        }

        /// <summary>
        /// Scale example: m_XScale 150 with m_ScaleAllAxis gives (1.5, 1.5, 1.5, 0); otherwise each
        /// axis uses its own field. With a CSV the translation node is zeroed. Otherwise it takes
        /// the translation column (M03, M13, M23) of the Rhino instance transform through
        /// HostManager.ConvertAxis. A non-instance object leaves the translation node unchanged.
        /// </summary>
        public void UpdateLiveParameters()
        {
            if (m_ScaleApiNode != IntPtr.Zero)
            {
                if (m_ScaleAllAxis)
                {
                    OctaneWrapper.SetFloat4Param(m_ScaleApiNode, 0, new Float4((float)m_XScale / 100.0f, (float)m_XScale / 100.0f, (float)m_XScale / 100.0f, 0.0f));
                }
                else
                {
                    OctaneWrapper.SetFloat4Param(m_ScaleApiNode, 0, new Float4((float)m_XScale / 100.0f, (float)m_YScale / 100.0f, (float)m_ZScale / 100.0f, 0.0f));
                }
            }
            if (m_RotationApiNode != IntPtr.Zero)
            {
                OctaneWrapper.SetFloat4Param(m_RotationApiNode, 0, new Float4((float)m_XRotation, (float)m_YRotation, (float)m_ZRotation, 0.0f));
            }
            if (m_TranslationApiNode != IntPtr.Zero)
            {
                if (m_CsvFilename.Length != 0)
                {
                    OctaneWrapper.SetFloat4Param(m_TranslationApiNode, 0, new Float4(0, 0, 0, 0));
                }
                else
                {
                    RhinoObject rObj = RhinoDoc.ActiveDoc.Objects.Find(m_ElementIndex.m_ProxyIndex);
                    if (rObj != null)
                    {
                        InstanceObject iObj = rObj as InstanceObject;
                        if (iObj != null)
                        {
                            ApiVector v;
                            v = HostManager.ConvertAxis(iObj.InstanceXform.M03, iObj.InstanceXform.M13, iObj.InstanceXform.M23);
                            OctaneWrapper.SetFloat4Param(m_TranslationApiNode, 0, new Float4(v.x, v.y, v.z, 0.0f));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A missing or malformed required key throws into the outer catch. Fields parsed before it
        /// keep their new values and later ones keep their old ones.
        /// </summary>
        public void LoadFromRhinoObject(RhinoObject rhinoObject)
        {
            try
            {
                m_ElementIndex = new ElementIndex(rhinoObject.Id);
                m_ObjFilename = rhinoObject.Geometry.GetUserString("OctaneProxy_ObjFilename");
                m_CsvFilename = rhinoObject.Geometry.GetUserString("OctaneProxy_CsvFilename");
                m_ScaleAllAxis = Boolean.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_ScaleAllAxis"));
                m_Scale = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_Scale"));
                m_XScale = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_XScale"));
                m_YScale = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_YScale"));
                m_ZScale = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_ZScale"));
                m_XRotation = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_XRotation"));
                m_YRotation = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_YRotation"));
                m_ZRotation = Double.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_ZRotation"));
                // These two keys are optional: each has its own empty catch, so absence keeps the
                // current value (false, or 4 by default). Int16.Parse rejects values outside the
                // short range.
                try
                {
                    m_HideProxyItem = Boolean.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_HideProxyItem"));
                }
                catch (Exception) { }
                try
                {
                    m_OctaneScale = Int16.Parse(rhinoObject.Geometry.GetUserString("OctaneProxy_OctaneScale"));
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("LoadFromRhinoObject", e);
            }
        }

        public void FillMaterialTree()
        {
        }

        public void FillMaterialComboBox()
        {
        }
    }
}
