// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Geometry: points, vectors, transforms, meshes, surfaces, lights.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }
        /// <summary>
        /// Point3d coordinates have private setters in this stub, so a point cannot be changed once
        /// made; RhinoCommon's Point3d lets code set X, Y and Z.
        /// </summary>
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public static Point3d operator *(Transform t, Point3d p)
        {
            double w = t.M30 * p.X + t.M31 * p.Y + t.M32 * p.Z + t.M33;
            if (w == 0) w = 1;
            return new Point3d((t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03) / w,
                               (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13) / w,
                               (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23) / w);
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }
        /// <summary>
        /// Only Y has a public setter in this stub; in RhinoCommon a Vector3d's X, Y and Z can all
        /// be set.
        /// </summary>
        public double X { get; private set; }
        public double Y { get; set; }
        public double Z { get; private set; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        /// <summary>Rotates this vector in place about an axis through the origin (right-hand rule).</summary>
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            double len = rotationAxis.Length;
            if (len == 0) return false;
            double kx = rotationAxis.X / len, ky = rotationAxis.Y / len, kz = rotationAxis.Z / len;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            double dot = kx * X + ky * Y + kz * Z;
            double cx = ky * Z - kz * Y, cy = kz * X - kx * Z, cz = kx * Y - ky * X;
            double nx = X * c + cx * s + kx * dot * (1 - c);
            double ny = Y * c + cy * s + ky * dot * (1 - c);
            double nz = Z * c + cz * s + kz * dot * (1 - c);
            X = nx; Y = ny; Z = nz;
            return true;
        }

        public int CompareTo(Vector3d other)
        {
            int c = X.CompareTo(other.X);
            if (c == 0) c = Y.CompareTo(other.Y);
            if (c == 0) c = Z.CompareTo(other.Z);
            return c;
        }

        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            double la = a.Length, lb = b.Length;
            // A zero-length input gives NaN in this stub, whereas RhinoCommon returns
            // RhinoMath.UnsetValue.
            if (la == 0 || lb == 0) return double.NaN;
            double cos = (a.X * b.X + a.Y * b.Y + a.Z * b.Z) / (la * lb);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        internal static Vector3d Cross(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3d operator *(Vector3d v, double f) { return new Vector3d(v.X * f, v.Y * f, v.Z * f); }

        public static Vector3d operator *(Transform t, Vector3d v)
        {
            return new Vector3d(t.M00 * v.X + t.M01 * v.Y + t.M02 * v.Z,
                                t.M10 * v.X + t.M11 * v.Y + t.M12 * v.Z,
                                t.M20 * v.X + t.M21 * v.Y + t.M22 * v.Z);
        }
    }

    public struct Point3f
    {
        internal float m_X, m_Y, m_Z;
        internal Point3f(float x, float y, float z) { m_X = x; m_Y = y; m_Z = z; }
        public static explicit operator Point3d(Point3f p) { return new Point3d(p.m_X, p.m_Y, p.m_Z); }
    }

    public struct Vector3f
    {
        internal float m_X, m_Y, m_Z;
        internal Vector3f(float x, float y, float z) { m_X = x; m_Y = y; m_Z = z; }
        public static explicit operator Vector3d(Vector3f v) { return new Vector3d(v.m_X, v.m_Y, v.m_Z); }
    }

    public struct Point2f
    {
        internal Point2f(float x, float y) { X = x; Y = y; }
        public float X { get; private set; }
        public float Y { get; private set; }
    }

    /// <summary>4x4 matrix; M03, M13, M23 are the translation column.</summary>
    public struct Transform
    {
        public Transform(double diagonalValue) : this()
        {
            M00 = M11 = M22 = M33 = diagonalValue;
        }

        public static Transform Identity { get { return new Transform(1.0); } }

        /// <summary>
        /// In this stub only M00, M11 and M22 can be set from outside and M33 cannot be read from
        /// outside; in RhinoCommon every entry, M33 included, is public with a setter.
        /// </summary>
        public double M00 { get; set; }
        public double M01 { get; internal set; }
        public double M02 { get; internal set; }
        public double M03 { get; internal set; }
        public double M10 { get; internal set; }
        public double M11 { get; set; }
        public double M12 { get; internal set; }
        public double M13 { get; internal set; }
        public double M20 { get; internal set; }
        public double M21 { get; internal set; }
        public double M22 { get; set; }
        public double M23 { get; internal set; }
        public double M30 { get; internal set; }
        public double M31 { get; internal set; }
        public double M32 { get; internal set; }
        internal double M33 { get; set; }

        internal double this[int row, int column]
        {
            get
            {
                // The row and column are not range-checked here. For example, row 0 and column 5
                // give index 5 and reach M11, and row 4 and column 0 give index 16, which falls to
                // M33. RhinoCommon's public indexer throws IndexOutOfRangeException for a row or
                // column outside 0 to 3.
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
                }
            }
        }

        internal static Transform Translation(double dx, double dy, double dz)
        {
            Transform t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }

        /// <summary>a * b applies b first, then a.</summary>
        public static Transform operator *(Transform a, Transform b)
        {
            Transform r = new Transform(0.0);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a[i, k] * b[k, j];
                    r[i, j] = sum;
                }
            return r;
        }
    }

    public struct Plane
    {
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection) : this()
        {
            Origin = origin;
            XAxis = Unit(xDirection);
            YAxis = Unit(Vector3d.Cross(Vector3d.Cross(xDirection, yDirection), xDirection));
        }

        static Vector3d Unit(Vector3d v)
        {
            double len = v.Length;
            return len == 0 ? v : v * (1.0 / len);
        }

        /// <summary>
        /// These axes are internal and read-only in this stub; RhinoCommon's Plane exposes Origin,
        /// XAxis and YAxis as public settable properties.
        /// </summary>
        internal Point3d Origin { get; private set; }
        internal Vector3d XAxis { get; private set; }
        internal Vector3d YAxis { get; private set; }
        public Vector3d Normal { get { return Vector3d.Cross(XAxis, YAxis); } }

        /// <summary>Swaps the X and Y axes, which reverses the normal.</summary>
        public bool Flip()
        {
            Vector3d x = XAxis;
            XAxis = YAxis;
            YAxis = x;
            return true;
        }
    }

    public struct Interval
    {
        public Interval(double t0, double t1) : this() { T0 = t0; T1 = t1; }
        internal double T0 { get; private set; }
        internal double T1 { get; private set; }
    }

    public struct BoundingBox
    {
        internal Point3d m_Min, m_Max;
        internal BoundingBox(Point3d min, Point3d max) { m_Min = min; m_Max = max; }
        public Point3d Center { get { return new Point3d((m_Min.X + m_Max.X) / 2, (m_Min.Y + m_Max.Y) / 2, (m_Min.Z + m_Max.Z) / 2); } }
    }

    public struct MeshFace
    {
        internal MeshFace(int a, int b, int c, int d) : this() { A = a; B = b; C = c; D = d; }
        public int A { get; private set; }
        public int B { get; private set; }
        public int C { get; private set; }
        public int D { get; private set; }
        public bool IsTriangle { get { return C == D; } }
        public bool IsQuad { get { return C != D; } }
    }

    public enum MeshType { Default = 0, Render = 1 }

    public class MeshingParameters
    {
        internal MeshingParameters() { }
    }

    public class GeometryBase
    {
        NameValueCollection m_UserStrings = new NameValueCollection();

        internal GeometryBase() { }

        public bool SetUserString(string key, string value)
        {
            if (value == null)
                m_UserStrings.Remove(key);
            else
                m_UserStrings[key] = value;
            return true;
        }

        public string GetUserString(string key) { return m_UserStrings[key]; }

        internal NameValueCollection UserStrings { get { return m_UserStrings; } }

        public BoundingBox GetBoundingBox(bool accurate)
        {
            double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
            double[] max = { double.MinValue, double.MinValue, double.MinValue };
            foreach (Point3d p in CornerPoints())
            {
                double[] c = { p.X, p.Y, p.Z };
                for (int i = 0; i < 3; i++) { min[i] = Math.Min(min[i], c[i]); max[i] = Math.Max(max[i], c[i]); }
            }
            if (min[0] > max[0])
                return new BoundingBox();
            return new BoundingBox(new Point3d(min[0], min[1], min[2]), new Point3d(max[0], max[1], max[2]));
        }

        internal virtual IEnumerable<Point3d> CornerPoints() { yield break; }

        /// <summary>Moves the geometry in place.</summary>
        internal virtual void Transform(Transform xform) { }
    }

    public class Surface : GeometryBase
    {
        internal Surface() { }
    }

    public class PlaneSurface : Surface
    {
        internal Plane m_Plane;
        internal Interval m_U, m_V;

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            m_Plane = plane;
            m_U = xExtents;
            m_V = yExtents;
        }

        internal Point3d At(double u, double v)
        {
            Point3d o = m_Plane.Origin;
            Vector3d x = m_Plane.XAxis, y = m_Plane.YAxis;
            return new Point3d(o.X + x.X * u + y.X * v, o.Y + x.Y * u + y.Y * v, o.Z + x.Z * u + y.Z * v);
        }

        internal override IEnumerable<Point3d> CornerPoints()
        {
            yield return At(m_U.T0, m_V.T0);
            yield return At(m_U.T1, m_V.T0);
            yield return At(m_U.T1, m_V.T1);
            yield return At(m_U.T0, m_V.T1);
        }

        /// <summary>The render mesh: one quad with the plane's normal and unit texture coordinates.</summary>
        internal Mesh ToMesh()
        {
            Mesh mesh = new Mesh();
            Vector3d n = m_Plane.Normal;
            double[] uv = { 0, 0, 1, 0, 1, 1, 0, 1 };
            int i = 0;
            foreach (Point3d p in CornerPoints())
            {
                mesh.Vertices.Add(p);
                mesh.Normals.Add(n);
                mesh.TextureCoordinates.Add(uv[i], uv[i + 1]);
                i += 2;
            }
            mesh.Faces.Add(0, 1, 2, 3);
            return mesh;
        }

        /// <summary>
        /// Only the plane moves: the transformed axes are made unit length again by the Plane
        /// constructor, and m_U and m_V stay as they were. Scaling by 2 about the origin therefore
        /// moves the origin but keeps a 0 to 1 surface one unit wide. RhinoCommon's PlaneSurface
        /// takes the whole transform, so scaling changes its size.
        /// </summary>
        internal override void Transform(Transform xform)
        {
            Point3d origin = xform * m_Plane.Origin;
            m_Plane = new Plane(origin, xform * m_Plane.XAxis, xform * m_Plane.YAxis);
        }
    }

    public class Mesh : GeometryBase
    {
        /// <summary>
        /// The constructor is internal in this stub, so outside code cannot make an empty mesh;
        /// RhinoCommon's Mesh has a public constructor.
        /// </summary>
        internal Mesh()
        {
            Vertices = new MeshVertexList();
            Normals = new MeshVertexNormalList();
            TextureCoordinates = new MeshTextureCoordinateList();
            Faces = new MeshFaceList();
        }

        public MeshVertexList Vertices { get; private set; }
        public MeshVertexNormalList Normals { get; private set; }
        public MeshTextureCoordinateList TextureCoordinates { get; private set; }
        public MeshFaceList Faces { get; private set; }

        internal override IEnumerable<Point3d> CornerPoints()
        {
            foreach (Point3f p in Vertices)
                yield return (Point3d)p;
        }

        internal override void Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++)
                Vertices.m_List[i] = ToFloat(xform * (Point3d)Vertices.m_List[i]);
            for (int i = 0; i < Normals.Count; i++)
                Normals.m_List[i] = ToFloat(xform * (Vector3d)Normals.m_List[i]);
        }

        static Point3f ToFloat(Point3d p) { return new Point3f((float)p.X, (float)p.Y, (float)p.Z); }
        static Vector3f ToFloat(Vector3d v) { return new Vector3f((float)v.X, (float)v.Y, (float)v.Z); }

        internal Mesh Duplicate()
        {
            Mesh m = new Mesh();
            m.Vertices.m_List.AddRange(Vertices.m_List);
            m.Normals.m_List.AddRange(Normals.m_List);
            m.TextureCoordinates.m_List.AddRange(TextureCoordinates.m_List);
            m.Faces.m_List.AddRange(Faces.m_List);
            return m;
        }
    }

    public class MeshVertexList : IEnumerable<Point3f>
    {
        internal List<Point3f> m_List = new List<Point3f>();
        internal MeshVertexList() { }
        public int Count { get { return m_List.Count; } }
        /// <summary>
        /// Add is internal and returns nothing in this stub; RhinoCommon's MeshVertexList.Add is
        /// public and returns the index of the new vertex.
        /// </summary>
        internal void Add(Point3d p) { m_List.Add(new Point3f((float)p.X, (float)p.Y, (float)p.Z)); }
        public IEnumerator<Point3f> GetEnumerator() { return m_List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class MeshVertexNormalList : IEnumerable<Vector3f>
    {
        internal List<Vector3f> m_List = new List<Vector3f>();
        internal MeshVertexNormalList() { }
        public int Count { get { return m_List.Count; } }
        internal void Add(Vector3d v) { m_List.Add(new Vector3f((float)v.X, (float)v.Y, (float)v.Z)); }
        public IEnumerator<Vector3f> GetEnumerator() { return m_List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class MeshTextureCoordinateList : IEnumerable<Point2f>
    {
        internal List<Point2f> m_List = new List<Point2f>();
        internal MeshTextureCoordinateList() { }
        public int Count { get { return m_List.Count; } }
        internal void Add(double u, double v) { m_List.Add(new Point2f((float)u, (float)v)); }
        public IEnumerator<Point2f> GetEnumerator() { return m_List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class MeshFaceList
    {
        internal List<MeshFace> m_List = new List<MeshFace>();
        internal MeshFaceList() { }
        public int Count { get { return m_List.Count; } }
        public MeshFace this[int index] { get { return m_List[index]; } }
        internal void Add(int a, int b, int c, int d) { m_List.Add(new MeshFace(a, b, c, d)); }
    }

    /// <summary>A light: point (Location), directional (Direction) or rectangular (corner Location, Length and Width edges).</summary>
    public class Light : GeometryBase
    {
        internal Light()
        {
            Diffuse = System.Drawing.Color.White;
            Intensity = 1.0;
            Direction = new Vector3d(0, 0, -1);
        }

        internal bool IsPointLight { get; set; }
        internal bool IsDirectionalLight { get; set; }
        public bool IsRectangularLight { get; internal set; }
        /// <summary>
        /// Always false in this stub; in RhinoCommon it is true for a sun light.
        /// </summary>
        public bool IsSunLight { get { return false; } }
        public Point3d Location { get; internal set; }
        public Vector3d Direction { get; internal set; }
        public Vector3d Length { get; internal set; }
        public Vector3d Width { get; internal set; }
        public System.Drawing.Color Diffuse { get; internal set; }
        public double Intensity { get; internal set; }

        internal override IEnumerable<Point3d> CornerPoints() { yield return Location; }

        internal override void Transform(Transform xform)
        {
            Location = xform * Location;
            Direction = xform * Direction;
            Length = xform * Length;
            Width = xform * Width;
        }
    }
}
