/*
 * xUnit tests that drive the plug-in's setup panel the way a user would, then check both the
 * tree's Node values and what OctaneWrapper reports for the engine. The user actions are opening
 * the panel through its host command, selecting tree items, typing into their edit controls and
 * clicking context-menu items. The helpers chain together: Panel opens the panel and picks a tab,
 * Pin walks the tree to a Node by slash path, and Select selects it so its edit controls exist.
 * SetText and Menu then act on what Select built. Private members are reached by reflection,
 * through Host.Field or GetField/GetMethod. Tests that touch state later tests rely on put it back
 * afterwards, either in finally blocks or with trailing host commands. That state includes the
 * engine's graph, the saved default render target, the environment, sync and the viewport.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelveRo.OctaneRender.RhinoPlugin;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class PanelTests
    {
        /// <summary>The panel, opened by its command when it is not showing, at its Settings tab.</summary>
        internal static SetupForm Panel()
        {
            // The Settings tab holds the tree that Pin, Select and Menu work on.
            return Panel("settingsTabPage");
        }

        /// <summary>A pin of the tree's render target by path, e.g. "imager/exposure".</summary>
        internal static Node Pin(string path)
        {
            return Host.Ui(() =>
            {
                // The tag of the tree's first top-level item is the current render-target Node. It
                // is read from the live form on each call, so a test that replaced the target gets
                // the new one.
                Node node = Host.Field<TreeView>(UiManager.GetSetupForm(), "settingsTreeView").Nodes[0].Tag as Node;
                // Each segment goes one level down through GetChildNode, e.g. "imager/exposure"
                // gives root.GetChildNode("imager").GetChildNode("exposure"). RemoveEmptyEntries
                // makes "" yield the root itself.
                foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    node = node.GetChildNode(name);
                return node;
            });
        }

        /// <summary>Selects a pin's tree item (the root for ""), as a click on it does; its edit controls are built.</summary>
        internal static Node Select(string path)
        {
            // The empty path selects the root item, which the render-target menu entries act on.
            Node node = path == "" ? Host.Ui(() => Host.Field<TreeView>(UiManager.GetSetupForm(), "settingsTreeView").Nodes[0].Tag as Node) : Pin(path);
            // Assigning SelectedNode goes through the TreeView's own selection handling, so the
            // panel reacts as it does to a click.
            Host.Ui(() => { node.m_TreeView.SelectedNode = node.m_TreeNode; });
            return node;
        }

        /// <summary>Right-clicks the selected tree item and clicks the named item of the menu that opens.</summary>
        internal static void Menu(string item)
        {
            // Panel() also switches to the Settings tab, so the tree and its menu can take input.
            SetupForm panel = Panel();
            Host.Ui(() =>
            {
                TreeView tree = Host.Field<TreeView>(panel, "settingsTreeView");
                // The right click lands two pixels inside the selected item's bounds, so the point
                // falls on that item and not on blank tree space.
                System.Drawing.Rectangle r = tree.SelectedNode.Bounds;
                // The panel's private mouse-up handler is called directly with a right-button
                // event, which opens the context menu for that item.
                typeof(SetupForm).GetMethod("treeView1MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { tree, new MouseEventArgs(MouseButtons.Right, 1, r.X + 2, r.Y + 2, 0) });
            });
            Host.Ui(() =>
            {
                // The menu item is looked up by its field name, passed in as item.
                ToolStripItem menuItem = Host.Field<ToolStripItem>(panel, item);
                // Enabled is read before the strip is closed. A disabled entry is then skipped
                // without failing, so a test sees the panel's refusal as "nothing changed".
                bool enabled = menuItem.Enabled;
                Host.Field<ContextMenuStrip>(panel, "contextMenuStripSettings").Close();
                if (enabled)
                    menuItem.PerformClick();
            });
        }

        /// <summary>The panel, opened by its command when it is not showing, at one of its tabs (controls on hidden tabs take no clicks).</summary>
        internal static SetupForm Panel(string tabPage)
        {
            // The command only runs when the panel is hidden; on a visible panel it only prints an
            // "already visible" message (see the first test).
            if (!Host.Ui(() => UiManager.GetSetupForm() != null && UiManager.GetSetupForm().Visible))
                Host.Run("OctaneRenderForRhino");
            SetupForm panel = Host.Ui(() => UiManager.GetSetupForm());
            Host.Ui(() => { Host.Field<TabControl>(panel, "tabControl1").SelectedTab = Host.Field<TabPage>(panel, tabPage); });
            return panel;
        }

        /// <summary>
        /// Assigning Text fires the box's TextChanged, which is all that is done to push the value
        /// into the Node and the engine; no Enter key or focus change is simulated.
        /// </summary>
        internal static void SetText(Node node, string field, string text)
        {
            Host.Ui(() => { Host.Field<TextBox>(node, field).Text = text; });
        }

        /// <summary>
        /// Reads pin value 0 back from the engine rather than the Node's cached copy, so a test can
        /// tell a tree-only update from one that reached the engine.
        /// </summary>
        static Float4 EngineFloat(Node node)
        {
            Float4 value = new Float4();
            Host.Ui(() => OctaneWrapper.GetFloat4Param(node.m_OctaneApiNode, 0, ref value));
            return value;
        }

        static Int3 EngineInt(Node node)
        {
            Int3 value = new Int3();
            Host.Ui(() => OctaneWrapper.GetInt3Param(node.m_OctaneApiNode, 0, ref value));
            return value;
        }

        /// <summary>
        /// Reads a private static field of OctaneWrapper by name, e.g. "s_Priority".
        /// </summary>
        static object EngineStatic(string name)
        {
            return typeof(OctaneWrapper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void PanelOpensOnceAndSaysSoWhenAlreadyVisible()
        {
            Host.Reset();
            // The first run must both succeed and leave the panel visible.
            Assert.True(Host.Run("OctaneRenderForRhino"));
            Assert.True(Host.Ui(() => UiManager.GetSetupForm() != null && UiManager.GetSetupForm().Visible));
            Host.Run("OctaneRenderForRhino");
            Assert.Contains("The OctaneRender for Rhino panel is already visible.", Host.Messages);
        }

        [Fact]
        public void HostLoadStartsTheEngine()
        {
            Host.Reset();
            // No panel command is run, so the engine being started and authenticated comes from
            // loading alone.
            Assert.True(Host.Ui(() => (bool)typeof(UiManager).GetField("m_OctaneStarted", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)));
            Assert.True(Host.Ui(() => UiManager.m_OctaneAuthenticated));
        }

        [Fact]
        public void HostShutdownExitsTheEngine()
        {
            Host.Reset();
            Panel();
            // The host shuts the plug-in down on Exit and then ends; the engine's graph is put back afterwards for the other tests.
            FieldInfo[] state = new[] { "s_Started", "s_RenderTarget", "s_Frame", "s_Paused" }
                .Select(name => typeof(OctaneWrapper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            // Snapshot of s_Started, s_RenderTarget, s_Frame and s_Paused, in that order, restored
            // by index below.
            object[] saved = state.Select(f => f.GetValue(null)).ToArray();
            System.Collections.IDictionary nodes = (System.Collections.IDictionary)typeof(OctaneWrapper).GetField("s_Nodes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A copy is needed because Shutdown empties the live dictionary that nodes still
            // points to.
            System.Collections.Hashtable savedNodes = new System.Collections.Hashtable(nodes);
            try
            {
                // Shutdown is non-public on Rhino's PlugIn base type, so it is fetched there and
                // invoked on the plug-in instance.
                Host.Ui(() => typeof(Rhino.PlugIns.PlugIn).GetMethod("Shutdown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(OctaneRenderForRhinoPlugIn.Instance, null));
                // state[0] is s_Started.
                Assert.False((bool)state[0].GetValue(null));
                Assert.Empty(nodes);
            }
            finally
            {
                Host.Ui(() =>
                {
                    // Entries go back into the same dictionary object that OctaneWrapper holds,
                    // not a new one.
                    foreach (System.Collections.DictionaryEntry node in savedNodes)
                        nodes[node.Key] = node.Value;
                    for (int i = 0; i < state.Length; i++)
                        state[i].SetValue(null, saved[i]);
                });
            }
        }

        [Fact]
        public void EditingFloatIntBoolVectorAndListValuesSetsTreeAndEngine()
        {
            Host.Reset();
            Panel();
            Node exposure = Select("imager/exposure");
            // A parsable number must reach the Node, the engine and the tree item's label.
            SetText(exposure, "m_NodeEditCtrl_TextBox1", "2.5");
            Assert.Equal(2.5f, exposure.m_NodeValueFloat4.x);
            Assert.Equal(2.5f, EngineFloat(exposure).x);
            Assert.Contains("2.5", Host.Ui(() => exposure.m_TreeNode.Text));
            // An unparsable entry must leave the previous 2.5 in place.
            SetText(exposure, "m_NodeEditCtrl_TextBox1", "abc");
            Assert.Equal(2.5f, exposure.m_NodeValueFloat4.x);

            Node samples = Select("kernel/maxsamples");
            SetText(samples, "m_NodeEditCtrl_TextBox1", "800");
            Assert.Equal(800, EngineInt(samples).x);

            Node pass = Select("renderPasses/passZdepth");
            // A bool pin is edited through a check box; checked is sent to the engine as integer
            // 1.
            Host.Ui(() => { Host.Field<CheckBox>(pass, "m_NodeEditCtrl_CheckBox").Checked = true; });
            Assert.Equal(1, EngineInt(pass).x);

            Node whiteBalance = Select("imager/white_balance");
            // TextBox3 edits the third component, so 0.5 shows up in z.
            SetText(whiteBalance, "m_NodeEditCtrl_TextBox3", "0.5");
            Assert.Equal(0.5f, EngineFloat(whiteBalance).z);

            Node giMode = Select("kernel/GI_mode");
            // Choosing list entry 0 must give an engine value other than 3 that matches the Node's
            // own copy.
            Host.Ui(() => { Host.Field<ComboBox>(giMode, "m_NodeEditCtrl_ListIntComboBox").SelectedIndex = 0; });
            Assert.NotEqual(3, EngineInt(giMode).x);
            Assert.Equal(giMode.m_NodeValueInt3.x, EngineInt(giMode).x);

            // The camera position has no edit control; the settings group shows a hint to use the
            // Rhinoceros camera instead.
            Select("camera/pos");
            Assert.True(Host.Ui(() => Host.Field<GroupBox>(UiManager.GetSetupForm(), "groupBoxSettings").Controls.Cast<Control>()
                .Any(c => c.Text == "Adjust the Rhinoceros Camera to change this node setting.")));
        }

        [Fact]
        public void LoadingTheHostEnvironmentPutsItsImageOnTheEnvironmentAndSyncFollowsIt()
        {
            Host.Reset();
            Panel();
            // The files only need to exist; their content "x" is never read as an image by these
            // asserts.
            string first = Host.WriteFile("sky1.hdr", "x");
            string second = Host.WriteFile("sky2.hdr", "x");
            Select("");
            // With no host environment set, loading from Rhino keeps the daylight environment
            // type.
            Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            Assert.Equal("daylight", Pin("environment").m_OctaneApiNodeType == OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT ? "daylight" : "changed");

            Host.Run("Environment " + first);
            Select("");
            Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            // With an image set in the host, the environment gets a texture pin whose filename
            // matches in the Node and the engine.
            Node texture = Pin("environment/texture");
            Assert.Equal(first, texture.m_NodeValueString);
            Assert.Equal(first, Host.Ui(() => OctaneWrapper.GetStringAttribute(texture.m_OctaneApiNode, "filename")));

            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("OctaneRenderOpenViewport");
            // The private handler is invoked with a null sender. After that, a host Environment
            // command alone, with no menu click, must move the engine's filename to the second
            // file.
            Host.Ui(() => typeof(SetupForm).GetMethod("toolStripMenuItem1_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(UiManager.GetSetupForm(), new object[] { null, EventArgs.Empty }));
            Host.Run("Environment " + second);
            // The pin is looked up again rather than reusing the earlier Node.
            texture = Pin("environment/texture");
            Assert.Equal(second, Host.Ui(() => OctaneWrapper.GetStringAttribute(texture.m_OctaneApiNode, "filename")));
            Host.Run("OctaneRenderCloseViewport");
            Host.Run("Environment None");
            // Sync is unchecked and the environment cleared so later tests start without them.
            Host.Ui(() => { UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked = false; });
        }

        [Fact]
        public void LoadingTheHostEnvironmentAfterTheRenderTargetWasReplacedKeepsTheGeometry()
        {
            Host.Reset();
            Panel();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("OctaneRenderOpenViewport");
            Select("");
            // The menu item names are used as they are spelled in the panel.
            Menu("saveAsDeafultToolStripMenuItem1");
            Menu("loadFromDefaultToolStripMenuItem");
            // Reopening the viewport loads the scene anew; the geometry stored by Load from Default is gone.
            Host.Run("OctaneRenderCloseViewport");
            Host.Run("OctaneRenderOpenViewport");
            // Reads the render target's "mesh" pin, which holds the scene geometry, as an engine
            // pointer.
            Func<IntPtr> geometry = () => OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
            IntPtr scene = Host.Ui(geometry);
            Host.Run("Environment " + Host.WriteFile("sky1.hdr", "x"));
            Select("");
            Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            // The same pointer after loading the environment means the geometry link survived.
            Assert.Equal(scene, Host.Ui(geometry));
            // A non-zero pointer keeps two empty pins from passing the equality above.
            Assert.NotEqual(IntPtr.Zero, scene);
            Host.Run("OctaneRenderCloseViewport");
            Host.Run("Environment None");
        }

        [Fact]
        public void ImageButtonPutsTheChosenFileOnTheTexturePin()
        {
            Host.Reset();
            Panel();
            // A folder of its own, so the file dialog lists only these files.
            Directory.CreateDirectory(Path.Combine(Host.TempDir, "pick"));
            Host.Run("Environment " + Host.WriteFile("pick/sky1.hdr", "x"));
            Select("");
            // This gives the environment a texture pin; the host environment is cleared again
            // right after, and the pin stays.
            Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            Host.Run("Environment None");
            Node texture = Select("environment/texture");
            string picked = Host.WriteFile("pick/picked.png", "x");
            // The path is queued with Host.Answer before the click that opens the file dialog.
            Host.Answer(picked);
            Host.Ui(() => Host.Field<Button>(texture, "m_NodeEditCtrl_ImageButton").PerformClick());
            Assert.Equal(picked, texture.m_NodeValueString);
            Assert.Equal(picked, Host.Ui(() => OctaneWrapper.GetStringAttribute(texture.m_OctaneApiNode, "filename")));
            // A second click with nothing new queued must leave the pin at picked.
            Host.Ui(() => Host.Field<Button>(texture, "m_NodeEditCtrl_ImageButton").PerformClick());
            Assert.Equal(picked, texture.m_NodeValueString);
        }

        [Fact]
        public void ResolutionPresetAndAspectLock()
        {
            Host.Reset();
            SetupForm panel = Panel();
            // The lock keeps the viewport from overriding the resolution (see
            // UnlockedResolutionFollowsTheViewport).
            Host.Ui(() => { panel.resolutionLockCheckBox.Checked = true; });
            Node resolution = Select("resolution");
            // Combo index 2 is expected to give preset Resolutions[1]: the combo list runs one
            // entry ahead of the preset list.
            Host.Ui(() => { Host.Field<ComboBox>(resolution, "m_NodeEditCtrl_ResolutionsComboBox").SelectedIndex = 2; });
            ResolutionArray.Resolution preset = Host.Ui(() => new ResolutionArray().m_ResolutionList.Resolutions[1]);
            Assert.Equal(new[] { preset.Width, preset.Height }, new[] { EngineInt(resolution).x, EngineInt(resolution).y });

            Host.Ui(() => { Host.Field<CheckBox>(resolution, "m_NodeEditCtrl_LockAspectRatioCheckBox").Checked = true; });
            // With the aspect ratio locked, doubling the width doubles the height, e.g. 1280x720
            // typed as 2560 gives 1440.
            SetText(resolution, "m_NodeEditCtrl_TextBox1", (preset.Width * 2).ToString());
            Assert.Equal(preset.Height * 2, EngineInt(resolution).y);
            // The lock is cleared again for later tests.
            Host.Ui(() => { Host.Field<CheckBox>(resolution, "m_NodeEditCtrl_LockAspectRatioCheckBox").Checked = false; });
        }

        [Fact]
        public void UnlockedResolutionFollowsTheViewport()
        {
            Host.Reset();
            SetupForm panel = Panel();
            // Locked while the viewport opens, then unlocked so the change of lock is what makes
            // the resolution follow.
            Host.Ui(() => { panel.resolutionLockCheckBox.Checked = true; });
            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("OctaneRenderOpenViewport");
            Host.Ui(() => { panel.resolutionLockCheckBox.Checked = false; });
            Node resolution = Pin("resolution");
            // Unlocked, the width becomes the viewport width minus viewportPadding.
            Assert.Equal(Host.Ui(() => UiManager.GetViewportWidth() - UiManager.viewportPadding), EngineInt(resolution).x);
            // The unlocked state is also kept in the configuration.
            Assert.False(Host.Ui(() => UiManager.GetConfiguration().m_ConfigurationData.ResolutionLocked));
            Host.Run("OctaneRenderCloseViewport");
        }

        [Fact]
        public void ChangingNodeType()
        {
            Host.Reset();
            Panel();
            Node environment = Select("environment");
            Host.Ui(() =>
            {
                ComboBox types = environment.m_NodeEditCtrl_NodeTypeComboBox;
                // Picks the first type that is neither the delete entry nor the current type, so
                // the node is really swapped.
                types.SelectedItem = types.Items.Cast<object>().First(i => i.ToString() != Node.DELETE_NODE_STRING && i.ToString() != types.SelectedItem.ToString());
            });
            // Fetched anew because changing the type replaces the environment Node.
            Node changed = Pin("environment");
            // The environment starts as daylight after Host.Reset.
            Assert.NotEqual(OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT, changed.m_OctaneApiNodeType);
            // The engine's node type must match the Node's type.
            Assert.Equal((int)changed.m_OctaneApiNodeType, Host.Ui(() => OctaneWrapper.GetNodeType(changed.m_OctaneApiNode)));
        }

        [Fact]
        public void CopyAndPasteNodeSettings()
        {
            Host.Reset();
            Panel();
            // The value the imager copy holds; exposure is then moved 2 away from it.
            float copied = Pin("imager/exposure").m_NodeValueFloat4.x;
            Select("imager");
            Menu("copyToolStripMenuItem");
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", (copied + 2).ToString());
            Select("imager");
            // Pasting onto the imager must put the copied exposure back in the tree and in the
            // engine.
            Menu("pasteToolStripMenuItem1");
            Node exposure = Pin("imager/exposure");
            Assert.Equal(copied, exposure.m_NodeValueFloat4.x);
            Assert.Equal(copied, EngineFloat(exposure).x);
        }

        [Fact]
        public void SaveAsDefaultThenLoadFromDefault()
        {
            Host.Reset();
            Panel();
            // 1.75 is stored as the default, 0.5 is typed over it, and loading the default must
            // bring 1.75 back.
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "1.75");
            Select("");
            Menu("saveAsDeafultToolStripMenuItem1");
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "0.5");
            Select("");
            Menu("loadFromDefaultToolStripMenuItem");
            Node exposure = Pin("imager/exposure");
            Assert.Equal(1.75f, exposure.m_NodeValueFloat4.x);
            Assert.Equal(1.75f, EngineFloat(exposure).x);
        }

        [Fact]
        public void AnImagePathSurvivesTheDefaultAndAMissingOneIsAskedForUnderTheViewport()
        {
            Host.Reset();
            Panel();
            // The default render target is put back afterwards: the other tests expect a daylight environment.
            string defaults = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Node.defaultsFolder + "\\rendertarget.xml";
            byte[] saved = File.Exists(defaults) ? File.ReadAllBytes(defaults) : null;
            string sky = Host.WriteFile("sky1.hdr", "x");
            Host.Run("Environment " + sky);
            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Select("");
                Menu("loadEnvironmentFromRhinoToolStripMenuItem");
                // Load environment, save as default and load from default all act on the root
                // selected above.
                Menu("saveAsDeafultToolStripMenuItem1");
                Menu("loadFromDefaultToolStripMenuItem");
                Node texture = Pin("environment/texture");
                Assert.Equal(sky, texture.m_NodeValueString);
                Assert.Equal(sky, Host.Ui(() => OctaneWrapper.GetStringAttribute(texture.m_OctaneApiNode, "filename")));

                // The relink prompt stays up for a while, so the viewport's timer ticks under it.
                File.Delete(sky);
                int prompts = 0;
                // Twenty handlers are queued. Each counts the form it is handed and returns true
                // for the first 19 forms and false on the 20th.
                Host.Answer(Enumerable.Repeat<Func<Form, bool>>(form => ++prompts < 20, 20).Cast<object>().ToArray());
                Menu("loadFromDefaultToolStripMenuItem");
                // More than one prompt means the relink prompt came up again while the viewport
                // ran.
                Assert.True(prompts > 1);
                // No error messages may come from the timer ticks under the prompt.
                Assert.Empty(Host.Messages);
            }
            finally
            {
                if (saved != null)
                    File.WriteAllBytes(defaults, saved);
                else
                    File.Delete(defaults);
                // New, closing the viewport and clearing the environment undo what this test set
                // up in the host.
                Host.Run("New");
                Host.Run("OctaneRenderCloseViewport");
                Host.Run("Environment None");
            }
        }

        [Fact]
        public void ExportAndImportRenderTargetSettings()
        {
            Host.Reset();
            Panel();
            string file = Path.Combine(Host.TempDir, "target.xml");
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "1.25");
            Select("");
            // The path is queued for the export's file dialog.
            Host.Answer(file);
            Menu("exportRendertargetSettingsToolStripMenuItem");
            Assert.True(File.Exists(file));
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "0.5");
            Select("");
            // Import with no queued path must change nothing: exposure stays 0.5.
            Menu("importRendertargetSettingsToolStripMenuItem");
            Assert.Equal(0.5f, Pin("imager/exposure").m_NodeValueFloat4.x);
            Host.Answer(file);
            // With the exported file queued, import brings back 1.25 in the tree and the engine.
            Menu("importRendertargetSettingsToolStripMenuItem");
            Node exposure = Pin("imager/exposure");
            Assert.Equal(1.25f, exposure.m_NodeValueFloat4.x);
            Assert.Equal(1.25f, EngineFloat(exposure).x);
        }

        [Fact]
        public void ImportingADamagedRenderTargetFileKeepsTheCurrentSettings()
        {
            Host.Reset();
            Panel();
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "1.25");
            Node root = Select("");
            // The XML is cut off after its opening tags, so loading it fails.
            Host.Answer(Host.WriteFile("damaged.xml", "<NodeSerializerArrayContainer><NodeSerializerList>"));
            Menu("importRendertargetSettingsToolStripMenuItem");
            // Exactly one message, from the loader's exception handling.
            Assert.Single(Host.Messages);
            Assert.StartsWith("Exception in LoadNodesFromMaterialFile", Host.Messages[0]);
            // The render target is the same object as before, not a partly loaded replacement.
            Assert.Same(root, Host.Ui(() => RenderManager.GetCurrentRenderTargetNode()));
            Assert.Equal(1.25f, Pin("imager/exposure").m_NodeValueFloat4.x);
        }

        [Fact]
        public void RenderTargetSavedToAViewFollowsTheActiveView()
        {
            Host.Reset();
            Panel();
            Host.Run("View Top");
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "2");
            Select("");
            // Saving to the active view renames the root after that view.
            Menu("saveRendertargetToViewToolStripMenuItem1");
            Assert.Equal("Top", Pin("").m_PinName);
            // An edit after saving is kept with the view's render target.
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", "3");

            Host.Run("View Perspective");
            // Another view falls back to the default render target.
            Assert.Equal("default rendertarget", Pin("").m_PinName);
            Host.Run("View Top");
            // Back on Top, the later value 3 is there, not the saved 2.
            Assert.Equal(3f, Pin("imager/exposure").m_NodeValueFloat4.x);

            Select("");
            // After deleting, Top also shows the default render target.
            Menu("deleteRendertargetFromViewToolStripMenuItem");
            Assert.Equal("default rendertarget", Pin("").m_PinName);
            Assert.Empty(Host.Messages);
            // Perspective is restored for later tests.
            Host.Run("View Perspective");
        }

        [Fact]
        public void ReloadAllTexturemapsReachesTheEngine()
        {
            Host.Reset();
            Panel();
            Host.Run("Environment " + Host.WriteFile("sky1.hdr", "x"));
            Select("");
            Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            Host.Run("Environment None");
            Select("");
            // The texture map reload runs against a texture pin whose host environment was already
            // cleared, and must raise no message.
            Menu("reloadAllTexturemapsToolStripMenuItem1");
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void SceneExportShowsTheDemoMessages()
        {
            Host.Reset();
            Panel();
            Select("");
            Menu("exportSceneToOCSToolStripMenuItem");
            Menu("exportSceneToORBXToolStripMenuItem");
            // Both export entries only print their demo messages, in menu order.
            Assert.Equal(new[] { "Export to OCS is not available in the demo version of the plugin", "Export to ORBX is not available in the demo version of the plugin" }, Host.Messages);
        }

        [Fact]
        public void ApplyAndResetTheDeviceSelection()
        {
            Host.Reset();
            SetupForm panel = Panel("cudaDevicesTabPage");
            // cudaDeviceCheckBox2 stands for device index 1.
            Host.Ui(() => { Host.Field<CheckBox>(panel, "cudaDeviceCheckBox2").Checked = false; });
            Host.Click(() => panel, "cudaDevicesApplyButton");
            Assert.False(Host.Ui(() => OctaneWrapper.GetDeviceRenderActivity(1)));
            Host.Ui(() => { Host.Field<CheckBox>(panel, "cudaDeviceCheckBox2").Checked = true; });
            // Reset reverts the box to the applied state, unchecked.
            Host.Click(() => panel, "cudaDevicesResetButton");
            Assert.False(Host.Ui(() => Host.Field<CheckBox>(panel, "cudaDeviceCheckBox2").Checked));
            Host.Ui(() => { Host.Field<CheckBox>(panel, "cudaDeviceCheckBox2").Checked = true; });
            // The device is reapplied as active for later tests.
            Host.Click(() => panel, "cudaDevicesApplyButton");
            Assert.True(Host.Ui(() => OctaneWrapper.GetDeviceRenderActivity(1)));
        }

        [Fact]
        public void RenderPriorityIsSavedAndSentToTheEngine()
        {
            Host.Reset();
            SetupForm panel = Panel("cudaDevicesTabPage");
            // Index 2 must be saved in the configuration and sent to the engine's s_Priority.
            Host.Ui(() => { panel.renderPriorityComboBox.SelectedIndex = 2; });
            Assert.Equal(2, Host.Ui(() => UiManager.GetConfiguration().m_ConfigurationData.RenderPriority));
            Assert.Equal(2, Host.Ui(() => EngineStatic("s_Priority")));
            // Index 1 is set again for later tests.
            Host.Ui(() => { panel.renderPriorityComboBox.SelectedIndex = 1; });
        }

        [Fact]
        public void LogWindowOpens()
        {
            Host.Reset();
            SetupForm panel = Panel("cudaDevicesTabPage");
            Host.Click(() => panel, "cudaErrorsButton");
            // The log window is found among open forms by its title.
            Form log = Host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Render engine log"));
            Assert.NotNull(log);
            Host.Ui(() => log.Close());
        }

        [Fact]
        public void NetworkPreferencesFeedTheStatusLine()
        {
            Host.Reset();
            SetupForm panel = Panel("cudaDevicesTabPage");
            // The network dialog's first text box gets the address, and OK is set as its result.
            Host.Answer((Func<Form, bool>)(f =>
            {
                f.Controls.OfType<TextBox>().First().Text = "10.0.0.7";
                f.DialogResult = DialogResult.OK;
                return true;
            }));
            Host.Click(() => panel, "networkRenderingButton");
            // The status label is checked through Host.WaitUntil for up to 5000 ms, since it need
            // not change at once.
            Assert.True(Host.WaitUntil(() => Host.Field<Label>(panel, "networkRenderStatusLabel").Text.Contains("10.0.0.7"), 5000));
        }

        [Fact]
        public void ActivationIsNotRequiredInTheDemo()
        {
            Host.Reset();
            SetupForm panel = Panel("activationTabPage");
            // Deactivate then activate, ending in the activated demo state.
            Host.Click(() => panel, "deactivateButton");
            Host.Click(() => panel, "activateButton");
            Assert.Equal("Activation not required in DEMO version", Host.Ui(() => panel.activationStatusLabel.Text));
            Assert.True(Host.Ui(() => panel.AccountActivated));
        }

        [Fact]
        public void NewDocumentResetsTheRenderTarget()
        {
            Host.Reset();
            Panel();
            float before = Pin("imager/exposure").m_NodeValueFloat4.x;
            // Exposure is moved 3 away so the reset after New can be seen.
            SetText(Select("imager/exposure"), "m_NodeEditCtrl_TextBox1", (before + 3).ToString());
            Host.Run("New");
            Assert.Equal(before, Pin("imager/exposure").m_NodeValueFloat4.x);
            // The panel stays visible across New.
            Assert.True(Host.Ui(() => UiManager.GetSetupForm().Visible));
        }
    }
}
