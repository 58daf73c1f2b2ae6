// Stand-in for the render engine's node graph API: nodes behind IntPtr handles (never reused, IntPtr.Zero = none),
// pins, values and attributes. One lock guards the graph, as the mesh loader calls in from a worker thread.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        class EngineNode
        {
            public IntPtr Handle;
            public int Type;
            public EngineNode Owner;                  // set for an internal node: the node whose pin created it
            public List<string> PinNames = new List<string>();
            public List<EngineNode> Pins = new List<EngineNode>();
            public Float4 F;
            public Int3 I;
            public Dictionary<string, string> Attributes = new Dictionary<string, string>();
            public float[] FloatArray = new float[0];  // transforms (scatter), 12-float matrix, or a 3-float-per-frame track
            public float[] Bitmap;                     // SetImageBitmap pixels, RGBA
            public int BitmapWidth, BitmapHeight;
            public MeshData Mesh;
        }

        static readonly object s_Lock = new object();
        static readonly Dictionary<IntPtr, EngineNode> s_Nodes = new Dictionary<IntPtr, EngineNode>();
        static long s_NextHandle = 1;

        static int TypeCount()
        {
            int n = 0;
            while (ApiNodeTypesStr[n, 0] != "end") n++;
            return n;
        }

        static EngineNode Find(IntPtr handle)
        {
            EngineNode node;
            return handle != IntPtr.Zero && s_Nodes.TryGetValue(handle, out node) ? node : null;
        }

        static PinDef[] DefsOf(EngineNode node)
        {
            PinDef[] defs;
            return PinTable.TryGetValue(node.Type, out defs) ? defs : null;
        }

        static PinDef DefOf(EngineNode node, string pin)
        {
            PinDef[] defs = DefsOf(node);
            if (defs != null)
            {
                foreach (PinDef def in defs)
                {
                    if (def.Name == pin) return def;
                }
            }
            return null;
        }

        /// <summary>A new node of a valid type with its default subtree; pin-default values come from def.</summary>
        static EngineNode NewNode(int type, EngineNode owner, PinDef def)
        {
            if (type < 0 || type >= TypeCount()) return null;
            var node = new EngineNode { Handle = new IntPtr(s_NextHandle++), Type = type, Owner = owner };
            s_Nodes[node.Handle] = node;
            if (def != null)
            {
                if (def.Type == type)
                {
                    node.F = def.F;
                    node.I = def.I;
                }
                else
                {
                    node.F.x = Math.Max(def.Min, Math.Min(def.Max, 0));
                    node.I.x = (int)Math.Max(def.Min, Math.Min(def.Max, 0));
                }
            }
            PinDef[] defs = DefsOf(node);
            if (defs != null)
            {
                foreach (PinDef pinDef in defs)
                {
                    node.PinNames.Add(pinDef.Name);
                    node.Pins.Add(pinDef.Type != 0 ? NewNode(pinDef.Type, node, pinDef) : null);
                }
            }
            else if (type == T_MESHLIST)
            {
                ResizeMeshList(node, 0);
            }
            return node;
        }

        static void ResizeMeshList(EngineNode node, int count)
        {
            count = Math.Max(0, count);
            while (node.Pins.Count > count) node.Pins.RemoveAt(node.Pins.Count - 1);
            while (node.Pins.Count < count) node.Pins.Add(null);
            node.PinNames.Clear();
            for (int i = 0; i < count; i++) node.PinNames.Add("geometry" + (i + 1));
            node.I.x = count;
        }

        static bool Reaches(EngineNode from, EngineNode target)
        {
            if (from == target) return true;
            foreach (EngineNode child in from.Pins)
            {
                if (child != null && Reaches(child, target)) return true;
            }
            return false;
        }

        /// <summary>Connects child (null = empty) to pin index i. An internal node pushed off its own pin is deleted.
        /// An "unknown" node, or a connection that would close a cycle, leaves the pin empty.</summary>
        static void Connect(EngineNode node, int i, EngineNode child)
        {
            if (child != null && (child.Type == 0 || Reaches(child, node))) child = null;
            EngineNode old = node.Pins[i];
            if (old == child) return;
            node.Pins[i] = child;
            if (old != null && old.Owner == node) Delete(old);
        }

        static void Delete(EngineNode node)
        {
            if (!s_Nodes.Remove(node.Handle)) return;
            foreach (EngineNode other in s_Nodes.Values)
            {
                for (int i = 0; i < other.Pins.Count; i++)
                {
                    if (other.Pins[i] == node) other.Pins[i] = null;
                }
            }
            foreach (EngineNode child in node.Pins)
            {
                if (child != null && child.Owner == node) Delete(child);
            }
        }

        static EngineNode DeepCopy(EngineNode src, EngineNode owner)
        {
            var copy = new EngineNode { Handle = new IntPtr(s_NextHandle++), Type = src.Type, Owner = owner, F = src.F, I = src.I,
                Attributes = new Dictionary<string, string>(src.Attributes), FloatArray = (float[])src.FloatArray.Clone(),
                Bitmap = src.Bitmap, BitmapWidth = src.BitmapWidth, BitmapHeight = src.BitmapHeight, Mesh = src.Mesh };
            s_Nodes[copy.Handle] = copy;
            copy.PinNames.AddRange(src.PinNames);
            foreach (EngineNode child in src.Pins)
            {
                copy.Pins.Add(child != null && child.Owner == src ? DeepCopy(child, copy) : child);
            }
            return copy;
        }

        public static IntPtr CreateNode(int type)
        {
            lock (s_Lock)
            {
                EngineNode node = NewNode(type, null, null);
                return node == null ? IntPtr.Zero : node.Handle;
            }
        }

        /// <summary>Creates a node of type on parent's pin, replacing what was there. Type 0 (unknown) empties the pin
        /// and returns a placeholder node that leaves any pin it is connected to empty.</summary>
        public static IntPtr CreateInternalNode(IntPtr parent, string pin, int type)
        {
            lock (s_Lock)
            {
                EngineNode p = Find(parent);
                int i = p == null ? -1 : p.PinNames.IndexOf(pin);
                if (i < 0) return IntPtr.Zero;
                EngineNode node = NewNode(type, p, DefOf(p, pin));
                if (node == null) return IntPtr.Zero;
                Connect(p, i, node);
                return node.Handle;
            }
        }

        public static void CopyInternalNode(IntPtr destination, string pin, IntPtr source)
        {
            lock (s_Lock)
            {
                EngineNode dst = Find(destination), src = Find(source);
                if (dst == null || src == null) return;
                int di = dst.PinNames.IndexOf(pin), si = src.PinNames.IndexOf(pin);
                if (di < 0 || si < 0) return;
                EngineNode child = src.Pins[si];
                Connect(dst, di, child != null && child.Owner == src ? DeepCopy(child, dst) : child);
            }
        }

        public static void DeleteNode(IntPtr node)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n != null) Delete(n);
            }
        }

        public static int GetNodeType(IntPtr node)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                return n == null ? 0 : n.Type;
            }
        }

        public static int GetPinCount(IntPtr node)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                return n == null ? 0 : n.Pins.Count;
            }
        }

        public static string GetPinName(IntPtr node, int index)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                return n == null || index < 0 || index >= n.PinNames.Count ? "" : n.PinNames[index];
            }
        }

        public static IntPtr GetPinNode(IntPtr node, int index)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                return n == null || index < 0 || index >= n.Pins.Count || n.Pins[index] == null ? IntPtr.Zero : n.Pins[index].Handle;
            }
        }

        public static IntPtr GetPinNodeByName(IntPtr node, string pin)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                int i = n == null ? -1 : n.PinNames.IndexOf(pin);
                return i < 0 || n.Pins[i] == null ? IntPtr.Zero : n.Pins[i].Handle;
            }
        }

        public static bool NodeHasPin(IntPtr node, string pin)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                return n != null && n.PinNames.Contains(pin);
            }
        }

        /// <summary>Describes parent's pin; an unknown pin leaves info unchanged.</summary>
        public static void GetPinInfo(IntPtr parent, string pin, ref PinInfo info)
        {
            lock (s_Lock)
            {
                EngineNode p = Find(parent);
                if (p == null || !p.PinNames.Contains(pin)) return;
                PinDef def = DefOf(p, pin);
                if (def == null)
                {
                    def = new PinDef { Name = pin, Kind = p.Type == T_MESH ? PinType.PINTYPE_MATERIAL : PinType.PINTYPE_GEOMETRY };
                }
                info.mType = def.Kind;
                info.mComponentCount = def.Comps;
                info.mMinValue = def.Min;
                info.mMaxValue = def.Max;
                info.mUseLogByDefault = def.Log;
                info.mFullPinName = def.Full;
            }
        }

        public static void SetPinNodeByPinName(IntPtr node, string pin, IntPtr child)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                int i = n == null ? -1 : n.PinNames.IndexOf(pin);
                if (i >= 0) Connect(n, i, Find(child));
            }
        }

        public static void SetPinNodeByPinNumber(IntPtr node, int index, IntPtr child)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n == null || index < 0) return;
                if (n.Type == T_MESHLIST && index >= n.Pins.Count) ResizeMeshList(n, index + 1);
                if (index < n.Pins.Count) Connect(n, index, Find(child));
            }
        }

        /// <summary>On a node whose float array holds a camera track (3 floats per frame), returns the key at the
        /// scene time, clamped to the track.</summary>
        public static void GetFloat4Param(IntPtr node, int index, ref Float4 value)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n != null) value = ValueOf(n);
            }
        }

        static Float4 ValueOf(EngineNode n)
        {
            if (n.Type != T_FLOAT || n.FloatArray.Length < 3) return n.F;
            int frames = n.FloatArray.Length / 3;
            int frame = Math.Max(0, Math.Min(frames - 1, (int)Math.Round(s_SceneTime)));
            return new Float4(n.FloatArray[frame * 3], n.FloatArray[frame * 3 + 1], n.FloatArray[frame * 3 + 2], n.F.w);
        }

        public static void SetFloat4Param(IntPtr node, int index, Float4 value)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n == null) return;
                n.F = value;
                if (n.Type == T_FLOAT) n.FloatArray = new float[0];  // a plain value replaces an animated one
            }
        }

        public static void GetInt3Param(IntPtr node, int index, ref Int3 value)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n != null) value = n.I;
            }
        }

        /// <summary>On a mesh list, x is the number of pins.</summary>
        public static void SetInt3Param(IntPtr node, int index, Int3 value)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n == null) return;
                n.I = value;
                if (n.Type == T_MESHLIST) ResizeMeshList(n, value.x);
            }
        }

        public static string GetStringAttribute(IntPtr node, string name)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                string value;
                return n != null && name != null && n.Attributes.TryGetValue(name, out value) ? value : "";
            }
        }

        public static void SetStringAttribute(IntPtr node, string name, string value)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n != null && name != null) n.Attributes[name] = value ?? "";
            }
        }

        public static void SetFloatArrayParam(IntPtr node, int index, ref float first, UInt32 count)
        {
            float[] values = new float[count];
            unsafe
            {
                fixed (float* p = &first)
                {
                    for (int i = 0; i < count; i++) values[i] = p[i];
                }
            }
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n != null) n.FloatArray = values;
            }
        }

        /// <summary>Puts a transform value on the texture's pin: the 3x3 part gives scale (column lengths) and
        /// rotation (degrees), M30..M32 the translation; the 12 floats are kept on the transform node.</summary>
        public static void SetTransformMatrix(IntPtr node, string pin, float m00, float m01, float m02, float m10, float m11,
            float m12, float m20, float m21, float m22, float m30, float m31, float m32)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                int i = n == null ? -1 : n.PinNames.IndexOf(pin);
                if (i < 0) return;
                EngineNode t = NewNode(T_TRANSFORM, n, DefOf(n, pin));
                Connect(n, i, t);
                t.FloatArray = new[] { m00, m01, m02, m10, m11, m12, m20, m21, m22, m30, m31, m32 };
                float sx = Length(m00, m10, m20), sy = Length(m01, m11, m21), sz = Length(m02, m12, m22);
                const float deg = (float)(180 / Math.PI);
                float r20 = sx > 0 ? m20 / sx : 0, r21 = sy > 0 ? m21 / sy : 0, r22 = sz > 0 ? m22 / sz : 1;
                float r10 = sx > 0 ? m10 / sx : 0, r00 = sx > 0 ? m00 / sx : 1;
                SetChild(t, "scale", new Float4(sx, sy, sz, 0));
                SetChild(t, "rotation", new Float4((float)Math.Atan2(r21, r22) * deg, (float)Math.Asin(Math.Max(-1, Math.Min(1, -r20))) * deg,
                    (float)Math.Atan2(r10, r00) * deg, 0));
                SetChild(t, "translation", new Float4(m30, m31, m32, 0));
            }
        }

        static float Length(float x, float y, float z) { return (float)Math.Sqrt(x * x + y * y + z * z); }

        static void SetChild(EngineNode n, string pin, Float4 value)
        {
            EngineNode child = Child(n, pin);
            if (child != null) child.F = value;
        }

        static EngineNode Child(EngineNode n, string pin)
        {
            int i = n == null ? -1 : n.PinNames.IndexOf(pin);
            return i < 0 ? null : n.Pins[i];
        }

        /// <summary>Gives an image texture the pixels to use instead of its file (w × h RGBA floats, row-major).</summary>
        public static void SetImageBitmap(IntPtr node, ref float firstRgba, int width, int height)
        {
            float[] pixels = new float[Math.Max(0, width * height * 4)];
            if (pixels.Length > 0) CopyFloats(ref firstRgba, pixels);
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                if (n == null) return;
                n.Bitmap = pixels;
                n.BitmapWidth = width;
                n.BitmapHeight = height;
            }
        }

        static unsafe void CopyFloats(ref float first, float[] to)
        {
            fixed (float* p = &first)
            {
                Marshal.Copy((IntPtr)p, to, 0, to.Length);
            }
        }

        /// <summary>Drops the cached file image of a texture so its file is read again; other nodes are ignored.</summary>
        public static void ReloadTexturemap(IntPtr node)
        {
            lock (s_Lock)
            {
                EngineNode n = Find(node);
                string file;
                if (n != null && n.Attributes.TryGetValue("filename", out file)) s_ImageColours.Remove(file);
            }
        }

        public static void ResetProject()
        {
            lock (s_Lock)
            {
                s_Nodes.Clear();
                s_RenderTarget = null;
                s_Frame = null;
            }
        }
    }
}
