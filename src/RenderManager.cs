using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Rhino;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// The render session: the current render target, change updates, loading the scene into the
    /// engine, the viewport refresh loop and the render menu commands.
    /// </summary>
    public class RenderManager
    {
        /// <summary>
        /// Null until first asked for; GetCurrentRenderTargetNode then resolves it from the active
        /// view, or the default render target.
        /// </summary>
        public static Node m_CurrentRenderTargetNode = null;
        /// <summary>
        /// Set when the last scene load was cancelled or failed; the viewport is then not opened.
        /// </summary>
        public static bool m_CancelLoad = false;

        private static OctaneMeshLoader m_MeshLoader = null;
        private static CameraChangeMonitor m_CameraMonitor = null;
        private static bool m_RenderFinished = false;
        private static bool m_RenderPaused = false;
        /// <summary>
        /// Changes made while the viewport's change lock is on; sent once the lock is released.
        /// </summary>
        private static bool m_ChangesPending = false;
        private static bool m_PendingRestart = false;
        private static int m_LastProgressiveSaveSamples = 0;
        private static string m_BackgroundImageFileName = null;

        /// <summary>
        /// Indexed by Configuration FileSaveFormat.
        /// </summary>
        private static string[] m_SaveFormatNames = { "PNG 8 bit", "PNG 16 bit", "EXR", "EXR Tonemapped" };

        public static Node GetCurrentRenderTargetNode()
        {
            if (m_CurrentRenderTargetNode == null)
            {
                Node renderTarget = ViewManager.GetViewNode(HostManager.GetActive3dView());
                if (renderTarget == null)
                {
                    renderTarget = ViewManager.GetDefaultSceneRenderTargetNode();
                }
                m_CurrentRenderTargetNode = renderTarget;
            }
            return m_CurrentRenderTargetNode;
        }

        public static void SetCurrentRenderTarget(Node renderTarget)
        {
            m_CurrentRenderTargetNode = renderTarget;
        }

        public static void ClearCurrentRenderTarget()
        {
            m_CurrentRenderTargetNode = null;
        }

        /// <summary>
        /// Deletes the engine node of a render target that has just been replaced. The geometry
        /// group now hangs on the new target, so it is detached first. The Node tree is kept, with
        /// its handles cleared, so a view can build it again.
        /// </summary>
        public static void DeleteOldRendertarget(Node oldRenderTarget)
        {
            if (oldRenderTarget == null || oldRenderTarget == GetCurrentRenderTargetNode())
            {
                return;
            }

            IntPtr oldApiNode = oldRenderTarget.m_OctaneApiNode;
            if (oldApiNode == IntPtr.Zero || oldApiNode == GetCurrentRenderTargetNode().m_OctaneApiNode)
            {
                return;
            }

            OctaneWrapper.SetPinNodeByPinName(oldApiNode, "mesh", IntPtr.Zero);
            OctaneWrapper.DeleteNode(oldApiNode);
            oldRenderTarget.ClearAllOctaneApiNodeReferences();
        }

        /// <summary>
        /// Makes the engine take the values already written to its nodes. While the viewport's
        /// change lock is on, the update waits until the lock is released.
        /// </summary>
        public static void UpdateChangeManager(bool restartNeeded)
        {
            if (UiManager.IsInChangeLockMode())
            {
                m_ChangesPending = true;
                m_PendingRestart = m_PendingRestart || restartNeeded;
                return;
            }

            bool restart = restartNeeded || m_PendingRestart;
            m_ChangesPending = false;
            m_PendingRestart = false;
            OctaneWrapper.ApplyPendingChanges(restart);
        }

        /// <summary>
        /// Sets the resolution to the viewport panel less the padding, then the camera.
        /// </summary>
        public static void SetResolutionAndCameraPins()
        {
            Node resolutionNode = GetCurrentRenderTargetNode().GetChildNode("resolution");
            if (resolutionNode != null)
            {
                resolutionNode.m_NodeValueInt3.x = UiManager.GetViewportWidth() - UiManager.viewportPadding;
                resolutionNode.m_NodeValueInt3.y = UiManager.GetViewportHeight() - UiManager.viewportPadding;
                resolutionNode.SetOctaneApiNodeValue();
                resolutionNode.SetTreeItemText();
            }
            UpdateCameraMonitor();
        }

        /// <summary>
        /// Takes a new snapshot of the active view and sends it to the render target's camera.
        /// </summary>
        public static void UpdateCameraMonitor()
        {
            m_CameraMonitor = new CameraChangeMonitor();
            m_CameraMonitor.UpdateOctaneCamera();
        }

        /// <summary>
        /// Called on each viewport timer tick; sends the camera only when it has changed.
        /// </summary>
        public static void CheckCameraMonitor()
        {
            // The timer still ticks while StartRender pumps messages during a scene load, and under a
            // prompt while a replaced render target's tree is read back (it has no camera yet).
            if (m_MeshLoader != null || GetCurrentRenderTargetNode().GetChildNode("camera") == null)
            {
                return;
            }
            if (m_CameraMonitor == null)
            {
                UpdateCameraMonitor();
            }
            else if (m_CameraMonitor.CameraHasChanged())
            {
                m_CameraMonitor.UpdateOctaneCamera();
            }
        }

        public static void SetRenderFinished(bool finished)
        {
            m_RenderFinished = finished;
        }

        public static bool GetRenderFinished()
        {
            return m_RenderFinished;
        }

        /// <summary>
        /// Resets the engine and loads the scene: the current render target, the materials and the
        /// scene geometry, with progress and Cancel on the setup panel. With renderWindow null it
        /// starts the viewport render; the viewport form must have been created. A cancelled or
        /// failed load sets m_CancelLoad, and an unshown or open viewport is shut down.
        /// </summary>
        public static void StartRender(Rhino.Render.RenderWindow renderWindow)
        {
            bool loaded = false;
            try
            {
                m_CancelLoad = false;
                m_RenderPaused = false;
                m_LastProgressiveSaveSamples = 0;
                SetRenderFinished(false);
                Node.m_SearchMissingTexturemapCancelled = false;

                OctaneWrapper.PauseRendering();
                OctaneWrapper.ResetProject();
                ClearAllOctaneApiNodeReferences();

                // The loader hangs the geometry on this target's "mesh" pin, so it must exist first.
                Node renderTarget = GetCurrentRenderTargetNode();
                if (renderTarget.m_OctaneApiNode == IntPtr.Zero)
                {
                    renderTarget.CreateOctaneApiNodesForAllPins();
                }
                OctaneRenderMaterial.CreateAllOctaneMaterials();

                LoadSceneGeometry(renderWindow);

                if (OctaneMeshLoader.ErrorString != "")
                {
                    MessageBox.Show(OctaneMeshLoader.ErrorString);
                }

                // The loader connects the geometry only when it was not aborted and found something.
                loaded = !m_CancelLoad && OctaneWrapper.GetPinNodeByName(renderTarget.m_OctaneApiNode, "mesh") != IntPtr.Zero;
                if (loaded)
                {
                    if (renderWindow == null)
                    {
                        if (!UiManager.IsResolutionLocked())
                        {
                            SetResolutionAndCameraPins();
                        }
                        else
                        {
                            UpdateCameraMonitor();
                        }
                        UiManager.DisableOpenViewportButton();
                        UiManager.SetPauseButtonEnabled(true);
                        UiManager.SetContinueButtonEnabled(false);
                        UiManager.GetViewportForm().ClearRenderRegion();
                        OctaneWrapper.SetRenderRegion(false, 0, 0, 0, 0);
                        UiManager.GetViewportForm().SetupRenderPassCombobox();
                        UiManager.GetViewportForm().ActivateCurrentRenderPass();
                    }

                    OctaneWrapper.RegisterLogCallback();
                    OctaneWrapper.ClearLastLogError();
                    OctaneWrapper.SetRenderTargetNode(renderTarget.m_OctaneApiNode);
                    HostManager.SetAnimationButtonsStatus();
                }
            }
            catch (Exception ex)
            {
                loaded = false;
                UiManager.DisplayException("StartRender", ex);
            }

            if (!loaded)
            {
                m_CancelLoad = true;
                if (renderWindow == null && UiManager.IsViewportOpen())
                {
                    UiManager.GetViewportForm().ShutdownViewport();
                    UiManager.GetViewportForm().Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the mesh loader on a worker thread so that Cancel stays live; this thread pumps
        /// messages and shows the load stage until the worker ends.
        /// </summary>
        private static void LoadSceneGeometry(Rhino.Render.RenderWindow renderWindow)
        {
            SetupForm setupForm = UiManager.GetSetupForm();
            OctaneMeshLoader loader = new OctaneMeshLoader();
            m_MeshLoader = loader;

            Thread thread = new Thread(loader.ExtractSceneGeometry);
            // The worker can show dialogs (missing proxy or texture files), which need STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;

            setupForm.HideButtons();
            try
            {
                thread.Start();
                while (!loader.m_ThreadFinished && thread.IsAlive)
                {
                    if (m_CancelLoad)
                    {
                        loader.m_AbortLoad = true;
                    }

                    string status;
                    float progress;
                    if (loader.m_LoadStage == 1)
                    {
                        status = "Counting scene objects...";
                        progress = 0.1f;
                    }
                    else if (loader.m_LoadStage == 2)
                    {
                        status = "Loading geometry " + loader.m_NumElements + " of " + loader.m_MaxElements;
                        progress = 0.1f + (loader.m_MaxElements > 0 ? 0.3f * loader.m_NumElements / loader.m_MaxElements : 0f);
                    }
                    else
                    {
                        status = "Connecting materials...";
                        progress = 0.4f;
                    }
                    setupForm.SetStatusText(status);
                    if (renderWindow != null)
                    {
                        renderWindow.SetProgress(status, progress);
                    }
                    Application.DoEvents();
                    thread.Join(50);
                }
                thread.Join();
            }
            finally
            {
                m_MeshLoader = null;
                setupForm.ShowButtons();
            }
        }

        public static void CancelLoad()
        {
            m_CancelLoad = true;
            if (m_MeshLoader != null)
            {
                m_MeshLoader.m_AbortLoad = true;
            }
        }

        /// <summary>
        /// Empties everything a scene brought in, before a new document or before a document is
        /// read. The default render target is not built here; it is made when first asked for.
        /// </summary>
        public static void SetupForNewScene()
        {
            UiManager.CloseViewport();
            OctaneWrapper.PauseRendering();
            OctaneWrapper.ResetProject();
            ClearAllOctaneApiNodeReferences();

            ViewManager.ClearAllViews();
            MaterialManager.ClearAllMaterials();
            ProxyManager.ClearAllProxies();
            ProxyManager.ClearAllLiveGeometryGuids();
            ClearCurrentRenderTarget();
            m_CameraMonitor = null;
            SetRenderFinished(false);

            AnimationForm.ClearCameraPositionArrays();
            AnimationForm.m_ShutterSpeed = 0;

            OctaneWrapper.ClearBackgroundImage();
            m_BackgroundImageFileName = null;
            Node.m_SearchMissingTexturemapCancelled = false;
        }

        /// <summary>
        /// Used when the document holds no plug-in data: the proxies come from the objects' user
        /// strings. The default render target is built when first asked for.
        /// </summary>
        public static void LoadAllOctaneInfoFromProjectFile()
        {
            ProxyManager.ClearAllProxies();
            ProxyManager.LoadProxiesFromSceneSaveData();
            HostManager.LoadAllOctaneInfoFromSceneSaveData();
        }

        /// <summary>
        /// Forgets every engine handle after ResetProject; the Node trees stay.
        /// </summary>
        public static void ClearAllOctaneApiNodeReferences()
        {
            ViewManager.ClearAllOctaneApiNodeReferences();
            MaterialManager.ClearAllOctaneApiNodeReferences();
            OctaneRenderMaterial.ClearAllApiNodeReferences();
            ProxyManager.ClearAllApiNodeReferences();
            if (m_CurrentRenderTargetNode != null)
            {
                m_CurrentRenderTargetNode.ClearAllOctaneApiNodeReferences();
            }
        }

        /// <summary>
        /// Reloads the scene into the open viewport, on the current render target.
        /// </summary>
        public static void MenuCommand_Refresh()
        {
            if (UiManager.IsViewportOpen())
            {
                StartRender(null);
            }
        }

        /// <summary>
        /// Viewport timer tick: the new frame, the statistics lines, progressive save and any
        /// engine error.
        /// </summary>
        public static void UpdateViewport()
        {
            if (!UiManager.IsViewportOpen() || m_MeshLoader != null || GetCurrentRenderTargetNode().GetChildNode("camera") == null)
            {
                return;
            }

            if (m_ChangesPending && !UiManager.IsInChangeLockMode())
            {
                UpdateChangeManager(false);
            }

            IntPtr hBmp = IntPtr.Zero;
            if (OctaneWrapper.GetRenderImage(ref hBmp))
            {
                Bitmap bitmap = Image.FromHbitmap(hBmp);
                UiManager.SetRenderBitmap(bitmap);
                bitmap.Dispose();
            }

            OctaneResultStatistics statistics = new OctaneResultStatistics();
            OctaneWrapper.GetResultStatistics(ref statistics);
            SetRenderFinished(statistics.samplesPerPixel >= statistics.maxSamplesPerPixel);

            UiManager.SetStatisticsLine1("Samples: " + statistics.samplesPerPixel + " / " + statistics.maxSamplesPerPixel);
            Node resolutionNode = GetCurrentRenderTargetNode().GetChildNode("resolution");
            if (resolutionNode != null)
            {
                UiManager.SetStatisticsLine2("Resolution: " + resolutionNode.m_NodeValueInt3.x + " x " + resolutionNode.m_NodeValueInt3.y);
            }
            string state = GetRenderFinished() ? "Finished" : (m_RenderPaused ? "Paused" : "Rendering");
            if (UiManager.IsInChangeLockMode())
            {
                state += " - changes locked";
            }
            UiManager.SetStatisticsLine3(state);

            ProgressiveSave(statistics.samplesPerPixel);

            // A logged error pauses the render, as it ends a render in the render window. It is
            // cleared before the message box, so the ticks running under the box skip it.
            string error = OctaneWrapper.GetLastLogError();
            if (error.Length > 0)
            {
                OctaneWrapper.ClearLastLogError();
                MenuCommand_PauseRendering();
                MessageBox.Show("Cuda Error Rendering Scene : " + error);
            }
        }

        /// <summary>
        /// Saves the render each time the sample count passes a multiple of the interval.
        /// </summary>
        private static void ProgressiveSave(int samples)
        {
            ConfigurationData config = UiManager.Configuration;
            int interval = config.ProgressiveSaveInterval;
            if (!config.ProgressiveSaveEnabled || interval <= 0)
            {
                return;
            }

            // Fewer samples than last time means the render has restarted.
            if (samples < m_LastProgressiveSaveSamples)
            {
                m_LastProgressiveSaveSamples = 0;
            }
            if (samples / interval > m_LastProgressiveSaveSamples / interval)
            {
                m_LastProgressiveSaveSamples = samples;
                if (!Directory.Exists(config.ProgressiveSaveOutputFolder))
                {
                    Directory.CreateDirectory(config.ProgressiveSaveOutputFolder);
                }
                string fileName = Path.Combine(config.ProgressiveSaveOutputFolder,
                    "OctaneRender_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + samples + GetSaveFormatExtension(config.FileSaveFormat));
                OctaneWrapper.SaveRenderImage(fileName, config.FileSaveFormat);
            }
        }

        private static string GetSaveFormatExtension(int format)
        {
            return format <= 1 ? ".png" : ".exr";
        }

        public static void MenuCommand_SaveRender()
        {
            int format = UiManager.Configuration.FileSaveFormat;
            string extension = GetSaveFormatExtension(format);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = m_SaveFormatNames[format] + "|*" + extension;
            saveFileDialog.DefaultExt = extension;
            saveFileDialog.FileName = "OctaneRender" + extension;
            saveFileDialog.Title = "Save Render";

            if (saveFileDialog.ShowDialog(RhinoApp.MainWindow()) == DialogResult.OK && saveFileDialog.FileName != "")
            {
                if (!OctaneWrapper.SaveRenderImage(saveFileDialog.FileName, format))
                {
                    MessageBox.Show("Unable to save " + saveFileDialog.FileName + " - there is no rendered image yet.");
                }
            }
        }

        /// <summary>
        /// Saves Beauty and every pass enabled under the render target's "renderPasses" node, with
        /// the pass ids the viewport's pass list uses.
        /// </summary>
        public static void MenuCommand_SaveRenderPasses()
        {
            List<int> passIds = new List<int>();
            passIds.Add(0);

            Node renderPasses = GetCurrentRenderTargetNode().GetChildNode("renderPasses");
            if (renderPasses != null)
            {
                for (Node node = renderPasses.m_FirstChild; node != null; node = node.m_NextSibling)
                {
                    if (node.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_BOOL && node.m_NodeValueInt3.x != 0)
                    {
                        int pass = Array.IndexOf(ViewportForm.RenderPasses, node.m_PinInfo.mFullPinName);
                        if (pass > 0)
                        {
                            passIds.Add(pass >= ViewportForm.FIRST_INFO_RENDER_PASS ? 100000 + pass - ViewportForm.FIRST_INFO_RENDER_PASS : pass);
                        }
                    }
                }
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Layered EXR|*.exr";
            saveFileDialog.DefaultExt = ".exr";
            saveFileDialog.FileName = "OctaneRenderPasses.exr";
            saveFileDialog.Title = "Save Render Passes";

            if (saveFileDialog.ShowDialog(RhinoApp.MainWindow()) == DialogResult.OK && saveFileDialog.FileName != "")
            {
                if (!OctaneWrapper.SaveRenderPasses(saveFileDialog.FileName, passIds.ToArray()))
                {
                    MessageBox.Show("Unable to save " + saveFileDialog.FileName + " - there is no rendered image yet.");
                }
            }
        }

        public static bool IsBackgroundImageLoaded()
        {
            return m_BackgroundImageFileName != null;
        }

        public static void MenuCommand_LoadBackgroundImage()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files|*.png;*.jpg;*.jpeg;*.bmp;*.tif;*.tiff";
            openFileDialog.Title = "Load Background Image";
            openFileDialog.InitialDirectory = UiManager.Configuration.BackgroundImageFolder;

            if (openFileDialog.ShowDialog(RhinoApp.MainWindow()) == DialogResult.OK && openFileDialog.FileName != "")
            {
                UiManager.Configuration.BackgroundImageFolder = Path.GetDirectoryName(openFileDialog.FileName);
                UiManager.GetConfiguration().SaveSettings();

                if (OctaneWrapper.SetBackgroundImage(openFileDialog.FileName))
                {
                    m_BackgroundImageFileName = openFileDialog.FileName;
                    UpdateChangeManager(false);
                }
                else
                {
                    MessageBox.Show("Unable to load background image " + openFileDialog.FileName);
                }
            }
        }

        public static void MenuCommand_ClearBackgroundImage()
        {
            OctaneWrapper.ClearBackgroundImage();
            m_BackgroundImageFileName = null;
            UpdateChangeManager(false);
        }

        public static void MenuCommand_PauseRendering()
        {
            OctaneWrapper.PauseRendering();
            m_RenderPaused = true;
            UiManager.SetPauseButtonEnabled(false);
            UiManager.SetContinueButtonEnabled(true);
        }

        public static void MenuCommand_ContinueRendering()
        {
            OctaneWrapper.RestartRendering();
            m_RenderPaused = false;
            UiManager.SetPauseButtonEnabled(true);
            UiManager.SetContinueButtonEnabled(false);
        }

        /// <summary>
        /// Applies the device checkboxes; a viewport render restarts on the new devices.
        /// </summary>
        public static void MenuCommand_ApplyCudaDevices()
        {
            UiManager.ApplyCudaDevices();
            if (UiManager.IsViewportOpen())
            {
                UpdateChangeManager(true);
            }
        }

        /// <summary>
        /// Discards unapplied checkbox changes by reading the devices back from the engine.
        /// </summary>
        public static void MenuCommand_ResetCudaDevices()
        {
            UiManager.GetSetupForm().PopulateCudaDevices();
        }

        /// <summary>
        /// Demo build: activation is not required, so this only shows the demo status again.
        /// </summary>
        public static void MenuCommand_Activate(string userName, string password)
        {
            UiManager.AuthenticateOctane();
            UiManager.SetActivationStatus();
        }

        /// <summary>
        /// Demo build: there is no activation to take back, so the demo status stays.
        /// </summary>
        public static void MenuCommand_Deactivate(string userName, string password)
        {
            UiManager.SetActivationStatus();
        }
    }
}
