/*
 * Lets a Rhino render material carry an Octane node graph: a tree of Node objects that mirrors a
 * native Octane API node, saved as an XML string in the "octanenodes" field. CreateOctaneMaterial
 * builds the tree on first use, either from that field or as a new glossy material node. It then
 * creates the API nodes whenever the tree's pointer is zero. SaveNodesToField writes the tree
 * back, SimulateMaterial turns it into a plain Rhino Material for display, and the ConnectToMesh
 * methods link the API node into mesh pins. The static helpers walk every Octane material in the
 * active document to clear, rebuild, rebind or look up these trees.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using System.Runtime.InteropServices;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino.Render.Fields;
using Rhino;
using OctaneRenderForRhino.Properties;
using Rhino.Display;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Rhino identifies this render-content type by the class Guid, so the value has to stay fixed
    /// for documents that already hold these materials.
    /// </summary>
    [Guid("3C85082A-7B0E-4901-983D-C1F155360284")]
    public class OctaneRenderMaterial : RenderMaterial
    {
        private List<OctaneMaterialTreeControl> m_OctaneMaterialTreeList = new List<OctaneMaterialTreeControl>();
        /// <summary>
        /// Root of this material's node tree, shared with the static helpers in this class. Null
        /// until CreateOctaneMaterial, CreateNodesFromApiNodes or SetRenderMaterialForAMaterialNode
        /// assigns it; DeleteMaterialNode sets it back to null.
        /// </summary>
        internal Node m_MaterialNode;

        private bool m_IgnoreTreeRedraw = false;

        /// <summary>
        /// SaveNodesToField sets this to true just before it writes the field and back to false
        /// right after, so it reads true only while that write runs and only when no redraw was
        /// requested.
        /// </summary>
        public bool IgnoreTreeRedraw { get { return m_IgnoreTreeRedraw; } set { m_IgnoreTreeRedraw = value; } }

        /// <summary>
        /// Exposes the native handle of the root node, or IntPtr.Zero while the tree is not built
        /// yet.
        /// </summary>
        public IntPtr OctaneApiNode
        {
            get
            {
                if (m_MaterialNode != null)
                    return m_MaterialNode.m_OctaneApiNode;
                
                return IntPtr.Zero;
            }
        }

        public override string TypeName { get { return "Octane Material"; } }
        public override string TypeDescription { get { return "Octane Material"; } }

        public OctaneRenderMaterial()
        {
            // Removes the TextureSynthesis style from this content and adds no style.
            ModifyRenderContentStyles(Rhino.Render.RenderContentStyles.None, RenderContentStyles.TextureSynthesis);

            // IMPORTANT! Save nodes as fields so they are saved for undo redo...
            Fields.Add("octanenodes", "");
        }

        public override System.Drawing.Bitmap Icon(System.Drawing.Size size)
        {
            return Resources.NewOctaneLogo.ToBitmap();
        }

        protected override void OnAddUserInterfaceSections()
        {
            // Adds the single tree-control section, created expanded and visible.
            AddUserInterfaceSection( typeof(OctaneMaterialTreeControl), "Octane Material", true, true);
        }
        
        /// <summary>
        /// Looks up an image map of the given kind under node through Node.FindMap and wraps its
        /// string value as the texture file name. It returns null when no map is found, so callers
        /// fall back to plain colours or values.
        /// </summary>
        private Texture GetBitmapTexture(Node node, string textureType)
        {
            Texture tex = null;
                                       
            Node textureNode = Node.FindMap(node, textureType);
            if (textureNode != null)
            {
                tex = new Texture();
                tex.FileName = textureNode.m_NodeValueString;
                
                // The UVW scale is the inverse of the Octane scale node's values. For example, a
                // scale of (2, 4, 1) gives diagonal entries 0.5, 0.25 and 1.
                Node transformNode = textureNode.GetChildNode("transform");
                if (transformNode != null)
                {
                    Node scaleNode = transformNode.GetChildNode("scale");
                    if (scaleNode != null)
                    {
                        Transform scale = new Transform(1.0);
                        scale.M00 = 1f / scaleNode.m_NodeValueFloat4.x;
                        scale.M11 = 1f / scaleNode.m_NodeValueFloat4.y;
                        scale.M22 = 1f / scaleNode.m_NodeValueFloat4.z;
                        tex.ApplyUvwTransform = true;
                        tex.UvwTransform = scale;
                    }
                }
                                
                // Every texture this method returns uses Decal combine mode, whether or not it has
                // a transform.
                tex.TextureCombineMode = TextureCombineMode.Decal;
            }
            return tex;
        }

        
        public override void SimulateMaterial(ref Material simulatedMaterial, bool forDataOnly)
        {
            base.SimulateMaterial(ref simulatedMaterial, forDataOnly);

            // Ensures m_MaterialNode exists before its children are read; if the build fails, the
            // null check below leaves the base simulation untouched.
            CreateOctaneMaterial();
            
            if (m_MaterialNode != null)
            {
                switch (m_MaterialNode.m_OctaneApiNodeType)
                {
                    case OctaneNodeType.NODETYPE_MATERIAL_DIFFUSE:
                        {
                            Node diffuse = m_MaterialNode.GetChildNode("diffuse");
                            if (diffuse != null)
                            {
                                // An image map on the diffuse pin takes priority. A flat colour is
                                // used only when there is no map and the pin holds an RGB spectrum
                                // node.
                                Texture tex = GetBitmapTexture(diffuse, "diffuse");
                                if (tex != null)
                                {
                                        simulatedMaterial.SetBitmapTexture(tex);
                                }
                                else
                                {
                                    if (diffuse.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM)
                                    {
                                        Float4 gammaValue = Node.ConvertLinearToRgb(diffuse.m_NodeValueFloat4);

                                        Color4f dif = new Color4f(gammaValue.x, gammaValue.y, gammaValue.z, 1f);
                                        simulatedMaterial.DiffuseColor = dif.AsSystemColor();
                                    }
                                }
                            }
                            Node bump = m_MaterialNode.GetChildNode("bump");
                            if (bump != null)
                            {
                                Texture tex = GetBitmapTexture(bump, "bump");
                                if (tex != null)
                                {
                                    simulatedMaterial.SetBumpTexture(tex);
                                }
                            }

                            Node opacity = m_MaterialNode.GetChildNode("opacity");
                            if (opacity != null)
                            {
                                Texture tex = GetBitmapTexture(opacity, "opacity");
                                if (tex != null)
                                {
                                        simulatedMaterial.SetTransparencyTexture(tex);
                                }
                                else
                                {
                                    // For opacity, any node type other than RGB spectrum or float
                                    // texture is shown as half transparent. A float below 1 gives
                                    // transparency 1 minus the value, so 0.3 gives 0.7. A float of
                                    // 1 or more, or an RGB spectrum, leaves transparency
                                    // unchanged.
                                    if ((opacity.m_OctaneApiNodeType != OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM) && (opacity.m_OctaneApiNodeType != OctaneNodeType.NODETYPE_FLOATTEXTURE))
                                    {
                                        simulatedMaterial.Transparency = 0.5;
                                    }
                                    else if ((opacity.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE) && (opacity.m_NodeValueFloat4.x < 1.0))
                                    {
                                        simulatedMaterial.Reflectivity = 0;
                                        simulatedMaterial.Transparency = 1f - opacity.m_NodeValueFloat4.x;
                                    }
                                }
                            }
                        }
                        break;

                    case OctaneNodeType.NODETYPE_MATERIAL_GLOSSY:
                        {
                            Node diffuse = m_MaterialNode.GetChildNode("diffuse");
                            if (diffuse != null)
                            {
                                Texture tex = GetBitmapTexture(diffuse, "diffuse");
                                if (tex != null)
                                {
                                    simulatedMaterial.SetBitmapTexture(tex);
                                }
                                else
                                {
                                    if (diffuse.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM)
                                    {
                                        Float4 gammaValue = Node.ConvertLinearToRgb(diffuse.m_NodeValueFloat4);

                                        Color4f dif = new Color4f(gammaValue.x, gammaValue.y, gammaValue.z, 1f);
                                        simulatedMaterial.DiffuseColor = dif.AsSystemColor();
                                    }
                                }
                            }
                            Node bump = m_MaterialNode.GetChildNode("bump");
                            if (bump != null)
                            {
                                Texture tex = GetBitmapTexture(bump, "bump");
                                if (tex != null)
                                {
                                    simulatedMaterial.SetBumpTexture(tex);
                                }
                            }

                            Node specular = m_MaterialNode.GetChildNode("specular");
                            if (specular != null)
                            {
                                // An RGB spectrum sets the reflection colour and a float texture
                                // sets reflectivity. Other node types on this pin are ignored.
                                if(specular.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM)
                                {
                                    Float4 gammaValue = Node.ConvertLinearToRgb(specular.m_NodeValueFloat4);

                                    Color4f spec = new Color4f(gammaValue.x, gammaValue.y, gammaValue.z, 1f);
                                    simulatedMaterial.ReflectionColor  = spec.AsSystemColor();
                                }
                                if(specular.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE)
                                {

                                    simulatedMaterial.Reflectivity =  specular.m_NodeValueFloat4.x;
                                }
                            }
                            Node roghness = m_MaterialNode.GetChildNode("roughness");
                            
                            if (roghness != null)
                            {
                                if(roghness.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE)
                                {
                                    // Roughness maps to shine as (1 - roughness) * 255, so 0.25
                                    // gives 191.25. A roughness of exactly 0 is special-cased to
                                    // shine 0 rather than 255.
                                    if (roghness.m_NodeValueFloat4.x == 0)
                                    {
                                        simulatedMaterial.Shine = 0;
                                    }
                                    else
                                    {
                                        simulatedMaterial.Shine = (1.0 - roghness.m_NodeValueFloat4.x) * 255;
                                    }
                                }
                            }

                            Node opacity = m_MaterialNode.GetChildNode("opacity");
                            if (opacity != null)
                            {
                                Texture tex = GetBitmapTexture(opacity, "opacity");
                                if (tex != null)
                                {
                                    simulatedMaterial.SetTransparencyTexture(tex);
                                }
                                else
                                {
                                    if ((opacity.m_OctaneApiNodeType != OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM) && (opacity.m_OctaneApiNodeType != OctaneNodeType.NODETYPE_FLOATTEXTURE))
                                    {
                                        // Unlike the diffuse case, the glossy case also clears
                                        // reflectivity whenever it makes the material transparent.
                                        simulatedMaterial.Reflectivity = 0;
                                        simulatedMaterial.Transparency = 0.5;
                                    }
                                    else if ((opacity.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE) && (opacity.m_NodeValueFloat4.x < 1.0))
                                    {
                                        simulatedMaterial.Reflectivity = 0;
                                        simulatedMaterial.Transparency = 1f - opacity.m_NodeValueFloat4.x;
                                    }
                                }
                            }

                        }
                        break;

                    case OctaneNodeType.NODETYPE_MATERIAL_SPECULAR:
                        {
                            Node reflection = m_MaterialNode.GetChildNode("reflection");
                            if (reflection != null)
                            {
                                if(reflection.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM)
                                {
                                    Float4 gammaValue = Node.ConvertLinearToRgb(reflection.m_NodeValueFloat4);

                                    Color4f spec = new Color4f(gammaValue.x, gammaValue.y, gammaValue.z, 1f);
                                    simulatedMaterial.ReflectionColor = spec.AsSystemColor();
                                }
                                if(reflection.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE)
                                {
                                    simulatedMaterial.Reflectivity =  reflection.m_NodeValueFloat4.x;
                                }
                            }
                            Node roghness = m_MaterialNode.GetChildNode("roughness");
                            
                            if (roghness != null)
                            {
                                if(roghness.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE)
                                {
                                    if (roghness.m_NodeValueFloat4.x == 0)
                                    {
                                        simulatedMaterial.Shine = 0;
                                    }
                                    else
                                    {
                                        simulatedMaterial.Shine = (1.0 - roghness.m_NodeValueFloat4.x) * 255;
                                    }
                                }
                            }
                            // Specular materials are always shown at 0.8 transparency, whatever
                            // their pins hold.
                            simulatedMaterial.Transparency = 0.8;
                        }
                        break;

                    case OctaneNodeType.NODETYPE_MATERIAL_MIX:
                        {
                            // For a mix material the maps are searched from the mix node itself
                            // through Node.FindMap, not from named child pins. Each map that is
                            // found is applied independently.
                            Texture tex = GetBitmapTexture(m_MaterialNode, "diffuse");
                            if (tex != null)
                            {
                                simulatedMaterial.SetBitmapTexture(tex);
                            }
                            tex = GetBitmapTexture(m_MaterialNode, "bump");
                            if (tex != null)
                            {
                                simulatedMaterial.SetBumpTexture(tex);
                            }
                            tex = GetBitmapTexture(m_MaterialNode, "opacity");
                            if (tex != null)
                            {
                                simulatedMaterial.SetTransparencyTexture(tex);
                            }
                        }
                        break;
                }
            }
            
            return;
        }

        /// <summary>
        /// Wraps an existing native material node in a new tree, creates API nodes for all its
        /// pins, tags the tree with this material's Id and saves it to the field. The Id tag is
        /// what lets SaveNodesToField find this material again.
        /// </summary>
        public void CreateNodesFromApiNodes(IntPtr materialApiNode)
        {
            m_MaterialNode = Node.CreateNodesFromOctaneApiNodes(materialApiNode, this.Name, null);
            m_MaterialNode.CreateOctaneApiNodesForAllPins();
            m_MaterialNode.RenderMaterialGuid = Id;
            m_MaterialNode.IsOctaneRenderMaterial = true;
            SaveNodesToField(m_MaterialNode);
        }

        /// <summary>
        /// Makes sure both the tree and its native nodes exist before the tree control is filled,
        /// so the view always reflects live API nodes.
        /// </summary>
        public void FillTreeView(TreeView treeView)
        {
            if (m_MaterialNode == null)
            {
                this.CreateOctaneMaterial();
            }
            if (m_MaterialNode.m_OctaneApiNode == IntPtr.Zero)
            {
                m_MaterialNode.CreateOctaneApiNodesForAllPins();
            }
            
            m_MaterialNode.FillTreeView(treeView);
        }

        /// <summary>
        /// Copies the Rhino material name onto the root pin name and saves with a redraw, so
        /// IgnoreTreeRedraw is not raised during this write.
        /// </summary>
        public void RenameMaterial()
        {
            try
            {
                if (m_MaterialNode != null)
                {
                    m_MaterialNode.m_PinName = this.Name;
                    SaveNodesToField(m_MaterialNode, true);
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("RenameMaterial", e);
            }
        }

        /// <summary>
        /// The selected tree item's Tag holds the Node whose edit controls are built into the
        /// materials group box. Errors are shown through UiManager instead of propagating to the
        /// UI.
        /// </summary>
        public void CreateNodeEditControls(OctaneMaterialTreeControl octaneMaterialTreeControl)
        {
            try
            {
                if (m_MaterialNode != null)
                {
                    Node selectedNode = octaneMaterialTreeControl.treeView1.SelectedNode.Tag as Node;
                    if (selectedNode != null)
                    {
                        selectedNode.CreateNodeEditControls(octaneMaterialTreeControl.groupBoxMaterials);
                    }
                    else
                    {
                        MessageBox.Show("Internal Error - node is null in CreateNodeEditControls.");
                    }
                }
                else
                {
                    MessageBox.Show("Internal Error - no MaterialNode in CreateNodeEditControls.");
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("CreateNodeEditControls", e);
            }
        }

        
        /// <summary>
        /// Lazily builds the tree and its native nodes; calling it again once both exist does
        /// nothing. Exceptions are caught and displayed, so callers must check m_MaterialNode for
        /// null afterwards.
        /// </summary>
        public void CreateOctaneMaterial()
        {
            try
            {
                if (m_MaterialNode == null)
                {
                    StringField nodesField = Fields.GetField("octanenodes") as StringField;
                    if ((nodesField != null) && (nodesField.Value != ""))
                    {
                        Node tempMaterialNode = Node.LoadNodeTreeFromXmlString(nodesField.Value);
                        // The native pointer is read from the temporary tree loaded from XML
                        // before that tree is discarded. The kept tree is then rebuilt from the
                        // same pointer, named after this material and tagged with its Id. If the
                        // loaded tree has no native node, m_MaterialNode is not assigned here.
                        IntPtr tempMaterialApiNode = tempMaterialNode.m_OctaneApiNode;
                        if (tempMaterialApiNode != IntPtr.Zero)
                        {
                            tempMaterialNode.DeleteThisAndAllChildNodes();
                            m_MaterialNode = Node.CreateNodesFromOctaneApiNodes(tempMaterialApiNode, this.Name, null);
                            m_MaterialNode.m_PinName = this.Name;
                            m_MaterialNode.RenderMaterialGuid = Id;
                            m_MaterialNode.IsOctaneRenderMaterial = true;
                        }
                    }
                    else
                    {
                        // With no saved tree, a new glossy material is the default Octane material
                        // type.
                        IntPtr materialApiNode = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_MATERIAL_GLOSSY);

                        m_MaterialNode = Node.CreateNodesFromOctaneApiNodes(materialApiNode, this.Name, null);
                        m_MaterialNode.RenderMaterialGuid = Id;
                        m_MaterialNode.IsOctaneRenderMaterial = true;
                    }
                    // Writes the tree just built or rebuilt back to the field, so the field
                    // matches the current tree.
                    SaveNodesToField(m_MaterialNode);

                }
                // Also covers a tree that exists but lost its native nodes, which is why
                // ClearAllApiNodeReferences can be followed by a lazy rebuild here.
                if ((m_MaterialNode != null) && (m_MaterialNode.m_OctaneApiNode == IntPtr.Zero))
                {
                    m_MaterialNode.CreateOctaneApiNodesForAllPins();
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("SetupOctaneNodes", e);
            }
        }
        
        /// <summary>
        /// Pins are addressed by the root pin name, a space and this material's Id. A material
        /// named Glass, for example, uses "Glass " followed by its Id.
        /// ConnectThisMaterialToAllMeshes finds pins by that same Id suffix.
        /// </summary>
        public void ConnectToMesh(IntPtr objectMesh)
        {
            CreateOctaneMaterial();
            if (m_MaterialNode != null)
            {
				OctaneWrapper.SetPinNodeByPinName(objectMesh, m_MaterialNode.m_PinName + " " + Id.ToString(), m_MaterialNode.m_OctaneApiNode);
            }
        }
        
        /// <summary>
        /// Same as the other overload, but the caller chooses the mesh pin name.
        /// </summary>
        public void ConnectToMesh(IntPtr objectMesh, string pinName)
        {
            CreateOctaneMaterial();
            if (m_MaterialNode != null)
            {
                if(m_MaterialNode.m_OctaneApiNode == IntPtr.Zero)
                {
                    m_MaterialNode.CreateOctaneApiNodesForAllPins();
                }
                OctaneWrapper.SetPinNodeByPinName(objectMesh, pinName, m_MaterialNode.m_OctaneApiNode);
            }
        }

        /// <summary>
        /// Walks every Octane material in the active document and clears the native references held
        /// by its tree. The trees themselves stay, so later calls that find a zero pointer can
        /// recreate the native nodes.
        /// </summary>
        public static void ClearAllApiNodeReferences()
        {
            foreach (RenderMaterial renderMaterial in RhinoDoc.ActiveDoc.RenderMaterials)
            {
                OctaneRenderMaterial octaneRenderMaterial = renderMaterial as OctaneRenderMaterial;
                if (octaneRenderMaterial != null)
                {
                    if (octaneRenderMaterial.m_MaterialNode != null)
                    {
                        octaneRenderMaterial.m_MaterialNode.ClearAllOctaneApiNodeReferences();
                    }
                }
            }
        }

        /// <summary>
        /// Brings every Octane material in the active document to a state with both a tree and
        /// native nodes. A missing tree goes through CreateOctaneMaterial, which loads it from the
        /// field or creates a glossy default.
        /// </summary>
        public static void CreateAllOctaneMaterials()
        {
            foreach (RenderMaterial renderMaterial in RhinoDoc.ActiveDoc.RenderMaterials)
            {
                OctaneRenderMaterial octaneRenderMaterial = renderMaterial as OctaneRenderMaterial;
                if (octaneRenderMaterial != null)
                {
                    if (octaneRenderMaterial.m_MaterialNode != null)
                    {
                        if (octaneRenderMaterial.m_MaterialNode.m_OctaneApiNode == IntPtr.Zero)
                        {
                            octaneRenderMaterial.m_MaterialNode.CreateOctaneApiNodesForAllPins();
                        }
                    }
                    else
                    {
                        octaneRenderMaterial.CreateOctaneMaterial();
                    }
                }
            }
        }

        public static void DEPRICATED_DeleteOctaneApiNode(Guid renderMaterialId)
        {
        }

        /// <summary>
        /// The pointer is reset to zero even when DeleteNode throws, so the same handle is never
        /// passed to DeleteNode a second time.
        /// </summary>
        public void DeleteMaterialApiNode()
        {
            if ((m_MaterialNode != null) && (m_MaterialNode.m_OctaneApiNode != IntPtr.Zero))
            {
                try
                {
                    OctaneWrapper.DeleteNode(m_MaterialNode.m_OctaneApiNode);
                }
                catch (Exception e)
                {
                    UiManager.DisplayException("DeleteMaterialApiNode", e);
                }
                m_MaterialNode.m_OctaneApiNode = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Frees the native node and the whole tree. The next CreateOctaneMaterial call rebuilds
        /// the tree from the saved field, because the field itself is not cleared.
        /// </summary>
        public void DeleteMaterialNode()
        {
            DeleteMaterialApiNode();
            if (m_MaterialNode != null)
            {
                if (m_MaterialNode.m_OctaneApiNode != IntPtr.Zero)
                {
                    OctaneWrapper.DeleteNode(m_MaterialNode.m_OctaneApiNode);
                    m_MaterialNode.m_OctaneApiNode = IntPtr.Zero;
                }
                m_MaterialNode.DeleteThisAndAllChildNodes();
                m_MaterialNode = null;
            }
        }

        /// <summary>
        /// Order matters here. The new node takes the old node's material Id, then MaterialManager
        /// swaps references from the old native node to the new one while the old handle is still
        /// valid. Only after that is the old native node deleted and its pointer zeroed. Finally
        /// the new node becomes the root of the owning material.
        /// </summary>
        public static void ReplaceNode(Node oldNode, Node newNode)
        {
            newNode.RenderMaterialGuid = oldNode.RenderMaterialGuid;
            MaterialManager.ReplaceOctaneApiNode(oldNode.m_OctaneApiNode, newNode.m_OctaneApiNode);
            OctaneWrapper.DeleteNode(oldNode.m_OctaneApiNode);
            oldNode.m_OctaneApiNode = IntPtr.Zero;

            SetRenderMaterialForAMaterialNode(newNode, newNode.RenderMaterialGuid);
        }

        /// <summary>
        /// Tags the node and, if the Id resolves to an Octane material in the active document,
        /// makes the node that material's root. The octanenodes field is not written here;
        /// SaveNodesToField does that.
        /// </summary>
        public static void SetRenderMaterialForAMaterialNode(Node newMaterialNode, Guid materialId)
        {
            newMaterialNode.RenderMaterialGuid = materialId;
            newMaterialNode.IsOctaneRenderMaterial = true;

            OctaneRenderMaterial octaneRenderMaterial = RenderContent.FromId(RhinoDoc.ActiveDoc, newMaterialNode.RenderMaterialGuid) as OctaneRenderMaterial;
            if (octaneRenderMaterial != null)
            {
                octaneRenderMaterial.m_MaterialNode = newMaterialNode;
            }
        }

        /// <summary>
        /// Serializes the whole tree and stores it in the field of the material whose Id matches
        /// node.RenderMaterialGuid in the active document. If no Octane material has that Id, the
        /// serialized string is discarded. By default the write runs with IgnoreTreeRedraw raised.
        /// </summary>
        public static void SaveNodesToField(Node node, bool redrawTreeControl = false)
        {
            string doc = node.SaveNodeTreeToXmlString();

            OctaneRenderMaterial octaneRenderMaterial = RenderContent.FromId(RhinoDoc.ActiveDoc, node.RenderMaterialGuid) as OctaneRenderMaterial;

            if (octaneRenderMaterial != null)
            {
                if (!redrawTreeControl)
                {
                    octaneRenderMaterial.IgnoreTreeRedraw = true;
                }
                octaneRenderMaterial.Fields.Set("octanenodes", doc);
                octaneRenderMaterial.IgnoreTreeRedraw = false;
            }
        }

        /// <summary>
        /// Only the diffuse slot is answered, with the file name of a diffuse image map if there is
        /// one. Every other slot, a missing tree or a missing map gives an empty string.
        /// </summary>
        public override string TextureChildSlotName(RenderMaterial.StandardChildSlots slot)
        {
           	if (slot == RenderMaterial.StandardChildSlots.Diffuse && m_MaterialNode != null)
			{
                Node diffuseNode = m_MaterialNode.GetChildNode("diffuse");
                if (diffuseNode != null)
                {
                    Texture tex = GetBitmapTexture(diffuseNode, "diffuse");
                    if (tex != null)
                    {
                        return tex.FileName;
                    }
                }
			}

			return "";
        }
       
        /// <summary>
        /// Matches by exact, case-sensitive name and returns the first match in document order, so
        /// duplicate names resolve to the earlier material. Returns null when none matches.
        /// </summary>
        public static OctaneRenderMaterial FindOctaneRenderMaterialByName(string name)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            foreach (RenderMaterial renderMaterial in doc.RenderMaterials)
            {
                OctaneRenderMaterial octMat = renderMaterial as OctaneRenderMaterial;
                if(octMat != null)
                {
                    if(octMat.Name == name)
                    {
                        return octMat;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Points every mesh pin named "Name Id" after this material at this material's API
        /// node. Only the last node replaced is remembered, and it is deleted once all meshes are
        /// done.
        /// </summary>
        public void ConnectThisMaterialToAllMeshes()
        {
            IntPtr oldMaterialNode = IntPtr.Zero;
            
			// The search starts at the current render target's "mesh" pin and continues only when
			// that pin holds a mesh-list node.
			if ((RenderManager.GetCurrentRenderTargetNode() != null) && (RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero))
			{
				IntPtr octaneScene = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");

				if ((octaneScene != IntPtr.Zero) && (OctaneWrapper.GetNodeType(octaneScene) == (int)NodeTypeEnum.NT_GEO_MESH_LIST))
				{
					IntPtr combinedMesh = octaneScene;

					int numObjects = OctaneWrapper.GetPinCount(combinedMesh);
					if (combinedMesh != IntPtr.Zero)
					{
						for (int i = 0; i < numObjects; i++)
						{
							// Each pin of the mesh list is an object mesh, and each pin of an
							// object mesh is a material slot.
							IntPtr objectMesh = OctaneWrapper.GetPinNode(combinedMesh, i);
							if (objectMesh != IntPtr.Zero)
							{
                                int numMatNodes = OctaneWrapper.GetPinCount(objectMesh);

                                for (int j = 0; j < numMatNodes; j++)
                                {
                                    string pinName = OctaneWrapper.GetPinName(objectMesh, j);
                                    // Matching uses only the " Id" suffix, so pins are relinked
                                    // even if the material was renamed after the pin was created.
                                    if (pinName.EndsWith(" " + this.Id.ToString()))
                                    {
                                        IntPtr objectMatNode = OctaneWrapper.GetPinNode(objectMesh, j);
                                        if (objectMatNode != IntPtr.Zero && objectMatNode != m_MaterialNode.m_OctaneApiNode)
                                        {
                                            // The old node is not deleted inside the loop, because
                                            // other pins may still reference it until they have
                                            // been relinked. A pin already on this material's node
                                            // keeps it.
                                            oldMaterialNode = objectMatNode;
                                        }

                                        // Every matching pin is pointed at this material's node,
                                        // including pins already on it. The change manager is
                                        // updated after each relink.
                                        OctaneWrapper.SetPinNodeByPinNumber(objectMesh, j, m_MaterialNode.m_OctaneApiNode);
                                        RenderManager.UpdateChangeManager(false);

                                    }

                                }
							}
						}
					} // dotimes for Objects
				}
			}
            if(oldMaterialNode != IntPtr.Zero)
            {
                OctaneWrapper.DeleteNode(oldMaterialNode);
            }
        }

    }
}
