/*
 * These tests drive the plug-in through the host's command line and UI thread. They check two
 * things. First, that per-document plug-in data written into a saved .3dm file comes back on Open
 * or Import: a file trimmed of its trailing fields, a packaged texture and a proxy block. Second,
 * that the configuration file under local application data is written, read back, recreated after
 * damage only with consent, and keeps the password out of plain text. Each test starts with
 * Host.Reset. Plug-in state is read from static fields, some reached by reflection. Host.Answer
 * must be queued before the click or command that opens the dialog it answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Type.GetField with only a name finds public fields only, so this works only while the
        /// non-public ProxyManager keeps m_LiveGeometryObjects as a public static Dictionary keyed
        /// by object id.
        /// </summary>
        static System.Collections.Generic.Dictionary<Guid, int> LiveGeometry()
        {
            return (System.Collections.Generic.Dictionary<Guid, int>)typeof(UiManager).Assembly
                .GetType("MelveRo.OctaneRender.RhinoPlugin.ProxyManager").GetField("m_LiveGeometryObjects").GetValue(null);
        }

        /// <summary>
        /// The exposure value lives in the x part of m_NodeValueFloat4 of the imager's exposure
        /// child node of the default render target.
        /// </summary>
        static Node Exposure()
        {
            return ViewManager.GetDefaultSceneRenderTargetNode().GetChildNode("imager").GetChildNode("exposure");
        }

        /// <summary>A box made live, a view with its own render target, an edited exposure, a shutter and the sync flag, saved.</summary>
        static string SaveSceneWithPlugInData(out Guid boxId)
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            RenderTests.OpenPanel();
            Host.Run("Material Red");
            Host.Run("Select box");
            // Waiting for an enabled, unchecked box makes the click below switch live update on
            // rather than off.
            Host.WaitUntil(() => UiManager.GetSetupForm().liveUpdateCheckBox.Enabled && !UiManager.GetSetupForm().liveUpdateCheckBox.Checked);
            Host.Click(() => UiManager.GetSetupForm(), "liveUpdateCheckBox");
            Host.Click(() => UiManager.GetSetupForm(), "saveRendertargetToViewToolStripMenuItem1");
            Host.Click(() => UiManager.GetSetupForm(), "syncEnvironmentStripMenuItem");
            // Node values and the static shutter speed are plugin state owned by the UI thread, so
            // they are set inside Host.Ui.
            Host.Ui(() =>
            {
                Exposure().m_NodeValueFloat4.x = 2.5f;
                AnimationForm.m_ShutterSpeed = 40;
            });
            // The box is the document's only object here, so First gives its id.
            boxId = Host.Ui(() => RhinoDoc.ActiveDoc.Objects.First().Id);
            // A fresh name per call keeps tests that both save scenes from reading each other's
            // file.
            string file = Path.Combine(Host.TempDir, "scene-" + Guid.NewGuid().ToString("N") + ".3dm");
            Assert.True(Host.Run("Save " + file));
            // Starting a new document means the caller's Open loads into a document other than the
            // one just saved.
            Host.Run("New");
            return file;
        }

        [Fact]
        public void SavedPlugInDataComesBackWhenTheFileIsOpened()
        {
            Guid boxId;
            string file = SaveSceneWithPlugInData(out boxId);
            Assert.True(Host.Run("Open " + file));
            Host.Ui(() =>
            {
                // Each value set before saving is checked: exposure, exactly one view entry, the
                // box still live, shutter 40 and the sync flag.
                Assert.Equal(2.5f, Exposure().m_NodeValueFloat4.x);
                Assert.Single(ViewElementManager.m_Views);
                Assert.True(LiveGeometry().ContainsKey(boxId));
                Assert.Equal(40, AnimationForm.m_ShutterSpeed);
                Assert.True(UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked);
            });
            // No message box text was recorded while saving or opening.
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void AnOlderFileWithoutVersionShutterAndSyncFlagStillLoads()
        {
            Guid boxId;
            string file = SaveSceneWithPlugInData(out boxId);
            // An older plug-in wrote everything up to the proxy materials: drop the version, shutter and sync flag.
            XElement root = XElement.Load(file);
            // The saved file is XML here, and the plug-in's data is the base64 text of its
            // "plugin" element.
            byte[] data = Convert.FromBase64String(root.Element("plugin").Value);
            // This relies on the version, shutter and sync flag being the last 9 bytes written; a
            // field appended after them would change that count.
            root.Element("plugin").Value = Convert.ToBase64String(data.Take(data.Length - 9).ToArray());
            root.Save(file);

            Assert.True(Host.Run("Open " + file));
            Host.Ui(() =>
            {
                // Without a version the file counts as older than 2.5 and its exposure is scaled by 0.4627^(gamma-1).
                float gamma = ViewManager.GetDefaultSceneRenderTargetNode().GetChildNode("imager").GetChildNode("gamma").m_NodeValueFloat4.x;
                // With gamma 1 the factor is 1 and 2.5 stays; with gamma 2 the expected value is
                // 2.5 × 0.46274… ≈ 1.1569. The float result is compared to 4 decimal places.
                Assert.Equal(2.5 * Math.Pow(0.4627450980392157, gamma - 1), Exposure().m_NodeValueFloat4.x, 4);
                Assert.Single(ViewElementManager.m_Views);
                Assert.True(LiveGeometry().ContainsKey(boxId));
                // Shutter speed was 40 in memory before Open, so reading an older file must set it
                // to 0 rather than leave it.
                Assert.Equal(0, AnimationForm.m_ShutterSpeed);
                Assert.False(UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked);
            });
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void APackagedTextureKeepsItsPackageWhenTheFileIsOpened()
        {
            Host.Reset();
            RenderTests.OpenPanel();
            // Sets the host's environment to a one-byte file. Selecting the tree root and loading
            // from the host then creates the plug-in's environment texture node.
            Host.Run("Environment " + Host.WriteFile("sky1.hdr", "x"));
            PanelTests.Select("");
            PanelTests.Menu("loadEnvironmentFromRhinoToolStripMenuItem");
            Host.Run("Environment None");
            // A function rather than a node, so each call looks the node up afresh after Open.
            Func<Node> texture = () => ViewManager.GetDefaultSceneRenderTargetNode().GetChildNode("environment").GetChildNode("texture");
            // A texture read from an ORBX package: its name inside the package, and the package.
            Host.Ui(() =>
            {
                texture().m_NodeValueString = "maps/sky.hdr";
                texture().m_Package = "sky.orbx";
            });
            string file = Path.Combine(Host.TempDir, "packaged.3dm");
            Host.Run("Save " + file);
            Host.Run("Open " + file);
            Host.Ui(() =>
            {
                Assert.Equal("maps/sky.hdr", texture().m_NodeValueString);
                Assert.Equal("sky.orbx", texture().m_Package);
                // The package must reach the node's render API attribute too, not only the node's
                // own field.
                Assert.Equal("sky.orbx", OctaneWrapper.GetStringAttribute(texture().m_OctaneApiNode, "package"));
            });
            Assert.Empty(Host.Messages);
        }

        /// <summary>
        /// Cast to the non-generic IDictionary, so the test needs no knowledge of the proxy value
        /// type.
        /// </summary>
        static System.Collections.IDictionary Proxies()
        {
            return (System.Collections.IDictionary)typeof(UiManager).Assembly
                .GetType("MelveRo.OctaneRender.RhinoPlugin.ProxyManager").GetField("m_Proxys").GetValue(null);
        }

        [Fact]
        public void ImportingAFileWithAProxyBlockMakesTheProxyActive()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("part"));
            RenderTests.OpenPanel();
            Host.Run("Select part");
            // The box becomes block Part; selecting Part then selects the block, which enables the
            // proxy file button once the panel catches up.
            Host.Run("Block Part");
            Host.Run("Select Part");
            Assert.True(Host.WaitUntil(() => UiManager.GetSetupForm().objSelectFileButton.Enabled));
            Host.Ui(() => UiManager.GetSetupForm().tabControl1.SelectedTab = UiManager.GetSetupForm().geometryTabPage);
            // Queued before the click, this path is what the file dialog opened by the button
            // returns; the next assert confirms it was used.
            Host.Answer(Host.BoxObj("proxy"));
            Host.Click(() => UiManager.GetSetupForm(), "objSelectFileButton");
            Assert.Equal(Path.Combine(Host.TempDir, "proxy.obj"), Host.Ui(() => UiManager.GetSetupForm().objFileTextBox.Text));
            string file = Path.Combine(Host.TempDir, "blocks.3dm");
            Host.Run("Save " + file);

            Host.Run("New");
            // A new document has no proxies, so one found after Import can only come from the
            // file.
            Assert.Equal(0, Host.Ui(() => Proxies().Count));
            Assert.True(Host.Run("Import " + file));
            Host.Ui(() =>
            {
                // The first object in the document after importing into an empty one is taken as
                // the imported block.
                Guid imported = RhinoDoc.ActiveDoc.Objects.First().Id;
                Assert.True(Proxies().Contains(imported));
            });
            // Opened rather than imported, the document's own proxies come back too.
            Assert.True(Host.Run("Open " + file));
            Assert.True(Host.Ui(() => Proxies().Contains(RhinoDoc.ActiveDoc.Objects.First().Id)));
            Assert.Empty(Host.Messages);
        }

        static string ConfigFile()
        {
            // The tests read and write the real per-user configuration file, so the tests below
            // put changed settings back at their end.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OctaneRender for Rhinoceros", "config.xml");
        }

        /// <summary>
        /// Depth-first search in Controls order; returns the first control of type T below parent,
        /// or null when there is none.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void OptionsPageSavesEachSettingToTheConfigurationFileAndKeepsOldValuesForBadText()
        {
            Host.Reset();
            RenderTests.OpenPanel();
            int interval = Host.Ui(() => UiManager.Configuration.ProgressiveSaveInterval);
            Host.Answer((Func<Form, bool>)(dialog =>
            {
                ConfigurationForm page = Find<ConfigurationForm>(dialog);
                Host.Field<TextBox>(page, "refreshRateTextBox").Text = "321";
                // The text is not a number, so the saved interval must stay the value read before
                // the dialog opened.
                Host.Field<TextBox>(page, "progressiveSaveSamplesTextBox").Text = "1000 samples";
                Host.Field<CheckBox>(page, "useViewportRendertargetCheckBox").Checked = true;
                dialog.DialogResult = DialogResult.OK;
                return true;
            }));
            // The first tab holds the button that opens the options dialog.
            Host.Ui(() => UiManager.GetSetupForm().tabControl1.SelectedIndex = 0);
            Host.Click(() => UiManager.GetSetupForm(), "ConfigurationButton");

            Assert.Contains("<RefreshRate>321</RefreshRate>", File.ReadAllText(ConfigFile()));
            // A new Configuration reads the file again rather than using the plug-in's in-memory
            // settings.
            ConfigurationData readBack = Host.Ui(() => new Configuration().m_ConfigurationData);
            Assert.Equal(321, readBack.RefreshRate);
            Assert.True(readBack.UseExistingRendertarget);
            Assert.Equal(interval, readBack.ProgressiveSaveInterval);
            Assert.Empty(Host.Messages);
            Host.Ui(() =>
            {
                // Turns the render target option off again so later tests start without it.
                UiManager.Configuration.UseExistingRendertarget = false;
                UiManager.GetConfiguration().SaveSettings();
            });
        }

        [Fact]
        public void ADamagedConfigurationFileIsRecreatedWithDefaultsOnlyWhenTheUserAgrees()
        {
            Host.Reset();
            // Truncated XML, so the file cannot be parsed.
            const string damaged = "<ConfigurationData><RefreshRate>12";
            File.WriteAllText(ConfigFile(), damaged);
            Host.Answer("No");
            // With No, the defaults (refresh rate 200) are used in memory and the damaged file is
            // left as it is.
            Assert.Equal(200, Host.Ui(() => new Configuration().m_ConfigurationData).RefreshRate);
            Assert.Equal(damaged, File.ReadAllText(ConfigFile()));

            Host.Answer("Yes");
            ConfigurationData loaded = Host.Ui(() => new Configuration().m_ConfigurationData);
            // Each of the two loads asks the same question once, so the text is recorded twice.
            Assert.Equal(Enumerable.Repeat("Error loading OctaneRender for Rhino configuration.  Recreate configuration file with default settings?", 2), Host.Messages);
            Assert.Equal(200, loaded.RefreshRate);
            Assert.Contains("<RefreshRate>200</RefreshRate>", File.ReadAllText(ConfigFile()));
            // Writes the plug-in's current settings back over the file that was recreated with
            // defaults.
            Host.Ui(() => UiManager.GetConfiguration().SaveSettings());
        }

        [Fact]
        public void TheOnlineAccountPasswordIsSavedEncryptedAndReadBack()
        {
            Host.Reset();
            try
            {
                Host.Ui(() =>
                {
                    UiManager.Configuration.OctaneLivePassword = "pass-word 1";
                    UiManager.GetConfiguration().SaveSettings();
                });
                // The password must not appear as plain text in the file, yet a fresh load must
                // give it back.
                Assert.DoesNotContain("pass-word 1", File.ReadAllText(ConfigFile()));
                Assert.Equal("pass-word 1", Host.Ui(() => new Configuration().m_ConfigurationData.OctaneLivePassword));
                Assert.Empty(Host.Messages);
            }
            finally
            {
                // Runs even when an assert fails, so the saved password does not outlive the test.
                Host.Ui(() =>
                {
                    UiManager.Configuration.OctaneLivePassword = "";
                    UiManager.GetConfiguration().SaveSettings();
                });
            }
        }
    }
}
