// Stand-in for the render engine's image output: the current render saved as 8- or 16-bit PNG, as OpenEXR (linear
// or tone-mapped), and render passes as one layered OpenEXR (uncompressed 32-bit float scanlines).
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        static readonly string[] BeautyPassNames =
        {
            "Beauty", "Environment", "Emitters", "Diffuse direct", "Diffuse indirect", "Reflection direct", "Reflection indirect",
            "Refraction", "Transmission", "Subsurface scattering", "Post processing"
        };

        /// <summary>Pixels of a pass (ids as for SetAsyncTonemapRenderPass), RGB per pixel, linear or tone-mapped.</summary>
        static float[] PassPixels(Frame f, int pass, bool tonemapped)
        {
            int saved = s_Pass;
            s_Pass = pass;
            var values = new float[f.Width * f.Height * 3];
            for (int y = 0; y < f.Height; y++)
            {
                for (int x = 0; x < f.Width; x++)
                {
                    bool info;
                    float[] c = Shade(f, x, y, BackgroundAt(f, x, y), out info);
                    if (tonemapped) c = TonemapF(f, c, info, s_Region && !s_RegionRect.Contains(x, y));
                    Array.Copy(c, 0, values, (y * f.Width + x) * 3, 3);
                }
            }
            s_Pass = saved;
            return values;
        }

        /// <summary>format: 0 PNG 8 bit, 1 PNG 16 bit, 2 EXR, 3 EXR tone-mapped. False when nothing is rendered yet.</summary>
        public static bool SaveRenderImage(string fileName, int format)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                if (f == null || s_Samples == 0) return false;
                try
                {
                    if (format == 0)
                    {
                        using (var bitmap = ToBitmap(RenderPixels(f), f.Width, f.Height)) bitmap.Save(fileName, ImageFormat.Png);
                    }
                    else if (format == 1)
                    {
                        WritePng16(fileName, f.Width, f.Height, PassPixels(f, s_Pass, true));
                    }
                    else
                    {
                        WriteExr(fileName, f.Width, f.Height, new[] { "" }, new List<float[]> { PassPixels(f, s_Pass, format == 3) });
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Log("Cannot save " + fileName + ": " + ex.Message, false);
                    return false;
                }
            }
        }

        /// <summary>One EXR layer per pass id, named after the pass, with linear values.</summary>
        public static bool SaveRenderPasses(string fileName, int[] passIds)
        {
            lock (s_Lock)
            {
                Frame f = s_Frame;
                if (f == null || s_Samples == 0 || passIds == null || passIds.Length == 0) return false;
                var names = new List<string>();
                var layers = new List<float[]>();
                foreach (int id in passIds)
                {
                    string name = id >= 0 && id < BeautyPassNames.Length ? BeautyPassNames[id]
                        : id >= 100000 && id - 100000 + 10 < RenderPassNames.Length ? RenderPassNames[id - 100000 + 10] : null;
                    if (name == null || names.Contains(name)) continue;
                    names.Add(name);
                    layers.Add(PassPixels(f, id, false));
                }
                try
                {
                    WriteExr(fileName, f.Width, f.Height, names.ToArray(), layers);
                    return true;
                }
                catch (Exception ex)
                {
                    Log("Cannot save " + fileName + ": " + ex.Message, false);
                    return false;
                }
            }
        }

        static void WriteExr(string fileName, int width, int height, string[] layers, List<float[]> values)
        {
            // Channels sorted by name as the format requires: (channel name, layer index, component).
            var channels = new List<Tuple<string, int, int>>();
            for (int l = 0; l < layers.Length; l++)
            {
                string prefix = layers[l] == "" ? "" : layers[l] + ".";
                for (int c = 0; c < 3; c++) channels.Add(Tuple.Create(prefix + "RGB"[c], l, c));
            }
            channels.Sort((a, b) => string.CompareOrdinal(a.Item1, b.Item1));
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(20000630);
                w.Write(2 | (channels.Exists(ch => ch.Item1.Length > 31) ? 0x400 : 0));
                var chlist = new MemoryStream();
                var cw = new BinaryWriter(chlist);
                foreach (var ch in channels)
                {
                    cw.Write(Encoding.ASCII.GetBytes(ch.Item1 + "\0"));
                    cw.Write(2); cw.Write(0); cw.Write(1); cw.Write(1);
                }
                cw.Write((byte)0);
                Attribute(w, "channels", "chlist", chlist.ToArray());
                Attribute(w, "compression", "compression", new byte[] { 0 });
                byte[] box = new byte[16];
                BitConverter.GetBytes(width - 1).CopyTo(box, 8);
                BitConverter.GetBytes(height - 1).CopyTo(box, 12);
                Attribute(w, "dataWindow", "box2i", box);
                Attribute(w, "displayWindow", "box2i", box);
                Attribute(w, "lineOrder", "lineOrder", new byte[] { 0 });
                Attribute(w, "pixelAspectRatio", "float", BitConverter.GetBytes(1f));
                Attribute(w, "screenWindowCenter", "v2f", new byte[8]);
                Attribute(w, "screenWindowWidth", "float", BitConverter.GetBytes(1f));
                w.Write((byte)0);
                long lineSize = 8 + (long)channels.Count * width * 4, start = w.BaseStream.Position + 8L * height;
                for (int y = 0; y < height; y++) w.Write(start + y * lineSize);
                for (int y = 0; y < height; y++)
                {
                    w.Write(y);
                    w.Write(channels.Count * width * 4);
                    foreach (var ch in channels)
                    {
                        float[] v = values[ch.Item2];
                        for (int x = 0; x < width; x++) w.Write(v[(y * width + x) * 3 + ch.Item3]);
                    }
                }
            }
        }

        static void Attribute(BinaryWriter w, string name, string type, byte[] value)
        {
            w.Write(Encoding.ASCII.GetBytes(name + "\0" + type + "\0"));
            w.Write(value.Length);
            w.Write(value);
        }

        static void WritePng16(string fileName, int width, int height, float[] rgb)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int i = y * width * 3; i < (y + 1) * width * 3; i++)
                {
                    int v = (int)(Math.Max(0, Math.Min(1, rgb[i])) * 65535 + 0.5f);
                    raw.WriteByte((byte)(v >> 8));
                    raw.WriteByte((byte)v);
                }
            }
            byte[] data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var deflate = new DeflateStream(z, CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte d in data) { a = (a + d) % 65521; b = (b + a) % 65521; }
            WriteBigEndian(z, (b << 16) | a);
            using (var file = File.Create(fileName))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var ihdr = new MemoryStream();
                WriteBigEndian(ihdr, (uint)width); WriteBigEndian(ihdr, (uint)height);
                ihdr.Write(new byte[] { 16, 2, 0, 0, 0 }, 0, 5);
                Chunk(file, "IHDR", ihdr.ToArray());
                Chunk(file, "IDAT", z.ToArray());
                Chunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteBigEndian(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBigEndian(s, (uint)data.Length);
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBigEndian(s, ~crc);
        }
    }
}
