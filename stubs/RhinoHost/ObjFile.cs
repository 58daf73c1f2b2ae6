// Stand-in for the CAD program's geometry import: a Wavefront OBJ file becomes one mesh object per group (g or o), named after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Rhino;
using Rhino.Geometry;

namespace RhinoHost
{
    static class ObjFile
    {
        /// <summary>Adds the file's groups as mesh objects; returns how many were added.</summary>
        internal static int Import(string fileName)
        {
            List<double[]> v = new List<double[]>(), vt = new List<double[]>(), vn = new List<double[]>();
            List<Tuple<string, List<string[]>>> groups = new List<Tuple<string, List<string[]>>>();
            string group = Path.GetFileNameWithoutExtension(fileName);
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string[] w = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#"))
                    continue;
                switch (w[0])
                {
                    case "v": v.Add(Numbers(w)); break;
                    case "vt": vt.Add(Numbers(w)); break;
                    case "vn": vn.Add(Numbers(w)); break;
                    case "g":
                    case "o": group = w.Length > 1 ? string.Join(" ", w, 1, w.Length - 1) : group; break;
                    case "f":
                        if (groups.Count == 0 || groups[groups.Count - 1].Item1 != group)
                            groups.Add(Tuple.Create(group, new List<string[]>()));
                        string[] corners = new string[w.Length - 1];
                        Array.Copy(w, 1, corners, 0, corners.Length);
                        groups[groups.Count - 1].Item2.Add(corners);
                        break;
                }
            }
            foreach (var g in groups)
                RhinoDoc.ActiveDoc.Objects.AddMesh(BuildMesh(g.Item2, v, vt, vn), g.Item1);
            return groups.Count;
        }

        static double[] Numbers(string[] w)
        {
            double[] n = new double[3];
            for (int i = 1; i < w.Length && i <= 3; i++)
                n[i - 1] = double.Parse(w[i], CultureInfo.InvariantCulture);
            return n;
        }

        static int Index(string s, int count) { int i = int.Parse(s); return i < 0 ? count + i : i - 1; }

        // One mesh vertex per distinct v/vt/vn corner; faces with more than four corners become a fan of triangles.
        // Without vn, a vertex normal is the sum of its faces' normals.
        static Mesh BuildMesh(List<string[]> faces, List<double[]> v, List<double[]> vt, List<double[]> vn)
        {
            Mesh mesh = new Mesh();
            Dictionary<string, int> corners = new Dictionary<string, int>();
            List<int[]> polygons = new List<int[]>();
            List<double[]> normals = new List<double[]>();
            bool haveNormals = true, haveUvs = true;
            foreach (string[] face in faces)
            {
                int[] polygon = new int[face.Length];
                for (int i = 0; i < face.Length; i++)
                {
                    int index;
                    if (!corners.TryGetValue(face[i], out index))
                    {
                        string[] p = face[i].Split('/');
                        double[] pos = v[Index(p[0], v.Count)];
                        index = mesh.Vertices.Count;
                        corners[face[i]] = index;
                        mesh.Vertices.Add(new Point3d(pos[0], pos[1], pos[2]));
                        haveUvs &= p.Length > 1 && p[1] != "";
                        if (haveUvs)
                        {
                            double[] uv = vt[Index(p[1], vt.Count)];
                            mesh.TextureCoordinates.Add(uv[0], uv[1]);
                        }
                        haveNormals &= p.Length > 2 && p[2] != "";
                        normals.Add(haveNormals ? vn[Index(p[2], vn.Count)] : new double[3]);
                    }
                    polygon[i] = index;
                }
                polygons.Add(polygon);
            }
            if (!haveUvs)
                mesh.TextureCoordinates.m_List.Clear();
            if (!haveNormals)
                foreach (double[] n in normals)
                    Array.Clear(n, 0, 3);
            foreach (int[] p in polygons)
            {
                if (!haveNormals)
                {
                    double[] a = Position(mesh, p[0]), b = Position(mesh, p[1]), c = Position(mesh, p[2]);
                    Vector3d n = Vector3d.Cross(new Vector3d(b[0] - a[0], b[1] - a[1], b[2] - a[2]), new Vector3d(c[0] - a[0], c[1] - a[1], c[2] - a[2]));
                    foreach (int i in p)
                    {
                        normals[i][0] += n.X; normals[i][1] += n.Y; normals[i][2] += n.Z;
                    }
                }
                if (p.Length == 3)
                    mesh.Faces.Add(p[0], p[1], p[2], p[2]);
                else if (p.Length == 4)
                    mesh.Faces.Add(p[0], p[1], p[2], p[3]);
                else
                    for (int i = 1; i + 1 < p.Length; i++)
                        mesh.Faces.Add(p[0], p[i], p[i + 1], p[i + 1]);
            }
            foreach (double[] n in normals)
            {
                Vector3d normal = new Vector3d(n[0], n[1], n[2]);
                mesh.Normals.Add(normal.Length > 0 ? normal * (1.0 / normal.Length) : new Vector3d(0, 0, 1));
            }
            return mesh;
        }

        static double[] Position(Mesh mesh, int index)
        {
            Point3d p = (Point3d)mesh.Vertices.m_List[index];
            return new[] { p.X, p.Y, p.Z };
        }
    }
}
