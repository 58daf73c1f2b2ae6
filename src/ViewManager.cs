/*
 * Keeps render target node trees for Rhino views in the inherited m_Views dictionary, keyed by
 * view index, plus one default render target for views that have none of their own. The default
 * has a null element index. These trees are loaded from and saved to XML files under the local
 * application data folder. When no default file can be read, a built-in Octane graph with a direct
 * light environment is created. The menu handlers act on the root of the single tree view given to
 * SetTreeView. Those that replace the render target first store the current "mesh" pin node, make
 * the new target current, rebuild the tree, reattach the mesh, and only then delete the old
 * target. All state is static, so SetTreeView must run before any menu command or RecreateTree.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Static-only manager; the m_Views dictionary it reads and writes comes from
    /// ViewElementManager and is shared with it.
    /// </summary>
    public class ViewManager : ViewElementManager
    {
        public const Environment.SpecialFolder viewsPath = Environment.SpecialFolder.LocalApplicationData;
        /// <summary>
        /// Begins with a backslash so that appending it to the folder path from
        /// Environment.GetFolderPath gives a valid subfolder path.
        /// </summary>
        public const string viewsFolder = "\\OctaneRender for Rhinoceros\\Views";
        /// <summary>
        /// Extension added to a cleansed pin name when a default render target file name is built.
        /// </summary>
        public const string viewFileExtension = ".xml";

        /// <summary>
        /// Recreates the view dictionary and drops the cached default, so the next
        /// GetDefaultSceneRenderTargetNode call loads or builds a fresh one.
        /// </summary>
        public static void ClearAllViews()
        {
            CreateViewDictionay();

            m_DefaultRenderTargetNode = null;
        }

        /// <summary>
        /// Looks a view up by the element index's m_ViewIndex. It returns null for a null index or
        /// an unknown key. Because the default render target carries a null index, callers can use
        /// a null result to tell that the tree root is not a view-specific render target.
        /// </summary>
        public static Node GetViewNode(ElementIndex elementId)
        {
            if(elementId == null)
            {
                return null;
            }

            if(m_Views.ContainsKey(elementId.m_ViewIndex))
            {
                return m_Views[elementId.m_ViewIndex];
            }

            return null;
        }

        /// <summary>
        /// Tries three sources in order: the cached node, then the default rendertarget file, then
        /// a graph built in code. The first one that yields a node is cached in
        /// m_DefaultRenderTargetNode and returned.
        /// </summary>
        public static Node GetDefaultSceneRenderTargetNode()
        {
            if (m_DefaultRenderTargetNode != null)
            {
                return m_DefaultRenderTargetNode;
            }

            if (Node.DefaultFileExists("rendertarget") == true)
            {
                // A null view name and null id make LoadNodesFromViewFile read the default file.
                // It also stores the result in m_DefaultRenderTargetNode and makes it the current
                // render target.
                m_DefaultRenderTargetNode = LoadNodesFromViewFile(null, null);

                if (m_DefaultRenderTargetNode != null)
                {
                    // A null element index is what marks this node as the default render target
                    // rather than a view's.
                    m_DefaultRenderTargetNode.m_ElementIndex = null;
                    return m_DefaultRenderTargetNode;
                }
            }

            // Reached when there is no default file or it could not be read, so the default is
            // built from a fresh Octane graph.
            IntPtr apiNode = ViewManager.CreateDefaultRendertargetApiNode();

            m_DefaultRenderTargetNode = Node.CreateNodesFromOctaneApiNodes(apiNode, "default rendertarget", null);
            m_DefaultRenderTargetNode.m_ElementIndex = null;

            if (m_DefaultRenderTargetNode == null)
            {
                MessageBox.Show("Exception in GetDefaultSceneRenderTargetNode - no rendertarget found");
            }

            return m_DefaultRenderTargetNode;
        }

        /// <summary>
        /// A node counts as a view if it is any value in m_Views or the default render target.
        /// ContainsValue scans every entry.
        /// </summary>
        public static bool NodeIsAView(Node node)
        {
            if (m_Views.ContainsValue(node) == true)
            {
                return true;
            }

            if (node == m_DefaultRenderTargetNode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// If a default render target with an Octane node already exists, its node is returned and
        /// nothing new is created. Otherwise it builds a render target whose environment is a new
        /// direct light node. It then sets the camera fov to 50, the near clip depth to 0.0001, hot
        /// pixel removal to 0 and the kernel ray epsilon to 0.001. Scalar pins are written as a
        /// Float4 with the value in the first component.
        /// </summary>
        public static IntPtr CreateDefaultRendertargetApiNode()
        {
            if (m_DefaultRenderTargetNode != null && m_DefaultRenderTargetNode.m_OctaneApiNode != IntPtr.Zero)
            {
                return m_DefaultRenderTargetNode.m_OctaneApiNode;
            }

            IntPtr apiNodeRendertarget = OctaneWrapper.CreateNode(OctaneApiNodeType.RENDERTARGET_NODE);
            IntPtr apiNodeDireclight = OctaneWrapper.CreateNode(OctaneApiNodeType.DIRECTLIGHT_NODE);
            // The direct light's "model" pin node is fetched by name and given the integer triple
            // (1, 0, 0).
            IntPtr apiNodeModel = OctaneWrapper.GetPinNodeByName(apiNodeDireclight, "model");
            OctaneWrapper.SetInt3Param(apiNodeModel, 0, new Int3(1, 0, 0));
            OctaneWrapper.SetPinNodeByPinName(apiNodeRendertarget, "environment", apiNodeDireclight);

            // The camera, imager and kernel pin nodes are read from the new render target rather
            // than created here, and their own pins are then set by name.
            IntPtr cameraApiNode = OctaneWrapper.GetPinNodeByName(apiNodeRendertarget, "camera");

            IntPtr fovApiNode = OctaneWrapper.GetPinNodeByName(cameraApiNode, "fov");
            OctaneWrapper.SetFloat4Param(fovApiNode, 0, new Float4(50, 0, 0, 0));

            IntPtr nearClipDepthApiNode = OctaneWrapper.GetPinNodeByName(cameraApiNode, "nearClipDepth");
            OctaneWrapper.SetFloat4Param(nearClipDepthApiNode, 0, new Float4(0.0001f, 0, 0, 0));

            IntPtr imagerApiNode = OctaneWrapper.GetPinNodeByName(apiNodeRendertarget, "imager");
            IntPtr hotPixApiNode = OctaneWrapper.GetPinNodeByName(imagerApiNode, "hotpixel_removal");
            OctaneWrapper.SetFloat4Param(hotPixApiNode, 0, new Float4(0.0f, 0, 0, 0));

            IntPtr kernelApiNode = OctaneWrapper.GetPinNodeByName(apiNodeRendertarget, "kernel");
            IntPtr rayepsilonApiNode = OctaneWrapper.GetPinNodeByName(kernelApiNode, "rayepsilon");
            OctaneWrapper.SetFloat4Param(rayepsilonApiNode, 0, new Float4(0.001f, 0, 0, 0));

            return apiNodeRendertarget;
        }

        /// <summary>
        /// Linear search of all views by pin name, returning whichever match the dictionary
        /// enumerates first, or null.
        /// </summary>
        static Node FindViewNode(string viewName)
        {
            foreach (Node node in ViewElementManager.m_Views.Values)
            {
                if(node.m_PinName == viewName)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Only a top-level node (no parent) that is a view or the default render target can be
        /// exported. Any other node gets a message box and nothing is written.
        /// </summary>
        public static void Export(Node node)
        {
            if (node.m_Parent != null || NodeIsAView(node) == false)
            {
                MessageBox.Show("Cannot save nodes - node is not a view or the default rendertarget.");
                return;
            }
            
            string viewsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            viewsFolderPath += viewsFolder;

            // The views folder is created first so the dialog can open in it.
            if (!System.IO.Directory.Exists(viewsFolderPath))
            {
                System.IO.Directory.CreateDirectory(viewsFolderPath);
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Xml File|*.xml";            
            saveFileDialog.Title = "Export View";
            saveFileDialog.InitialDirectory = viewsFolderPath;

            // The dialog result is not checked; a cancelled dialog leaves FileName empty, and the
            // test below then skips the save.
            saveFileDialog.ShowDialog(Rhino.RhinoApp.MainWindow());

            if (saveFileDialog.FileName != "")
            {
                node.SaveNodeTreeToXmlFile(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Stores the node under viewElementId.m_ViewIndex, replacing any entry with that index,
        /// and copies the id onto the node. viewElementId must not be null.
        /// </summary>
        public static void AppendViewNode(Node newViewNode, ElementIndex viewElementId)
        {
            ViewElementManager.m_Views[viewElementId.m_ViewIndex] = newViewNode;
            ViewElementManager.m_Views[viewElementId.m_ViewIndex].m_ElementIndex = viewElementId;
        }

        /// <summary>
        /// A null viewName targets the default render target, and a null fileName reads the default
        /// rendertarget.xml. It finds the old node, reads the file, removes the old holder,
        /// rebuilds the tree from its Octane node, then registers it. For example, importing a file
        /// for view "Top" removes the old "Top" entry and stores the new tree, named "Top", under
        /// viewId's view index. Returns null if the file cannot be read or an exception occurs.
        /// </summary>
        public static Node LoadNodesFromViewFile(string viewName, ElementIndex viewId, string fileName = null)
        {
	        try
	        {
                Node oldNode = null;
                if (viewName != null)
                {
                    // Looked up before the new tree exists, so only the previous holder of this
                    // name is found.
                    oldNode = FindViewNode(viewName);
                }

                string viewFileName = "";

                if (fileName != null)
                {
                    viewFileName = fileName;
                }
                else
                {
                    string defaultFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    defaultFilePath += "\\OctaneRender for Rhinoceros \\Defaults";

                    viewFileName = defaultFilePath + "\\rendertarget.xml";
                }

		        // A null result returns at once, before anything has been removed.
		        Node renderTarget = Node.LoadNodeTreeFromXmlFile(viewFileName);
                if(renderTarget == null)
                {
                    return null;
                }

                // The previous holder of this view, or the previous default rendertarget, is
                // removed only once the file has been read, so a failed read leaves it in place.
                if (viewName != null)
                {
                    if (oldNode != null)
                    {
                        // Uses the old node's own element index and removes only its dictionary
                        // entry.
                        DeleteViewNode(oldNode.m_ElementIndex);
                    }
                }
                else
                {
                    if (m_DefaultRenderTargetNode != null)
                    {
                        // The old default's node tree is deleted and the cache cleared, so a new
                        // default can be stored below.
                        m_DefaultRenderTargetNode.DeleteThisAndAllChildNodes();
                        m_DefaultRenderTargetNode = null;
                    }
                }

		        // The Octane node pointer is kept before the loaded wrapper tree is deleted,
		        // because the tree is then rebuilt from this pointer.
		        IntPtr renderTargetApiNode = renderTarget.m_OctaneApiNode;

		        if(renderTargetApiNode != IntPtr.Zero)
		        {
			        // When the loaded tree has an Octane node, it is discarded and recreated so
			        // that it carries the intended name and element index. When it has none, the
			        // loaded tree is kept with the values read from the file.
			        renderTarget.DeleteThisAndAllChildNodes();
			
			        // this is kind of a hack - we need to explicitly set elementId to null for the regular rendertarget
			        // as a way of identifying it.
                    if(viewName == null)
                    {
			            renderTarget = Node.CreateNodesFromOctaneApiNodes(renderTargetApiNode, "rendertarget", null);
                        renderTarget.m_PinName = "default rendertarget";
                        renderTarget.m_ElementIndex = null;
                    }
                    else
                    {
                        renderTarget = Node.CreateNodesFromOctaneApiNodes(renderTargetApiNode, viewName, null);
                        renderTarget.m_PinName = viewName;
                        renderTarget.m_ElementIndex = viewId;
                    }
		        }

                if (viewName == null)
                {
                    // Loading the default also makes it the current render target, including when
                    // called from GetDefaultSceneRenderTargetNode.
                    RenderManager.SetCurrentRenderTarget(renderTarget);
                    m_DefaultRenderTargetNode = renderTarget;
                }
                else
                {
                    // Registers the tree under its own element index, which is viewId when the
                    // tree was rebuilt above.
                    AppendViewNode(renderTarget, renderTarget.m_ElementIndex);
                }

		        return renderTarget;
	        }
	        catch(Exception e)
	        {
                // Any exception is shown to the user and null is returned. An old node removed
                // before the exception stays removed.
                MessageBox.Show("Exception in LoadNodesFromMaterialFile : " + e.ToString());
	        }

	        return null;
        }

        /// <summary>
        /// Writes a top-level view or default render target tree to the defaults folder, creating
        /// the folder if needed. Errors are shown in a message box rather than thrown.
        /// </summary>
        public static void SaveRendertargetAsDefault(Node node)
        {
            try
            {
                if (node.m_Parent != null || ViewManager.NodeIsAView(node) == false)
                {
                    MessageBox.Show("Cannot save nodes - node is not a material or the rendertarget.");
                    return;
                }

                string defaultFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                defaultFilePath += "\\OctaneRender for Rhinoceros \\Defaults";
                
                if (!System.IO.Directory.Exists(defaultFilePath))
                {
                    System.IO.Directory.CreateDirectory(defaultFilePath);
                }

                string rendertargetName = Node.CleanseFileName(node.m_PinName);

                string rendertargetFileName = defaultFilePath + "\\" + rendertargetName + viewFileExtension;

                // Every saved default, from whichever view, goes to this single file, which
                // LoadNodesFromViewFile reads when given no file name.
                rendertargetFileName = defaultFilePath + "\\rendertarget.xml";

                // Replaces any earlier default file.
                node.SaveNodeTreeToXmlFile(rendertargetFileName);
            }
            catch(Exception e)
            {
                MessageBox.Show("Exception saving rendertarget as default : " + e.ToString());
            }            
        }

        /// <summary>
        /// Removes only the dictionary entry. The node tree itself is left for the caller, for
        /// example through RenderManager.DeleteOldRendertarget, to delete. viewElementId must not
        /// be null.
        /// </summary>
        public static void DeleteViewNode(ElementIndex viewElementId)
        {
            if (m_Views.ContainsKey(viewElementId.m_ViewIndex) == false)
            {
                MessageBox.Show("Error deleting material node - null elementId.");
                return;
            }

            m_Views.Remove(viewElementId.m_ViewIndex);
        }

        /// <summary>
        /// Cached default render target with a null element index. It is null until it is built or
        /// loaded, and ClearAllViews resets it.
        /// </summary>
        public static Node m_DefaultRenderTargetNode = null;

        /// <summary>
        /// Clears Octane node references in every view tree and then in the default render target.
        /// </summary>
        public static void ClearAllOctaneApiNodeReferences()
        {
            // clear out all nodes in the dictionary
            foreach (Node node in ViewElementManager.m_Views.Values)
            {
                node.ClearAllOctaneApiNodeReferences();
            }

            if (m_DefaultRenderTargetNode != null)
            {
                // delmePrintDebugInfo is true only while the default's references are cleared, and
                // is reset right after.
                delmePrintDebugInfo = true;
                m_DefaultRenderTargetNode.ClearAllOctaneApiNodeReferences();
                delmePrintDebugInfo = false;
            }
        }

        // the details of this part of the manager are implementation specific and environment specific.
        // Octane for rhino just has one treeview and one node edit panel
        // thus all these helper functions that the main code calls are implemented just to handle the
        // treeview and nodeEditPanel that are passed in.
        private static TreeView m_TreeView = null;
        /// <summary>
        /// Panel whose controls are rebuilt for the selected node; set together with the tree view
        /// in SetTreeView.
        /// </summary>
        private static GroupBox m_NodeEditGroupBox = null;

        /// <summary>
        /// Must be called before RecreateTree or any menu command, since they dereference these
        /// fields.
        /// </summary>
        public static void SetTreeView(TreeView treeView, GroupBox groupBox)
        {
            m_TreeView = treeView;
            m_NodeEditGroupBox = groupBox;
        }
		
		/// <summary>
		/// Does nothing unless the setup window is open. Otherwise it refills the tree from the
		/// current render target, clears the edit panel, selects the root, and builds edit controls
		/// for the current render target. Selecting Nodes[0] assumes FillTreeView produced at least
		/// one item.
		/// </summary>
		public static void RecreateTree()
		{
			if(UiManager.IsSetupWindowOpen())
			{
                Node topLevelNode = RenderManager.GetCurrentRenderTargetNode();

                topLevelNode.FillTreeView(m_TreeView);
                Node.ClearNodeEditControls(m_NodeEditGroupBox);
				
			    m_TreeView.SelectedNode = m_TreeView.Nodes[0];
			    RenderManager.GetCurrentRenderTargetNode().CreateNodeEditControls(m_NodeEditGroupBox);
			}
		}

        // the ui manager is deferring down to the specific node menus to do the work.
        // these 3 node functions should just do what is necessary to create the
        // correct context menu list -
		// this next bit of code is implementation specific for hte rhino implementation
		// this implementation has a single treeView and a single NodeEditPanel
		// thus this ui manager is
		// 1) getting the top node in the tree
		// 2) telling the node menu to do a menu command
		// 3) showing a popup menu
		//
        // these functions are specific to the rhino interface for this plugin and do
		// not need to change even if the underlying node system changes.
        public static void MenuCommand_SaveToDefault()
        {
            // The root item's Tag holds the Node of the render target shown in the tree.
            Node node = m_TreeView.Nodes[0].Tag as Node;
            ViewManager.SaveRendertargetAsDefault(node);
        }
        /// <summary>
        /// Holds the current render target's "mesh" pin node between StoreGeometrygroupApiNode and
        /// RestoreGeometrygroupApiNode, so the scene geometry can be moved onto a replacement
        /// render target. It is zero when the viewport is closed or the render target has no Octane
        /// node.
        /// </summary>
        private static IntPtr m_GeometrygroupApiNode = IntPtr.Zero;
        /// <summary>
        /// Clears the stored pointer first, so a stale value from an earlier command is never
        /// restored.
        /// </summary>
        private static void StoreGeometrygroupApiNode()
        {
            m_GeometrygroupApiNode = IntPtr.Zero;
            if (UiManager.IsViewportOpen() && RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero)
            {
                m_GeometrygroupApiNode = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
            }
        }
        /// <summary>
        /// Must run after the new render target is made current. It reattaches the stored mesh to
        /// that target and then updates resolution and camera pins. When resolution is locked, it
        /// updates only the camera monitor and the resolution item text instead. Finally it tells
        /// Octane to render with the current target.
        /// </summary>
        private static void RestoreGeometrygroupApiNode()
        {
            if (UiManager.IsViewportOpen() && m_GeometrygroupApiNode != IntPtr.Zero)
            {
                OctaneWrapper.SetPinNodeByPinName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh", m_GeometrygroupApiNode);
                if (!UiManager.IsResolutionLocked())
                {
                    RenderManager.SetResolutionAndCameraPins();
                }
                else
                {
                    RenderManager.UpdateCameraMonitor();
                    Node resNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                    resNode.SetTreeItemText();
                }
                OctaneWrapper.SetRenderTargetNode(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode);
            }

        }
        /// <summary>
        /// Reloads the default file into whatever the tree root is, either a view or the default
        /// render target. The mesh is stored before the load, because the load can replace the
        /// current render target.
        /// </summary>
        public static void MenuCommand_LoadFromDefault()
        {
            StoreGeometrygroupApiNode();
            
            Node oldRenderTargetNode = RenderManager.GetCurrentRenderTargetNode();

            // if the user already has a default view selected, that's where we want to load the rendertarget for
            Node node = m_TreeView.Nodes[0].Tag as Node;

            string viewName = node.m_PinName;
            // Exact-case test; MenuCommand_Import compares in lower case instead.
            if (viewName == "default rendertarget")
            {
                viewName = null;
            }

            ElementIndex viewId = node.m_ElementIndex;

            Node newRendertargetNode = ViewManager.LoadNodesFromViewFile(viewName, viewId);
            // A file that could not be read leaves the current render target as it was.
            if (newRendertargetNode == null)
            {
                return;
            }

            RenderManager.SetCurrentRenderTarget(newRendertargetNode);

            RecreateTree();
            RestoreGeometrygroupApiNode();

			// The old render target is deleted only after the new one is current, shown and
			// holding the mesh.
			RenderManager.DeleteOldRendertarget(oldRenderTargetNode);
			RenderManager.UpdateChangeManager(false);
        }
        /// <summary>
        /// Exports the tree root, which Export accepts only if it is a view or the default render
        /// target.
        /// </summary>
        public static void MenuCommand_Export()
        {
            Node node = m_TreeView.Nodes[0].Tag as Node;
            ViewManager.Export(node);
        }
        /// <summary>
        /// Same sequence as MenuCommand_LoadFromDefault, but the file comes from a dialog and the
        /// new tree is flagged as changed. A cancelled dialog does nothing beyond storing the mesh
        /// pointer, which only reads state.
        /// </summary>
        public static void MenuCommand_Import()
        {
            StoreGeometrygroupApiNode();
            
            Node oldRendertarget = RenderManager.GetCurrentRenderTargetNode();
            
            // get saved view paths
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            filePath += ViewManager.viewsFolder;
            
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Xml File|*.xml";            
            openFileDialog.Title = "Import Rendertarget";
            openFileDialog.InitialDirectory = filePath;

            // Created so the dialog's initial directory exists on first use.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            openFileDialog.ShowDialog(Rhino.RhinoApp.MainWindow());

            if (openFileDialog.FileName != "")
            {
                Node node = m_TreeView.Nodes[0].Tag as Node;

                string viewName = node.m_PinName;
                // Case-insensitive, so "Default Rendertarget" is also treated as the default.
                if (viewName.ToLower() == "default rendertarget")
                {
                    viewName = null;
                }

                ElementIndex viewId = node.m_ElementIndex;

                Node newRendertargetNode = ViewManager.LoadNodesFromViewFile(viewName, viewId, openFileDialog.FileName);
                if (newRendertargetNode == null)
                {
                    return;
                }

                RenderManager.SetCurrentRenderTarget(newRendertargetNode);
                newRendertargetNode.SetChangedFlag();

                RecreateTree();
                RestoreGeometrygroupApiNode();

				RenderManager.DeleteOldRendertarget(oldRendertarget);
				RenderManager.UpdateChangeManager(false);
            }
        }

        /// <summary>
        /// Changes the root render target's own Octane node in place rather than loading a new one.
        /// It creates an environment node with an image texture that reads hdrFile and plugs it
        /// into the "environment" pin. The wrapper tree is then rebuilt from the same Octane node
        /// so that it shows the new nodes.
        /// </summary>
        public static void ChangeToEnvironmentLighting(string hdrFile)
        {
            StoreGeometrygroupApiNode();
           // if the user already has a default view selected, that's where we want to load the rendertarget for
            Node node = m_TreeView.Nodes[0].Tag as Node;

            string viewName = node.m_PinName;
            if (viewName == "default rendertarget")
            {
                viewName = null;
            }

            ElementIndex viewId = node.m_ElementIndex;

			IntPtr envApiNode = OctaneWrapper.CreateNode(OctaneApiNodeType.ENVIRONMENT_NODE);
			IntPtr texApiNode = OctaneWrapper.CreateNode(OctaneApiNodeType.IMAGE_TEXTURE_NODE);
			OctaneWrapper.SetStringAttribute(texApiNode, "filename", hdrFile);
			OctaneWrapper.SetPinNodeByPinName(envApiNode, "texture", texApiNode);
            OctaneWrapper.SetPinNodeByPinName(node.m_OctaneApiNode, "environment", envApiNode);
			
			// A null view name is passed for the default render target, which is renamed to
			// "default rendertarget" just below.
			Node newRenderTarget = Node.CreateNodesFromOctaneApiNodes(node.m_OctaneApiNode, viewName, null);

            newRenderTarget.m_ElementIndex = viewId;
			if(viewName == null)
			{
				newRenderTarget.m_PinName = "default rendertarget";
                // The rebuilt tree becomes the cached default, so later lookups see the new
                // environment.
                m_DefaultRenderTargetNode = newRenderTarget;
			}
			else
			{
				ViewManager.m_Views[newRenderTarget.m_PinName] = newRenderTarget;
			}

            RenderManager.SetCurrentRenderTarget(newRenderTarget);
            newRenderTarget.SetChangedFlag();

            RecreateTree();
            RestoreGeometrygroupApiNode();
			RenderManager.UpdateChangeManager(false);
        }

        /// <summary>
        /// Copies the node selected in the tree, not the root, to the clipboard.
        /// </summary>
        public static void MenuCommand_Copy()
        {
            Node node = m_TreeView.SelectedNode.Tag as Node;
            Node.SetClipboardNode(node);
        }
        /// <summary>
        /// Pastes into the selected node and rebuilds the tree. RecreateTree selects the root
        /// whenever the setup window is open, so in that case the mesh is always restored.
        /// </summary>
        public static void MenuCommand_Paste()
        {
            StoreGeometrygroupApiNode();
            Node node = m_TreeView.SelectedNode.Tag as Node;
            node.PasteFromClipboard();
            node.SetChangedFlag();
            RecreateTree();
            if (m_TreeView.SelectedNode == m_TreeView.Nodes[0])
            {
                RestoreGeometrygroupApiNode();
            }
            RenderManager.UpdateChangeManager(false);

        }
        /// <summary>
        /// Gives Rhino's active viewport its own render target copied from the tree root. It
        /// refuses if the root already belongs to a view. The root tree is serialized into a flat
        /// list with the root at index 0. A fresh render target is then built from entry 0, and
        /// every later entry is recreated beneath it.
        /// </summary>
        public static void MenuCommand_SaveToView()
        {
            StoreGeometrygroupApiNode();
            Node node = m_TreeView.Nodes[0].Tag as Node;
            if (node != null)
            {
                if (ViewManager.GetViewNode(node.m_ElementIndex) != null)
                {
                    System.Windows.Forms.MessageBox.Show("Error: View already has a rendertarget");
                    return;
                }

                Node oldRenderTarget = RenderManager.GetCurrentRenderTargetNode();
                
                // the idea of this is to gather all the nodes that comprise the rendertarget into the container
                Node.NodeSerializerArrayContainer nodeSerializerArrayContainer = new Node.NodeSerializerArrayContainer();
                // Reference numbers are assigned before serializing so that each entry carries
                // one, and the root's number is copied to the new root.
                node.AssignNodeReferences();
                nodeSerializerArrayContainer.NodeSerializerList = new List<NodeSerializer>();
                node.CreateNodeSerializerArray(nodeSerializerArrayContainer);
                
                IntPtr defaultApiNode = ViewManager.CreateDefaultRendertargetApiNode();

                // The viewport name becomes the new tree's pin name, which FindViewNode later
                // matches on.
                string viewName = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.Name;

                Node newRendertarget = Node.CreateNodesFromOctaneApiNodes(defaultApiNode, viewName, null);
                // The wrapper's own children and references are removed so that only the
                // serialized copy fills the new tree.
                newRendertarget.DeleteAllChildNodes();
                newRendertarget.ClearNodeReferences();
                // The serializer stores the node type as a string, which is mapped to its integer
                // and then cast to the node type enum.
                int nodeType = Node.GetNodeTypeIntFromNodeTypeString(nodeSerializerArrayContainer.NodeSerializerList[0].NodeType);
                newRendertarget.m_OctaneApiNodeType = (OctaneNodeType)nodeType;
                newRendertarget.m_NodeValueFloat4 = nodeSerializerArrayContainer.NodeSerializerList[0].NodeValueFloat4;
                newRendertarget.m_NodeValueInt3 = nodeSerializerArrayContainer.NodeSerializerList[0].NodeValueInt3;
                newRendertarget.m_NodeValueString = nodeSerializerArrayContainer.NodeSerializerList[0].NodeValueString;
                newRendertarget.m_NodeReferenceNumber = nodeSerializerArrayContainer.NodeSerializerList[0].NodeReferenceNumber;
                newRendertarget.m_PinName = viewName;
                // The root's Octane node is created and given its values before the loop, because
                // child nodes are built beneath an existing parent.
                newRendertarget.CreateOctaneApiNode();
                newRendertarget.SetOctaneApiNodeValue();

                // start on one because the top level node has already been built above
                for (int nodeIdx = 1; nodeIdx < nodeSerializerArrayContainer.NodeSerializerList.Count; nodeIdx++)
                {
                    NodeSerializer serializer = nodeSerializerArrayContainer.NodeSerializerList[nodeIdx];
                    Node.CreateNodeFromNodeSerializerArray(newRendertarget, serializer);
                }

                // now we need to set the view name and view material...
                ViewManager.AppendViewNode(newRendertarget, HostManager.GetActive3dView());

                RenderManager.SetCurrentRenderTarget(newRendertarget);
                RecreateTree();
                RestoreGeometrygroupApiNode();

				RenderManager.DeleteOldRendertarget(oldRenderTarget);
				RenderManager.UpdateChangeManager(false);
            }
        }
        /// <summary>
        /// Removes the root's view entry and switches back to the default render target, loading or
        /// building it if necessary. When the root is the default itself, its null element index
        /// makes GetViewNode return null, and the command stops with a message.
        /// </summary>
        public static void MenuCommand_DeleteFromView()
        {
            StoreGeometrygroupApiNode();
            
            Node oldRenderTarget = RenderManager.GetCurrentRenderTargetNode();

            // the idea here for the menu command is to
            // 1) get the node
            Node node = m_TreeView.Nodes[0].Tag as Node;
            if (node != null)
            {
                // error check - this should be non null
                if (ViewManager.GetViewNode(node.m_ElementIndex) == null)
                {
                    MessageBox.Show("Error: View has no rendertarget");
                    return;
                }

                DeleteViewNode(node.m_ElementIndex);

                // May read the default file or build a graph, and may return the cached default.
                Node newRenderTarget = ViewManager.GetDefaultSceneRenderTargetNode();

                if (newRenderTarget.m_OctaneApiNode == IntPtr.Zero)
                {
                    // Since the whole chain has to be created as we go from the top downward
                    // starting from a node without an octaneApiNode is going to cause a failure.
                    // if we get to a point where it might essentially never have an octaneApiNode
                    // it probably makes sense to make this whole path recursive.
                    // similarly, if this is a node we saved off to disk, what should be done
                    // to make sure the octanenode is set up on the initial load?
                    // recursively have to download all the nodes an amount.
                    newRenderTarget.CreateOctaneApiNodesForAllPins();
                }

                RenderManager.SetCurrentRenderTarget(newRenderTarget);
                RecreateTree();
                RestoreGeometrygroupApiNode();
			
				RenderManager.DeleteOldRendertarget(oldRenderTarget);
				RenderManager.UpdateChangeManager(false);
            }
        }

        /// <summary>
        /// Same resolution branch as RestoreGeometrygroupApiNode, but without reattaching the mesh
        /// or setting the Octane render target, and it always updates the change manager.
        /// </summary>
        public static void AdjustResolutionAfterLoadNewRendertarget()
        {
            if (!UiManager.IsResolutionLocked())
            {
                RenderManager.SetResolutionAndCameraPins();
            }
            else
            {
                RenderManager.UpdateCameraMonitor();
                Node resNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                resNode.SetTreeItemText();
            }

            RenderManager.UpdateChangeManager(false);
        }

        /// <summary>
        /// Public static flag that this class sets true only while clearing the default render
        /// target's Octane node references.
        /// </summary>
        public static bool delmePrintDebugInfo = false;
    }
}
