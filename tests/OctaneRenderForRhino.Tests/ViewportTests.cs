/*
 * Drives the render viewport end to end through the host. Each test resets the document, imports a
 * box, opens the settings panel and the viewport, then acts through host commands, button clicks,
 * mouse handlers reached by reflection or real X pointer events. It then checks the form's
 * controls, pixels of the shown image and the render target's node tree. Pin values are read
 * twice, once from the plugin's cached node fields and once back from the engine through
 * OctaneWrapper, so most assertions show that a change reached both. Progress comes from the
 * statistics labels, and each test ends by running the close command so the next one starts
 * without a viewport.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MelveRo.OctaneRender.RhinoPlugin;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class ViewportTests
    {
        static ViewportForm Viewport() { return UiManager.GetViewportForm(); }

        /// <summary>
        /// Walks down from the render target node one child name at a time, so Pin("camera", "pos")
        /// yields the camera's pos pin and an empty path yields the render target itself.
        /// </summary>
        static Node Pin(params string[] path)
        {
            Node node = RenderManager.GetCurrentRenderTargetNode();
            foreach (string name in path)
                node = node.GetChildNode(name);
            return node;
        }

        /// <summary>
        /// Reads parameter index 0 from the engine node rather than the cached m_NodeValueFloat4,
        /// so comparing the two shows the engine received the value.
        /// </summary>
        static Float4 EngineFloat(Node node)
        {
            Float4 value = new Float4();
            OctaneWrapper.GetFloat4Param(node.m_OctaneApiNode, 0, ref value);
            return value;
        }

        /// <summary>The vertices of all meshes the engine holds on the render target's "mesh" pin.</summary>
        static int EngineVertices()
        {
            return Host.Ui(() =>
            {
                // The render target's "mesh" pin is treated as a group whose own pins each hold
                // one mesh node.
                IntPtr group = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                // MeshOf is private and static, so it is found by reflection and invoked with a
                // null target.
                MethodInfo meshOf = typeof(OctaneWrapper).GetMethod("MeshOf", BindingFlags.NonPublic | BindingFlags.Static);
                int count = 0;
                for (int i = 0; i < OctaneWrapper.GetPinCount(group); i++)
                {
                    object mesh = meshOf.Invoke(null, new object[] { OctaneWrapper.GetPinNode(group, i) });
                    // Pins without a mesh give null and add nothing. Otherwise the length of the
                    // mesh's Vertices array is added, so two identical boxes give twice the count
                    // of one.
                    if (mesh != null)
                        count += ((Array)mesh.GetType().GetField("Vertices").GetValue(mesh)).Length;
                }
                return count;
            });
        }

        /// <summary>The render target camera's z after "Camera 0 -20 5 1 1 1" in the host (host y becomes -z).</summary>
        static float MovedCameraZ()
        {
            // The expected z comes from the plugin's own axis conversion of the camera command's
            // target, so the test follows that mapping instead of a hand-worked constant.
            return Host.Ui(() => HostManager.ConvertAxis(0, -20, 5).z);
        }

        static void NoMessages()
        {
            // Every collected message is joined with " | " so a failure shows all of them, not
            // just the count.
            Assert.True(Host.Messages.Count == 0, string.Join(" | ", Host.Messages));
        }

        static string Stats(int line)
        {
            // The labels are private fields found by name, with the line number as suffix, so
            // Stats(3) reads RenderStatisticsLabel3.
            return Host.Ui(() => Host.Field<Label>(Viewport(), "RenderStatisticsLabel" + line).Text);
        }

        static int Samples()
        {
            string s = Stats(1);
            // For a label "Samples: 12 ..." the split on spaces gives "12" at index 1. Any other
            // text, such as before the first frame, gives -1, so checks like Samples() > 0 stay
            // false until rendering reports.
            return s.StartsWith("Samples: ") ? int.Parse(s.Split(' ')[1]) : -1;
        }

        /// <summary>A fresh document with one box, the panel open and the viewport open with its first frame shown.</summary>
        static void OpenViewport()
        {
            Host.Reset();
            Assert.True(Host.Run("ImportObj " + Host.BoxObj("box")));
            Panel();
            Host.Run("OctaneRenderOpenViewport");
            // Waits for an image as well as a visible form, so tests that read pixels right after
            // opening have a bitmap to read.
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Viewport().Visible && Viewport().pictureBox1.Image != null));
        }

        static void Panel()
        {
            // The panel command runs only when the setup form is missing or hidden.
            if (!Host.Ui(() => UiManager.GetSetupForm() != null && UiManager.GetSetupForm().Visible))
                Host.Run("OctaneRenderForRhino");
        }

        static void Close()
        {
            Host.Run("OctaneRenderCloseViewport");
        }

        /// <summary>Raises a mouse event on the viewport image the way the window system does.</summary>
        static void Mouse(string evt, MouseButtons button, int x, int y, int delta = 0)
        {
            Host.Ui(() =>
            {
                // Wheel events go to the form itself and all others to the picture box. Only
                // "Click" carries a click count of 1.
                Control target = evt == "Wheel" ? (Control)Viewport() : Viewport().pictureBox1;
                // OnMouseDown, OnMouseMove and the rest are protected on Control, so reflection
                // calls them and the attached handlers run as for a real event.
                typeof(Control).GetMethod("OnMouse" + evt, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(target, new object[] { new MouseEventArgs(button, evt == "Click" ? 1 : 0, x, y, delta) });
            });
        }

        /// <summary>
        /// Native X11 and XTest entry points, used only by Drag to move the real pointer.
        /// </summary>
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        /// <summary>
        /// Display connection opened on the first drag and kept for the rest of the run.
        /// </summary>
        static IntPtr s_Display;

        /// <summary>Drags with the left button across the viewport image with real pointer events on the X display.</summary>
        static void Drag(Point from, Point to)
        {
            if (s_Display == IntPtr.Zero)
                s_Display = XOpenDisplay(IntPtr.Zero);
            // The image-relative points become screen coordinates, because XTest moves the pointer
            // on the whole screen.
            Point a = Host.Ui(() => Viewport().pictureBox1.PointToScreen(from));
            Point b = Host.Ui(() => Viewport().pictureBox1.PointToScreen(to));
            // Screen -1 means the current screen, and button 1 is the left button.
            XTestFakeMotionEvent(s_Display, -1, a.X, a.Y, 0);
            XFlush(s_Display);
            // Each flush is followed by a pause so the window system delivers the step before the
            // next one is sent.
            System.Threading.Thread.Sleep(200);
            XTestFakeButtonEvent(s_Display, 1, true, 0);
            XFlush(s_Display);
            System.Threading.Thread.Sleep(200);
            // A midpoint motion is sent before the end point, so the drag has an intermediate move
            // rather than a single jump. For example, from (300,220) to (340,260) it passes
            // (320,240).
            XTestFakeMotionEvent(s_Display, -1, (a.X + b.X) / 2, (a.Y + b.Y) / 2, 0);
            XTestFakeMotionEvent(s_Display, -1, b.X, b.Y, 0);
            XFlush(s_Display);
            System.Threading.Thread.Sleep(200);
            XTestFakeButtonEvent(s_Display, 1, false, 0);
            XFlush(s_Display);
            System.Threading.Thread.Sleep(300);
        }

        static Point Centre()
        {
            // Half the render target's resolution, so 640 by 480 gives (320,240). Integer division
            // drops the half pixel of odd sizes.
            return Host.Ui(() => new Point(Pin("resolution").m_NodeValueInt3.x / 2, Pin("resolution").m_NodeValueInt3.y / 2));
        }

        static Color PixelAt(int x, int y)
        {
            return Host.Ui(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(x, y));
        }

        static Color CentrePixel()
        {
            Point c = Centre();
            return Host.Ui(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(c.X, c.Y));
        }

        /// <summary>Waits for the next frames after a change, then returns the centre pixel.</summary>
        static Color PixelAfterChange()
        {
            // The result of WaitUntil is ignored. The extra 300 ms lets later frames replace the
            // first before the pixel is read.
            Host.WaitUntil(() => Samples() > 0);
            System.Threading.Thread.Sleep(300);
            return CentrePixel();
        }

        [Fact]
        public void OpenByCommandAndAgainSaysSo()
        {
            // A second open must only report that the viewport is open and leave the panel's open
            // button disabled.
            OpenViewport();
            Host.Run("OctaneRenderOpenViewport");
            Assert.Contains("The OctaneRender Viewport is already open.", Host.Messages);
            Assert.False(Host.Ui(() => UiManager.GetSetupForm().SettingsOpenViewportButton.Enabled));
            Close();
        }

        [Fact]
        public void OpenFromPanelButton()
        {
            Host.Reset();
            Assert.True(Host.Run("ImportObj " + Host.BoxObj("box")));
            Panel();
            Host.Click(() => UiManager.GetSetupForm(), "SettingsOpenViewportButton");
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Viewport().Visible));
            NoMessages();
            Close();
        }

        [Fact]
        public void CloseBoxAndCommandClose()
        {
            OpenViewport();
            // The form is moved before closing so the test can check that closing stored its X
            // position (40) in the configuration.
            Host.Ui(() => Viewport().Location = new Point(40, 30));
            Host.Ui(() => Viewport().Close());
            Assert.False(Host.Ui(() => UiManager.IsViewportOpen()));
            Assert.True(Host.Ui(() => UiManager.GetSetupForm().SettingsOpenViewportButton.Enabled));
            Assert.Equal(40, Host.Ui(() => UiManager.Configuration.ViewportX));
            // The close command after the window was closed must report that nothing is open.
            Close();
            Assert.Contains("The OctaneRender Viewport is not open.", Host.Messages);

            // Reopened within one refresh tick, then closed: the old timer must not tick on.
            OpenViewport();
            Assert.True(Host.Run("OctaneRenderCloseViewport"));
            Assert.False(Host.Ui(() => UiManager.IsViewportOpen()));
            System.Threading.Thread.Sleep(500);
            NoMessages();
        }

        [Fact]
        public void EmptySceneGivesMessageAndLeavesNoViewportThenOpensWithGeometry()
        {
            Host.Reset();
            Panel();
            Host.Run("OctaneRenderOpenViewport");
            // Exactly one message is expected, so any extra warning fails the test.
            Assert.Equal(new[] { "No scene geometry was visible to render" }, Host.Messages);
            Assert.False(Host.Ui(() => UiManager.IsViewportOpen()), "open");
            Assert.True(Host.Ui(() => UiManager.GetSetupForm().SettingsOpenViewportButton.Enabled), "button");
            // No ViewportForm may remain among the open forms, hidden or not, after the failed
            // open.
            Assert.Null(Host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is ViewportForm)));

            Assert.True(Host.Run("ImportObj " + Host.BoxObj("box")));
            Host.Run("OctaneRenderOpenViewport");
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Viewport().Visible && Samples() > 0));
            Close();
        }

        [Fact]
        public void RefreshReloadsTheSceneGeometry()
        {
            OpenViewport();
            // With the box imported a second time and a refresh clicked, the engine's vertex count
            // must double. For example, 24 vertices before must become 48.
            int before = EngineVertices();
            Assert.True(before > 0);
            Assert.True(Host.Run("ImportObj " + Host.BoxObj("box2")));
            Host.Click(Viewport, "ViewportRefreshButton");
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Samples() > 0));
            Assert.Equal(2 * before, EngineVertices());
            NoMessages();
            Close();
        }

        [Fact]
        public void StatisticsGrowAndZoomShrinksTheImage()
        {
            OpenViewport();
            // The first reading may still be -1, so the wait only needs the count to rise above
            // it.
            int first = Samples();
            Assert.True(Host.WaitUntil(() => Samples() > first));
            Assert.StartsWith("Resolution: ", Stats(2));
            Host.WaitUntil(() => Stats(3) == "Finished");
            // Choosing zoom index 2 must shrink the image. The point at one and a half times the
            // centre, e.g. (480,360) at 640 by 480, then lies outside it and must show the panel's
            // background colour.
            Host.Ui(() => Viewport().zoomComboBox.SelectedIndex = 2);
            Point c = Centre();
            Color outside = Host.Ui(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(c.X + c.X / 2, c.Y + c.Y / 2));
            Assert.Equal(Host.Ui(() => UiManager.GetSetupForm().BackColor.ToArgb()), outside.ToArgb());
            Close();
        }

        [Fact]
        public void CameraFollowsTheActiveView()
        {
            OpenViewport();
            Host.Run("Camera 0 -20 5 1 1 1");
            float z = MovedCameraZ();
            // The cached pin is polled until it takes the converted z, and only then is the engine
            // value checked.
            Assert.True(Host.WaitUntil(() => Pin("camera", "pos").m_NodeValueFloat4.z == z));
            Assert.Equal(z, Host.Ui(() => EngineFloat(Pin("camera", "pos")).z));
            Close();
        }

        [Fact]
        public void PauseStopsTheSamplesAndContinueGoesOn()
        {
            OpenViewport();
            Host.Click(Viewport, "ViewportPauseButton");
            Assert.True(Host.Ui(() => Viewport().ViewportPlayButton.Enabled && !Viewport().ViewportPauseButton.Enabled));
            // The count is taken 300 ms after pausing and again 500 ms later, and it must not
            // change in between.
            System.Threading.Thread.Sleep(300);
            int paused = Samples();
            System.Threading.Thread.Sleep(500);
            Assert.Equal(paused, Samples());
            Assert.Equal("Paused", Stats(3));
            Host.Click(Viewport, "ViewportPlayButton");
            Assert.True(Host.WaitUntil(() => Stats(3) != "Paused"));
            Assert.True(Host.Ui(() => Viewport().ViewportPauseButton.Enabled));
            Close();
        }

        [Fact]
        public void PickFocusSetsTheFocalDepth()
        {
            OpenViewport();
            // Ticking the checkbox enters focus picking, so the next click on the image picks a
            // depth.
            Host.Click(Viewport, "AutofocusCheckBox");
            Point c = Centre();
            Mouse("Click", MouseButtons.Left, c.X, c.Y);
            float depth = Host.Ui(() => Pin("camera", "focalDepth").m_NodeValueFloat4.x);
            Assert.True(depth > 0);
            Assert.Equal(depth, Host.Ui(() => EngineFloat(Pin("camera", "focalDepth")).x));
            // After the pick the autofocus pin must read 0.
            Assert.Equal(0, Host.Ui(() => Pin("camera", "autofocus").m_NodeValueInt3.x));
            Close();
        }

        [Fact]
        public void PickMaterialOpensTheOctaneMaterialOrSaysItIsNotOne()
        {
            Host.Reset();
            Assert.True(Host.Run("ImportObj " + Host.BoxObj("box")));
            Host.Ui(() =>
            {
                Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
                Rhino.DocObjects.RhinoObject box = doc.Objects.First();
                // The box gets a plain host material taken from the object, so picking it must
                // report that the material is not an Octane one.
                box.Attributes.MaterialSource = Rhino.DocObjects.ObjectMaterialSource.MaterialFromObject;
                box.Attributes.MaterialIndex = doc.Materials.Add(new Rhino.DocObjects.Material { Name = "Plain" });
            });
            Panel();
            Host.Run("OctaneRenderOpenViewport");
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Viewport().pictureBox1.Image != null));
            Host.Click(Viewport, "pickMaterialCheckBox");
            Point c = Centre();
            Mouse("Click", MouseButtons.Left, c.X, c.Y);
            Assert.Equal(new[] { "The material for this geometry is not an Octane material." }, Host.Messages);
            Close();

            Host.Run("Select All");
            Host.Run("Material Picked");
            // Any material editor windows left by the two host commands are closed and the
            // messages cleared, so the second pick is judged on its own.
            Host.Ui(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MaterialEditor").ToList()) f.Close(); });
            Host.Messages.Clear();
            Host.Run("OctaneRenderOpenViewport");
            Assert.True(Host.WaitUntil(() => UiManager.IsViewportOpen() && Viewport().pictureBox1.Image != null));
            Host.Click(Viewport, "pickMaterialCheckBox");
            // Reuses the centre point from the first pick, since the resolution is unchanged.
            Mouse("Click", MouseButtons.Left, c.X, c.Y);
            NoMessages();
            Assert.True(Host.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MaterialEditor" && f.Visible && f.Text.Contains("Picked"))));
            Close();
        }

        [Fact]
        public void LockViewIgnoresOtherViews()
        {
            OpenViewport();
            Host.Click(Viewport, "lockViewCheckBox");
            Assert.True(Host.Ui(() => UiManager.Configuration.LockView));
            Host.Run("View Top");
            // While the view is locked, a camera move made in the Top view must not reach the
            // camera pin.
            Host.Run("Camera 0 -20 5 1 1 1");
            System.Threading.Thread.Sleep(500);
            Assert.NotEqual(MovedCameraZ(), Host.Ui(() => Pin("camera", "pos").m_NodeValueFloat4.z));
            Host.Click(Viewport, "lockViewCheckBox");
            Close();
        }

        [Fact]
        public void PickWhiteBalanceSetsTheImager()
        {
            OpenViewport();
            Float4 before = Host.Ui(() => Pin("imager", "white_balance").m_NodeValueFloat4);
            Host.Click(Viewport, "pickWhiteBalanceCheckBox");
            // The white balance is picked at pixel (2,2), near the corner rather than on the box.
            Mouse("Click", MouseButtons.Left, 2, 2);
            Float4 after = Host.Ui(() => Pin("imager", "white_balance").m_NodeValueFloat4);
            // The triples are compared as "x,y,z" strings, so a change in any one component
            // passes. The engine check that follows covers only z.
            Assert.NotEqual(before.x + "," + before.y + "," + before.z, after.x + "," + after.y + "," + after.z);
            Assert.Equal(after.z, Host.Ui(() => EngineFloat(Pin("imager", "white_balance")).z));
            Close();
        }

        [Fact]
        public void CameraLockDragAndWheelMoveTheCamera()
        {
            OpenViewport();
            Host.Click(Viewport, "cameraLockCheckBox");
            Float4 before = Host.Ui(() => Pin("camera", "pos").m_NodeValueFloat4);
            // With the camera lock on, a right-button drag 30 pixels to the right must move the
            // camera's x, and the engine must hold the same x.
            Mouse("Down", MouseButtons.Right, 50, 50);
            Mouse("Move", MouseButtons.Right, 80, 50);
            Mouse("Up", MouseButtons.Right, 80, 50);
            Float4 rotated = Host.Ui(() => Pin("camera", "pos").m_NodeValueFloat4);
            Assert.NotEqual(before.x, rotated.x);
            Assert.Equal(rotated.x, Host.Ui(() => EngineFloat(Pin("camera", "pos")).x));
            // One wheel notch (delta 120) must change x again.
            Mouse("Wheel", MouseButtons.None, 50, 50, 120);
            Assert.NotEqual(rotated.x, Host.Ui(() => Pin("camera", "pos").m_NodeValueFloat4.x));
            // The host camera command must not override the locked camera.
            Host.Run("Camera 0 -20 5 1 1 1");
            System.Threading.Thread.Sleep(500);
            Assert.NotEqual(MovedCameraZ(), Host.Ui(() => Pin("camera", "pos").m_NodeValueFloat4.z));
            Host.Click(Viewport, "cameraLockCheckBox");
            Close();
        }

        [Fact]
        public void SaveRenderInEachFormat()
        {
            OpenViewport();
            Host.WaitUntil(() => Samples() > 0);
            // Formats 0 and 1 are saved as .png and 2 and 3 as .exr, so format 3 writes
            // render3.exr.
            for (int format = 0; format < 4; format++)
            {
                Host.Ui(() => UiManager.Configuration.FileSaveFormat = format);
                string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Host.TempDir, "saved")).FullName, "render" + format + (format <= 1 ? ".png" : ".exr"));
                // The path is supplied for the save dialog before the button is clicked, and the
                // file must exist afterwards.
                Host.Answer(path);
                Host.Click(Viewport, "buttonSaveImage");
                Assert.True(File.Exists(path), path);
            }
            NoMessages();
            // The format is reset to 0 so later tests save as the first format.
            Host.Ui(() => UiManager.Configuration.FileSaveFormat = 0);
            Close();
        }

        [Fact]
        public void SaveEnabledPasses()
        {
            OpenViewport();
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Host.TempDir, "saved")).FullName, "passes.exr");
            Host.Answer(path);
            Host.Click(Viewport, "buttonSavePasses");
            Assert.True(File.Exists(path));
            NoMessages();
            Close();
        }

        [Fact]
        public void LoadAndClearBackgroundImage()
        {
            OpenViewport();
            string png = Path.Combine(Directory.CreateDirectory(Path.Combine(Host.TempDir, "background")).FullName, "red.png");
            // An 8 by 8 solid red PNG is written to serve as the background.
            using (Bitmap red = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                red.Save(png);
            }
            Color sky = PixelAt(2, 2);
            // The first click comes before any path is supplied, so the corner pixel must stay the
            // sky colour.
            Host.Click(() => UiManager.GetSetupForm(), "loadBackgroundImageToolStripMenuItem");
            Assert.Equal(sky, PixelAt(2, 2));
            Host.Answer(png);
            Host.Click(() => UiManager.GetSetupForm(), "loadBackgroundImageToolStripMenuItem");
            // A null image counts as sky while the viewport redraws. Red is detected loosely, R
            // above 200 and G below 80, to allow for tone mapping.
            Assert.True(Host.WaitUntil(() => { Color p = Viewport().pictureBox1.Image == null ? sky : ((Bitmap)Viewport().pictureBox1.Image).GetPixel(2, 2); return p.R > 200 && p.G < 80; }));
            // A third click must return the corner to exactly the original sky colour.
            Host.Click(() => UiManager.GetSetupForm(), "loadBackgroundImageToolStripMenuItem");
            Assert.True(Host.WaitUntil(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(2, 2) == sky));
            NoMessages();
            Close();
        }

        [Fact]
        public void RenderRegionDragDarkensOutside()
        {
            OpenViewport();
            // Waits for rendering to finish so the corner reference is the final colour.
            Host.WaitUntil(() => Stats(3) == "Finished");
            Color corner = PixelAt(2, 2);
            Host.Click(Viewport, "pickRenderRegionCheckBox");
            Point c = Centre();
            // Real pointer events are used here, with a 40 by 40 pixel region around the centre.
            Drag(new Point(c.X - 20, c.Y - 20), new Point(c.X + 20, c.Y + 20));
            Assert.True(Host.WaitUntil(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(2, 2).GetBrightness() < corner.GetBrightness()));
            Host.Click(Viewport, "pickRenderRegionCheckBox");
            // Unticking the region checkbox must restore the corner to exactly the reference
            // colour.
            Assert.True(Host.WaitUntil(() => ((Bitmap)Viewport().pictureBox1.Image).GetPixel(2, 2) == corner));
            Close();
        }

        [Fact]
        public void ChangeLockHoldsChangesUntilReleased()
        {
            OpenViewport();
            Assert.True(Host.WaitUntil(() => Stats(3) == "Finished"));
            Host.Click(Viewport, "LockCheckBox");
            // With changes locked, a camera move must only change the status text, and it must
            // stay held after a further 300 ms.
            Host.Run("Camera 0 -20 5 1 1 1");
            Assert.True(Host.WaitUntil(() => Stats(3) == "Finished - changes locked"));
            System.Threading.Thread.Sleep(300);
            Assert.Equal("Finished - changes locked", Stats(3));
            Host.Click(Viewport, "LockCheckBox");
            // Releasing the lock must start rendering again.
            Assert.True(Host.WaitUntil(() => Stats(3) == "Rendering"));
            Close();
        }

        [Fact]
        public void ChooseAnEnabledRenderPass()
        {
            OpenViewport();
            Color beauty = PixelAfterChange();
            Host.Ui(() =>
            {
                Node pass = Pin("renderPasses");
                // Walks the renderPasses children by sibling until it reaches the pin named
                // "Z-depth".
                for (pass = pass.m_FirstChild; pass.m_PinInfo.mFullPinName != "Z-depth"; pass = pass.m_NextSibling) { }
                UiManager.GetSetupForm().settingsTreeView.SelectedNode = pass.m_TreeNode;
                // Selecting the tree node first and then ticking the pass's private checkbox
                // enables the pass, which must make it appear in the viewport's pass list.
                Host.Field<CheckBox>(pass, "m_NodeEditCtrl_CheckBox").Checked = true;
            });
            ToolStripComboBox passes = Host.Ui(() => Host.Field<ToolStripComboBox>(Viewport(), "renderPassComboBox"));
            Assert.True(Host.Ui(() => passes.Items.Contains("Z-depth")));
            Host.Ui(() => passes.SelectedItem = "Z-depth");
            // The Z-depth pass must give a different centre pixel than the beauty image.
            Assert.NotEqual(beauty, PixelAfterChange());
            Close();
        }

        [Fact]
        public void ClayModeChangesTheImage()
        {
            OpenViewport();
            Color before = PixelAfterChange();
            Host.Ui(() => Host.Field<ToolStripMenuItem>(Viewport(), "clayStripMenuItem").PerformClick());
            Assert.NotEqual(before, PixelAfterChange());
            // Switching back to normal mode must give exactly the centre pixel seen before clay
            // mode.
            Host.Ui(() => Host.Field<ToolStripMenuItem>(Viewport(), "clayNormalStripMenuItem").PerformClick());
            Assert.Equal(before, PixelAfterChange());
            Close();
        }
    }
}
