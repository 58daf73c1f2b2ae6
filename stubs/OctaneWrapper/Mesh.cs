// Stand-in for the render engine's geometry upload and file loaders. LoadObjectMesh reads Wavefront OBJ (v, vt, vn, f,
// usemtl, mtllib; MTL Kd and map_Kd). The stand-in reads ORBX and OCS files as plain XML: every element with a "type"
// attribute naming a row of ApiNodeTypesStr (column 0) is a node, its "name" attribute the pin it sits on in the
// enclosing node element, "value" holds up to four numbers, "filename" an image path, and a "mesh" element's "file"
// attribute an OBJ file (relative to the loaded file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        class MeshData
        {
            public ApiVector[] Vertices = new ApiVector[0], Normals = new ApiVector[0], Uvws = new ApiVector[0];
            public int[] VerticesPerPoly = new int[0], PolyVertexIndices = new int[0], PolyNormalIndices = new int[0],
                PolyUvwIndices = new int[0], PolyMaterialIndices = new int[0];
            public bool Evaluated;
        }

        static unsafe T[] CopyArray<T>(ref T first, int count) where T : unmanaged
        {
            var result = new T[Math.Max(0, count)];
            fixed (T* p = &first)
            {
                for (int i = 0; i < result.Length; i++) result[i] = p[i];
            }
            return result;
        }

        static MeshData MeshOf(IntPtr node)
        {
            EngineNode n = Find(node);
            return n == null ? null : n.Mesh;
        }

        public static IntPtr CreateObjectMesh()
        {
            lock (s_Lock)
            {
                EngineNode n = NewNode(T_MESH, null, null);
                n.Mesh = new MeshData();
                return n.Handle;
            }
        }

        public static void SetVerticesPerPoly(IntPtr mesh, ref int first, int count)
        {
            int[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.VerticesPerPoly = a; }
        }

        public static void SetVertices(IntPtr mesh, ref ApiVector first, int count)
        {
            ApiVector[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.Vertices = a; }
        }

        public static void SetPolyVertexIndices(IntPtr mesh, ref int first, int count)
        {
            int[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.PolyVertexIndices = a; }
        }

        public static void SetNormals(IntPtr mesh, ref ApiVector first, int count)
        {
            ApiVector[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.Normals = a; }
        }

        public static void SetPolyNormalIndices(IntPtr mesh, ref int first, int count)
        {
            int[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.PolyNormalIndices = a; }
        }

        public static void SetUvws(IntPtr mesh, ref ApiVector first, int count)
        {
            ApiVector[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.Uvws = a; }
        }

        public static void SetPolyUvwIndices(IntPtr mesh, ref int first, int count)
        {
            int[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.PolyUvwIndices = a; }
        }

        public static void SetPolyMaterialIndices(IntPtr mesh, ref int first, int count)
        {
            int[] a = CopyArray(ref first, count);
            lock (s_Lock) { MeshData m = MeshOf(mesh); if (m != null) m.PolyMaterialIndices = a; }
        }

        /// <summary>The names (ANSI strings, copied) become the mesh's material pins, in index order.</summary>
        public static void SetMaterialNames(IntPtr mesh, ref IntPtr first, int count)
        {
            IntPtr[] pointers = CopyArray(ref first, count);
            var names = new List<string>();
            foreach (IntPtr p in pointers) names.Add(p == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(p));
            lock (s_Lock)
            {
                EngineNode n = Find(mesh);
                if (n != null) SetMaterialPins(n, names);
            }
        }

        static void SetMaterialPins(EngineNode mesh, List<string> names)
        {
            var old = new Dictionary<string, EngineNode>();
            for (int i = 0; i < mesh.PinNames.Count; i++) old[mesh.PinNames[i]] = mesh.Pins[i];
            mesh.PinNames.Clear();
            mesh.Pins.Clear();
            foreach (string name in names)
            {
                if (mesh.PinNames.Contains(name)) continue;
                EngineNode material;
                mesh.PinNames.Add(name);
                mesh.Pins.Add(old.TryGetValue(name, out material) ? material : null);
            }
        }

        /// <summary>Finalises the mesh: indices are checked against the arrays; bad ones make the mesh empty.</summary>
        public static void Evaluate(IntPtr mesh)
        {
            lock (s_Lock)
            {
                MeshData m = MeshOf(mesh);
                if (m == null) return;
                int corners = 0;
                foreach (int n in m.VerticesPerPoly) corners += n;
                bool ok = corners <= m.PolyVertexIndices.Length;
                foreach (int i in m.PolyVertexIndices) ok &= i >= 0 && i < m.Vertices.Length;
                if (!ok) m.VerticesPerPoly = new int[0];
                m.Evaluated = true;
            }
        }

        /// <summary>A 2 km square at the given altitude (metres, Y up) with one material pin, "Ground Plane".</summary>
        public static IntPtr CreateGroundPlane(double altitude)
        {
            lock (s_Lock)
            {
                EngineNode n = NewNode(T_MESH, null, null);
                float y = (float)altitude, s = 1000;
                n.Mesh = new MeshData
                {
                    Vertices = new[] { new ApiVector(-s, y, -s), new ApiVector(s, y, -s), new ApiVector(s, y, s), new ApiVector(-s, y, s) },
                    Normals = new[] { new ApiVector(0, 1, 0) }, Uvws = new[] { new ApiVector(0, 0, 0) },
                    VerticesPerPoly = new[] { 4 }, PolyVertexIndices = new[] { 0, 3, 2, 1 }, PolyNormalIndices = new int[4],
                    PolyUvwIndices = new int[4], PolyMaterialIndices = new int[1], Evaluated = true
                };
                SetMaterialPins(n, new List<string> { "Ground Plane" });
                return n.Handle;
            }
        }

        static readonly double[] UnitMetres = { 0.001, 0.01, 0.1, 1, 10, 100, 1000, 0.0254, 0.3048, 0.9144, 201.168, 1609.344, 0.01, 2.62128 };

        /// <summary>Reads an OBJ file (unit 1 = mm … 4 = m … 14 = Poser unit) into a mesh with one pin per material,
        /// each holding a diffuse material made from the MTL file. Zero when the file can't be read.</summary>
        public static IntPtr LoadObjectMesh(string path, int unit)
        {
            try
            {
                double scale = unit >= 1 && unit <= UnitMetres.Length ? UnitMetres[unit - 1] : 1;
                var m = new MeshData();
                var v = new List<ApiVector>(); var vt = new List<ApiVector> { new ApiVector() }; var vn = new List<ApiVector> { new ApiVector(0, 1, 0) };
                var perPoly = new List<int>(); var vi = new List<int>(); var ti = new List<int>(); var ni = new List<int>(); var mi = new List<int>();
                var materials = new List<string>();
                var mtl = new Dictionary<string, string[]>();   // name → { Kd, map_Kd }
                int current = -1;
                foreach (string raw in File.ReadAllLines(path))
                {
                    string[] t = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (t.Length == 0) continue;
                    switch (t[0])
                    {
                        case "v": v.Add(new ApiVector(Num(t, 1) * (float)scale, Num(t, 2) * (float)scale, Num(t, 3) * (float)scale)); break;
                        case "vt": vt.Add(new ApiVector(Num(t, 1), Num(t, 2), 0)); break;
                        case "vn": vn.Add(new ApiVector(Num(t, 1), Num(t, 2), Num(t, 3))); break;
                        case "mtllib": ReadMtl(Path.Combine(Path.GetDirectoryName(path), raw.Trim().Substring(7).Trim()), mtl); break;
                        case "usemtl":
                            string name = t.Length > 1 ? raw.Trim().Substring(6).Trim() : "default";
                            current = materials.IndexOf(name);
                            if (current < 0) { materials.Add(name); current = materials.Count - 1; }
                            break;
                        case "f":
                            if (current < 0) { materials.Add("default"); current = 0; }
                            for (int k = 1; k < t.Length; k++)
                            {
                                string[] c = t[k].Split('/');
                                vi.Add(Index(c[0], v.Count));
                                ti.Add(c.Length > 1 && c[1] != "" ? Index(c[1], vt.Count - 1) + 1 : 0);
                                ni.Add(c.Length > 2 && c[2] != "" ? Index(c[2], vn.Count - 1) + 1 : 0);
                            }
                            perPoly.Add(t.Length - 1);
                            mi.Add(current);
                            break;
                    }
                }
                m.Vertices = v.ToArray(); m.Uvws = vt.ToArray(); m.Normals = vn.ToArray(); m.VerticesPerPoly = perPoly.ToArray();
                m.PolyVertexIndices = vi.ToArray(); m.PolyUvwIndices = ti.ToArray(); m.PolyNormalIndices = ni.ToArray();
                m.PolyMaterialIndices = mi.ToArray(); m.Evaluated = true;
                lock (s_Lock)
                {
                    EngineNode mesh = NewNode(T_MESH, null, null);
                    mesh.Mesh = m;
                    SetMaterialPins(mesh, materials);
                    for (int i = 0; i < mesh.PinNames.Count; i++)
                    {
                        EngineNode material = NewNode(T_DIFFUSE, null, null);
                        string[] props;
                        if (mtl.TryGetValue(mesh.PinNames[i], out props))
                        {
                            int pin = material.PinNames.IndexOf("diffuse");
                            if (props[1] != null)
                            {
                                EngineNode image = NewNode(T_IMAGE, material, DefOf(material, "diffuse"));
                                image.Attributes["filename"] = Path.Combine(Path.GetDirectoryName(path), props[1]);
                                Connect(material, pin, image);
                            }
                            else if (props[0] != null)
                            {
                                string[] kd = props[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                material.Pins[pin].F = new Float4(Num(kd, 0), Num(kd, 1), Num(kd, 2), 0);
                            }
                        }
                        mesh.Pins[i] = material;
                    }
                    return mesh.Handle;
                }
            }
            catch (Exception ex)
            {
                Log("Cannot load OBJ file " + path + ": " + ex.Message, true);
                return IntPtr.Zero;
            }
        }

        static float Num(string[] t, int i)
        {
            float f;
            return i < t.Length && float.TryParse(t[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
        }

        static int Index(string s, int count)
        {
            int i = int.Parse(s, CultureInfo.InvariantCulture);
            return i < 0 ? count + i : i - 1;
        }

        static void ReadMtl(string file, Dictionary<string, string[]> mtl)
        {
            if (!File.Exists(file)) return;
            string[] current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("newmtl ")) mtl[line.Substring(7).Trim()] = current = new string[2];
                else if (current != null && line.StartsWith("Kd ")) current[0] = line.Substring(3).Trim();
                else if (current != null && line.StartsWith("map_Kd ")) current[1] = line.Substring(7).Trim();
            }
        }

        /// <summary>The material root of an OCS file; Zero unless exactly one top-level node is a material.</summary>
        public static IntPtr LoadMaterialFromOCS(string path)
        {
            return LoadSingleRoot(path, "Material");
        }

        /// <summary>The mesh of an ORBX file; Zero unless exactly one top-level node is a mesh.</summary>
        public static IntPtr LoadMeshFromORBX(string path)
        {
            return LoadSingleRoot(path, "Geometry");
        }

        static IntPtr LoadSingleRoot(string path, string category)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(path);
                var roots = new List<XmlElement>();
                FindRoots(doc.DocumentElement, roots);
                if (roots.Count != 1 || ApiNodeTypesStr[TypeOf(roots[0]), 1] != category) return IntPtr.Zero;
                lock (s_Lock)
                {
                    EngineNode root = ReadNode(roots[0], null, null, Path.GetDirectoryName(path));
                    return root == null ? IntPtr.Zero : root.Handle;
                }
            }
            catch (Exception ex)
            {
                Log("Cannot load " + path + ": " + ex.Message, false);
                return IntPtr.Zero;
            }
        }

        static int TypeOf(XmlElement e)
        {
            string name = e.GetAttribute("type");
            for (int i = 0; ApiNodeTypesStr[i, 0] != "end"; i++)
            {
                if (ApiNodeTypesStr[i, 0] == name) return i;
            }
            return -1;
        }

        static void FindRoots(XmlElement e, List<XmlElement> roots)
        {
            if (TypeOf(e) >= 0) { roots.Add(e); return; }
            foreach (XmlNode child in e.ChildNodes)
            {
                if (child is XmlElement) FindRoots((XmlElement)child, roots);
            }
        }

        static EngineNode ReadNode(XmlElement e, EngineNode parent, string pin, string folder)
        {
            int type = TypeOf(e);
            EngineNode node;
            if (type == T_MESH && e.HasAttribute("file"))
            {
                node = Find(LoadObjectMesh(Path.Combine(folder, e.GetAttribute("file")), 4));
                if (node == null) return null;
            }
            else
            {
                node = NewNode(type, parent, parent == null ? null : DefOf(parent, pin));
            }
            if (e.HasAttribute("value"))
            {
                string[] t = e.GetAttribute("value").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                node.F = new Float4(Num(t, 0), Num(t, 1), Num(t, 2), Num(t, 3));
                node.I = new Int3((int)Num(t, 0), (int)Num(t, 1), (int)Num(t, 2));
                if (type == T_MESHLIST) ResizeMeshList(node, node.I.x);
            }
            if (e.HasAttribute("filename")) node.Attributes["filename"] = Path.Combine(folder, e.GetAttribute("filename"));
            foreach (XmlNode child in e.ChildNodes)
            {
                var ce = child as XmlElement;
                if (ce == null || TypeOf(ce) < 0) continue;
                int i = node.PinNames.IndexOf(ce.GetAttribute("name"));
                if (i < 0) continue;
                Connect(node, i, ReadNode(ce, node, ce.GetAttribute("name"), folder));
            }
            return node;
        }
    }
}
