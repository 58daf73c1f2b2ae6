// Stand-in for the render engine's renderer: a flat image computed from the render target's graph (environment
// background; the scene's materials as vertical bands in the middle, sized by the camera's field of view), passed
// through the imager. Samples grow per frame up to the kernel's maxsamples. Also picks, material preview and HBITMAPs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        class Slot
        {
            public EngineNode Material, Mesh;
            public float[] Albedo, Emission, Transmission;
            public float Specular, Opacity;
        }

        /// <summary>What the renderer renders, taken from the graph when a render starts or changes are applied.</summary>
        class Frame
        {
            public int Width, Height, MaxSamples, Kernel, InfoType, GiMode, Response;
            public float[] Sky, Sun, WhiteBalance;
            public float Exposure, Gamma, Saturation, Bloom, Cutoff, Focus, HalfWidth;
            public bool Animated;
            public List<Slot> Slots = new List<Slot>();
            public string Key;
        }

        static EngineNode s_RenderTarget;
        static Frame s_Frame;
        static int s_Samples, s_ClayMode, s_Pass;
        static bool s_Paused, s_Region, s_Delivered;   // s_Delivered: the finished image was handed out and nothing changed since
        static Rectangle s_RegionRect;
        static float s_SceneTime, s_ShutterTime;
        static Bitmap s_Background;
        static IntPtr s_LastImage;
        static readonly Dictionary<string, float[]> s_ImageColours = new Dictionary<string, float[]>();

        static float[] C(float r, float g, float b) { return new[] { r, g, b }; }
        static float[] Scale(float[] c, float s) { return C(c[0] * s, c[1] * s, c[2] * s); }
        static float[] Add(float[] a, float[] b) { return C(a[0] + b[0], a[1] + b[1], a[2] + b[2]); }
        static float[] Mul(float[] a, float[] b) { return C(a[0] * b[0], a[1] * b[1], a[2] * b[2]); }
        static float[] Lerp(float[] a, float[] b, float t) { return Add(Scale(a, 1 - t), Scale(b, t)); }
        static float Grey(float[] c) { return (c[0] + c[1] + c[2]) / 3; }

        static Float4 Val(EngineNode n, string pin, Float4 fallback)
        {
            EngineNode c = Child(n, pin);
            return c == null ? fallback : ValueOf(c);
        }

        static float ValX(EngineNode n, string pin, float fallback) { return Val(n, pin, new Float4(fallback, 0, 0, 0)).x; }

        static int IntX(EngineNode n, string pin, int fallback)
        {
            EngineNode c = Child(n, pin);
            return c == null ? fallback : c.I.x;
        }

        /// <summary>Mean linear colour of a texture node.</summary>
        static float[] Tex(EngineNode n, float[] empty)
        {
            if (n == null) return empty;
            float[] grey = C(0.5f, 0.5f, 0.5f);
            switch (n.Type)
            {
                case T_FLOAT: case T_FLOATTEX: return C(n.F.x, n.F.x, n.F.x);
                case T_RGB: return C(n.F.x, n.F.y, n.F.z);
                case T_IMAGE: case T_ALPHAIMAGE: case T_FLOATIMAGE:
                    float[] c = ImageColour(n);
                    float gamma = ValX(n, "gamma", 2.2f);
                    c = C((float)Math.Pow(c[0], gamma), (float)Math.Pow(c[1], gamma), (float)Math.Pow(c[2], gamma));
                    if (IntX(n, "invert", 0) != 0) c = C(1 - c[0], 1 - c[1], 1 - c[2]);
                    if (n.Type != T_IMAGE) c = C(Grey(c), Grey(c), Grey(c));
                    return Scale(c, Grey(Tex(Child(n, "power"), C(1, 1, 1))));
                case 22: return Scale(C(1 - n.F.x, 1 - Math.Abs(ValX(n, "wavelength", 0.5f) - 0.5f) * 2, ValX(n, "wavelength", 0.5f)), ValX(n, "power", 1));
                case 27: return Lerp(Tex(Child(n, "texture1"), grey), Tex(Child(n, "texture2"), grey), Grey(Tex(Child(n, "amount"), grey)));
                case 28: return Mul(Tex(Child(n, "texture1"), grey), Tex(Child(n, "texture2"), grey));
                case 29: float[] t = Tex(Child(n, "texture"), grey); return C(1 - t[0], 1 - t[1], 1 - t[2]);
                case 30: float f = (ValX(n, "normal", 0) + ValX(n, "grazing", 1)) / 2; return C(f, f, f);
                case 31: float v = Math.Max(ValX(n, "min", 0), Math.Min(ValX(n, "max", 1), Grey(Tex(Child(n, "input"), grey)))); return C(v, v, v);
                case 32: return Lerp(Tex(Child(n, "start"), C(0, 0, 0)), Tex(Child(n, "end"), C(1, 1, 1)), Grey(Tex(Child(n, "input"), grey)));
                default: return grey;
            }
        }

        static float[] ImageColour(EngineNode n)
        {
            if (n.Bitmap != null && n.Bitmap.Length > 0)
            {
                float[] sum = C(0, 0, 0);
                for (int i = 0; i < n.Bitmap.Length; i += 4) sum = Add(sum, C(n.Bitmap[i], n.Bitmap[i + 1], n.Bitmap[i + 2]));
                return Scale(sum, 4f / n.Bitmap.Length);
            }
            string file;
            n.Attributes.TryGetValue("filename", out file);
            if (string.IsNullOrEmpty(file)) return C(0.5f, 0.5f, 0.5f);
            float[] colour;
            if (!s_ImageColours.TryGetValue(file, out colour))
            {
                colour = C(0.5f, 0.5f, 0.5f);
                try
                {
                    using (var image = new Bitmap(file))
                    {
                        float[] sum = C(0, 0, 0);
                        int count = 0;
                        for (int y = 0; y < image.Height; y += Math.Max(1, image.Height / 32))
                        {
                            for (int x = 0; x < image.Width; x += Math.Max(1, image.Width / 32), count++)
                            {
                                Color p = image.GetPixel(x, y);
                                sum = Add(sum, C(p.R / 255f, p.G / 255f, p.B / 255f));
                            }
                        }
                        colour = Scale(sum, 1f / Math.Max(1, count));
                    }
                }
                catch (Exception)
                {
                    Log("Cannot read texture " + file, false);
                }
                s_ImageColours[file] = colour;
            }
            return colour;
        }

        static float[] EmissionOf(EngineNode e)
        {
            if (e == null) return C(0, 0, 0);
            float[] c = Scale(Tex(Child(e, "efficiency or texture"), C(0, 0, 0)), ValX(e, "power", 1) * 10);
            if (e.Type == T_BLACKBODY)
            {
                float t = ValX(e, "temperature", 6500);
                c = Mul(c, C(Math.Min(1, 6500 / t), 1, Math.Min(1, t / 6500)));
            }
            return c;
        }

        static Slot MaterialSlot(EngineNode m, EngineNode mesh, int depth)
        {
            var s = new Slot { Material = m, Mesh = mesh, Albedo = C(0.5f, 0.5f, 0.5f), Emission = C(0, 0, 0), Transmission = C(0, 0, 0), Opacity = 1 };
            if (m == null || depth > 16) return s;
            switch (m.Type)
            {
                case T_DIFFUSE:
                    s.Albedo = Tex(Child(m, "diffuse"), C(0, 0, 0));
                    s.Emission = EmissionOf(Child(m, "emission"));
                    s.Transmission = Tex(Child(m, "transmission"), C(0, 0, 0));
                    break;
                case T_GLOSSY:
                    s.Albedo = Tex(Child(m, "diffuse"), C(0, 0, 0));
                    s.Specular = Grey(Tex(Child(m, "specular"), C(0, 0, 0))) * (1 - Grey(Tex(Child(m, "roughness"), C(0, 0, 0))));
                    break;
                case T_SPECULAR:
                    s.Albedo = Tex(Child(m, "reflection"), C(0, 0, 0));
                    s.Specular = 1;
                    s.Transmission = Tex(Child(m, "transmission"), C(0, 0, 0));
                    break;
                case T_MIX:
                    Slot a = MaterialSlot(Child(m, "material1"), mesh, depth + 1), b = MaterialSlot(Child(m, "material2"), mesh, depth + 1);
                    float t = Grey(Tex(Child(m, "amount"), C(0.5f, 0.5f, 0.5f)));
                    s.Albedo = Lerp(a.Albedo, b.Albedo, t); s.Emission = Lerp(a.Emission, b.Emission, t);
                    s.Transmission = Lerp(a.Transmission, b.Transmission, t);
                    s.Specular = a.Specular * (1 - t) + b.Specular * t;
                    return s;
                case T_PORTAL:
                    s.Albedo = C(0, 0, 0);
                    s.Opacity = 0;
                    return s;
            }
            s.Opacity = Math.Max(0, Math.Min(1, Grey(Tex(Child(m, "opacity"), C(1, 1, 1)))));
            return s;
        }

        static void CollectSlots(EngineNode n, List<Slot> slots, int depth)
        {
            if (n == null || depth > 32) return;
            if (n.Type == T_MESH)
            {
                if (n.Mesh != null && n.Mesh.VerticesPerPoly.Length == 0) return;
                for (int i = 0; i < n.Pins.Count; i++) slots.Add(MaterialSlot(n.Pins[i], n, 0));
                return;
            }
            foreach (EngineNode child in n.Pins) CollectSlots(child, slots, depth + 1);
        }

        static Frame Snapshot()
        {
            EngineNode rt = s_RenderTarget;
            if (rt == null || !s_Nodes.ContainsKey(rt.Handle)) return null;
            var f = new Frame();
            EngineNode res = Child(rt, "resolution"), kernel = Child(rt, "kernel"), camera = Child(rt, "camera"), env = Child(rt, "environment"),
                imager = Child(rt, "imager"), post = Child(rt, "postproc");
            f.Width = Math.Max(1, Math.Min(1000, res == null ? 1024 : res.I.x));   // the demo engine renders at most 1000 x 600
            f.Height = Math.Max(1, Math.Min(600, res == null ? 576 : res.I.y));
            f.MaxSamples = Math.Max(1, IntX(kernel, "maxsamples", 500));
            f.Kernel = kernel == null ? T_DIRECT : kernel.Type;
            f.InfoType = IntX(kernel, "type", 0);
            f.GiMode = IntX(kernel, "GI_mode", 3);
            f.Sky = C(0, 0, 0);
            f.Sun = C(0, 0, 0);
            if (env != null && env.Type == T_DAYLIGHT)
            {
                Float4 d = Val(env, "sundir", new Float4(0, 1, 0, 0));
                float len = Math.Max(1e-6f, Length(d.x, d.y, d.z)), elevation = Math.Max(0, d.y / len), power = ValX(env, "power", 1);
                float haze = Math.Max(0, Math.Min(1, (ValX(env, "turbidity", 2.2f) - 2) / 13));
                f.Sky = Scale(Lerp(C(0.35f, 0.55f, 0.9f), C(0.8f, 0.8f, 0.8f), haze), power * (0.2f + 0.8f * elevation));
                f.Sun = Scale(C(1, 0.95f, 0.85f), power * elevation);
            }
            else if (env != null)
            {
                f.Sky = Scale(Tex(Child(env, "texture"), C(0, 0, 0)), ValX(env, "power", 1));
                f.Sun = Scale(f.Sky, 0.5f);
            }
            if (f.GiMode == 0) f.Sky = Scale(f.Sky, 0.25f);
            f.Exposure = ValX(imager, "exposure", 1);
            f.Gamma = Math.Max(0.1f, ValX(imager, "gamma", 1));
            Float4 wb = Val(imager, "white_balance", new Float4(1, 1, 1, 0));
            f.WhiteBalance = C(Math.Max(0.01f, wb.x), Math.Max(0.01f, wb.y), Math.Max(0.01f, wb.z));
            f.Response = IntX(imager, "response", 0);
            f.Saturation = ValX(imager, "saturation", 1);
            f.Bloom = (ValX(post, "bloom", 0) + ValX(post, "glare", 0)) * 0.0005f;
            f.Cutoff = ValX(post, "cutoff", 0);
            Float4 pos = Val(camera, "pos", new Float4(0, 0, 5, 0)), target = Val(camera, "target", new Float4());
            f.Focus = Math.Max(0.0001f, Length(target.x - pos.x, target.y - pos.y, target.z - pos.z));
            f.Animated = camera != null && (Child(camera, "pos") ?? camera).FloatArray.Length > 3;
            float fov = camera != null && camera.Type == T_PANORAMIC ? ValX(camera, "fovx", 360) : ValX(camera, "fov", 50);
            if (IntX(camera, "orthographic", 0) != 0) fov = 2 * (float)(Math.Atan(ValX(camera, "scale", 1) / f.Focus / 2) * 180 / Math.PI);
            f.HalfWidth = (float)Math.Max(0.05, Math.Min(0.48, 0.33 * Math.Tan(25 * Math.PI / 180) / Math.Tan(Math.Max(1, Math.Min(179, fov)) * Math.PI / 360)));
            CollectSlots(Child(rt, "mesh"), f.Slots, 0);
            var key = new System.Text.StringBuilder();
            foreach (object o in new object[] { f.Width, f.Height, f.MaxSamples, f.Kernel, f.InfoType, f.GiMode, f.Response, f.Exposure, f.Gamma,
                f.Saturation, f.Bloom, f.Cutoff, f.Focus, f.HalfWidth, f.Animated })
                key.Append(o).Append('|');
            foreach (float[] c in new[] { f.Sky, f.Sun, f.WhiteBalance }) key.Append(c[0]).Append(',').Append(c[1]).Append(',').Append(c[2]).Append('|');
            foreach (Slot s in f.Slots)
            {
                key.Append(s.Material == null ? 0 : (long)s.Material.Handle).Append(':');
                foreach (float[] c in new[] { s.Albedo, s.Emission, s.Transmission }) key.Append(c[0]).Append(',').Append(c[1]).Append(',').Append(c[2]).Append(';');
                key.Append(s.Specular).Append(',').Append(s.Opacity).Append('|');
            }
            f.Key = key.ToString();
            return f;
        }

        /// <summary>The band (slot index) under pixel x,y, or -1 for background.</summary>
        static int SlotAt(Frame f, int x, int y)
        {
            if (f.Slots.Count == 0) return -1;
            float u = (x + 0.5f) / f.Width - 0.5f, v = (y + 0.5f) / f.Height - 0.5f;
            if (Math.Abs(u) >= f.HalfWidth || Math.Abs(v) >= f.HalfWidth * 0.75f) return -1;
            return Math.Min(f.Slots.Count - 1, (int)((u + f.HalfWidth) / (2 * f.HalfWidth) * f.Slots.Count));
        }

        static float[] Hash(IntPtr handle)
        {
            long h = (long)handle * 2654435761L;
            return C((h & 255) / 255f, ((h >> 8) & 255) / 255f, ((h >> 16) & 255) / 255f);
        }

        /// <summary>Info channel k (0..11, as the info kernel's "type" and info passes) at a pixel.</summary>
        static float[] Info(Frame f, int k, int slot, int x, int y, float[] background)
        {
            if (slot < 0) return k == 10 ? C(1, 1, 1) : C(0, 0, 0);
            Slot s = f.Slots[slot];
            float bandWidth = 2 * f.HalfWidth * f.Width / f.Slots.Count, u = ((x - (0.5f - f.HalfWidth) * f.Width) % bandWidth) / bandWidth;
            float vv = (y / (float)f.Height - 0.5f + f.HalfWidth * 0.75f) / (f.HalfWidth * 1.5f);
            switch (k)
            {
                case 0: case 1: case 8: return C(0.5f, 0.5f, 1);
                case 2: return C(x / (float)f.Width, 1 - y / (float)f.Height, 0.5f);
                case 3: float z = 1 / (1 + f.Focus); return C(z, z, z);
                case 4: return s.Material == null ? C(0, 0, 0) : Hash(s.Material.Handle);
                case 5: return C(u, 1 - vv, 0);
                case 6: return C(1, 0.5f, 0.5f);
                case 7: return u < 0.02f || u > 0.98f || vv < 0.02f || vv > 0.98f ? C(1, 1, 1) : C(0, 0, 0);
                case 9: return Hash(s.Mesh.Handle);
                case 10: float ao = 1 - 0.3f * Math.Min(1, f.Slots.Count / 4f); return C(ao, ao, ao);
                default: return f.Animated && s_ShutterTime > 0 ? C(0.5f, 0.5f, 0) : C(0, 0, 0);
            }
        }

        /// <summary>Linear colour of a pixel for the current pass, before the imager; info channels are returned as is.</summary>
        static float[] Shade(Frame f, int x, int y, float[] background, out bool info)
        {
            int slot = SlotAt(f, x, y);
            info = f.Kernel == T_INFO || s_Pass >= 100000;
            if (info) return Info(f, s_Pass >= 100000 ? s_Pass - 100000 : f.InfoType, slot, x, y, background);
            if (slot < 0) return s_Pass == 0 || s_Pass == 1 ? background : C(0, 0, 0);
            Slot s = f.Slots[slot];
            float[] albedo = s_ClayMode == 1 ? C(0.7f, 0.7f, 0.7f) : s.Albedo, emission = s_ClayMode == 0 ? s.Emission : C(0, 0, 0);
            float spec = s_ClayMode == 0 ? s.Specular : 0, opacity = s_ClayMode == 0 ? s.Opacity : 1;
            float[] through = Scale(background, 1 - opacity), transmission = Mul(s_ClayMode == 0 ? s.Transmission : C(0, 0, 0), Scale(f.Sky, 0.5f));
            float[][] parts =
            {
                through, emission, Mul(albedo, f.Sun), Mul(albedo, f.Sky), Scale(f.Sun, spec * 0.2f), Scale(f.Sky, spec * 0.2f),
                Scale(through, spec), transmission, C(0, 0, 0)
            };
            if (s_Pass >= 1 && s_Pass <= 9) return parts[s_Pass - 1];
            float[] sum = C(0, 0, 0);
            for (int i = 0; i < parts.Length; i++) sum = Add(sum, i >= 2 && i <= 7 ? Scale(parts[i], opacity) : parts[i]);
            if (s_Pass == 10) return Scale(sum, f.Bloom * Math.Max(0, Grey(sum) - f.Cutoff));
            return sum;
        }

        static float[] TonemapF(Frame f, float[] c, bool info, bool darken)
        {
            if (!info)
            {
                c = Scale(c, f.Exposure);
                c = C(c[0] / f.WhiteBalance[0], c[1] / f.WhiteBalance[1], c[2] / f.WhiteBalance[2]);
                c = Add(c, Scale(c, f.Bloom * Math.Max(0, Grey(c) - f.Cutoff)));
                c = Lerp(C(Grey(c), Grey(c), Grey(c)), c, f.Saturation);
                float e = f.Response >= 0 && f.Response < ResponseExponents.Length ? ResponseExponents[f.Response] : 1;
                for (int i = 0; i < 3; i++) c[i] = Srgb((float)Math.Pow(Math.Max(0, Math.Min(1, c[i])), e / f.Gamma));
            }
            if (darken) c = Scale(c, 0.4f);
            return C(Math.Max(0, Math.Min(1, c[0])), Math.Max(0, Math.Min(1, c[1])), Math.Max(0, Math.Min(1, c[2])));
        }

        static int Tonemap(Frame f, float[] c, bool info, bool darken)
        {
            c = TonemapF(f, c, info, darken);
            return unchecked((int)0xFF000000) | (Byte(c[0]) << 16) | (Byte(c[1]) << 8) | Byte(c[2]);
        }

        static float Srgb(float v) { return v <= 0.0031308f ? v * 12.92f : 1.055f * (float)Math.Pow(v, 1 / 2.4) - 0.055f; }

        static int Byte(float v) { return (int)(Math.Max(0, Math.Min(1, v)) * 255 + 0.5f); }

        static float[] BackgroundAt(Frame f, int x, int y)
        {
            if (s_Background == null) return f.Sky;
            Color p = s_Background.GetPixel(x * s_Background.Width / f.Width, y * s_Background.Height / f.Height);
            return C((float)Math.Pow(p.R / 255f, 2.2), (float)Math.Pow(p.G / 255f, 2.2), (float)Math.Pow(p.B / 255f, 2.2));
        }

        static int[] RenderPixels(Frame f)
        {
            var pixels = new int[f.Width * f.Height];
            var cache = new Dictionary<long, int>();
            for (int y = 0; y < f.Height; y++)
            {
                for (int x = 0; x < f.Width; x++)
                {
                    bool darken = s_Region && !s_RegionRect.Contains(x, y), info;
                    int slot = SlotAt(f, x, y);
                    bool perPixel = (slot < 0 && s_Background != null) || (slot >= 0 && (f.Kernel == T_INFO || s_Pass >= 100000)) || slot >= 0 && s_Background != null;
                    long key = ((long)slot + 2) * 2 + (darken ? 1 : 0);
                    int argb;
                    if (perPixel || !cache.TryGetValue(key, out argb))
                    {
                        argb = Tonemap(f, Shade(f, x, y, BackgroundAt(f, x, y), out info), info, darken);
                        if (!perPixel) cache[key] = argb;
                    }
                    pixels[y * f.Width + x] = argb;
                }
            }
            return pixels;
        }

        static Bitmap ToBitmap(int[] pixels, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++) Marshal.Copy(pixels, y * width, data.Scan0 + y * data.Stride, width);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        static IntPtr ToHbitmap(int[] pixels, int width, int height)
        {
            using (Bitmap bitmap = ToBitmap(pixels, width, height)) return bitmap.GetHbitmap();
        }

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        static extern bool GdiDeleteObject(IntPtr handle);

        [DllImport("gdiplus.dll")]
        static extern int GdipDisposeImage(IntPtr image);

        /// <summary>Frees an HBITMAP made by this engine (under Mono an HBITMAP is a GDI+ image).</summary>
        public static void DeleteObject(IntPtr hgdiobj)
        {
            if (hgdiobj == IntPtr.Zero) return;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) GdiDeleteObject(hgdiobj);
            else GdipDisposeImage(hgdiobj);
        }

        static bool IsActive()
        {
            foreach (Device d in s_Devices) if (d.Active) return true;
            return false;
        }

        /// <summary>Starts rendering the graph below this render target.</summary>
        public static void SetRenderTargetNode(IntPtr renderTarget)
        {
            lock (s_Lock)
            {
                s_RenderTarget = Find(renderTarget);
                s_Frame = Snapshot();
                s_Samples = 0;
                s_Paused = false;
                s_Delivered = false;
            }
        }

        public static void RestartRendering()
        {
            lock (s_Lock)
            {
                s_Frame = Snapshot();
                s_Samples = 0;
                s_Paused = false;
                s_Delivered = false;
            }
        }

        public static void PauseRendering() { lock (s_Lock) s_Paused = true; }

        /// <summary>Takes the graph changes made since the last call; restarts when asked or when the image changes.</summary>
        public static void ApplyPendingChanges(bool restartRendering)
        {
            lock (s_Lock)
            {
                Frame frame = Snapshot();
                if (restartRendering || frame == null || s_Frame == null || frame.Key != s_Frame.Key) s_Samples = 0;
                s_Frame = frame;
                s_Delivered = false;
            }
        }

        /// <summary>The next frame: true with a new HBITMAP (owned by the engine, freed at the next new one) while a render
        /// is running, then the finished one again to each caller; samples grow by a share of maxsamples per active device
        /// (× 1..3 by priority for devices that use it).</summary>
        public static bool GetRenderImage(ref IntPtr hBmp)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                if (f == null || s_Paused) return false;
                if (s_Delivered) { hBmp = s_LastImage; return true; }
                if (!IsActive())
                {
                    Log("No active render device", true);
                    return false;
                }
                int step = 0;
                foreach (Device d in s_Devices) if (d.Active) step += d.UsesPriority ? s_Priority + 1 : 2;
                s_Samples = Math.Min(f.MaxSamples, s_Samples + Math.Max(1, f.MaxSamples * step / 64));
                DeleteObject(s_LastImage);
                // RenderPixels draws the whole image on the calling thread, and s_Samples is only
                // a counter that it never reads, so every frame is the same image; Octane's path
                // tracer instead keeps refining the image as more samples come in.
                s_LastImage = hBmp = ToHbitmap(RenderPixels(f), f.Width, f.Height);
                s_Delivered = s_Samples >= f.MaxSamples;
                return true;
            }
        }

        public static void GetResultStatistics(ref OctaneResultStatistics statistics)
        {
            lock (s_Lock)
            {
                statistics.samplesPerPixel = s_Samples;
                statistics.maxSamplesPerPixel = s_Frame == null ? 0 : s_Frame.MaxSamples;
            }
        }

        /// <summary>Outside the region (full-resolution pixels, corners in any order) the image is darkened.</summary>
        public static void SetRenderRegion(bool on, int x0, int y0, int x1, int y1)
        {
            lock (s_Lock)
            {
                s_Region = on;
                s_RegionRect = Rectangle.FromLTRB(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1) + 1, Math.Max(y0, y1) + 1);
                s_Samples = 0;
                s_Delivered = false;
            }
        }

        /// <summary>0 off, 1 grey clay, 2 coloured clay (material colours, no emission or reflections).</summary>
        public static void SetClayMode(int mode) { lock (s_Lock) { s_ClayMode = mode; s_Samples = 0; s_Delivered = false; } }

        /// <summary>Beauty passes 0..10, info passes 100000 + channel.</summary>
        public static void SetAsyncTonemapRenderPass(int pass) { lock (s_Lock) { s_Pass = pass; s_Delivered = false; } }

        public static bool SetBackgroundImage(string fileName)
        {
            try
            {
                Bitmap image;
                using (var file = new Bitmap(fileName)) image = new Bitmap(file);
                lock (s_Lock) { if (s_Background != null) s_Background.Dispose(); s_Background = image; s_Delivered = false; }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void ClearBackgroundImage()
        {
            lock (s_Lock) { if (s_Background != null) s_Background.Dispose(); s_Background = null; s_Delivered = false; }
        }

        /// <summary>Scene time in frames: animated value nodes read their key at this time; a changed image restarts.</summary>
        public static void SetSceneTime(float frame)
        {
            lock (s_Lock)
            {
                s_SceneTime = frame;
                if (s_Frame != null) ApplyPendingChanges(false);
            }
        }

        /// <summary>
        /// Here the shutter time only switches the fallback info channel in Info; beauty passes get
        /// no motion blur, unlike Octane, which blurs moving objects over the shutter interval.
        /// </summary>
        public static void SetShutterTime(float frames) { lock (s_Lock) s_ShutterTime = Math.Max(0, frames); }

        /// <summary>Distance from camera to target when an object is under x,y; 0 for background.</summary>
        public static float PickFocus(int x, int y)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                return f == null || SlotAt(f, x, y) < 0 ? 0 : f.Focus;
            }
        }

        public static IntPtr PickMaterial(int x, int y)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                int slot = f == null ? -1 : SlotAt(f, x, y);
                return slot < 0 || f.Slots[slot].Material == null || !s_Nodes.ContainsKey(f.Slots[slot].Material.Handle) ? IntPtr.Zero : f.Slots[slot].Material.Handle;
            }
        }

        /// <summary>The unexposed colour under x,y scaled to a maximum of 1: the imager white balance that makes it grey.</summary>
        public static void PickWhiteBalance(int x, int y, ref Float3 wb)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                if (f == null) return;
                bool info;
                float[] c = Shade(f, Math.Max(0, Math.Min(f.Width - 1, x)), Math.Max(0, Math.Min(f.Height - 1, y)), BackgroundAt(f, x, y), out info);
                float max = Math.Max(c[0], Math.Max(c[1], c[2]));
                if (max <= 0) c = C(1, 1, 1); else c = Scale(c, 1 / max);
                wb.x = c[0]; wb.y = c[1]; wb.z = c[2];
            }
        }

        /// <summary>The material on a sphere-less swatch: a band of the material's shaded colour under a neutral sky on a
        /// checker background; more samples give a smoother edge. The HBITMAP is freed by the caller with DeleteObject.</summary>
        public static void PreviewMaterial(IntPtr material, int width, int height, int samples, float size, ref IntPtr hBmp)
        {
            lock (s_Lock)
            {
                width = Math.Max(1, width);
                height = Math.Max(1, height);
                Slot s = MaterialSlot(Find(material), null, 0);
                float[] sky = C(0.8f, 0.8f, 0.8f), sun = C(0.6f, 0.6f, 0.6f);
                var pixels = new int[width * height];
                float radius = Math.Min(width, height) * 0.4f * Math.Max(0.1f, Math.Min(2.5f, size));
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        float[] back = ((x / 8 + y / 8) & 1) == 0 ? C(0.2f, 0.2f, 0.2f) : C(0.5f, 0.5f, 0.5f);
                        float dx = x - width / 2f, dy = y - height / 2f, d = (float)Math.Sqrt(dx * dx + dy * dy);
                        float cover = Math.Max(0, Math.Min(1, (radius - d) * Math.Max(1, samples) / 50f + 0.5f));
                        float light = 0.5f + 0.5f * Math.Max(0, -(dx + dy) / (radius * 1.5f));
                        float[] lit = Add(Add(Mul(s.Albedo, Scale(Add(sky, sun), light * 0.6f)), s.Emission), Scale(sky, s.Specular * 0.2f));
                        lit = Lerp(back, lit, s.Opacity);
                        float[] c = Lerp(back, lit, cover);
                        pixels[y * width + x] = unchecked((int)0xFF000000) | (Byte(Srgb(c[0])) << 16) | (Byte(Srgb(c[1])) << 8) | Byte(Srgb(c[2]));
                    }
                }
                hBmp = ToHbitmap(pixels, width, height);
            }
        }
    }
}
