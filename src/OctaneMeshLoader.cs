/*
 * Gathers the active Rhino document's geometry into FastLoadObjMesh buffers and connects them to
 * the current render target as one Octane mesh list. ExtractSceneGeometry counts the objects and
 * then sorts each one. Block instances are meshed once per definition and reused with one
 * transform per visible placement, live objects get a mesh of their own, everything else goes into
 * one main scene mesh, and proxies are skipped. ConnectMaterials then creates the mesh list node
 * and fills its pins in a fixed order: main scene, ground plane, definitions, live meshes,
 * proxies. It records each live mesh's pin so UpdateLiveGeometry can later rebuild just that pin,
 * and an overflow in any buffer sets m_AbortLoad, which stops the load before any node is created.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino.Geometry;
using Rhino.Render;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    internal class OctaneMeshLoader
    {
        /// <summary>
        /// Static, so it is shared by every loader. ExtractSceneGeometry resets it to false, and
        /// ConnectMaterials reads it when deciding whether there is anything to render.
        /// </summary>
        static public bool m_HasGeometry = false;
        /// <summary>
        /// Static message for the most recent load; an empty string means no error was recorded.
        /// </summary>
        static private string m_ErrorString="";
        /// <summary>
        /// Keyed by instance definition id, so each block definition is meshed only once however
        /// many placements it has.
        /// </summary>
        private Dictionary<Guid, FastLoadObjMesh> m_InstancedGeometry = new Dictionary<Guid, FastLoadObjMesh>();
        /// <summary>
        /// Keyed by Rhino object id; each entry becomes its own pin on the mesh list.
        /// </summary>
        private Dictionary<Guid, FastLoadObjMesh> m_LiveGeometry = new Dictionary<Guid, FastLoadObjMesh>();

        private FastLoadObjMesh m_MainSceneGeometry = new FastLoadObjMesh();
        /// <summary>
        /// Set on every exit from ExtractSceneGeometry, including the early return and both catch
        /// blocks, so a caller polling it can stop waiting.
        /// </summary>
        public bool m_ThreadFinished;
        /// <summary>
        /// m_NumElements counts objects visited in the loading pass and m_MaxElements holds the
        /// total from the counting pass; together they give a progress ratio.
        /// </summary>
        public int m_NumElements;
        public int m_MaxElements;
        /// <summary>
        /// Set when a mesh buffer overflows; once it is set, ConnectMaterials returns without
        /// building any nodes.
        /// </summary>
        public bool m_AbortLoad;

        private Stopwatch m_StopWatch;

        /// <summary>
        /// 1 while objects are counted, 2 while they are meshed, and 3 once meshing has ended,
        /// whether it completed, aborted or threw.
        /// </summary>
        public int m_LoadStage = 2;

        static public string ErrorString
        {
            get { return OctaneMeshLoader.m_ErrorString; }
            set { OctaneMeshLoader.m_ErrorString = value; }
        }


        public OctaneMeshLoader()
        {
            HostManager.SetSceneUnits(RhinoDoc.ActiveDoc.ModelUnitSystem);
            UiManager.GetSetupForm().ClearMaterialToObjectLinks(); // this has to be done before all the ExtractSceneGeometry function as this initialisation is also used by the worker thread
        }

        /// <summary>
        /// Resolves the material id for an object. When the material comes from a layer that has no
        /// render material but does have a material index, that document material is linked to the
        /// object and returned. A layer render material not named "Default material" is returned
        /// without linking. Every other case falls through to the object's own material, which is
        /// linked, and the object's render material id is returned instead when it has one.
        /// </summary>
        static private Guid GetObjectMaterial(RhinoObject rhinoObject)
        {
            Layer layer;
            // A LayerIndex of -1 means the object has no layer, so the layer path is skipped.
            if (rhinoObject.Attributes.MaterialSource == ObjectMaterialSource.MaterialFromLayer && rhinoObject.Attributes.LayerIndex != -1)
            {
                layer = RhinoDoc.ActiveDoc.Layers[rhinoObject.Attributes.LayerIndex];

                if (layer.RenderMaterial == null && layer.RenderMaterialIndex != -1)
                {
                    Material material = RhinoDoc.ActiveDoc.Materials[layer.RenderMaterialIndex];
                    UiManager.GetSetupForm().LinkMaterialToObject(material.Id, rhinoObject.Id);
                    return material.Id;
                }
                else if (layer.RenderMaterial!= null && layer.RenderMaterial.Name != "Default material")
                {
                    // we have a render material in the layer

                    return layer.RenderMaterial.Id;
                }
            }

			// check if the object has a render material
			Guid materialId = rhinoObject.GetMaterial(false).Id;
			// The link always uses the plain material id, even when the render material id below
			// is the one returned.
			UiManager.GetSetupForm().LinkMaterialToObject(materialId, rhinoObject.Id);
			RenderMaterial rm = rhinoObject.RenderMaterial;
			if (rm != null)
			{
				materialId = rm.Id;
			}
			return materialId;
        }

        /// <summary>
        /// Recurses through nested blocks, multiplying transforms so a member two levels down gets
        /// parent * child. The material of this instance object becomes the fallback for members
        /// without one of their own. All meshes go into the shared objMesh, and an overflow sets
        /// m_AbortLoad without stopping the recursion.
        /// </summary>
        private void ProcessNestedInstanceDefinition(InstanceObject instanceObject, Transform parentTransform, FastLoadObjMesh objMesh)
        {
            InstanceDefinition definition = instanceObject.InstanceDefinition;
            RhinoObject[] rhinoObjects = definition.GetObjects();
            Guid parentMaterial = GetObjectMaterial(instanceObject);
            foreach (RhinoObject rhinoObject in rhinoObjects)
            {
                if (rhinoObject.ObjectType == ObjectType.InstanceReference)
                {
                    InstanceObject instanceObjectTemp = rhinoObject as InstanceObject;
                    ProcessNestedInstanceDefinition(instanceObjectTemp, parentTransform * instanceObjectTemp.InstanceXform, objMesh);
                }
                else
                {
                    LoadMeshFromRhinoObject(rhinoObject, objMesh, parentMaterial, parentTransform);
                    if (objMesh.Overflow)
                    {
                        m_AbortLoad = true;
                    }
                }
            }

        }

        public void ExtractSceneGeometry()
        {
            try
            {
                // ErrorString is static, so clearing it here also clears a message left by an
                // earlier loader.
                ErrorString = "";

                ProxyManager.ClearAllApiNodeReferences();
                m_HasGeometry = false;
                m_StopWatch = new Stopwatch();
                m_StopWatch.Start();

                RhinoDoc doc = RhinoDoc.ActiveDoc;

                // The object list is enumerated twice with the same settings: once to count for
                // progress, then again to load.
                m_LoadStage = 1;
                ObjectEnumeratorSettings objectEnumeratorSettings = new ObjectEnumeratorSettings();
                objectEnumeratorSettings.IncludeGrips = false;
                objectEnumeratorSettings.IncludeLights = false;
                // Grips and lights are excluded, and reference objects are included.
                objectEnumeratorSettings.ReferenceObjects = true;
                IEnumerable<Rhino.DocObjects.RhinoObject> rhinoObjects = doc.Objects.GetObjectList(objectEnumeratorSettings);
                m_MaxElements = 0;
                foreach (Rhino.DocObjects.RhinoObject rh in rhinoObjects)
                {
                    m_MaxElements++;
                }
                m_LoadStage = 2;


                foreach (Rhino.DocObjects.RhinoObject rh in doc.Objects.GetObjectList(objectEnumeratorSettings))
                {
                    m_NumElements++;
                    InstanceObject inst = rh as InstanceObject;
                    if (inst != null)
                    {
                        // Instances registered as proxies are skipped here; ConnectMaterials loads
                        // them through ProxyManager.
                        if (!ProxyManager.m_Proxys.ContainsKey(inst.Id))
                        {
                            InstanceDefinition defintion = inst.InstanceDefinition;
                            RhinoObject[] definitionRhinoObjects = defintion.GetObjects();


                            // now load instanced geometry


                            FastLoadObjMesh objMesh = null;
                            // The first placement of a definition meshes its members with the
                            // identity transform, so the geometry stays in definition space while
                            // each placement supplies its own transform. Later placements reuse
                            // the stored mesh. Example: three visible placements of one block give
                            // one mesh carrying three transforms.
                            if (!this.m_InstancedGeometry.ContainsKey(defintion.Id))
                            {
                                Guid objectMaterial = GetObjectMaterial(inst);
                                objMesh = new FastLoadObjMesh();
                                m_InstancedGeometry.Add(defintion.Id, objMesh);

                                foreach (RhinoObject rhinoObject in definitionRhinoObjects)
                                // can be a nested instance object



                                {
                                    // Members on hidden layers are left out of the shared mesh,
                                    // which therefore affects every placement of the block.
                                    int layerIndex = rhinoObject.Attributes.LayerIndex;
                                    Layer layer = inst.Document.Layers[layerIndex];
                                    if (layer.IsVisible)
                                    {
                                        if (rhinoObject.ObjectType == ObjectType.InstanceReference)
                                        {
                                            InstanceObject instanceObject = rhinoObject as InstanceObject;
                                            // A nested instance starts its transform chain from
                                            // its own InstanceXform, which is relative to the
                                            // definition.
                                            this.ProcessNestedInstanceDefinition(instanceObject, instanceObject.InstanceXform, objMesh);
                                        }
                                        else
                                        {
                                            LoadMeshFromRhinoObject(rhinoObject, objMesh, objectMaterial, Transform.Identity);
                                            if (objMesh.Overflow)
                                            {
                                                this.m_AbortLoad = true;
                                            }
                                        }
                                    }
                                }
                                // An overflowed buffer is not packed, and m_AbortLoad has already
                                // been set.
                                if (!objMesh.Overflow)
                                {
                                    objMesh.PackBuffers();
                                }
                            }
                            else
                            {
                                objMesh = m_InstancedGeometry[defintion.Id];
                            }

                            // The placement's own layer visibility decides whether its transform
                            // is added; the definition mesh is built even when no placement is
                            // visible.
                            int layerIndex2 = rh.Attributes.LayerIndex;
                            Layer layer2 = inst.Document.Layers[layerIndex2];
                            if (layer2.IsVisible)
                            {

                                m_InstancedGeometry[defintion.Id].AddTransform(inst.InstanceXform);
                            }
                        }
                    }
                        // check for live geometry objects (these can be animated)
                    else if (UiManager.Configuration.LiveUpdate == 1 ||
                             (UiManager.Configuration.LiveUpdate == 0 && ProxyManager.m_LiveGeometryObjects.ContainsKey(rh.Id)))
                    {
                        // With LiveUpdate 1, every non-instance object is live; with 0, only
                        // objects listed in ProxyManager.m_LiveGeometryObjects are. A live object
                        // gets its own buffer and uses Guid.Empty as its parent material.
                        FastLoadObjMesh objMesh = new FastLoadObjMesh();
                        m_LiveGeometry.Add(rh.Id, objMesh);
                        LoadMeshFromRhinoObject(rh, objMesh, Guid.Empty, Transform.Identity);
                        if (objMesh.Overflow)
                        {
                            m_AbortLoad = true;
                        }
                        else
                        {
                            objMesh.PackBuffers();
                        }
                    }
                    else
                    {

                        // All remaining objects share the main scene buffer.
                        LoadMeshFromRhinoObject(rh, m_MainSceneGeometry, Guid.Empty, Transform.Identity);

                        if (m_MainSceneGeometry.Overflow)
                        {
                            m_AbortLoad = true;
                        }


                        // need to check that the loading was aborted by a user abort
                        if (m_AbortLoad)
                        {
                            // Only this branch ends the loop early. An overflow in an instance or
                            // live buffer is caught here at the next main-scene object, or else by
                            // ConnectMaterials.
                            m_LoadStage = 3;
                            m_ThreadFinished = true; // thread destroys itself so must call this after the thread has exited
                            return;

                        }
                    }
                }
                m_LoadStage = 3;
                this.ConnectMaterials();
            }
            catch (OutOfMemoryException)
            {
                // Out of memory gets a specific message, while other exceptions are shown through
                // UiManager; both paths still set stage 3 and mark the thread finished.
                ErrorString = "Out of memory (system RAM) - reduce the Max Number of Polygons in the plugin settings.";
                m_LoadStage = 3;
                m_ThreadFinished = true; // thread destroys itself so must call this after the thread has exited

                return;
            }       
            catch(Exception ex)
            {
                UiManager.DisplayException("ExtractSceneGeometry", ex);
                m_LoadStage = 3;
                m_ThreadFinished = true; // thread destroys itself so must call this after the thread has exited
                return;
            }
            m_ThreadFinished = true; // thread destroys itself so must call this after the thread has exited
        }


        /// <summary>
        /// Builds the node graph after meshing. It exits with nothing created after an abort. It
        /// also exits, setting an error message, when there is no geometry, no proxy and no ground
        /// plane.
        /// </summary>
        public void ConnectMaterials()
        {

            if (m_AbortLoad)
            {
                return;
            }

            if (m_HasGeometry == false && ProxyManager.m_Proxys.Count == 0 && !RhinoDoc.ActiveDoc.GroundPlane.Enabled)
            {
                
                ErrorString = "No scene geometry was visible to render";
                return;
            }
            // The main scene buffer is packed only here, whereas instanced and live buffers are
            // packed as soon as they are filled.
            m_MainSceneGeometry.PackBuffers();


            
            IntPtr groupNode = OctaneWrapper.CreateNode((int)NodeTypeEnum.NT_GEO_MESH_LIST);

            // The pin count reserves 2 pins, for the main scene and the ground plane, plus one per
            // definition, live object and proxy. Example: 3 definitions, 1 live object and 2
            // proxies give 8 pins.
            OctaneWrapper.SetInt3Param(groupNode, 0, new Int3(2 + m_InstancedGeometry.Count + m_LiveGeometry.Count + ProxyManager.m_Proxys.Count, 0, 0));

            IntPtr renderTargetNode = RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode;
            // The new mesh list replaces whatever was connected to the render target's mesh pin.
            OctaneWrapper.SetPinNodeByPinName(renderTargetNode, "mesh", groupNode);
            // Pins are used in order and the counter advances after each one, so the order of the
            // blocks below fixes every pin index. Without a ground plane, definitions start at pin
            // 1 instead of 2.
            int groupNodePinNumber = 0;

            m_MainSceneGeometry.ConnectMaterials(groupNode, groupNodePinNumber++);
            if (RhinoDoc.ActiveDoc.GroundPlane.Enabled)
            {
                double groundplaneAltitude = RhinoDoc.ActiveDoc.GroundPlane.Altitude;
                IntPtr groundPlane = OctaneWrapper.CreateGroundPlane(groundplaneAltitude * HostManager.m_UnitScale);
                OctaneWrapper.SetPinNodeByPinNumber(groupNode, groupNodePinNumber++, groundPlane);


                Guid materialId = RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId;
                // The ground plane's material is looked up by its instance id; when the lookup
                // does not give a render material, the ground plane's material pin is left unset.
                RenderMaterial rm = RenderContent.FromId(RhinoDoc.ActiveDoc, materialId) as RenderMaterial;
                if(rm!=null)
                {
                    // Octane materials build their own native node. Other render materials are
                    // simulated into a Rhino Material and converted, with native nodes created
                    // only when the converted node has none yet.
                    OctaneRenderMaterial octaneRenderMaterial = rm as OctaneRenderMaterial;
                    if (octaneRenderMaterial != null)
                    {
                        octaneRenderMaterial.CreateOctaneMaterial();
                        OctaneWrapper.SetPinNodeByPinName(groundPlane, "Ground Plane", octaneRenderMaterial.OctaneApiNode);
                    }
                    else // might be a default material
                    {
                        Material material = new Material();
                        rm.SimulateMaterial(ref material, true);
                        Node node = HostManager.ConvertMaterial(material);
                        if (node!=null)
                        {
                            if (node.m_OctaneApiNode == IntPtr.Zero)
                            {
                                node.CreateOctaneApiNodesForAllPins();
                            }
                            OctaneWrapper.SetPinNodeByPinName(groundPlane, "Ground Plane", node.m_OctaneApiNode);
                        }


                    }
                }

            }

            foreach (FastLoadObjMesh objMesh in m_InstancedGeometry.Values)
            {
                objMesh.ConnectMaterials(groupNode, groupNodePinNumber++);
            }
            // Old live pin indexes are cleared before new ones are recorded, so
            // m_LiveGeometryReferences maps each live object id to its pin in this mesh list.
            ProxyManager.ClearLiveGeometryIndexes();
            foreach (Guid guid in m_LiveGeometry.Keys)
            {
                FastLoadObjMesh objMesh = m_LiveGeometry[guid];
                objMesh.ConnectMaterials(groupNode, groupNodePinNumber);
                ProxyManager.m_LiveGeometryReferences[guid] = groupNodePinNumber;
                groupNodePinNumber++;

            }
            // Proxies are loaded last and take the pins from groupNodePinNumber onwards.
            ProxyManager.LoadAllProxies();
            ProxyManager.ConnectAllProxiesToGeometryGroup(groupNode, groupNodePinNumber);

        }





        /// <summary>
        /// Adds an object's render meshes to objMesh under its material id. It falls back to
        /// parentMaterialId when that id hashes to zero, as Guid.Empty does. Proxy objects are
        /// skipped, and render meshes are created first when the object has none and can be meshed.
        /// </summary>
        static private void LoadMeshFromRhinoObject(RhinoObject rhinoObject, FastLoadObjMesh objMesh, Guid parentMaterialId, Transform transform)
        { 
            if (ProxyManager.m_Proxys.ContainsKey(rhinoObject.Id))
            {
                // skip objects that are using proxys as these are loaded separately
                return;
            }

            Mesh[] meshes = null;

            Guid elementMaterialRenderContentId = GetObjectMaterial(rhinoObject);
            if (elementMaterialRenderContentId.GetHashCode() == 0)
            {
                elementMaterialRenderContentId = parentMaterialId;
            }
            bool canMesh = rhinoObject.IsMeshable(MeshType.Render);
            MeshingParameters mp = rhinoObject.GetRenderMeshParameters();
            rhinoObject.MeshCount(MeshType.Render, mp);
            if (rhinoObject.MeshCount(MeshType.Render, mp) == 0)
            {
                if (canMesh)
                {
                    rhinoObject.CreateMeshes(MeshType.Render, mp, false);
                }
            }

            // The active viewport's render primitives are used when the object supports them;
            // otherwise, or when the list is null, the object's render meshes are read.
            ViewportInfo vs = new ViewportInfo(RhinoDoc.ActiveDoc.Views.ActiveView.MainViewport);
            if (rhinoObject.SupportsRenderPrimitiveList(vs, false))
            {
                RenderPrimitiveList primitives = rhinoObject.GetRenderPrimitiveList(vs, false);
                if (primitives != null)
                {
                    meshes = primitives.ToMeshArray();
                }

            }
            if (meshes == null)
            {
                meshes = rhinoObject.GetMeshes(MeshType.Render);
            }

            // Every mesh is added with the same material id and transform.
            foreach (Mesh mesh in meshes)
            {
                objMesh.AddMesh(mesh, elementMaterialRenderContentId, transform);
            }
        }

        /// <summary>
        /// Refreshes one object after it changes. A proxy updates its live parameters if the object
        /// still exists, and the renderer is notified either way. A live object is re-meshed into
        /// its recorded pin; if the object is gone, its mesh node is deleted and its pin record
        /// removed. Ids that are neither proxy nor live are ignored.
        /// </summary>
        static public void UpdateLiveGeometry(Guid guid)
        {



            RhinoObject obj = RhinoDoc.ActiveDoc.Objects.Find(guid);

            if (ProxyManager.m_Proxys.ContainsKey(guid))
            {
                if (obj != null)
                {
                    ProxyManager.m_Proxys[guid].UpdateLiveParameters();
                }
                RenderManager.UpdateChangeManager(false);
            }
            else if (ProxyManager.m_LiveGeometryReferences.ContainsKey(guid))
            {
                IntPtr groupNode = IntPtr.Zero;
                // The mesh list is read back from the render target's mesh pin, so the stored pin
                // indexes refer to the list ConnectMaterials last built.
                groupNode = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode,
                                                               "mesh");
                if (groupNode != IntPtr.Zero)
                {
                    if (obj != null)
                    {
                        FastLoadObjMesh objMesh = new FastLoadObjMesh();

                        if (obj != null)
                        {

                            // The old mesh node is deleted before re-meshing; if the new buffer
                            // overflows, the pin is left without a reloaded mesh.
                            IntPtr oldObjectMesh = OctaneWrapper.GetPinNode(groupNode, ProxyManager.m_LiveGeometryReferences[guid]);
                            if (oldObjectMesh != IntPtr.Zero)
                            {
                                OctaneWrapper.DeleteNode(oldObjectMesh);
                            }
                            LoadMeshFromRhinoObject(obj, objMesh, Guid.Empty, Transform.Identity);
                            if (!objMesh.Overflow)
                            {
                                objMesh.PackBuffers();
                                // Reconnecting into the same pin index leaves every other pin of
                                // the mesh list where it was.
                                objMesh.ConnectMaterials(groupNode, ProxyManager.m_LiveGeometryReferences[obj.Id]);
                                RenderManager.UpdateChangeManager(false);
                            }
                        }
                    }
                    else
                    {
                        IntPtr oldObjectMesh = OctaneWrapper.GetPinNode(groupNode, ProxyManager.m_LiveGeometryReferences[guid]);
                        if (oldObjectMesh != IntPtr.Zero)
                        {
                            OctaneWrapper.DeleteNode(oldObjectMesh);
                            RenderManager.UpdateChangeManager(false);
                        }
                        ProxyManager.m_LiveGeometryReferences.Remove(guid);
                    }
                }
            }
        }

    }

}
