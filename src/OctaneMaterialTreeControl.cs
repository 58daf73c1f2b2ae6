/*
 * Shows the node tree of one Octane material inside a Rhino render-content UI section and lets the
 * user edit, copy, paste, import and export its nodes. Rhino calls UserInterfaceDisplayData with
 * the contents being edited. When a single OctaneRenderMaterial arrives, it is kept in
 * m_OctaneRenderMaterial and fills treeView1. Selecting a tree node then builds that node's edit
 * controls in groupBoxMaterials. Buttons and context-menu items pass the tree, and usually the
 * material's Id, to MaterialManager commands. Each handler reports exceptions through
 * UiManager.DisplayException instead of letting them escape into Rhino.
 */
using System;
using System.Windows.Forms;

using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

using Rhino.Render;
using Rhino.Render.UI;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    [System.Runtime.InteropServices.Guid("25DA894E-91E4-4866-8426-47662116AC45")]
    public partial class OctaneMaterialTreeControl : System.Windows.Forms.UserControl, IUserInterfaceSection
    {
        /// <summary>
        /// The material the tree currently shows. It is reassigned only when exactly one content is
        /// passed in, so with several contents it keeps the previous value. The button handlers
        /// read its Id, so they rely on it having been set.
        /// </summary>
        private OctaneRenderMaterial m_OctaneRenderMaterial;

        public OctaneMaterialTreeControl()
        {
            // ResizeRedraw makes the whole client area repaint on every resize rather than only
            // the newly exposed part.
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Must run before the hooks below, because it creates groupBoxMaterials.
            InitializeComponent();

            // Custom initialization

            this.groupBoxMaterials.HandleCreated += new EventHandler(this.groupBoxMaterials_HandleCreated);
            // Anchoring to all four sides lets the section stretch with its host.
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ClientSizeChanged += new EventHandler(this.OctaneMaterialTreeControl_ClientSizeChanged);

            this.HandleCreated += new EventHandler(this.OctaneMaterialTreeControl_HandleCreated);

        }

        private void groupBoxMaterials_HandleCreated(object sender, EventArgs e)
        {
        }

        private void OctaneMaterialTreeControl_HandleCreated(object sender, EventArgs e)
        {

        }

        private void OctaneMaterialTreeControl_ClientSizeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// IInterface display data function
        /// </summary>
        /// <param name="userInterfaceSection"></param>
        /// <param name="renderContentList"></param>
        public void UserInterfaceDisplayData(UserInterfaceSection userInterfaceSection, RenderContent[] renderContentList)
        {
            try
            {
                // For example, a list of two contents skips this assignment and reuses whatever
                // material was set earlier.
                if (renderContentList.Length == 1)
                {
                    // The as-cast yields null for a single content of another type, which leads to
                    // the tree being cleared below.
                    m_OctaneRenderMaterial = renderContentList[0] as OctaneRenderMaterial;
                }
                if (m_OctaneRenderMaterial != null)
                {
                    // The material can set IgnoreTreeRedraw to keep its tree as it is. Otherwise
                    // the tree is rebuilt and the old node edit controls are removed, so no
                    // controls remain for a node that is no longer selected.
                    if (m_OctaneRenderMaterial.IgnoreTreeRedraw == false)
                    {
                        m_OctaneRenderMaterial.FillTreeView(this.treeView1);
                        Node.ClearNodeEditControls(this.groupBoxMaterials);
                    }
                }
                else
                {
                    // Reached when the single content is not an Octane material, or before any
                    // material has been set.
                    this.treeView1.Nodes.Clear();
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("UserInterfaceDisplayData", ex);
            }
        }

        ///<summary>On UserInterfaceSection expanding event handler</summary>
        ///<param name="userInterfaceSection">The UserInterface section.</param>
        ///<param name="expanding">If true, UserInterfaceSection is being expanding at this time.</param>
        
        public void OnUserInterfaceSectionExpanding(Rhino.Render.UI.UserInterfaceSection userInterfaceSection, bool expanding)
        {
        }

        private void loadFromLiveDbButton_Click(object sender, EventArgs e)
        {
            try
            {
                MaterialManager.MenuCommand_LoadFromLiveDB(treeView1, m_OctaneRenderMaterial.Id, sender);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("liveDBToolStripMenuItem_Click", ex);
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (m_OctaneRenderMaterial != null)
                {
                    m_OctaneRenderMaterial.CreateNodeEditControls(this);
                }                
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("treeView1_AfterSelect", ex);
            }

        }

        private void contextMenuStripMaterials_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The right-click handler below selects the clicked node before showing this menu,
                // so SelectedNode refers to that node. Its Tag carries the Node object.
                Node menuNode = treeView1.SelectedNode.Tag as Node;

                // Enable/disable some items within the context menu
                ToolStripItemCollection items = this.contextMenuStripMaterials.Items;
                // Every item is re-enabled first, so a disabled state from an earlier opening does
                // not carry over. Items are matched by their Text, so renaming "Copy" or "Paste"
                // in the designer stops the checks from applying.
                foreach (ToolStripItem item in items)
                {
                    item.Enabled = true;

                    if (item.Text == "Copy" && (menuNode.m_NullNode))
                    {
                        item.Enabled = false;
                    }
                    if (item.Text == "Paste" && (menuNode.CanPasteFromClipboard() == false))
                    {
                        item.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("contextMenuStripSettings_Opening", ex);
            }
        }

        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // if clicking a tree node, set as selected and show context menu
                treeView1.SelectedNode = treeView1.GetNodeAt(e.X, e.Y);
                if (treeView1.SelectedNode != null)
                {
                    contextMenuStripMaterials.Show(treeView1.PointToScreen(e.Location));
                }
            }
        }

        private void copyToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                MaterialManager.MenuCommand_Copy(treeView1);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("copyToolStripMenuItem1_Click", ex);
            }
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The group box is passed along with the tree.
                MaterialManager.MenuCommand_Paste(treeView1, groupBoxMaterials);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("pasteToolStripMenuItem_Click", ex);
            }
        }

        private void importMaterialButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Shares one command with the LocalDb button; the last argument is false here and
                // true there.
                MaterialManager.MenuCommand_LoadMaterialFromORBX(treeView1, m_OctaneRenderMaterial.Id, sender, false);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("liveDBToolStripMenuItem_Click", ex);
            }
        }

        private void importLocalDbButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes true as the last argument, unlike the ORBX button's false.
                MaterialManager.MenuCommand_LoadMaterialFromORBX(treeView1, m_OctaneRenderMaterial.Id, sender, true);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("liveDBToolStripMenuItem_Click", ex);
            }
        }


        private void exportMaterialToOrbxButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Exports using the current material's Id, so the material must have been set by
                // an earlier display call.
                MaterialManager.MenuCommand_ExportMaterialToORBX(treeView1, m_OctaneRenderMaterial.Id, sender);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("MenuCommand_ExportMaterialToORBX", ex);
            }
        }
    }
}
