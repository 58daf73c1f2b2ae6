/*
 * Static helpers that keep the plugin's material nodes, held in the inherited m_Materials
 * dictionary, in step with the Octane node graph attached to the current render target. Replacing
 * a node swaps its dictionary entry, then walks the render target's "mesh" pin to reconnect each
 * material pin from the old native node to the new one. That pin holds either one mesh or a mesh
 * list one level deep. The menu commands act on the material tree view: copy and paste go through
 * the Node clipboard, and the ORBX import builds a new node tree from a file, wires it in through
 * the same walk and saves it back to the material. The tree view and edit group box live in static
 * fields, so the controls passed by the most recent caller are the ones later commands use.
 */
using System;
using System.Windows.Forms;
using Rhino.DocObjects;
using Rhino.Render;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class MaterialManager : MaterialElementManager
    {
        /// <summary>
        /// The leading backslash in each folder constant lets it be appended straight onto a
        /// special folder path by string concatenation.
        /// </summary>
        public const System.Environment.SpecialFolder materialsPath = System.Environment.SpecialFolder.LocalApplicationData;
        public const string materialsFolder = @"\OctaneRender for Rhinoceros\Materials";

        public const string materialFileExtension = ".xml";

        public const string favouritesFolder = @"\OctaneRender for Rhinoceros\Favourites";

        /// <summary>
        /// Shared by all calls and overwritten by SetTreeView, MenuCommand_Copy and
        /// MenuCommand_Paste, so each one replaces whatever the previous caller stored.
        /// </summary>
        static private TreeView m_TreeView = null;
        static private GroupBox m_NodeEditGroupBox = null;


        /// <summary>
        /// Reads the node's own flag and does not consult the dictionary, so a node need not be
        /// registered to count as a material.
        /// </summary>
        static public bool NodeIsAMaterial(Node node)
        {
            return node.IsOctaneRenderMaterial;
        }

        /// <summary>
        /// Delegates entirely to the inherited CreateMaterialDictionay.
        /// </summary>
        static public void ClearAllMaterials()
        {
            CreateMaterialDictionay();
        }


        /// <summary>
        /// Finds the entry by reference equality rather than by name, so only the exact stored
        /// instance matches. Only the first matching key is updated: the new node gets an
        /// ElementIndex built from that key, and the native graph is rewired through the pointer
        /// overload of ReplaceOctaneApiNode.
        /// </summary>
        static public void ReplaceNode(Node oldNode, Node newNode)
        {
            foreach (string str in m_Materials.Keys)
            {
                if (m_Materials[str] == oldNode)
                {
                    m_Materials[str] = newNode;
                    m_Materials[str].m_ElementIndex = new ElementIndex(str);
                    ReplaceOctaneApiNode(oldNode.m_OctaneApiNode, newNode.m_OctaneApiNode);

                    // Returning right after the write also means the key enumeration is never
                    // resumed on a dictionary that has just been written to.
                    return;
                }

            }
            // Reached only when no entry held oldNode, in which case nothing is replaced.
            Rhino.UI.Dialogs.ShowMessageBox("Internal Error - node not found in ReplaceNode.", "Error");
        }

        /// <summary>
        /// Linear scan comparing m_PinName exactly and case-sensitively. It returns the first hit
        /// and null when no material has that name; with duplicate pin names, dictionary order
        /// decides which node is returned.
        /// </summary>
        static public Node FindMaterialNode(string materialName)
        {
            foreach (Node node in m_Materials.Values)
            {
                if (node.m_PinName == materialName)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when there is no render target, when the target has no native node, or when
        /// its "mesh" pin is empty. Otherwise every material pin pointing at oldOctaneApiNode is
        /// repointed, not just the first, and the old native node is not deleted. For example, a
        /// mesh list with two meshes of three pins each gives six pin checks; if two of them match,
        /// two pins change and the change manager is notified twice.
        /// </summary>
        static public void ReplaceOctaneApiNode(IntPtr oldOctaneApiNode, IntPtr newOctaneApiNode)
        {
            // replace the OctaneApiNode elements in the tree connected to the render target with new ones.

            // first get the node connected to the render target on the pin "mesh"

            if (RenderManager.GetCurrentRenderTargetNode() != null)
            {

                if (RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero)
                {
                    IntPtr meshPinNode = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode,
                                                                        "mesh");
                    if (meshPinNode != IntPtr.Zero)
                    {
                        // Children of a mesh list are treated as meshes whose pins hold materials;
                        // no deeper nesting is searched.
                        if (OctaneWrapper.GetNodeType(meshPinNode) == (int)(NodeTypeEnum.NT_GEO_MESH_LIST))
                        // the mesh pin may be connected to a mesh list.  If so we need to go one level down.
                        {
                            IntPtr meshListApiNode = meshPinNode;
                            if (meshListApiNode != IntPtr.Zero)
                            {
                                int numMeshes = OctaneWrapper.GetPinCount(meshListApiNode);
                                for (int meshNumber = 0; meshNumber < numMeshes; meshNumber++)
                                {
                                    IntPtr meshApiNode = OctaneWrapper.GetPinNode(meshListApiNode, meshNumber);
                                    if (meshApiNode != IntPtr.Zero)
                                    {
                                        int numPins = OctaneWrapper.GetPinCount(meshApiNode);
                                        for (int pinNumber = 0; pinNumber < numPins; pinNumber++)
                                        {
                                            IntPtr materialApiNode = OctaneWrapper.GetPinNode(meshApiNode, pinNumber);
                                            // Equals on IntPtr compares addresses, so only the
                                            // exact native node instance matches.
                                            if (materialApiNode.Equals(oldOctaneApiNode))
                                            {
                                                OctaneWrapper.SetPinNodeByPinNumber(meshApiNode, pinNumber, newOctaneApiNode);
                                                // Each replacement is reported as soon as it is
                                                // made, not once after the loop.
                                                RenderManager.UpdateChangeManager(false);
                                            }

                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // A single mesh node: its own pins are scanned directly for the old
                            // node.
                            IntPtr meshApiNode = meshPinNode;
                            if (meshApiNode != IntPtr.Zero)
                            {
                                int numPins = OctaneWrapper.GetPinCount(meshApiNode);
                                for (int pinNumber = 0; pinNumber < numPins; pinNumber++)
                                {
                                    if (OctaneWrapper.GetPinNode(meshApiNode, pinNumber).Equals(oldOctaneApiNode))
                                    {
                                        OctaneWrapper.SetPinNodeByPinNumber(meshApiNode, pinNumber, newOctaneApiNode);
                                        RenderManager.UpdateChangeManager(false);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Works like the pointer overload, but matches pins by the id's string form at the end of
        /// their name.
        /// The node that held the matched pin is deleted before the new node is connected in its
        /// place.
        /// </summary>
        static public void ReplaceOctaneApiNode(Guid materialId, IntPtr newOctaneApiNode)
        {
            // The default Guid format is lower-case hex with hyphens, which is the form the pin
            // names end with.
            string str = materialId.ToString();

            if (RenderManager.GetCurrentRenderTargetNode() != null)
            {

                if (RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero)
                {
                    IntPtr meshPinNode = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                    if (meshPinNode != IntPtr.Zero)
                    {
                        if (OctaneWrapper.GetNodeType(meshPinNode) == (int)(NodeTypeEnum.NT_GEO_MESH_LIST))
                        // the mesh pin may be connected to a mesh list.  If so we need to go one level down.
                        {
                            IntPtr meshListApiNode = meshPinNode;
                            if (meshListApiNode != IntPtr.Zero)
                            {
                                int numMeshes = OctaneWrapper.GetPinCount(meshListApiNode);
                                for (int meshNumber = 0; meshNumber < numMeshes; meshNumber++)
                                {
                                    IntPtr meshApiNode = OctaneWrapper.GetPinNode(meshListApiNode, meshNumber);
                                    if (meshApiNode != IntPtr.Zero)
                                    {
                                        int numPins = OctaneWrapper.GetPinCount(meshApiNode);
                                        for (int pinNumber = 0; pinNumber < numPins; pinNumber++)
                                        {
                                            // Mesh pins are named "Name Id", with the id in the
                                            // default Guid.ToString() format.
                                            string attribName = OctaneWrapper.GetPinName(meshApiNode, pinNumber);
                                            // Requiring a space before the id means the id must
                                            // form the whole last word of the pin name.
                                            if (attribName.EndsWith(" " + str))
                                            {
                                                IntPtr materialNode = OctaneWrapper.GetPinNode(meshApiNode, pinNumber);
                                                if (materialNode != IntPtr.Zero)
                                                {
                                                    // An empty pin skips the delete and simply receives
                                                    // the new node.
                                                    OctaneWrapper.DeleteNode(materialNode);
                                                }
                                                OctaneWrapper.SetPinNodeByPinNumber(meshApiNode, pinNumber, newOctaneApiNode);
                                                RenderManager.UpdateChangeManager(false);
                                            }

                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            IntPtr meshApiNode = meshPinNode;
                            if (meshApiNode != IntPtr.Zero)
                            {
                                int numPins = OctaneWrapper.GetPinCount(meshApiNode);
                                for (int pinNumber = 0; pinNumber < numPins; pinNumber++)
                                {
                                    string attribName = OctaneWrapper.GetPinName(meshApiNode, pinNumber);
                                    // Same name-suffix match as the mesh-list branch, applied to a
                                    // single mesh's pins.
                                    if (attribName.EndsWith(" " + str))
                                    {
                                        IntPtr materialApiNode = OctaneWrapper.GetPinNode(meshApiNode, pinNumber);
                                        if (materialApiNode != IntPtr.Zero)
                                        {
                                            OctaneWrapper.DeleteNode(materialApiNode);
                                        }
                                        OctaneWrapper.SetPinNodeByPinNumber(meshApiNode, pinNumber, newOctaneApiNode);
                                        RenderManager.UpdateChangeManager(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks every registered material node to drop its native pointers; the dictionary entries
        /// themselves stay in place.
        /// </summary>
        static public void ClearAllOctaneApiNodeReferences()
        {
            foreach (Node n in m_Materials.Values)
            {
                n.ClearAllOctaneApiNodeReferences();
            }
        }

        /// <summary>
        /// Stores the controls that later paste operations refresh.
        /// </summary>
        static public void SetTreeView(TreeView treeView, GroupBox groupBox)
        {
            m_TreeView = treeView;
            m_NodeEditGroupBox = groupBox;
        }

        /// <summary>
        /// Only shows a warning; the tree view, id and sender are not used.
        /// </summary>
        static public void MenuCommand_LoadFromLiveDB(TreeView treeView, Guid materialId, object sender)
        {
            Rhino.UI.Dialogs.ShowMessageBox("The LiveDb is not available in the demo version of the plugin", "Warning");
        }

        /// <summary>
        /// Precondition: the tree has a selected node. Its Tag is cast with as, so a tag that is
        /// not a Node puts null on the clipboard.
        /// </summary>
        static public void MenuCommand_Copy(TreeView treeView)
        {
            m_TreeView = treeView;
            Node myNode = m_TreeView.SelectedNode.Tag as Node;
            Node.SetClipboardNode(myNode);
        }

        /// <summary>
        /// Pastes into the selected node in place, then refreshes its tree icon from
        /// OctaneWrapper.m_NodeIcon. The icon is left unchanged when the node type has no entry
        /// there.
        /// </summary>
        static public void MenuCommand_Paste(TreeView treeView, GroupBox nodeEditGroupBox)
        {
            m_TreeView = treeView;
            m_NodeEditGroupBox = nodeEditGroupBox;
            Node myNode = m_TreeView.SelectedNode.Tag as Node;
            myNode.PasteFromClipboard();
            if (OctaneWrapper.m_NodeIcon.ContainsKey(myNode.m_OctaneApiNodeType))
            {
                myNode.m_TreeNode.ImageIndex = OctaneWrapper.m_NodeIcon[myNode.m_OctaneApiNodeType];
                myNode.m_TreeNode.SelectedImageIndex = OctaneWrapper.m_NodeIcon[myNode.m_OctaneApiNodeType];
            }
            // Clearing first leaves the group box holding only the pasted node's controls.
            Node.ClearNodeEditControls(m_NodeEditGroupBox);
            myNode.CreateNodeEditControls(m_NodeEditGroupBox);
            myNode.SetChangedFlag();

        }



        static public void DeleteAllNonOctaneMaterials()
        {
            return;
        }

        /// <summary>
        /// Imports an ORBX file into the material shown in treeView, treating the first root tree
        /// node as the material being replaced. A cancelled dialog leaves FileName empty, and
        /// nothing else happens.
        /// </summary>
        static public void MenuCommand_LoadMaterialFromORBX(TreeView treeView, Guid materialId, object sender, bool fromLocalDb)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "ORBX|*.orbx";
            openFileDialog.Title = "Import Material from ORBX";
            if (fromLocalDb)
            {
                Environment.SpecialFolder localDb = Environment.SpecialFolder.ApplicationData;
                string path = Environment.GetFolderPath(localDb);
                // Browsing starts in the roaming application data folder under
                // OctaneRender\localDb.
                path += "\\OctaneRender\\localDb";
                openFileDialog.InitialDirectory = path;
            }
            openFileDialog.ShowDialog();
            if (openFileDialog.FileName != "")
            {
                // A zero result means the file did not yield exactly one connected material group,
                // as the error message below reports.
                IntPtr groupNode = OctaneWrapper.LoadMaterialFromOCS(openFileDialog.FileName);
                if (groupNode != IntPtr.Zero)
                {
                    Node rootNode = treeView.Nodes[0].Tag as Node;
                    // The old native node and pin name are captured before the tree is rebuilt,
                    // because the replacement call needs the old pointer to find the pins it must
                    // repoint.
                    IntPtr oldMaterialApiNode = rootNode.m_OctaneApiNode;
                    string pinName = rootNode.m_PinName;
                    Node newMaterialNode = null;
                    // Proxy materials are swapped in the proxy's own list by pin name. Other
                    // materials are instead attached to the Rhino render material identified by
                    // materialId.
                    if (ProxyManager.ElementIsAProxy())
                    {
                        ProxyManager.DeleteMaterialNode(pinName);
                        newMaterialNode = Node.CreateNodesFromOctaneApiNodes(groupNode, pinName, null);
                        ProxyManager.AppendMaterialNode(newMaterialNode, pinName);
                        // Native nodes are created for the whole new tree before rewiring, so the
                        // mesh pins receive a non-zero pointer.
                        newMaterialNode.CreateOctaneApiNodesForAllPins();
                        ReplaceOctaneApiNode(oldMaterialApiNode, newMaterialNode.m_OctaneApiNode);
                    }
                    else
                    {
                        newMaterialNode = Node.CreateNodesFromOctaneApiNodes(groupNode, pinName, null);
                        newMaterialNode.CreateOctaneApiNodesForAllPins();
                        ReplaceOctaneApiNode(oldMaterialApiNode, newMaterialNode.m_OctaneApiNode);
                        OctaneRenderMaterial.SetRenderMaterialForAMaterialNode(newMaterialNode, materialId);
                    }

                    // Scene units are refreshed from the active document's model unit system
                    // before the new tree's texture scale is adjusted.
                    HostManager.SetSceneUnits(Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem);
                    newMaterialNode.AdjustTextureScale();
                    newMaterialNode.FillTreeView(treeView);
                    RenderManager.UpdateChangeManager(false);
                    // Saving comes last, so the stored nodes include the adjusted texture scale.
                    OctaneRenderMaterial.SaveNodesToField(newMaterialNode, false);

                }
                else
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error loading OCS/ORBX.  Either zero, or multiple disconnected material nodes were found.", "Error");
                }
            }
            openFileDialog.Dispose();
        }


        /// <summary>
        /// Only shows an error box; no file is written.
        /// </summary>
        static public void MenuCommand_ExportMaterialToORBX(TreeView treeView, Guid materialId, object sender)
        {

            Rhino.UI.Dialogs.ShowMessageBox("Export to ORBX is not available in the demo version of the plugin", "Error");
        }




    }
}
