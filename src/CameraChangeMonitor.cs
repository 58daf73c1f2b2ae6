/*
 * Keeps a snapshot of the active Rhino view's camera, the host sun state and a
 * perspective-correction flag from the render target, and writes that snapshot into the render
 * target's camera and environment nodes. The constructor takes the first snapshot.
 * CameraHasChanged compares live values against the snapshot, calls UpdateValues to refresh it
 * when it finds a difference, and returns true. UpdateOctaneCamera writes whatever was stored
 * last, so it matches the live view only after construction or a CameraHasChanged call has
 * refreshed the snapshot. CalculateFov is static and reads the active viewport directly, not the
 * snapshot.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Render;
using Rhino.DocObjects.Tables;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class CameraChangeMonitor
    {
        /// <summary>
        /// Baseline values that CameraHasChanged compares with the live view; UpdateValues always
        /// overwrites all of them together.
        /// </summary>
        Point3d m_CameraTarget;
        Point3d m_EyePosition;
        Vector3d m_UpDirection;
        /// <summary>
        /// True for both normal and two-point perspective projections, so switching between those
        /// two does not count as a change.
        /// </summary>
        bool m_Perspective;
        bool m_PerspectiveCorrection;
        /// <summary>
        /// Holds (0, 0, -1) unless the host sun is on and the document's sun exists and is enabled.
        /// </summary>
        Vector3d m_Sun;
        bool m_SunOn;
        double m_LensLength;
        double m_AspectRatio;

        /// <summary>
        /// Reads RhinoDoc.ActiveDoc and its active view at once, so an active document and view
        /// must exist, and the render target must have a "camera" child, because UpdateValues reads
        /// it without a null check.
        /// </summary>
        public CameraChangeMonitor()
        {
            RhinoDoc _RhinoDoc = RhinoDoc.ActiveDoc;
            UpdateValues(_RhinoDoc.Views.ActiveView);
        }

        /// <summary>
        /// Refreshes every field, not just the one that differed, so each call resets the whole
        /// baseline for the next comparison.
        /// </summary>
        void UpdateValues(RhinoView view)
        {
            m_EyePosition = view.ActiveViewport.CameraLocation;
            m_CameraTarget = view.ActiveViewport.CameraTarget;
            m_UpDirection = view.ActiveViewport.CameraUp;
            m_Perspective = view.ActiveViewport.IsPerspectiveProjection || view.ActiveViewport.IsTwoPointPerspectiveProjection;
            m_LensLength = view.ActiveViewport.Camera35mmLensLength;
            // The double cast forces floating division: 1920 by 1080 gives 1.7778, not 1. A zero
            // height gives Infinity, or NaN when the width is also zero; CameraHasChanged compares
            // with Equals, so NaN matches NaN.
            m_AspectRatio = (double)view.ActiveViewport.Bounds.Width / view.ActiveViewport.Bounds.Height;
            m_SunOn = HostManager.HostSunTurnedOn();
            m_Sun = new Vector3d(0, 0, -1);
            if (m_SunOn)
            {
                LightTable lights = RhinoDoc.ActiveDoc.Lights;
                if (lights != null)
                {
                    Sun sun = lights.Sun;
                    if (sun != null && sun.Enabled)
                    {
                        m_Sun = sun.Vector;
                    }
                }
            }
            // Starts at false so that a missing "perspectiveCorrection" node stores false;
            // CameraHasChanged then treats a node that disappears while the flag is true as a
            // change.
            m_PerspectiveCorrection = false;
            Node cameraNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
            Node perspectiveCorrectionNode = cameraNode.GetChildNode("perspectiveCorrection");
            if (perspectiveCorrectionNode != null)
            {
                m_PerspectiveCorrection = perspectiveCorrectionNode.m_NodeValueInt3.x != 0;
            }
        }


        /// <summary>
        /// Checks run in a fixed order and the first difference found wins: camera and lens, then
        /// sun on/off, then sun direction, then perspective correction. Every path that returns
        /// true calls UpdateValues first, so the same change is reported once and not again on the
        /// next call.
        /// </summary>
        public bool CameraHasChanged()
        {
            // While the animation form is capturing the camera, no change is ever reported, and
            // the snapshot is left as it was.
            if (AnimationForm.m_CaptureCamera)
            {
                return false;
            }
            RhinoDoc _RhinoDoc = RhinoDoc.ActiveDoc;
            RhinoView view = _RhinoDoc.Views.ActiveView;
            if (UiManager.IsViewportOpen())
            {
                // With the viewport form's lock box checked, every view other than the locked one
                // is ignored, even for sun and perspective-correction changes.
                if (UiManager.GetViewportForm().lockViewCheckBox.Checked)
                {
                    if (UiManager.GetViewportForm().m_LockedRhinoView != view)
                    {
                        return false;
                    }
                }
            }
            if (view != null)
            {
                if (UiManager.IsViewportOpen())
                {
                    // The camera comparison runs only when the viewport is open and the camera is
                    // not locked; the sun and perspective-correction checks below still run
                    // otherwise.
                    if (!UiManager.IsCameraLocked())
                    {
                        // Values are rounded to 5 decimals before comparing, so 1.0000001 and
                        // 1.0000004 both become 1.00000 and are not a change, while 1.00001
                        // against 1.00002 is.
                        if (Math.Round(m_EyePosition.X, 5) != Math.Round(view.ActiveViewport.CameraLocation.X, 5) ||
                            Math.Round(m_EyePosition.Y, 5) != Math.Round(view.ActiveViewport.CameraLocation.Y, 5) ||
                            Math.Round(m_EyePosition.Z, 5) != Math.Round(view.ActiveViewport.CameraLocation.Z, 5) ||
                            Math.Round(m_CameraTarget.X, 5) != Math.Round(view.ActiveViewport.CameraTarget.X, 5) ||
                            Math.Round(m_CameraTarget.Y, 5) != Math.Round(view.ActiveViewport.CameraTarget.Y, 5) ||
                            Math.Round(m_CameraTarget.Z, 5) != Math.Round(view.ActiveViewport.CameraTarget.Z, 5) ||
                            Math.Round(m_UpDirection.X, 5) != Math.Round(view.ActiveViewport.CameraUp.X, 5) ||
                            Math.Round(m_UpDirection.Y, 5) != Math.Round(view.ActiveViewport.CameraUp.Y, 5) ||
                            Math.Round(m_UpDirection.Z, 5) != Math.Round(view.ActiveViewport.CameraUp.Z, 5) ||
                            m_Perspective != (view.ActiveViewport.IsPerspectiveProjection || view.ActiveViewport.IsTwoPointPerspectiveProjection) ||
                            Math.Round(m_LensLength, 5) != Math.Round(view.ActiveViewport.Camera35mmLensLength, 5) ||
                            !Math.Round(m_AspectRatio, 5).Equals(Math.Round((double)view.ActiveViewport.Bounds.Width / view.ActiveViewport.Bounds.Height, 5)))
                        {
                            UpdateValues(view);
                            return true;
                        }
                    }
                }
                // A toggle of the host sun refreshes the snapshot. When the viewport is open, it
                // also rebuilds the edit controls of the node selected in the setup form's tree.
                if (m_SunOn != HostManager.HostSunTurnedOn())
                {
                    UpdateValues(view);
                    if (UiManager.IsViewportOpen())
                    {
                        if (UiManager.GetSetupForm().settingsTreeView.SelectedNode != null)
                        {
                            Node node = UiManager.GetSetupForm().settingsTreeView.SelectedNode.Tag as Node;
                            if (node != null)
                            {
                                node.CreateNodeEditControls(node.m_NodeEditGroupBox);
                            }
                        }
                    }
                    return true;
                }

                // The sun direction is compared only while the sun is on, exists and is enabled.
                // CompareTo compares exactly, without the rounding used for the camera values.
                if (m_SunOn)
                {
                    LightTable lights = _RhinoDoc.Lights;
                    if (lights != null)
                    {
                        Sun sun = lights.Sun;
                        if (sun != null && sun.Enabled)
                        {
                            if (m_Sun.CompareTo(sun.Vector) != 0)
                            {
                                UpdateValues(view);
                                return true;
                            }
                        }
                    }
                }
            }
            // Without an active view there is no snapshot to refresh; a change is found once a
            // view is active again.
            if (view == null)
                return false;
            // This check runs even when the viewport is closed or the camera is locked.
            Node cam = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
            Node pc = cam.GetChildNode("perspectiveCorrection");
            if (pc != null)
            {
                bool perspect = pc.m_NodeValueInt3.x != 0;
                if (perspect != m_PerspectiveCorrection)
                {
                    UpdateValues(view);
                    return true;
                }
            }
            else
            {
                if (m_PerspectiveCorrection)
                {
                    UpdateValues(view);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates current fov of plugin primary user view
        /// </summary>
        static public float CalculateFov(bool Perspective)
        {
            double halfDiagonalAngle;
            double halfVerticalAngle;
            double halfHorizontalAngle;
            // Fallback value, returned when the viewport is not parallel but Perspective is false,
            // or when any step throws.
            float fov = 50f;
            try
            {
                RhinoDoc _RhinoDoc = RhinoDoc.ActiveDoc;
                RhinoViewport rvp = _RhinoDoc.Views.ActiveView.ActiveViewport;
                rvp.GetCameraAngle(out halfDiagonalAngle, out halfVerticalAngle, out halfHorizontalAngle);
                // A false Perspective with a viewport that is not parallel keeps the 50 fallback.
                if (!Perspective)
                {
                    double left;
                    double right;
                    double bottom;
                    double top;
                    double nearDistance;
                    double farDistance;
                    if (rvp.IsParallelProjection && rvp.GetFrustum(out left, out right, out bottom, out top, out nearDistance, out farDistance))
                    {
                        // A negative result carries the orthographic width, not an angle. The
                        // frustum width is scaled to metres, then by 1000, then negated: a width
                        // of 2 m gives -2000. UpdateOctaneCamera sees the sign and turns that back
                        // into a scale of 2.
                        fov = -((float)(right - left)) * (float)RhinoMath.UnitScale(_RhinoDoc.ModelUnitSystem, UnitSystem.Meters) * 1000f;
                    }
                }
                else
                {
                    // Full horizontal angle in degrees: a half angle of 0.5 rad gives 1 × 180 / π
                    // ≈ 57.3.
                    fov = (float)(halfHorizontalAngle * 2 * 180 / Math.PI);
                }
                return fov;
            }
            catch (Exception ex)
            {
                // Any exception, such as no active document or view, returns the fallback and does
                // not propagate.
                return fov;
            }
        }

        /// <summary>
        /// Always updates the animation buttons and flags the setup form's camera tree for refresh.
        /// Camera nodes are written only when the viewport is open and the camera is unlocked. The
        /// sun direction is written whenever the viewport is open, and the change manager is then
        /// notified.
        /// </summary>
        public void UpdateOctaneCamera()
        {
            HostManager.SetAnimationButtonsStatus();
            UiManager.GetSetupForm().m_UpdateCameraTree = true;
            if (UiManager.IsViewportOpen())
            {
                if (!UiManager.IsCameraLocked())
                {
                    Node camNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");

                    Float4 floatValues = new Float4();

                    if (camNode != null)
                    {
                        Node orthographicNode = camNode.GetChildNode("orthographic");
                        if (orthographicNode != null)
                        {
                            // The orthographic node uses 1 for parallel projection and 0 for
                            // perspective.
                            orthographicNode.m_NodeValueInt3.x = m_Perspective ? 0 : 1;
                            orthographicNode.SetOctaneApiNodeValue();
                        }
                        Node fovNode = camNode.GetChildNode("fov");
                        if (fovNode != null)
                        {
                            float fov = CalculateFov(m_Perspective);
                            // A negative value from CalculateFov is a parallel width: -2000
                            // becomes a scale of 2. The fov node is then read back from the API,
                            // not written.
                            if (fov < 0)
                            {
                                Node sizeNode = camNode.GetChildNode("scale");
                                if (sizeNode != null)
                                {
                                    sizeNode.m_NodeValueFloat4.x = -(fov / 1000);
                                    sizeNode.SetOctaneApiNodeValue();
                                    fovNode.GetOctaneApiNodeValue();
                                }
                            }
                            else
                            {
                                fovNode.m_NodeValueFloat4.x = fov;
                                fovNode.SetOctaneApiNodeValue();
                            }
                        }
                        Node targetNode = camNode.GetChildNode("target");
                        if (targetNode != null)
                        {
                            // Target, position and up are passed through HostManager.ConvertAxis
                            // before being stored, so the nodes get converted axes, not raw Rhino
                            // coordinates.
                            ApiVector target = HostManager.ConvertAxis((float)m_CameraTarget.X, (float)m_CameraTarget.Y, (float)m_CameraTarget.Z);
                            floatValues.x = target.x;
                            floatValues.y = target.y;
                            floatValues.z = target.z;
                            floatValues.w = 0;
                            targetNode.m_NodeValueFloat4 = floatValues;
                            targetNode.SetOctaneApiNodeValue();
                        }
                        Node posNode = camNode.GetChildNode("pos");
                        if (posNode != null)
                        {
                            ApiVector pos = HostManager.ConvertAxis((float)m_EyePosition.X, (float)m_EyePosition.Y, (float)m_EyePosition.Z);
                            floatValues.x = pos.x;
                            floatValues.y = pos.y;
                            floatValues.z = pos.z;
                            posNode.m_NodeValueFloat4 = floatValues;
                            posNode.SetOctaneApiNodeValue();
                        }
                        Node upNode = camNode.GetChildNode("up");
                        if (upNode != null)
                        {
                            // With perspective correction on, the up vector is fixed at (0, 1, 0)
                            // whatever Rhino's camera up is.
                            if (m_PerspectiveCorrection)
                            {
                                floatValues.x = 0;
                                floatValues.y = 1;
                                floatValues.z = 0;
                                upNode.m_NodeValueFloat4 = floatValues;
                                upNode.SetOctaneApiNodeValue();
                            }
                            else
                            {
                                ApiVector up = HostManager.ConvertAxis((float)m_UpDirection.X, (float)m_UpDirection.Y, (float)m_UpDirection.Z);
                                floatValues.x = up.x;
                                floatValues.y = up.y;
                                floatValues.z = up.z;
                                // Normalises to unit length after axis conversion: (0, 0, 2) has
                                // length 2 and becomes (0, 0, 1).
                                float LEN = (float)Math.Sqrt(floatValues.x * floatValues.x + floatValues.y * floatValues.y + floatValues.z * floatValues.z);
                                floatValues.x = floatValues.x / LEN;
                                floatValues.y = floatValues.y / LEN;
                                floatValues.z = floatValues.z / LEN;
                                upNode.m_NodeValueFloat4 = floatValues;
                                upNode.SetOctaneApiNodeValue();
                            }
                        }
                    }
                }
                Node environ = RenderManager.GetCurrentRenderTargetNode().GetChildNode("environment");
                if (environ != null)
                {
                    // The sun is written only for a daylight environment node; other environment
                    // types are left as they are.
                    if (environ.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT)
                    {
                        if (HostManager.HostSunTurnedOn())
                        {
                            Node sunDirNode = environ.GetChildNode("sundir");
                            if (sunDirNode != null)
                            {
                                ApiVector sun = HostManager.ConvertAxis(m_Sun.X, m_Sun.Y, m_Sun.Z);
                                // The stored sun vector is negated before writing, so (0, 0, -1)
                                // is sent as the opposite direction after axis conversion.
                                sunDirNode.m_NodeValueFloat4.x = -sun.x;
                                sunDirNode.m_NodeValueFloat4.y = -sun.y;
                                sunDirNode.m_NodeValueFloat4.z = -sun.z;
                                sunDirNode.SetOctaneApiNodeValue();
                                sunDirNode.SetTreeItemText();
                            }
                        }
                        else
                        {
                            // With the host sun off, no direction is written; the longitude node
                            // resends its own current value instead.
                            Node sunDirNode = environ.GetChildNode("sundir");
                            if (sunDirNode != null)
                            {
                                Node longitudeNode = sunDirNode.GetChildNode("longitude");
                                if (longitudeNode != null)
                                {
                                    longitudeNode.SetOctaneApiNodeValue();
                                }
                            }
                        }
                    }
                }
                RenderManager.UpdateChangeManager(false);
            }
        }
    }
}
