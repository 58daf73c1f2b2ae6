using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Rhino.Commands;
using Rhino.Geometry;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// The Camera Animation panel. The static members hold the camera track that Render captures
    /// while m_CaptureCamera is set (one camera per RecordAnimation frame), and the motion-blur
    /// shutter that is saved with the document. The dialog edits the shutter and the frame to show,
    /// then loads the track into the current render target's camera.
    /// </summary>
    public partial class AnimationForm : Form
    {
        /// <summary>
        /// Motion-blur shutter in percent of one frame of the camera track; 0 turns motion blur off.
        /// </summary>
        public static int m_ShutterSpeed = 0;
        /// <summary>
        /// Set from the start to the end of a RecordAnimation run. While it is set, Render records
        /// the active camera instead of rendering.
        /// </summary>
        public static bool m_CaptureCamera = false;
        /// <summary>
        /// The frame of the camera track that the renderer shows after LoadCameraTrackIntoOctane.
        /// </summary>
        public static int m_CurrentRenderAnimationFrameNumber = 0;
        public static List<Point3d> m_CameraEyePositions = new List<Point3d>();
        public static List<Point3d> m_CameraTargets = new List<Point3d>();
        public static List<Vector3d> m_CameraUpDirections = new List<Vector3d>();

        /// <summary>
        /// Fills the controls from the static track state. The track must hold at least one
        /// camera, which the animation button checks before showing the dialog.
        /// </summary>
        public AnimationForm()
        {
            InitializeComponent();

            int frames = m_CameraEyePositions.Count;
            trackLabel.Text = "Camera track: " + frames + (frames == 1 ? " frame" : " frames");
            frameNumericUpDown.Maximum = Math.Max(0, frames - 1);
            frameNumericUpDown.Value = Math.Max(0, Math.Min(m_CurrentRenderAnimationFrameNumber, frames - 1));
            shutterNumericUpDown.Value = Math.Min(m_ShutterSpeed, (int)shutterNumericUpDown.Maximum);

            ToolTip toolTip = new ToolTip();
            toolTip.ShowAlways = true;
            toolTip.SetToolTip(this.frameNumericUpDown, "The frame of the camera track shown in the Viewport after loading.");
            toolTip.SetToolTip(this.shutterNumericUpDown, "The motion-blur shutter in percent of one frame.  0 turns motion blur off.  With a non-zero value, each render appends the current camera to the track and blurs the motion from the previous frame.");
            toolTip.SetToolTip(this.loadButton, "Loads the camera track into the Octane camera.");
        }

        private void loadButton_Click(object sender, EventArgs e)
        {
            m_CurrentRenderAnimationFrameNumber = (int)frameNumericUpDown.Value;
            m_ShutterSpeed = (int)shutterNumericUpDown.Value;
            LoadCameraTrackIntoOctane();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Ends the camera capture that Command_BeginCommand starts for a RecordAnimation run.
        /// </summary>
        public static void Command_EndCommand(object sender, CommandEventArgs e)
        {
            try
            {
                if (e.CommandEnglishName == "RecordAnimation")
                {
                    m_CaptureCamera = false;
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("Command_EndCommand", ex);
            }
        }

        public static void ClearCameraPositionArrays()
        {
            m_CameraEyePositions.Clear();
            m_CameraTargets.Clear();
            m_CameraUpDirections.Clear();
        }

        /// <summary>
        /// Ends any capture, writes the track into the render target's camera and shows the
        /// current frame with the shutter.
        /// </summary>
        public static void LoadCameraTrackIntoOctane()
        {
            try
            {
                m_CaptureCamera = false;
                if (m_CameraEyePositions.Count == 0)
                {
                    return;
                }
                PackCameraTrack();
                SetTime(m_CurrentRenderAnimationFrameNumber);
                RenderManager.UpdateChangeManager(false);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("LoadCameraTrackIntoOctane", ex);
            }
        }

        /// <summary>
        /// Writes the track into the camera's pos, target and up value nodes, three floats per
        /// frame in renderer axes, which makes them animated. Up is normalized, or (0, 1, 0) with
        /// perspective correction on, as in CameraChangeMonitor.UpdateOctaneCamera.
        /// </summary>
        public static void PackCameraTrack()
        {
            int frames = m_CameraEyePositions.Count;
            Node camNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
            if (camNode == null || frames == 0)
            {
                return;
            }
            bool perspectiveCorrection = false;
            Node pc = camNode.GetChildNode("perspectiveCorrection");
            if (pc != null)
            {
                perspectiveCorrection = pc.m_NodeValueInt3.x != 0;
            }

            float[] pos = new float[frames * 3];
            float[] target = new float[frames * 3];
            float[] up = new float[frames * 3];
            for (int i = 0; i < frames; i++)
            {
                ApiVector vector = HostManager.ConvertAxis(m_CameraEyePositions[i].X, m_CameraEyePositions[i].Y, m_CameraEyePositions[i].Z);
                pos[i * 3] = vector.x;
                pos[i * 3 + 1] = vector.y;
                pos[i * 3 + 2] = vector.z;

                vector = HostManager.ConvertAxis(m_CameraTargets[i].X, m_CameraTargets[i].Y, m_CameraTargets[i].Z);
                target[i * 3] = vector.x;
                target[i * 3 + 1] = vector.y;
                target[i * 3 + 2] = vector.z;

                if (perspectiveCorrection)
                {
                    up[i * 3] = 0;
                    up[i * 3 + 1] = 1;
                    up[i * 3 + 2] = 0;
                }
                else
                {
                    vector = HostManager.ConvertAxis(m_CameraUpDirections[i].X, m_CameraUpDirections[i].Y, m_CameraUpDirections[i].Z);
                    float length = (float)Math.Sqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z);
                    up[i * 3] = vector.x / length;
                    up[i * 3 + 1] = vector.y / length;
                    up[i * 3 + 2] = vector.z / length;
                }
            }
            SetTrack(camNode.GetChildNode("pos"), pos);
            SetTrack(camNode.GetChildNode("target"), target);
            SetTrack(camNode.GetChildNode("up"), up);
        }

        /// <summary>
        /// Moves time to the last frame of the track, so the shutter covers the motion from the
        /// previous frame to the camera just appended.
        /// </summary>
        public static void SetTimeToLastFrame()
        {
            m_CurrentRenderAnimationFrameNumber = Math.Max(0, m_CameraEyePositions.Count - 1);
            SetTime(m_CurrentRenderAnimationFrameNumber);
        }

        static void SetTrack(Node node, float[] values)
        {
            if (node == null || node.m_OctaneApiNode == IntPtr.Zero)
            {
                return;
            }
            OctaneWrapper.SetFloatArrayParam(node.m_OctaneApiNode, 0, ref values[0], (UInt32)values.Length);
        }

        /// <summary>
        /// Sets the scene time and the shutter, then reads the camera values at that time back into
        /// the nodes so the tree shows them.
        /// </summary>
        static void SetTime(int frame)
        {
            OctaneWrapper.SetSceneTime(frame);
            OctaneWrapper.SetShutterTime(m_ShutterSpeed / 100f);
            Node camNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
            if (camNode == null)
            {
                return;
            }
            foreach (string pinName in new string[] { "pos", "target", "up" })
            {
                Node node = camNode.GetChildNode(pinName);
                if (node != null && node.m_OctaneApiNode != IntPtr.Zero)
                {
                    node.GetOctaneApiNodeValue();
                    node.SetTreeItemText();
                }
            }
        }
    }
}
