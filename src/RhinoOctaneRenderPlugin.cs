/*
 * Connects OctaneRender to Rhino as a render plug-in: loading registers the setup panel and loads
 * and authenticates the engine. Render either records the active viewport camera while the
 * animation form is capturing, or sizes the image and runs a pipeline. The nested pipeline checks
 * activation, loads or restarts the scene, and pushes camera, sun and resolution into the current
 * render target tree. It then copies Octane's image into the RGBA channel until the sample target
 * is met, and at the end pauses the engine and restores the resolution it overwrote. WriteDocument
 * and ReadDocument store render settings, views, materials, proxies and animation state in one
 * fixed order shared by both.
 */
namespace MelveRo.OctaneRender.RhinoPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using OctaneRenderForRhino;
    using OctaneRenderForRhino.Properties;
    using Rhino;
    using Rhino.Commands;
    using Rhino.Display;
    using Rhino.DocObjects;
    using Rhino.DocObjects.Tables;
    using Rhino.FileIO;
    using Rhino.Geometry;
    using Rhino.PlugIns;
    using Rhino.Render;
    using Rhino.UI;

    /// <summary>
    /// Represents the main entry point for a plug-in.
    /// </summary>
    public class OctaneRenderForRhinoPlugIn : RenderPlugIn
    {
        public OctaneRenderForRhinoPlugIn()
        {
            // Static code reaches the plug-in through Instance; a later construction would replace
            // the stored object.
            Instance = this;
        }

        public static OctaneRenderForRhinoPlugIn Instance { get; private set; }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The panel is registered before UiManager is initialised, and the engine is loaded
            // before authentication is attempted; content registration comes last.
            Rhino.UI.Panels.RegisterPanel(this, typeof(SetupForm), "OctaneRender", OctaneRenderForRhino.Properties.Resources.NewOctaneLogo);
            UiManager.Init();
            UiManager.LoadOctane();
            UiManager.AuthenticateOctane();
            RenderContent.RegisterContent(this);
            return LoadReturnCode.Success;
        }

        protected override void OnShutdown()
        {
            // Shuts the shared Octane session down when Rhino closes the plug-in.
            OctaneWrapper.SharedExit();
        }

        protected override Result RenderWindow(RhinoDoc doc, RunMode modes, bool fastPreview, RhinoView view, Rectangle rect, bool inWindow)
        {
            // Rendering into a view rectangle is not implemented here; the call reports success
            // without drawing anything.
            return Result.Success;
        }

        protected override Result Render(RhinoDoc doc, RunMode mode, bool fastPreview)
        {
            // Stays Ok unless the pipeline returns another code, so the camera-capture branch and
            // a caught exception both end in Success.
            RenderPipeline.RenderReturnCode renderResult = RenderPipeline.RenderReturnCode.Ok;
            try
            {
                // While cameras are being captured for animation, no render happens: the active
                // camera's eye, target and up are appended to three parallel lists, whose entries
                // at the same index form one key.
                if (AnimationForm.m_CaptureCamera == false)
                {
                    Node resolutionNode = null;
                    RenderSettings rs;
                    // When Octane's resolution drives Rhino, the resolution pin's x and y become
                    // the image size and viewport sizing is turned off. For example, a pin of
                    // 1920x1080 makes the render below 1920x1080.
                    if (UiManager.Configuration.SetRhinoResolutionFromOctane)
                    {
                        
                        resolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");

                        if (resolutionNode != null)
                        {
                            rs = doc.RenderSettings;
                            rs.UseViewportSize = false;
                            rs.ImageSize = new Size(resolutionNode.m_NodeValueInt3.x, resolutionNode.m_NodeValueInt3.y);
                            doc.RenderSettings = rs;
                        }
                    }

                    // An open viewport is closed unless the configuration reuses the existing
                    // render target; in that case, or when no viewport is open, rendering is
                    // paused instead.
                    if (UiManager.IsViewportOpen() && !(UiManager.GetConfiguration().m_ConfigurationData.UseExistingRendertarget))
                        UiManager.CloseViewport();
                    else
                        OctaneWrapper.PauseRendering();

                    // The 200x200 value is replaced in both branches: the size comes from the
                    // active viewport or from the document's image size.
                    Size renderSize = new System.Drawing.Size(200, 200);
                    if (doc.RenderSettings.UseViewportSize)
                    {
                        renderSize = doc.Views.ActiveView.ActiveViewport.Size;
                    }
                    else
                    {
                        renderSize = doc.RenderSettings.ImageSize;
                    }
                    // The pipeline always runs in interactive mode, whatever mode was passed, with
                    // a new window that clears the last rendering. Its base Render drives
                    // OnRenderBegin, ContinueModal and OnRenderEnd below.
                    OctaneRenderPipeline pipeline = new OctaneRenderPipeline(doc, RunMode.Interactive, this, renderSize, "OctaneRender", Rhino.Render.RenderWindow.StandardChannels.RGBA, false, true);
                    renderResult = pipeline.Render();
                }
                else
                {
                    RhinoView view = doc.Views.ActiveView;
                    AnimationForm.m_CameraEyePositions.Add(new Point3d(view.ActiveViewport.CameraLocation));
                    AnimationForm.m_CameraTargets.Add(new Point3d(view.ActiveViewport.CameraTarget));
                    AnimationForm.m_CameraUpDirections.Add(new Vector3d(view.ActiveViewport.CameraUp));
                }
            }
            catch (Exception e)
            {
                // The error is shown, and renderResult keeps its value, so the command still
                // reports success.
                UiManager.DisplayException("Render", e);
            }
            // Only a Cancel code maps to Result.Cancel; every other code returns Success.
            if (renderResult == RenderPipeline.RenderReturnCode.Cancel)
                return Result.Cancel;
            return Result.Success;
        }

        /// <summary>
        /// Runs one Octane render inside Rhino's render window, driven by the base pipeline's
        /// callbacks.
        /// </summary>
        class OctaneRenderPipeline : RenderPipeline
        {
            /// <summary>
            /// Set while the error message box is open, so ContinueModal calls made during that
            /// time return true without touching the window.
            /// </summary>
            bool m_DisplayingCudaError;
            /// <summary>
            /// Once set by a log error or by OnRenderEnd, ContinueModal returns false and the modal
            /// loop ends.
            /// </summary>
            bool m_Finished = false;
            RhinoDoc m_Doc;
            Size m_Resolution;
            /// <summary>
            /// Holds the resolution pin's value from before the first overwrite. Both sides being
            /// zero means nothing has been saved yet; OnRenderEnd writes it back.
            /// </summary>
            Size m_OldResolution;

            public OctaneRenderPipeline(RhinoDoc doc, RunMode mode, PlugIn plugin, Size sizeRendering, string caption, Rhino.Render.RenderWindow.StandardChannels channels, bool reuseRenderWindow, bool clearLastRendering)
                : base(doc, mode, plugin, sizeRendering, caption, channels, reuseRenderWindow, clearLastRendering)
            {
                m_Doc = doc;
                m_Resolution = sizeRendering;
            }

            /// <summary>
            /// Writes the active viewport camera, the sun direction and the render size into the
            /// current render target's pins, then sends them to Octane in one update. A missing pin
            /// is skipped, and any exception is shown rather than thrown.
            /// </summary>
            private void SetCameraAndSunDirection()
            {
                try
                {
                    RhinoView view = m_Doc.Views.ActiveView;
                    Point3d eye = view.ActiveViewport.CameraLocation;
                    Point3d target = view.ActiveViewport.CameraTarget;
                    Vector3d up = view.ActiveViewport.CameraUp;

                    // The non-short-circuit | evaluates both properties; the result is true for
                    // normal or two-point perspective.
                    Boolean perspective = view.ActiveViewport.IsPerspectiveProjection
                                        | view.ActiveViewport.IsTwoPointPerspectiveProjection;

                    Node node = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
                    Float4 nodeValueFloat4 = new Float4();
                    if (node != null)
                    {
                        Node chnode = node.GetChildNode("orthographic");
                        if (chnode != null)
                        {
                            // The orthographic pin is an int flag: 1 for a parallel view, 0 for
                            // perspective.
                            chnode.m_NodeValueInt3.x = perspective ? 0 : 1;
                            chnode.SetOctaneApiNodeValue();
                            chnode.SetTreeItemText();
                        }

                        chnode = node.GetChildNode("fov");
                        if (chnode != null)
                        {
                            // A parallel view's negative width in millimetres goes to the scale pin
                            // in metres, as in CameraChangeMonitor.UpdateOctaneCamera.
                            float fov = CameraChangeMonitor.CalculateFov(perspective);
                            Node scaleNode = node.GetChildNode("scale");
                            // A negative value marks a parallel view; for example, -500 stores 0.5
                            // in the scale pin, and the fov pin is not written.
                            if (fov < 0 && scaleNode != null)
                            {
                                scaleNode.m_NodeValueFloat4.x = -(fov / 1000);
                                scaleNode.SetOctaneApiNodeValue();
                                scaleNode.SetTreeItemText();
                                // In this branch the fov pin is refreshed from the API rather than
                                // set, so its tree text below matches the engine's value.
                                chnode.GetOctaneApiNodeValue();
                            }
                            else
                            {
                                chnode.m_NodeValueFloat4.x = fov;
                                chnode.SetOctaneApiNodeValue();
                            }
                            chnode.SetTreeItemText();
                        }
						// A non-zero shutter speed sends the camera through the animation track:
						// the view is appended, the track is packed and time moves to the last
						// frame. The target, pos and up pins are then not written directly.
						if (AnimationForm.m_ShutterSpeed != 0)
						{
							AnimationForm.m_CameraEyePositions.Add(new Point3d(view.ActiveViewport.CameraLocation));
							AnimationForm.m_CameraTargets.Add(new Point3d(view.ActiveViewport.CameraTarget));
							AnimationForm.m_CameraUpDirections.Add(new Vector3d(view.ActiveViewport.CameraUp));
							AnimationForm.PackCameraTrack();
							AnimationForm.SetTimeToLastFrame();
						}
						else
						{
							chnode = node.GetChildNode("target");
							if (chnode != null)
							{
								// ConvertAxis maps Rhino coordinates to Octane's axes. The one
								// Float4 is reused for target, pos and up, so the w of 0 set here
								// carries into the later pins when the target pin exists.
								ApiVector vector = HostManager.ConvertAxis(target.X, target.Y, target.Z);
								nodeValueFloat4.x = vector.x;
								nodeValueFloat4.y = vector.y;
								nodeValueFloat4.z = vector.z;
								nodeValueFloat4.w = 0;
								chnode.m_NodeValueFloat4 = nodeValueFloat4;
								chnode.SetOctaneApiNodeValue();
								chnode.SetTreeItemText();
							}

							chnode = node.GetChildNode("pos");
							if (chnode != null)
							{
								ApiVector vector = HostManager.ConvertAxis(eye.X, eye.Y, eye.Z);
								nodeValueFloat4.x = vector.x;
								nodeValueFloat4.y = vector.y;
								nodeValueFloat4.z = vector.z;
								chnode.m_NodeValueFloat4 = nodeValueFloat4;
								chnode.SetOctaneApiNodeValue();
								chnode.SetTreeItemText();
							}

							chnode = node.GetChildNode("up");
							if (chnode != null)
							{
								ApiVector vector = HostManager.ConvertAxis(up.X, up.Y, up.Z);
								nodeValueFloat4.x = vector.x;
								nodeValueFloat4.y = vector.y;
								nodeValueFloat4.z = vector.z;
								// The up vector is normalised after axis conversion; for example,
								// (0, 0, 2) becomes (0, 0, 1).
								float length = (float)Math.Sqrt(nodeValueFloat4.x * nodeValueFloat4.x
															  + nodeValueFloat4.y * nodeValueFloat4.y
															  + nodeValueFloat4.z * nodeValueFloat4.z);
								nodeValueFloat4.x /= length;
								nodeValueFloat4.y /= length;
								nodeValueFloat4.z /= length;

								chnode.m_NodeValueFloat4 = nodeValueFloat4;
								chnode.SetOctaneApiNodeValue();
								chnode.SetTreeItemText();
							}
						}
                    }
                    
                    // factor in changed sun position, if that hasn't yet been factored in
                    Node envNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("environment");
                    // Only a daylight environment has a sun direction to update; other environment
                    // types are left untouched.
                    if ((envNode != null) &&
                        (envNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT))
                    {
                        // The downward vector is used when the light table gives no direction.
                        Vector3d vec = new Vector3d(0, 0, -1);
                        LightTable lighttable = Rhino.RhinoDoc.ActiveDoc.Lights;

                        if (null != lighttable)
                        {
                            Sun sun = lighttable.Sun;

                            // With lights present, an enabled sun takes precedence; otherwise the
                            // last light's direction is used, and the default remains if reading
                            // it throws. With no lights, the sun's vector is used whenever a Sun
                            // object exists, enabled or not.
                            if (lighttable.Count > 0)
                            {
                                // Determine last added light
                                int lastindex = lighttable.Count - 1;
                                LightObject lastlight = lighttable[lastindex];

                                if ((null != sun) && sun.Enabled)
                                {
                                    vec = sun.Vector;
                                }
                                else
                                {
                                    try
                                    {
                                        vec = lastlight.LightGeometry.Direction;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                if (null != sun)
                                    vec = sun.Vector;
                            }
                        }

                        Node childNode = envNode.GetChildNode("sundir");
                        if (childNode != null)
                        {
                            ApiVector vector = HostManager.ConvertAxis(vec.X, vec.Y, vec.Z);
                            // Each component is negated after axis conversion, so the pin holds
                            // the opposite of the Rhino vector in Octane's axes.
                            childNode.m_NodeValueFloat4.x = -vector.x;
                            childNode.m_NodeValueFloat4.y = -vector.y;
                            childNode.m_NodeValueFloat4.z = -vector.z;
                            childNode.SetOctaneApiNodeValue();
                            childNode.SetTreeItemText();
                        }
                    }

                    // factor in changed resolution, if that hasn't yet been factored in
                    Node resolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                    // Skipped when Rhino's size was taken from Octane, because Render already made
                    // the pipeline size equal to this pin.
                    if ((resolutionNode != null) 
                      && !(UiManager.Configuration.SetRhinoResolutionFromOctane))
                    {
                        // Only the first overwrite is saved. For example, a pin of 1920x1080 with
                        // an 800x600 render stores 1920x1080 here, and the pin becomes 800x600
                        // until OnRenderEnd.
                        if ((m_OldResolution.Width == 0) && (m_OldResolution.Height == 0))
                        {
                            m_OldResolution.Width = resolutionNode.m_NodeValueInt3.x;
                            m_OldResolution.Height = resolutionNode.m_NodeValueInt3.y;
                        }

                        resolutionNode.m_NodeValueInt3.x = m_Resolution.Width;
                        resolutionNode.m_NodeValueInt3.y = m_Resolution.Height;
                        resolutionNode.SetOctaneApiNodeValue();
                        resolutionNode.SetTreeItemText();
                    }

                    // pass changed values to Octane
                    RenderManager.UpdateChangeManager(false);
                }
                catch (Exception e)
                {
                    UiManager.DisplayException("SetCameraAndSunDirection", e);
                }
            }

            /// <summary>
            /// Returning false stops the render before ContinueModal is ever called.
            /// </summary>
            protected override bool OnRenderBegin()
            {
                // check if plugin has been authenticated with plugin and Octane
                if (!UiManager.m_OctaneAuthenticated || !UiManager.GetSetupForm().AccountActivated)
                {
                    Dialogs.ShowMessageBox("OctaneRender for Rhino not activated.  Pls activate the plugin prior to rendering with OctaneRender.",
                        "Warning");
                    return false;
                }

                this.GetRenderWindow().SetProgress("Loading Scene into Octane", 0.1f);
                
                // Announce the render window
                if (UiManager.IsViewportOpen() && (UiManager.GetConfiguration().m_ConfigurationData.UseExistingRendertarget))
                {
                    OctaneWrapper.RestartRendering();
                }
                else
                {
                    RenderManager.StartRender(this.GetRenderWindow());
                    // A cancelled or failed scene load ends the render.
                    if (RenderManager.m_CancelLoad)
                        return false;
                }


                // The camera, sun and resolution are written only after the scene exists, so the
                // render target's pins can be found.
                SetCameraAndSunDirection();

                return true;
            }

            /// <summary>
            /// Polled repeatedly by the base pipeline: true keeps rendering, false ends the modal
            /// loop.
            /// </summary>
            protected override bool ContinueModal()
            {
                // Returning here avoids opening a channel and polling the engine while the error
                // dialog is still up.
                if (m_DisplayingCudaError) return true;

                // Open the full render channel for updates
                Rhino.Render.RenderWindow.Channel fullRenderChannel = this.GetRenderWindow().OpenChannel(Rhino.Render.RenderWindow.StandardChannels.RGBA);
                IntPtr hBmp = IntPtr.Zero;

                // Any non-empty log error is shown once and marks the render finished. The current
                // image is still copied below before false is returned at the end.
                if (OctaneWrapper.GetLastLogError().Length > 0)
                {
                    m_DisplayingCudaError = true;
                    MessageBox.Show("Cuda Error Rendering Scene : " + OctaneWrapper.GetLastLogError());
                    m_DisplayingCudaError = false;
                    m_Finished = true;
                }

                // The engine hands back a GDI bitmap handle, which is turned into a managed Bitmap
                // here.
                if (OctaneWrapper.GetRenderImage(ref hBmp))
                {
                    Bitmap bitmap = System.Drawing.Image.FromHbitmap(hBmp);
                    if (bitmap != null)
                    {
                        var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
                        // The locked pixels are reinterpreted as 32-bit ARGB with the source
                        // stride, whatever the bitmap's own format.
                        var newFormatImage = new Bitmap(data.Width, data.Height, data.Stride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, data.Scan0);
                        bitmap.UnlockBits(data);

                        // Fill
                        for (int y = 0; y < newFormatImage.Height; y++)
                        {
                            for (int x = 0; x < newFormatImage.Width; x++)
                            {
                                System.Drawing.Color c = newFormatImage.GetPixel(x, y);
                                Rhino.Display.Color4f clr = new Rhino.Display.Color4f(c);
                                if (x < this.GetRenderWindow().Size().Width && y < this.GetRenderWindow().Size().Height)
                                    fullRenderChannel.SetValue(x, y, clr);
                            }
                        }

                        newFormatImage.Dispose();
                        this.GetRenderWindow().Invalidate();

                        OctaneResultStatistics statistics = new OctaneResultStatistics();
                        OctaneWrapper.GetResultStatistics(ref statistics);

                        // The progress text shows samples so far against the target, such as
                        // "Rendering 120/500", with the bar fixed at half.
                        this.GetRenderWindow().SetProgress("Rendering " + statistics.samplesPerPixel.ToString() + 
                            "/" + statistics.maxSamplesPerPixel.ToString(), 0.5f);

                        // Finished once the samples per pixel reach the maximum; for example, 500
                        // of 500 ends the render on this poll.
                        RenderManager.SetRenderFinished(statistics.samplesPerPixel >= statistics.maxSamplesPerPixel);

                        bitmap.Dispose();
                        if (RenderManager.GetRenderFinished())
                        {
                            // The channel is disposed here because returning early skips the
                            // dispose at the end.
                            fullRenderChannel.Dispose();
                            return false; // If we return false, the plug-in will exit ContinueModal
                        }
                    }
                }

                if (fullRenderChannel != null)
                    fullRenderChannel.Dispose();

                // After a log error, m_Finished is true and the loop stops; otherwise polling
                // continues.
                return !m_Finished; // If we return false, the plug-in will exit ContinueModal
            }

            protected override void OnRenderEnd(RenderEndEventArgs e)
            {
                // Marks the render finished, so any later ContinueModal call returns false.
                this.GetRenderWindow().SetProgress("Finished Rendering", 1.0f);
                // Last notification, clean-up channels and windows
                m_Finished = true;

                // paused rather than shutdown, mainly to support OctaneConnect
                // and the rendertarget nodetree display
                if (!UiManager.IsViewportOpen() || !(UiManager.GetConfiguration().m_ConfigurationData.UseExistingRendertarget))
                    OctaneWrapper.UnregisterLogCallback();
                // The engine is paused in every case; the log callback is dropped only when the
                // open viewport's render target is not being reused.
                OctaneWrapper.PauseRendering();

                // Writes back the resolution saved in SetCameraAndSunDirection, which only
                // overwrote the pin when Rhino's size was not taken from Octane.
                if (!(UiManager.Configuration.SetRhinoResolutionFromOctane))
                {
                    Node resolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                    if (resolutionNode != null)
                    {
                        resolutionNode.m_NodeValueInt3.x = m_OldResolution.Width;
                        resolutionNode.m_NodeValueInt3.y = m_OldResolution.Height;
                        resolutionNode.SetOctaneApiNodeValue();
                        resolutionNode.SetTreeItemText();
                    }
                }

                // Sends the restored resolution to Octane.
                RenderManager.UpdateChangeManager(false);
            }

            protected override bool OnRenderWindowBegin(RhinoView view, Rectangle rectangle)
            {
                // Do not call base.  This will prevent the "Show Extended Stats" dialog
                return true;
            }
        }

        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            // WriteDocument writes nothing without history, so no empty plug-in chunk is asked
            // for that ReadDocument would then fail to read.
            return options.IncludeHistory;
        }

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            try
            {
                // Nothing is written when history is excluded; ShouldCallWriteDocument then asks
                // for no plug-in data, so ReadDocument never meets an empty chunk. The layout must
                // stay in the same order as the reads there.
                if (!options.IncludeHistory)
                    return;

                // Layout: material count, view count, default render target tree, each view tree,
                // each material tree, live-geometry count and GUIDs, proxy material count and
                // trees, Octane version, shutter speed, and the environment sync flag.
                archive.WriteInt(MaterialElementManager.m_Materials.Count);
                // need view count.
                archive.WriteInt(ViewElementManager.m_Views.Count);

                // for restoring render settings page
                ViewManager.GetDefaultSceneRenderTargetNode().SaveNodeTreeToArchivableDictionary(archive);

                // save views
                foreach (Node viewNode in ViewElementManager.m_Views.Values)
                {
                    viewNode.SaveNodeTreeToArchivableDictionary(archive);
                }

                // write materials to archive
                foreach (Node materialNode in MaterialElementManager.m_Materials.Values)
                {
                    materialNode.SaveNodeTreeToArchivableDictionary(archive);
                }

                // Only the live-geometry keys are stored; ReadDocument registers each with -1 and
                // the proxy loader rebuilds the values.
                archive.WriteInt(ProxyManager.m_LiveGeometryObjects.Count);

                // for live geometry, need to keep a list of guids to write to archive
                // the values will be recalced when reading back in
                foreach (System.Guid guid in ProxyManager.m_LiveGeometryObjects.Keys)
                {
                    archive.WriteGuid(guid);
                }

                archive.WriteInt(ProxyManager.m_ProxyMaterials.Count);
                foreach (Node proxyMaterialNode in ProxyManager.m_ProxyMaterials.Values)
                {
                    proxyMaterialNode.SaveNodeTreeToArchivableDictionary(archive);
                }

                // These three trailing fields are read inside their own try in ReadDocument, so
                // files that lack them still load.
                archive.WriteInt(OctaneWrapper.GetOctaneVersion());
                archive.WriteInt(AnimationForm.m_ShutterSpeed);
                // False is written when there is no setup form, so the archive keeps the same
                // field count either way.
                if(UiManager.GetSetupForm() != null)
                    archive.WriteBool(UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked);
                else
                {
                    archive.WriteBool(false);
                }
            }
            catch (Exception e)
            {
                UiManager.DisplayException("WriteDocument", e);
            }
        }

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            try
            {
                // An import merges into the open scene: only pasted proxies are checked, and the
                // plug-in's archive data is not read.
                if (options.ImportMode)
                {
                    ProxyManager.CheckPastedProxy();
                    return;
                }

                // Plug-in state is reset before any stored data is loaded.
                RenderManager.SetupForNewScene();

                // header
                int materialCount = archive.ReadInt();
                int viewCount = archive.ReadInt();

                // The first tree is the default render target, read before the views in the order
                // WriteDocument wrote it.
                Node node = Node.LoadNodeTreeFromArchivableDictionary(archive);
                ViewManager.m_DefaultRenderTargetNode = node;
                
                for (int count = 0; count < viewCount; count++)
                {
                    node = Node.LoadNodeTreeFromArchivableDictionary(archive);
                    // Each view is added back at the element index stored in its own node.
                    ViewManager.AppendViewNode(node, node.m_ElementIndex);
                }                
                
                // restore materials
                for (int count = 0; count < materialCount; count++)
                {
                    node = Node.LoadNodeTreeFromArchivableDictionary(archive);
                    if (node == null)
                        break;
                }
                int proxyCount = archive.ReadInt();

                for (int count = 0; count < proxyCount; count++)
                {
                    // load the guid into the dictionary for live geometry.
                    System.Guid guid = new System.Guid();
                    guid =archive.ReadGuid();
                    // Each live-geometry GUID starts at -1 until LoadProxiesFromSceneSaveData
                    // fills it in.
                    ProxyManager.m_LiveGeometryObjects.Add(guid, -1);
                }

                // The tree is rebuilt once the default render target and all views are in place.
                ViewManager.RecreateTree();

                int proxyMaterialCount = archive.ReadInt();

                for (int count = 0; count < proxyMaterialCount; count++)
                {
                    node = Node.LoadNodeTreeFromArchivableDictionary(archive);
                    if (node == null)
                        break;
                }

                // A file without a version field keeps 2000000. That value is below 2050000, so
                // its exposure is adjusted when the running engine is newer.
                int savedOctaneVersion = 2000000;
                // The sync option is cleared first, so a file without that field leaves it off.
                if(UiManager.GetSetupForm() != null)
                    UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked = false;
                try
                {
                    savedOctaneVersion = archive.ReadInt();
                    AnimationForm.m_ShutterSpeed = archive.ReadInt();
                    // A negative stored shutter speed is clamped to 0.
                    if (AnimationForm.m_ShutterSpeed < 0)
                        AnimationForm.m_ShutterSpeed = 0;
                    if (UiManager.GetSetupForm() != null)
                        UiManager.GetSetupForm().syncEnvironmentStripMenuItem.Checked = archive.ReadBool();
                }
                catch(Exception)
                {
                    // older versions may not have written the version to the archive
                }

                // Exposure is multiplied by the constant raised to (gamma - 1). A gamma of 1 gives
                // a factor of 1 and leaves exposure unchanged; a larger gamma scales it by a
                // greater power of the constant.
                if (savedOctaneVersion < 2050000 && OctaneWrapper.GetOctaneVersion() >= 2050000)
                {
                    // if old file format, adjust the exposure values to match octane behavior for older files
                    Node imagerNode = ViewManager.m_DefaultRenderTargetNode.GetChildNode("imager");
                    // A missing imager, exposure or gamma node throws here; the outer catch shows
                    // the error, and proxies are then not loaded.
                    Node exposureNode = imagerNode.GetChildNode("exposure");
                    Node gammaNode = imagerNode.GetChildNode("gamma");
                    // apply gamma to adjust
                    exposureNode.m_NodeValueFloat4.x = exposureNode.m_NodeValueFloat4.x
                              * (float)Math.Pow(0.4627450980392157, gammaNode.m_NodeValueFloat4.x - 1.0f);
                    exposureNode.SetOctaneApiNodeValue();
                    exposureNode.SetTreeItemText();
                }

                // Proxies are loaded last, once the GUIDs registered above and the rebuilt tree
                // are both in place.
                ProxyManager.LoadProxiesFromSceneSaveData();
           }

            catch (Exception e)
            {
                UiManager.DisplayException("ReadDocument", e);
            }
        }

        protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
        {
            // Adds a single OctaneRender page to Rhino's options dialog.
            pages.Add(new CustomOptionPage());
        }


        /// <summary>
        /// Hosts ConfigurationForm as an options page; apply saves the form, and the other buttons
        /// keep the base behaviour.
        /// </summary>
        class CustomOptionPage : OptionsDialogPage
        {
            /// <summary>
            /// Each page instance creates one form, and PageControl returns that same form every
            /// time.
            /// </summary>
            private ConfigurationForm m_control = new ConfigurationForm();

            public CustomOptionPage() : base("OctaneRender") { }
            public CustomOptionPage(string name) : base(name) { }

            public override Control PageControl
            {
                get
                {
                    return m_control;
                }
            }

            public override bool OnApply()
            {
                // The form's settings are saved before the base class handles the apply.
                this.m_control.SaveButtonClicked();
                return base.OnApply();
            }

            public override void OnCancel()
            {
                base.OnCancel();
            }

            public override void OnDefaults()
            {
                base.OnDefaults();
            }

            public override void OnHelp()
            {
                base.OnHelp();
            }
        }


        protected override void CreatePreview(CreatePreviewEventArgs args)
        {
            bool matNeedsDelete = false;
            try
            {
                // Only Octane materials get a preview from this plug-in; any other content returns
                // without an image.
                if (args.PreviewContent is OctaneRenderMaterial == false)
                    return;
                if (args.Quality != PreviewSceneQuality.Full)
                {
                    // Lower quality passes get the logo scaled to the requested size, avoiding an
                    // engine render.
                    args.PreviewImage = new Bitmap(Resources.octane_logo_100_100, args.PreviewImageSize);
                    return;
                }
                OctaneRenderMaterial material = args.PreviewContent as OctaneRenderMaterial;
                if (material == null)
                    return;

                // Create node if needed
                if(material.OctaneApiNode == IntPtr.Zero)
                {
                    material.CreateOctaneMaterial();
                    matNeedsDelete = true;
                }

                // Setup
                IntPtr bitmap = IntPtr.Zero;

                // Figure out a sample number based on quality level
                int finalSamples = 10;
                // Only Full quality gets past the check above, so previews render with 500
                // samples.
                switch(args.Quality)
                {
                    case PreviewSceneQuality.Low:
                        finalSamples = 10;
                        break;
                    case PreviewSceneQuality.Medium:
                        finalSamples = 50;
                        break;
                    case PreviewSceneQuality.Full:
                        finalSamples = 500;
                        break;
                }

                // Ask Octane for material image
                OctaneWrapper.PreviewMaterial(material.OctaneApiNode, 
                                              args.PreviewImageSize.Width, 
                                              args.PreviewImageSize.Height, 
                                              finalSamples, 
                                              1.0f, 
                                              ref bitmap);

                // The image is copied into a managed Bitmap, and then the native handle is
                // released through the wrapper.
                args.PreviewImage = Bitmap.FromHbitmap(bitmap);
                OctaneWrapper.DeleteObject(bitmap);

                if (matNeedsDelete)
                    material.DeleteMaterialApiNode();
            }
            catch(Exception e)
            {
                // The temporary node made for this preview goes too.
                if (matNeedsDelete)
                    ((OctaneRenderMaterial)args.PreviewContent).DeleteMaterialApiNode();
                // The error is shown instead of failing the preview call.
                UiManager.DisplayException("CreatePreview", e);
            }
        }
    }

    /// <summary>
    /// The fixed GUID gives the command a stable identity across sessions.
    /// </summary>
    [System.Runtime.InteropServices.Guid("88b3e950-53de-411d-a8f7-34e29461cb80")]
    public class OctaneRenderForRhinoCommand : Command
    {
        public OctaneRenderForRhinoCommand()
        {
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static OctaneRenderForRhinoCommand Instance { get; private set; }

        public override string EnglishName
        {
            get
            {
                return "OctaneRenderForRhino";
            }
        }

        /// <summary>
        /// Opens the setup panel if it is hidden, or shows a message if it is already visible; both
        /// paths report success.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
			Guid id = SetupForm.PanelId;
            bool isvis = Rhino.UI.Panels.IsPanelVisible(id);

            if (!isvis)
            {
                Rhino.UI.Panels.OpenPanel(id);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("The OctaneRender for Rhino panel is already visible.");
            }

            return Result.Success;
        }
    }

    /// <summary>
    /// A serializable flat record of one node: its type and pin name, its own and its parent's
    /// reference numbers linking records into a tree, and its float, int and string values.
    /// </summary>
    [System.Serializable]
    public class NodeSerializer
    {
        string nodeType = "";
        int nodeReferenceNumber = 0;
        /// <summary>
        /// Has no initializer, so it starts at 0, the same as a node's own reference number.
        /// </summary>
        int parentNodeReferenceNumber;
        string pinName = "";
        Float4 nodeValueFloat4 = new Float4(0f, 0f, 0f, 0f);
        Int3 nodeValueInt3 = new Int3(0, 0, 0);
        string nodeValueString = "";

        public int NodeReferenceNumber
        {
            get { return nodeReferenceNumber; }
            set { nodeReferenceNumber = value; }
        }

        public string NodeType
        {
            get { return nodeType; }
            set { nodeType = value; }
        }

        public int ParentNodeReferenceNumber
        {
            get { return parentNodeReferenceNumber; }
            set { parentNodeReferenceNumber = value; }
        }

        public string PinName
        {
            get { return pinName; }
            set { pinName = value; }
        }

        public Float4 NodeValueFloat4
        {
            get { return nodeValueFloat4; }
            set { nodeValueFloat4 = value; }
        }

        public Int3 NodeValueInt3
        {
            get { return nodeValueInt3; }
            set { nodeValueInt3 = value; }
        }

        public string NodeValueString
        {
            get { return nodeValueString; }
            set { nodeValueString = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves every field at the defaults set above.
        /// </summary>
        public NodeSerializer()
        {
        }
    }
}
