/*
 * Tests editing in the plug-in's material editor section and cancelling a scene load from the
 * panel. MaterialEditor gives each edit test a fresh host with a box wearing a new plug-in
 * material, opens the editor and returns its section; Select walks a slash-separated pin path from
 * the root Node. Each test then drives private edit controls through reflection and checks the
 * change against the engine node, the tree text and the saved configuration. The load test times a
 * cancel click against a large OBJ, then reads vertex counts from the wrapper's private node
 * table.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class PanelEditTests
    {
        /// <summary>An OBJ of many unit boxes, one group each.</summary>
        static string ManyBoxes(int count)
        {
            StringBuilder obj = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                int x = 2 * i;
                // Box i starts at x = 2i, so neighbours are one unit apart; its eight corners are
                // a bottom quad at z 0 and a top quad at z 1.
                obj.Append("g b" + i + "\nv " + x + " 0 0\nv " + (x + 1) + " 0 0\nv " + (x + 1) + " 1 0\nv " + x + " 1 0\n");
                obj.Append("v " + x + " 0 1\nv " + (x + 1) + " 0 1\nv " + (x + 1) + " 1 1\nv " + x + " 1 1\n");
                int b = 8 * i;
                // OBJ indices are global and 1-based, so box i's faces use 8i+1 to 8i+8; box 1
                // uses vertices 9 to 16.
                obj.Append("f " + (b + 1) + " " + (b + 2) + " " + (b + 3) + " " + (b + 4) + "\nf " + (b + 5) + " " + (b + 8) + " " + (b + 7) + " " + (b + 6) + "\n");
            }
            return Host.WriteFile("many.obj", obj.ToString());
        }

        /// <summary>The vertex count of the first mesh on the render target's "mesh" pin (0 when none).</summary>
        static int LoadedVertices()
        {
            return Host.Ui(() =>
            {
                IntPtr list = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                if (list == IntPtr.Zero)
                    return 0;
                // Reads OctaneWrapper's private static node table, keyed by node pointer, to reach
                // the mesh data behind the first mesh pin.
                System.Collections.IDictionary nodes = (System.Collections.IDictionary)typeof(OctaneWrapper).GetField("s_Nodes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                object node = nodes[OctaneWrapper.GetPinNode(list, 0)];
                object data = node.GetType().GetField("Mesh").GetValue(node);
                return ((Array)data.GetType().GetField("Vertices").GetValue(data)).Length;
            });
        }

        /// <summary>A box with a new plug-in material on it, open in the host's material editor; the editor's section.</summary>
        static OctaneMaterialTreeControl MaterialEditor()
        {
            Host.Reset();
            PanelTests.Panel();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("Select box");
            Host.Run("Material Red");
            return Host.Ui(() => MaterialTests.FindSection(Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MaterialEditor" && f.Visible)));
        }

        /// <summary>Clicks the editor's tree item of a pin path such as "bump/transform/scale"; its edit controls are built.</summary>
        static Node Select(OctaneMaterialTreeControl editor, string path)
        {
            return Host.Ui(() =>
            {
                Node node = (Node)editor.treeView1.Nodes[0].Tag;
                foreach (string name in path.Split('/'))
                    node = node.GetChildNode(name);
                editor.treeView1.SelectedNode = node.m_TreeNode;
                return node;
            });
        }

        static void ChooseType(Node node, string type)
        {
            Host.Ui(() => { node.m_NodeEditCtrl_NodeTypeComboBox.SelectedItem = type; });
        }

        static Float4 Engine(Node node)
        {
            Float4 value = new Float4();
            // Unlike MaterialTests.Value, this reads parameter 0 of the node's own engine node,
            // not the node on one of its pins.
            Host.Ui(() => OctaneWrapper.GetFloat4Param(node.m_OctaneApiNode, 0, ref value));
            return value;
        }

        /// <summary>An answer for the colour chooser: sets the colour, then clicks the named button.</summary>
        static Func<Form, bool> ChooseColour(Color colour, string button)
        {
            return f =>
            {
                // Forms other than the colour chooser get false, so this answer handles only that
                // dialog.
                if (!(f is ColorChooser2))
                    return false;
                ((ColorChooser2)f).Color = colour;
                f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
                return true;
            };
        }

        [Fact]
        public void ColourChooserSetsAColourPinAndCancelKeepsIt()
        {
            OctaneMaterialTreeControl editor = MaterialEditor();
            Node diffuse = Select(editor, "diffuse");
            string before = Host.Ui(() => diffuse.m_TreeNode.Text);
            Host.Answer(ChooseColour(Color.FromArgb(255, 0, 0), "OK"));
            Host.Ui(() => Host.Field<Button>(diffuse, "m_NodeEditCtrl_ColorButton").PerformClick());
            // Pure red with channels 255, 0, 0 is stored as 1, 0, 0 both on the node and in the
            // engine, and it changes the tree text.
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { diffuse.m_NodeValueFloat4.x, diffuse.m_NodeValueFloat4.y, diffuse.m_NodeValueFloat4.z });
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Engine(diffuse).x, Engine(diffuse).y, Engine(diffuse).z });
            string text = Host.Ui(() => diffuse.m_TreeNode.Text);
            Assert.NotEqual(before, text);

            Host.Answer(ChooseColour(Color.FromArgb(0, 0, 255), "Cancel"));
            Host.Ui(() => Host.Field<Button>(diffuse, "m_NodeEditCtrl_ColorButton").PerformClick());
            // Cancel must leave the engine colour and the tree text as they were after the OK.
            Assert.Equal(1f, Engine(diffuse).x);
            Assert.Equal(0f, Engine(diffuse).z);
            Assert.Equal(text, Host.Ui(() => diffuse.m_TreeNode.Text));
        }

        [Fact]
        public void ScaleLockIsSavedAndKeepsTheRatios()
        {
            OctaneMaterialTreeControl editor = MaterialEditor();
            ChooseType(Select(editor, "bump"), "Checks texture");
            Node scale = Select(editor, "bump/transform/scale");
            Assert.False(Host.Ui(() => UiManager.Configuration.ScaleSlidersLocked));
            Host.Ui(() => { Host.Field<TextBox>(scale, "m_NodeEditCtrl_TextBox2").Text = "2"; });
            Host.Ui(() => { Host.Field<TextBox>(scale, "m_NodeEditCtrl_TextBox3").Text = "3"; });
            Host.Ui(() => Host.Field<Button>(scale, "m_NodeEditCtrl_ScaleSliderLockButton").PerformClick());
            // A new Configuration reads the stored settings, so this shows the lock state was
            // saved and did not only change in memory.
            Assert.True(Host.Ui(() => new Configuration().m_ConfigurationData.ScaleSlidersLocked));

            Host.Ui(() => { Host.Field<TextBox>(scale, "m_NodeEditCtrl_TextBox1").Text = "2"; });
            // With the lock on, the ratios x:y:z = 1:2:3 are kept, so setting x to 2 scales y and
            // z by 2 as well, giving 4 and 6.
            Assert.Equal(new[] { 2f, 4f, 6f }, new[] { Engine(scale).x, Engine(scale).y, Engine(scale).z });
            Assert.Equal(4f, Host.Ui(() => float.Parse(Host.Field<TextBox>(scale, "m_NodeEditCtrl_TextBox2").Text, System.Globalization.CultureInfo.InvariantCulture)));

            Host.Ui(() => Host.Field<Button>(scale, "m_NodeEditCtrl_ScaleSliderLockButton").PerformClick());
            Assert.False(Host.Ui(() => new Configuration().m_ConfigurationData.ScaleSlidersLocked));
        }

        [Fact]
        public void DisconnectEmptiesTheMaterialPinAndItsTreeItem()
        {
            OctaneMaterialTreeControl editor = MaterialEditor();
            ChooseType(Select(editor, "bump"), "Checks texture");
            Node bump = Select(editor, "bump");
            Assert.NotEmpty(Host.Ui(() => bump.m_TreeNode.Nodes.Cast<TreeNode>().ToArray()));
            IntPtr material = Host.Ui(() => bump.m_Parent.m_OctaneApiNode);
            // Choosing the delete entry empties the material's bump pin, marks the node as null
            // and removes its child items.
            ChooseType(bump, Node.DELETE_NODE_STRING);
            Assert.Equal(IntPtr.Zero, Host.Ui(() => OctaneWrapper.GetPinNodeByName(material, "bump")));
            Assert.True(bump.m_NullNode);
            Assert.Empty(Host.Ui(() => bump.m_TreeNode.Nodes.Cast<TreeNode>().ToArray()));
        }

        [Fact]
        public void CancellingASceneLoadLeavesNoViewportAndOpenStillLoadsAll()
        {
            Host.Reset();
            SetupForm panel = PanelTests.Panel();
            Host.Run("ImportObj " + ManyBoxes(3000));
            bool clicked = false;
            // The timer checks every 20 ms for a visible cancel button and clicks it once; it is
            // started before the command so it fires during the load.
            Timer clicker = Host.Ui(() =>
            {
                Timer t = new Timer { Interval = 20 };
                t.Tick += (s, e) =>
                {
                    Button cancel = Host.Field<Button>(panel, "cancelButton");
                    if (cancel.Visible)
                    {
                        t.Stop();
                        clicked = true;
                        cancel.PerformClick();
                    }
                };
                t.Start();
                return t;
            });
            Host.Run("OctaneRenderOpenViewport");
            Host.Ui(() => clicker.Dispose());
            Assert.True(clicked);
            Assert.False(Host.Ui(() => UiManager.IsViewportOpen()));
            Assert.True(Host.Ui(() => Host.Field<Button>(panel, "SettingsOpenViewportButton").Visible));
            // After the cancel, no viewport is open, the open button is back, and no mesh data is
            // left loaded.
            Assert.Equal(0, LoadedVertices());

            Host.Click(() => panel, "SettingsOpenViewportButton");
            Assert.True(Host.Ui(() => UiManager.IsViewportOpen()));
            // All 3000 boxes arrive as the first mesh, 8 vertices each, so 24000 vertices must be
            // loaded.
            Assert.Equal(3000 * 8, LoadedVertices());
            Host.Run("OctaneRenderCloseViewport");
        }
    }
}
