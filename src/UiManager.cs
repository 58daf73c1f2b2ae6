/*
 * Static hub that links the plugin's setup and viewport forms to the render engine wrapper and the
 * render manager. The form instances, configuration, engine flags and display bitmaps all live in
 * static fields, so Init must run before Configuration or GetConfiguration is used. Most accessors
 * dereference the setup or viewport form without a null check, so callers must know that form
 * exists. Frames arrive through SetRenderBitmap, which keeps a full-size copy and a zoomed copy
 * for the picture box, and RefreshRenderBitmap redraws the zoomed copy from the stored full-size
 * one. The Pick methods turn a viewport click into an engine query and write the result back into
 * render-target nodes or open the matching material.
 */
using System;
using Rhino.UI;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Rhino;
using System.Drawing;
using Rhino.Render;
namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Identifies an element either by a string, stored in both the material and view fields, or by
    /// a Guid stored as the proxy index; the unused side is left null or Guid.Empty.
    /// </summary>
    public class ElementIndex
    {
        public string m_MaterialIndex;
        public string m_ViewIndex;
        public Guid m_ProxyIndex;

        public ElementIndex(string idx)
        {
            m_MaterialIndex = idx;
            m_ViewIndex = idx;
            m_ProxyIndex = Guid.Empty;
        }

        public ElementIndex(Guid idx)
        {
            m_MaterialIndex = null;
            m_ViewIndex = null;
            m_ProxyIndex = idx;
        }
    };
    public class UiManager
    {
        public static int viewportPadding = 6;
        public static SetupForm m_SetupForm = null;
        public static ViewportForm m_ViewportForm = null;
        public static Configuration m_Configuration = null;
        /// <summary>
        /// Becomes true only after SharedStart succeeds, so LoadOctane never starts the engine
        /// again once it is running.
        /// </summary>
        private static bool m_OctaneStarted = false;
        public static bool m_OctaneAuthenticated = false;

        /// <summary>
        /// Zoomed image assigned to the picture box; it is replaced, and the old one disposed, on
        /// every update.
        /// </summary>
        private static Bitmap m_ScaledRenderBitmap = null;
        /// <summary>
        /// Unscaled copy of the last frame; RefreshRenderBitmap rescales from it, so a zoom change
        /// needs no new frame.
        /// </summary>
        private static Bitmap m_FullSizeRenderBitmap = null;


        /// <summary>
        /// Reads through m_Configuration, so it throws NullReferenceException if Init has not run.
        /// </summary>
        public static ConfigurationData Configuration
        {
            get { return GetConfiguration().m_ConfigurationData; }
        }

        /// <summary>
        /// Drops the references to both forms without closing or disposing them, and replaces the
        /// configuration with a fresh instance.
        /// </summary>
        public static void Init()
        {
            m_SetupForm = null;
            m_ViewportForm = null;
            m_Configuration = new Configuration();
        }

        public static SetupForm GetSetupForm()
        {
            return m_SetupForm;
        }

        public static ViewportForm GetViewportForm()
        {
            return m_ViewportForm;
        }

        public static Configuration GetConfiguration()
        {
            return m_Configuration;
        }

        public static void DisplayException(string method, Exception ex)
        {
            // The stack trace is placed before the message in the single box text.
            System.Windows.Forms.MessageBox.Show(@"Exception in " + method + @" " + ex.StackTrace + @" " + ex.Message);
        }

        public static bool IsResolutionLocked()
        {
            return GetSetupForm().resolutionLockCheckBox.Checked;
        }

        /// <summary>
        /// IsViewportOpen is tested first so IsChangeLocked is never called on a null or disposed
        /// form.
        /// </summary>
        public static bool IsInChangeLockMode()
        {
            return IsViewportOpen() && GetViewportForm().IsChangeLocked();
        }

        public static void SetContinueButtonEnabled(bool enabled)
        {
            GetViewportForm().ViewportPlayButton.Enabled = enabled;
        }

        public static void SetPauseButtonEnabled(bool enabled)
        {
            GetViewportForm().ViewportPauseButton.Enabled = enabled;
        }

        public static void SetActivationStatus()
        {
            GetSetupForm().SetActivationStatus();
        }

        /// <summary>
        /// Copies each device's render and priority checkbox states to the engine by index, then
        /// saves the device config once; both checkbox arrays must hold at least GetDeviceCount
        /// entries in device order.
        /// </summary>
        public static void ApplyCudaDevices()
        {
            int deviceCount = OctaneWrapper.GetDeviceCount();
            for (int i = 0; i < deviceCount; i++)
            {
                OctaneWrapper.SetDeviceRenderActivity(i, (GetSetupForm().m_CudaCheckBoxes[i].Checked == true));
                OctaneWrapper.SetDeviceUsesRenderPriority(i, (GetSetupForm().m_CudaPriorityCheckBoxes[i].Checked == true));
            }
            OctaneWrapper.SaveDeviceRenderConfig();
        }

        public static bool IsViewportOpen()
        {
            // A disposed form counts as closed, so a viewport that was closed while its reference
            // is still held reads as not open.
            return GetViewportForm() != null && GetViewportForm().IsDisposed == false;
        }

        public static bool IsSetupWindowOpen()
        {
            return GetSetupForm() != null && GetSetupForm().IsDisposed == false;
        }

        /// <summary>
        /// Size of panel1, the viewport's drawing area; requires an existing viewport form.
        /// </summary>
        public static int GetViewportWidth()
        {
            return GetViewportForm().panel1.Width;
        }

        public static int GetViewportHeight()
        {
            return GetViewportForm().panel1.Height;
        }

        public static void CloseViewport()
        {
            if (IsViewportOpen())
            {
                GetViewportForm().Close();
            }
        }

        public static void CloseSetupWindow()
        {
        }


        /// <summary>
        /// Keeps two clones of the incoming frame (bm itself is neither stored nor disposed here)
        /// and draws a zoomed version into one of them for display.
        /// </summary>
        public static void SetRenderBitmap(Bitmap bm)
        {
            // Any exception, such as a missing viewport or setup form, is caught and ignored, so a
            // failure partway through returns without reporting anything.
            try
            {
                if (m_ScaledRenderBitmap != null)
                {
                    m_ScaledRenderBitmap.Dispose();
                }

                if (m_FullSizeRenderBitmap != null)
                {
                    m_FullSizeRenderBitmap.Dispose();
                }

                m_ScaledRenderBitmap = (Bitmap)bm.Clone();
                m_FullSizeRenderBitmap = (Bitmap)bm.Clone();

                // The scaled clone keeps the full frame size; zoom only changes the rectangle bm
                // is drawn into, and the rest of the canvas shows background.
                Graphics sg = Graphics.FromImage(m_ScaledRenderBitmap);

                int scaledWidth = m_ScaledRenderBitmap.Width;
                int scaledHeight = m_ScaledRenderBitmap.Height;

                // Zoom index 1 gives 75%, 2 gives 50%, 3 gives 25%, 4 gives 150%, and any other
                // index keeps 100%. For an 800x600 frame, index 1 gives 600x450 (multiply before
                // divide, so 801*3/4 = 600), and index 4 gives 1200x900, of which only the
                // top-left 800x600 fits the canvas.
                switch (GetViewportForm().zoomComboBox.SelectedIndex)
                {
                    case 1:
                        scaledWidth = m_ScaledRenderBitmap.Width * 3 / 4;
                        scaledHeight = m_ScaledRenderBitmap.Height * 3 / 4;
                        break;
                    case 2:
                        scaledWidth = m_ScaledRenderBitmap.Width / 2;
                        scaledHeight = m_ScaledRenderBitmap.Height / 2;
                        break;
                    case 3:
                        scaledWidth = m_ScaledRenderBitmap.Width / 4;
                        scaledHeight = m_ScaledRenderBitmap.Height / 4;
                        break;
                    case 4:
                        scaledWidth = (int)(m_ScaledRenderBitmap.Width * 1.5f);
                        scaledHeight = (int)(m_ScaledRenderBitmap.Height * 1.5f);
                        break;
                }

                // The whole canvas is cleared to the setup form's back color first, otherwise the
                // cloned frame's own pixels would remain around a shrunken image.
                Brush outside_region_brush = System.Drawing.SystemBrushes.FromSystemColor(GetSetupForm().BackColor);
                sg.FillRectangle(outside_region_brush, 0, 0, m_ScaledRenderBitmap.Width, m_ScaledRenderBitmap.Height);
                sg.DrawImage(bm, new Rectangle(0, 0, scaledWidth, scaledHeight));

                // When the render target's resolution width (x of its resolution node) differs
                // from the bitmap width, the columns from that width to the right edge are covered
                // down to scaledHeight; e.g. bitmap 1000 wide, resolution 800, covers a 200-pixel
                // strip starting at x = 800.
                int actualWidth = m_ScaledRenderBitmap.Width;
                int aspectedWidth = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution").m_NodeValueInt3.x;
                if (actualWidth != aspectedWidth)
                {
                    sg.FillRectangle(outside_region_brush, aspectedWidth, 0, actualWidth - aspectedWidth, scaledHeight);
                }
                // The Graphics is released before DrawRenderRegion draws its overlay onto the same
                // scaled bitmap.
                sg.Dispose();
                {
                    ViewportForm.DrawRenderRegion(m_ScaledRenderBitmap);
                }

                GetViewportForm().pictureBox1.Image = m_ScaledRenderBitmap;

                // Forces a full collection and blocks until pending finalizers have run, on every
                // frame.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch(Exception ex)
            {
                        
            }

        }

        /// <summary>
        /// Redraws the displayed image from the stored full-size frame with the current zoom; the
        /// scaling, background and width-masking steps match SetRenderBitmap.
        /// </summary>
        public static void RefreshRenderBitmap()
        {
            try
            {
                // The previous scaled bitmap is disposed once the picture box shows its replacement.
                Bitmap previousScaledBitmap = m_ScaledRenderBitmap;
                // If no frame has been stored yet this throws before the field changes, and the
                // catch leaves the displayed image as it was.
                m_ScaledRenderBitmap = (Bitmap)m_FullSizeRenderBitmap.Clone();

                Graphics sg = Graphics.FromImage(m_ScaledRenderBitmap);

                int scaledWidth = m_ScaledRenderBitmap.Width;
                int scaledHeight = m_ScaledRenderBitmap.Height;

                switch (GetViewportForm().zoomComboBox.SelectedIndex)
                {
                    case 1:
                        scaledWidth = m_ScaledRenderBitmap.Width * 3 / 4;
                        scaledHeight = m_ScaledRenderBitmap.Height * 3 / 4;
                        break;
                    case 2:
                        scaledWidth = m_ScaledRenderBitmap.Width / 2;
                        scaledHeight = m_ScaledRenderBitmap.Height / 2;
                        break;
                    case 3:
                        scaledWidth = m_ScaledRenderBitmap.Width / 4;
                        scaledHeight = m_ScaledRenderBitmap.Height / 4;
                        break;
                    case 4:
                        scaledWidth = (int)(m_ScaledRenderBitmap.Width * 1.5f);
                        scaledHeight = (int)(m_ScaledRenderBitmap.Height * 1.5f);
                        break;
                }

                Brush outside_region_brush = System.Drawing.SystemBrushes.FromSystemColor(GetSetupForm().BackColor);
                sg.FillRectangle(outside_region_brush, 0, 0, m_ScaledRenderBitmap.Width, m_ScaledRenderBitmap.Height);
                // Draws from the stored full-size bitmap rather than from a caller-supplied frame.
                sg.DrawImage(m_FullSizeRenderBitmap, new Rectangle(0, 0, scaledWidth, scaledHeight));

                int actualWidth = m_ScaledRenderBitmap.Width;
                int aspectedWidth = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution").m_NodeValueInt3.x;
                if (actualWidth != aspectedWidth)
                {
                    sg.FillRectangle(outside_region_brush, aspectedWidth, 0, actualWidth - aspectedWidth, scaledHeight);
                }
                sg.Dispose();
                {
                    ViewportForm.DrawRenderRegion(m_ScaledRenderBitmap);
                }

                GetViewportForm().pictureBox1.Image = m_ScaledRenderBitmap;
                previousScaledBitmap.Dispose();
            }
            catch (Exception ex)
            {

            }
        }



        /// <summary>
        /// Each statistics setter writes straight to its label, so it must run on the UI thread
        /// with the viewport form existing.
        /// </summary>
        public static void SetStatisticsLine1(string str)
        {
            GetViewportForm().RenderStatisticsLabel1.Text = str;
        }

        public static void SetStatisticsLine2(string str)
        {
            GetViewportForm().RenderStatisticsLabel2.Text = str;
        }

        public static void SetStatisticsLine3(string str)
        {
            GetViewportForm().RenderStatisticsLabel3.Text = str;
        }




        /// <summary>
        /// Each mode test reads one viewport checkbox; the Pick methods below return at once unless
        /// their mode is on.
        /// </summary>
        public static bool IsInPickFocusMode()
        {
            return GetViewportForm().AutofocusCheckBox.Checked;
        }

        public static bool IsInPickMaterialMode()
        {
            return GetViewportForm().pickMaterialCheckBox.Checked;
        }

        public static bool IsInPickWhiteBalanceMode()
        {
            return GetViewportForm().pickWhiteBalanceCheckBox.Checked;
        }

        public static bool IsInRenderRegionMode()
        {
            return GetViewportForm().pickRenderRegionCheckBox.Checked;
        }


        /// <summary>
        /// Asks the engine for the focus distance at pixel (x, y) and writes it into the camera's
        /// focalDepth node; a result of 0 is treated as no hit and ignored.
        /// </summary>
        public static void PickFocus(int x, int y)
        {
            if (IsInPickFocusMode() == false)
            {
                return;
            }

            Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
            if (camera == null)
            {
                return;
            }

            float focus = 0;

            focus = OctaneWrapper.PickFocus(x, y);
            if(focus == 0)
            {
                return;
            }

            Node focalDepth = camera.GetChildNode("focalDepth");
            if (focalDepth == null)
            {
                return;
            }

            // Only a changed value is written; then autofocus is set to 0, both nodes are pushed
            // to the engine and tree, and the change manager is updated.
            if (focalDepth.m_NodeValueFloat4.x != focus)
            {
                focalDepth.m_NodeValueFloat4.x = focus;
                focalDepth.SetOctaneApiNodeValue();
                focalDepth.SetTreeItemText();

                Node autofocus = camera.GetChildNode("autofocus");
                if (autofocus != null)
                {
                    autofocus.m_NodeValueInt3.x = 0;
                    autofocus.SetOctaneApiNodeValue();
                    autofocus.SetTreeItemText();
                }

                RenderManager.UpdateChangeManager(false);
            }
        }

        /// <summary>
        /// Unlike PickFocus there is no no-hit check: whatever the engine writes into the Float3 is
        /// copied to x, y and z of white_balance (w is left as is), and the change manager is
        /// always updated.
        /// </summary>
        public static void PickWhiteBalance(int x, int y)
        {
            if (IsInPickWhiteBalanceMode() == false)
            {
                return;
            }

            Node imager = RenderManager.GetCurrentRenderTargetNode().GetChildNode("imager");
            if (imager == null)
            {
                return;
            }

            Float3 white_balance = new Float3();

            OctaneWrapper.PickWhiteBalance(x, y, ref white_balance);

            Node whitebalance = imager.GetChildNode("white_balance");
            if (whitebalance == null)
            {
                return;
            }

            whitebalance.m_NodeValueFloat4.x = white_balance.x;
            whitebalance.m_NodeValueFloat4.y = white_balance.y;
            whitebalance.m_NodeValueFloat4.z = white_balance.z;
            whitebalance.SetOctaneApiNodeValue();
            whitebalance.SetTreeItemText();
            RenderManager.UpdateChangeManager(false);
        }

        /// <summary>
        /// Maps the engine material node under (x, y) back to the document render material whose
        /// OctaneApiNode is that same pointer, and opens it in the editor.
        /// </summary>
        public static void PickMaterial(int x, int y)
        {
            if (IsInPickMaterialMode() == false)
            {
                return;
            }

            IntPtr octaneMaterialNode = OctaneWrapper.PickMaterial(x, y);

            if (octaneMaterialNode == IntPtr.Zero)
            {
                return;
            }

            OctaneRenderMaterial material = null;

            // Scans every render material of the active document without breaking, so if several
            // share the pointer the last match wins.
            foreach (RenderMaterial rm in RhinoDoc.ActiveDoc.RenderMaterials)
            {
                if(rm is OctaneRenderMaterial)
                {
                    OctaneRenderMaterial orm = (OctaneRenderMaterial)rm;
                    if(orm.OctaneApiNode == octaneMaterialNode)
                    {
                        material = orm;
                    }
                }
            }

            if(material != null)
                material.OpenInEditor();
            else
            {
                // Reached when no OctaneRenderMaterial in the document holds the picked pointer.
                MessageBox.Show("The material for this geometry is not an Octane material.");
            }

        }

        /// <summary>
        /// Guarded by IsSetupWindowOpen, so the call does nothing when the setup form is null or
        /// disposed; the disable method below works the same way.
        /// </summary>
        public static void EnableOpenViewportButton()
        {
            if (IsSetupWindowOpen())
            {
                GetSetupForm().SettingsOpenViewportButton.Enabled = true;
            }
        }

        public static void DisableOpenViewportButton()
        {
            if (IsSetupWindowOpen())
            {
                GetSetupForm().SettingsOpenViewportButton.Enabled = false;
            }
        }


        /// <summary>
        /// Copies the checkbox into the configuration data and persists it at once.
        /// </summary>
        public static void SaveResolutionLockToConfiguration()
        {
            GetConfiguration().m_ConfigurationData.ResolutionLocked = GetSetupForm().resolutionLockCheckBox.Checked;
            GetConfiguration().SaveSettings();
        }

        /// <summary>
        /// Sets the authenticated flag and returns true in every case.
        /// </summary>
        public static bool AuthenticateOctane()
        {
            m_OctaneAuthenticated = true;
            return true;
        }


        /// <summary>
        /// On SharedStart failure it shows a message and leaves m_OctaneStarted false, so a later
        /// call tries to start the engine again.
        /// </summary>
        public static void LoadOctane()
        {
            if(!m_OctaneStarted)
            { 
                // check to make sure the Octane can be started
                bool load_result = OctaneWrapper.SharedStart("YOUR_PLUGIN_ID");

                if (load_result == false)
                {
                    System.Windows.Forms.MessageBox.Show("Error Starting Octane - Unable to initiate Octane engine");
                    return;
                }
                else            
                {

                    m_OctaneStarted = true;
                    OctaneWrapper.RegisterLogCallback();
                }
            }

        }



        /// <summary>
        /// Runs setup in a fixed order: engine start, new form, engine project reset and
        /// node-reference clearing, then either a full load from the project file when no default
        /// render target node exists or just a proxy reload, and finally the device list and
        /// settings tree.
        /// </summary>
        public static void DEPRECIATED_ShowSetupForm()
        {
            if (IsSetupWindowOpen() == false)
            {
                LoadOctane();
                AuthenticateOctane();


                m_SetupForm = new SetupForm();

                SetActivationStatus();
                OctaneWrapper.RegisterLogCallback();
                OctaneWrapper.ResetProject();
                RenderManager.ClearAllOctaneApiNodeReferences();
                OctaneWrapper.ClearLastLogError();

                if (ViewManager.m_DefaultRenderTargetNode == null)
                {
                    RenderManager.LoadAllOctaneInfoFromProjectFile();
                }
                else
                {
                    ProxyManager.LoadAllProxies();
                }

                GetSetupForm().PopulateCudaDevices();

                Process process = Process.GetCurrentProcess();

                IntPtr handle = process.MainWindowHandle;
                process.Dispose();

                SetupForm setupForm = GetSetupForm();

                // The current render target is cleared before GetCurrentRenderTargetNode fills the
                // settings tree.
                RenderManager.ClearCurrentRenderTarget();

                RenderManager.GetCurrentRenderTargetNode().FillTreeView(GetSetupForm().settingsTreeView);

                Application.DoEvents();
                ProxyManager.SetupProxyButton();
                HostManager.PopulateSelectionMaterialsComboBox();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("OctaneRender Setup window is already open");
            }

        }

        /// <summary>
        /// IsViewportOpen short-circuits, so the checkbox is only read on a live form.
        /// </summary>
        public static bool IsCameraLocked()
        {
            return IsViewportOpen() && GetViewportForm().cameraLockCheckBox.Checked;
        }


        /// <summary>
        /// Requires a non-null setup form; nulling the field makes IsSetupWindowOpen report false
        /// afterwards.
        /// </summary>
        public static void SetupWindowDispose()
        {
            m_SetupForm.Dispose();
            m_SetupForm = null;
        }

        /// <summary>
        /// Requires the setup form: activation is read from it and its dirty geometry list is
        /// cleared before the viewport form is created.
        /// </summary>
        public static void ShowViewportForm()
        {
            if(IsViewportOpen() == false)
            {
                // make sure plugin is activated before opening viewport
                if(GetSetupForm().AccountActivated == false)
                {
                    MessageBox.Show("You must be activate the plugin in order to open the viewport");
                    return;
                }

                GetSetupForm().ClearDirtyGeometyList();

                // The form is stored before StartRender runs, since the cancel path described
                // below disposes it through this field.
                m_ViewportForm = new ViewportForm();

                Process process = Process.GetCurrentProcess();

                IntPtr handle = process.MainWindowHandle;
                process.Dispose();


                // start the render
                RenderManager.StartRender(null);

                // If the render load was cancelled, StartRender has already shut down and
                // disposed the new viewport form, so it is never shown.
                if (RenderManager.m_CancelLoad == true)
                {
                    return;
                }


                // Shown only if the field is still set after StartRender; the settings tree is
                // then refilled from the current render target and the viewport timer started.
                if (m_ViewportForm != null)
                {
                    // Showing with the Rhino main window as owner keeps the viewport above that
                    // window.
                    GetViewportForm().Show(RhinoApp.MainWindow());
                    RenderManager.GetCurrentRenderTargetNode().FillTreeView(GetSetupForm().settingsTreeView);

                    GetViewportForm().StartTimer();
                }
            }

            else
            {
                System.Windows.Forms.MessageBox.Show("Viewport is already open");
            }
        }
    }
}
