// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Display: views, viewport cameras and colours.
using System;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        internal RhinoView(string name, Point3d location, Point3d target, bool perspective)
        {
            ActiveViewport = new RhinoViewport(name);
            ActiveViewport.SetCamera(location, target, perspective);
        }

        public RhinoViewport ActiveViewport { get; private set; }
        public RhinoViewport MainViewport { get { return ActiveViewport; } }

        /// <summary>
        /// This stub never raises Rename, whereas Rhino raises it when a view is renamed.
        /// </summary>
        public static event EventHandler<ViewEventArgs> Rename;
        public static event EventHandler<ViewEventArgs> SetActive;

        internal static void OnSetActive(RhinoView view) { SetActive?.Invoke(view, new ViewEventArgs(view)); }
    }

    /// <summary>A camera: location, target, up, a 35 mm lens over a 36 mm wide frame, and a perspective or parallel projection.</summary>
    public class RhinoViewport
    {
        internal RhinoViewport(string name)
        {
            Name = name;
            // The size is fixed at 640 by 400 here; in Rhino it is the view window's size in
            // pixels.
            Size = new System.Drawing.Size(640, 400);
            Camera35mmLensLength = 50;
        }

        public string Name { get; internal set; }
        public Point3d CameraLocation { get; internal set; }
        public Point3d CameraTarget { get; internal set; }
        public Vector3d CameraUp { get; internal set; }
        public double Camera35mmLensLength { get; internal set; }
        public bool IsPerspectiveProjection { get; internal set; }
        /// <summary>
        /// This stub always reports false, whereas Rhino reports true for a two-point perspective
        /// view.
        /// </summary>
        public bool IsTwoPointPerspectiveProjection { get { return false; } }
        public bool IsParallelProjection { get { return !IsPerspectiveProjection; } }
        public System.Drawing.Size Size { get; internal set; }
        public System.Drawing.Rectangle Bounds { get { return new System.Drawing.Rectangle(System.Drawing.Point.Empty, Size); } }

        Vector3d Direction
        {
            get { return new Vector3d(CameraTarget.X - CameraLocation.X, CameraTarget.Y - CameraLocation.Y, CameraTarget.Z - CameraLocation.Z); }
        }

        public bool IsValidCamera
        {
            get { return Direction.Length > 0 && CameraUp.Length > 0 && Vector3d.VectorAngle(Direction, CameraUp) > 1e-9 && Camera35mmLensLength > 0; }
        }

        /// <summary>Sets the camera; the up vector is the world Z axis made perpendicular to the view direction (Y for a view along Z).</summary>
        internal void SetCamera(Point3d location, Point3d target, bool perspective)
        {
            CameraLocation = location;
            CameraTarget = target;
            IsPerspectiveProjection = perspective;
            Vector3d dir = Direction;
            Vector3d world = new Vector3d(0, 0, 1);
            if (Vector3d.Cross(dir, world).Length < 1e-9 * Math.Max(1.0, dir.Length))
                world = new Vector3d(0, 1, 0);
            CameraUp = Vector3d.Cross(Vector3d.Cross(dir, world), dir);
            CameraUp = CameraUp * (1.0 / CameraUp.Length);
        }

        /// <summary>Half-angles in radians: diagonal, vertical, horizontal.</summary>
        public bool GetCameraAngle(out double halfDiagonalAngle, out double halfVerticalAngle, out double halfHorizontalAngle)
        {
            double halfWidth = 18.0, halfHeight = 18.0 * Size.Height / Math.Max(1, Size.Width);
            halfHorizontalAngle = Math.Atan(halfWidth / Camera35mmLensLength);
            halfVerticalAngle = Math.Atan(halfHeight / Camera35mmLensLength);
            halfDiagonalAngle = Math.Atan(Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight) / Camera35mmLensLength);
            return true;
        }

        /// <summary>The view frustum in camera coordinates; for a parallel view its extents are those at the target.</summary>
        public bool GetFrustum(out double left, out double right, out double bottom, out double top, out double nearDistance, out double farDistance)
        {
            double distance = Direction.Length;
            nearDistance = IsPerspectiveProjection ? distance / 100.0 : 0.0;
            farDistance = distance * 100.0;
            double at = IsPerspectiveProjection ? nearDistance : distance;
            double halfWidth = at * 18.0 / Camera35mmLensLength;
            double halfHeight = halfWidth * Size.Height / Math.Max(1, Size.Width);
            left = -halfWidth;
            right = halfWidth;
            bottom = -halfHeight;
            top = halfHeight;
            return distance > 0;
        }
    }

    public struct Color4f
    {
        public Color4f(float red, float green, float blue, float alpha) : this() { R = red; G = green; B = blue; A = alpha; }
        public Color4f(System.Drawing.Color color) : this(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f) { }

        public float R { get; private set; }
        public float G { get; private set; }
        public float B { get; private set; }
        public float A { get; private set; }

        static int Byte(float f) { return (int)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f); }

        public System.Drawing.Color AsSystemColor() { return System.Drawing.Color.FromArgb(Byte(A), Byte(R), Byte(G), Byte(B)); }
    }

    public class ViewEventArgs : EventArgs
    {
        internal ViewEventArgs(RhinoView view) { View = view; }
        public RhinoView View { get; private set; }
    }
}
