/*
 * Tests of rendering through host commands, each starting from Host.Reset. They cover final
 * renders in the render window, the parallel-view scale, empty scenes, recording and loading a
 * camera animation, the material preview and an engine error mid-render. Tests that need geometry
 * import a box, and OpenPanel clears the panel's "already visible" message so Host.Messages holds
 * only the render's own output. RunRecordingProgress watches render-window labels to collect
 * progress texts during a command. Asserts compare Node values with the engine's through
 * OctaneWrapper, with host coordinates passed through HostManager.ConvertAxis first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelveRo.OctaneRender.RhinoPlugin;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class RenderTests
    {
        /// <summary>The panel stays open across tests; the command says so when it is.</summary>
        internal static void OpenPanel()
        {
            Host.Run("OctaneRenderForRhino");
            // Cleared so the panel's message does not count in the Assert.Empty(Host.Messages)
            // checks.
            Host.Messages.Clear();
        }

        /// <summary>
        /// Takes no Host.Ui of its own; its callers run it inside one.
        /// </summary>
        static Node CameraPin(string pin)
        {
            return RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera").GetChildNode(pin);
        }

        /// <summary>
        /// Like CameraPin, this is called only inside Host.Ui.
        /// </summary>
        static Float4 EngineValue(Node node)
        {
            Float4 value = new Float4();
            OctaneWrapper.GetFloat4Param(node.m_OctaneApiNode, 0, ref value);
            return value;
        }

        /// <summary>Runs a host command while recording every progress text a render window shows (and handing each to
        /// onProgress). A render still running after 30 s is cancelled by closing its window, so a test fails, not hangs.</summary>
        static List<string> RunRecordingProgress(string command, Action<string> onProgress = null)
        {
            List<string> texts = new List<string>();
            HashSet<Form> hooked = new HashSet<Form>();
            // A 1 ms timer, created through Host.Ui, keeps scanning open forms while the command
            // runs.
            System.Windows.Forms.Timer timer = Host.Ui(() => new System.Windows.Forms.Timer { Interval = 1 });
            DateTime end = DateTime.Now.AddSeconds(30);
            timer.Tick += (s, e) =>
            {
                // Render windows are matched by type name.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "RenderWindowForm"))
                {
                    if (DateTime.Now > end)
                        form.Hide();
                    else if (hooked.Add(form))
                        foreach (Label label in form.Controls.OfType<Label>())
                            label.TextChanged += (s2, e2) => { texts.Add(label.Text); onProgress?.Invoke(label.Text); };
                }
            };
            Host.Ui(() => timer.Start());
            Host.Run(command);
            // Disposed after the command so it does not keep firing into later tests.
            Host.Ui(() => timer.Dispose());
            return texts;
        }

        [Fact]
        public void RenderFillsTheWindowWithCameraSunAndSizeThenPutsTheResolutionBack()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            OpenPanel();
            Host.Run("Camera 10 -10 5 1 1 1");
            Host.Run("Sun On 0 1 -1");
            // Taken before the render to check it is put back afterwards.
            Int3 before = Host.Ui(() => RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution").m_NodeValueInt3);

            List<string> progress = RunRecordingProgress("Render");

            string image = Path.Combine(Host.TempDir, "render.png");
            Assert.True(Host.Run("SaveRenderWindow " + image));
            using (Bitmap bitmap = new Bitmap(image))
                Assert.NotEqual(Color.FromArgb(0, 0, 0, 0).ToArgb(), bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2).ToArgb());
            // The last two texts are the final pass count and the finish notice.
            Assert.Equal(new[] { "Rendering 500/500", "Finished Rendering" }, progress.Skip(progress.Count - 2));
            Host.Ui(() =>
            {
                ApiVector eye = HostManager.ConvertAxis(10f, -10f, 5f);
                Assert.Equal(eye.x, CameraPin("pos").m_NodeValueFloat4.x, 3);
                Assert.Equal(eye.z, EngineValue(CameraPin("pos")).z, 3);
                Node sundir = RenderManager.GetCurrentRenderTargetNode().GetChildNode("environment").GetChildNode("sundir");
                ApiVector sun = HostManager.ConvertAxis(0f, 1f, -1f);
                // The sun direction's y is compared negated after axis conversion.
                Assert.Equal(-sun.y, sundir.m_NodeValueFloat4.y, 3);
                Int3 after = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution").m_NodeValueInt3;
                Assert.Equal(before.x, after.x);
                Assert.Equal(before.y, after.y);
            });
            Assert.Empty(Host.Messages);

            // On the open viewport's render target: the viewport's timer takes the frames up to the last one first.
            Host.Ui(() => UiManager.Configuration.UseExistingRendertarget = true);
            Host.Run("OctaneRenderOpenViewport");
            // Whenever a "Rendering " text appears, the viewport is updated until its render
            // finishes, standing in for the viewport's timer.
            progress = RunRecordingProgress("Render", text =>
            {
                if (text.StartsWith("Rendering "))
                    do RenderManager.UpdateViewport(); while (!RenderManager.GetRenderFinished());
            });
            // The flag is cleared and the viewport closed before asserting, so a failure does not
            // leave them set.
            Host.Ui(() => UiManager.Configuration.UseExistingRendertarget = false);
            Host.Run("OctaneRenderCloseViewport");
            Assert.Equal(new[] { "Rendering 500/500", "Finished Rendering" }, progress.Skip(progress.Count - 2));
        }

        [Fact]
        public void RenderOfAParallelViewPutsItsWidthOnTheScalePin()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            OpenPanel();
            // The host's parallel view is as wide as its eye-target distance makes it.
            Host.Run("Camera 1 1 10 1 1 0 50 Parallel");
            Host.Run("Render");
            float near = Host.Ui(() => EngineValue(CameraPin("scale")).x);
            Host.Run("Camera 1 1 40 1 1 0 50 Parallel");
            Host.Run("Render");
            float far = Host.Ui(() => EngineValue(CameraPin("scale")).x);
            // The eye-target distance goes from 10 to 40, so the scale is expected to grow four
            // times.
            Assert.Equal(4 * near, far, 4);
            Assert.True(near > 0);
            // The field of view also stays positive for a parallel view.
            Assert.True(Host.Ui(() => CameraPin("fov").m_NodeValueFloat4.x) > 0);
            Host.Run("View Perspective");
        }

        [Fact]
        public void RenderOfAnEmptySceneSaysSoAndEndsTheRender()
        {
            Host.Reset();
            OpenPanel();
            List<string> progress = RunRecordingProgress("Render");
            Assert.Contains("No scene geometry was visible to render", Host.Messages);
            // With no geometry, the render stops before finishing.
            Assert.DoesNotContain("Finished Rendering", progress);
        }

        [Fact]
        public void RecordAnimationCapturesOneCameraPerFrameWithoutRendering()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            OpenPanel();
            Host.Run("Camera 10 0 0 0 0 0");
            // Four frames at quarter turns from (10,0,0) give eyes at x 10, then y 10, then x -10,
            // and so on; no render window opens.
            List<string> progress = RunRecordingProgress("RecordAnimation 4");
            Assert.Empty(progress);
            Host.Ui(() =>
            {
                // Capture mode is off again after recording.
                Assert.False(AnimationForm.m_CaptureCamera);
                Assert.Equal(4, AnimationForm.m_CameraEyePositions.Count);
                Assert.Equal(10, AnimationForm.m_CameraEyePositions[0].X, 6);
                Assert.Equal(10, AnimationForm.m_CameraEyePositions[1].Y, 6);
                Assert.Equal(-10, AnimationForm.m_CameraEyePositions[2].X, 6);
                Assert.Equal(4, AnimationForm.m_CameraTargets.Count);
                Assert.Equal(4, AnimationForm.m_CameraUpDirections.Count);
            });
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void AnimationDialogLoadsTheTrackAndAShutterMakesTheRenderExtendIt()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            OpenPanel();
            Host.Run("Camera 10 0 0 0 0 0");
            Host.Run("OctaneRenderOpenViewport");
            Host.Click(() => UiManager.GetViewportForm(), "animationButton");
            // Before any recording, the animation button only reports that no track exists.
            Assert.Contains("No camera track found.  Make sure an animation is setup with Capture Method set the RenderFull.", Host.Messages);

            // Four quarter turns bring the camera back to where the viewport last saw it.
            Host.Run("RecordAnimation 4");
            // The dialog is set to frame 1 with shutter 50, then loaded.
            Host.Answer((Func<Form, bool>)(form =>
            {
                Host.Field<NumericUpDown>(form, "frameNumericUpDown").Value = 1;
                Host.Field<NumericUpDown>(form, "shutterNumericUpDown").Value = 50;
                Host.Field<Button>(form, "loadButton").PerformClick();
                return true;
            }));
            Host.Click(() => UiManager.GetViewportForm(), "animationButton");
            Host.Ui(() =>
            {
                Assert.Equal(50, AnimationForm.m_ShutterSpeed);
                // Frame 1 is the first quarter turn, at (0,10,0).
                ApiVector frame1 = HostManager.ConvertAxis(0f, 10f, 0f);
                Assert.Equal(frame1.x, EngineValue(CameraPin("pos")).x, 3);
                Assert.Equal(frame1.z, EngineValue(CameraPin("pos")).z, 3);
            });

            Host.Run("OctaneRenderCloseViewport");
            // Rendering after closing the viewport appends this camera as a fifth frame and makes
            // frame 4 current.
            Host.Run("Camera 0 -20 0 0 0 0");
            Host.Run("Render");
            Host.Ui(() =>
            {
                Assert.Equal(5, AnimationForm.m_CameraEyePositions.Count);
                Assert.Equal(4, AnimationForm.m_CurrentRenderAnimationFrameNumber);
                ApiVector last = HostManager.ConvertAxis(0f, -20f, 0f);
                Assert.Equal(last.z, EngineValue(CameraPin("pos")).z, 3);
            });
            // The single message is the earlier "No camera track found" one.
            Assert.Single(Host.Messages);
        }

        [Fact]
        public void MaterialEditorShowsTheEnginesFullQualityPreview()
        {
            Host.Reset();
            OpenPanel();
            Host.Run("Material Preview");
            Host.Ui(() =>
            {
                // Exactly one material editor is open.
                Form editor = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("Material Editor"));
                Bitmap preview = (Bitmap)Host.Field<PictureBox>(editor, "m_Preview").Image;
                Assert.Equal(new Size(120, 120), preview.Size);
                // The engine's swatch lies on an 8-pixel grey checker board.
                Color a = preview.GetPixel(0, 0), b = preview.GetPixel(8, 0);
                Assert.NotEqual(a, b);
                // Both squares are grey, with equal R, G and B.
                Assert.True(a.R == a.G && a.G == a.B && b.R == b.G && b.G == b.B);
            });
            Assert.Empty(Host.Messages);
        }

        static void SetDevices(bool active)
        {
            Host.Ui(() =>
            {
                SetupForm panel = UiManager.GetSetupForm();
                // The devices tab is selected first, since controls on hidden tabs take no clicks.
                panel.tabControl1.SelectedTab = Host.Field<TabPage>(panel, "cudaDevicesTabPage");
                for (int i = 0; i < OctaneWrapper.GetDeviceCount(); i++)
                    panel.m_CudaCheckBoxes[i].Checked = active;
            });
            Host.Click(() => UiManager.GetSetupForm(), "cudaDevicesApplyButton");
        }

        [Fact]
        public void AnEngineErrorWhileRenderingIsShownAndEndsTheRender()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("box"));
            OpenPanel();
            SetDevices(false);
            List<string> progress = RunRecordingProgress("Render");
            // Devices are switched back on before the asserts, so a failing assert does not leave
            // them off for later tests.
            SetDevices(true);
            Assert.Equal(new[] { "Cuda Error Rendering Scene : No active render device" }, Host.Messages);
            Assert.Equal("Finished Rendering", progress.Last());
            // The error ends the render before any pass count is shown.
            Assert.DoesNotContain(progress, p => p.StartsWith("Rendering "));
        }
    }
}
