// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Render: render contents (materials), the render pipeline and its window, sun, ground plane, render settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Render.Fields;
using Rhino.Render.UI;
using RhinoCommonStandIn;

namespace Rhino.Render
{
    [Flags]
    public enum RenderContentStyles { None = 0, TextureSynthesis = 0x0100 }

    public enum PreviewSceneQuality { Low = 1, Medium = 2, Full = 3 }

    public abstract class RenderContent
    {
        // Content types registered by plug-ins, and every content created so far (FromId also finds unattached ones).
        internal static Dictionary<Type, PlugIn> s_Types = new Dictionary<Type, PlugIn>();
        internal static List<RenderContent> s_Created = new List<RenderContent>();

        string m_Name = "";
        internal RhinoDoc m_Doc;
        internal List<UserInterfaceSection> m_Sections = new List<UserInterfaceSection>();
        internal Dictionary<string, RenderContent> m_Children = new Dictionary<string, RenderContent>();
        internal RenderContentStyles m_Styles;

        public enum ShowContentChooserFlags { None = 0 }

        protected RenderContent()
        {
            Id = Guid.NewGuid();
            Fields = new FieldDictionary(this);
            s_Created.Add(this);
        }

        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract Bitmap Icon(System.Drawing.Size size);
        protected abstract void OnAddUserInterfaceSections();

        public Guid Id { get; internal set; }
        public FieldDictionary Fields { get; private set; }

        internal bool IsAttached { get { return m_Doc != null && m_Doc.m_RenderMaterials.Contains(this as RenderMaterial); } }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name == value)
                    return;
                m_Name = value;
                if (IsAttached)
                    ContentRenamed?.Invoke(this, new RenderContentEventArgs(this));
            }
        }

        protected void ModifyRenderContentStyles(RenderContentStyles stylesToAdd, RenderContentStyles stylesToRemove)
        {
            m_Styles = (m_Styles | stylesToAdd) & ~stylesToRemove;
        }

        public bool AddUserInterfaceSection(Type classType, string caption, bool createExpanded, bool createVisible)
        {
            m_Sections.Add(new UserInterfaceSection(classType, caption, createExpanded, createVisible));
            return true;
        }

        /// <summary>The child content in a slot; null when the slot is empty.</summary>
        public RenderContent FindChild(string childSlotName)
        {
            RenderContent child;
            return m_Children.TryGetValue(childSlotName, out child) ? child : null;
        }

        /// <summary>Child slots are named after the parameter they drive.</summary>
        public string ParamNameFromChildSlotName(string childSlotName) { return childSlotName; }

        public bool OpenInEditor()
        {
            MaterialEditor.Show(this);
            return true;
        }

        internal void CallAddUserInterfaceSections()
        {
            m_Sections.Clear();
            OnAddUserInterfaceSections();
        }

        // A field changed: the editor shows it at once, then the change is announced.
        internal void OnFieldChanged()
        {
            MaterialEditor.Refresh(this);
            ContentChanged?.Invoke(this, new RenderContentChangedEventArgs(this));
        }

        public static RenderContent Create(Type type, ShowContentChooserFlags flags, RhinoDoc doc)
        {
            // The flags argument is ignored and the new content is only tied to doc, not added to
            // it. RhinoCommon's Create also adds the content to the document's persistent
            // contents.
            RenderContent content = (RenderContent)Activator.CreateInstance(type);
            content.m_Doc = doc;
            return content;
        }

        public static bool AddPersistentRenderContent(RenderContent renderContent)
        {
            RenderMaterial material = renderContent as RenderMaterial;
            RhinoDoc doc = renderContent.m_Doc ?? RhinoDoc.ActiveDoc;
            // Only a RenderMaterial is accepted in this stub, so a texture or environment gives
            // false; RhinoCommon accepts any kind of render content here.
            if (material == null || doc.m_RenderMaterials.Contains(material))
                return false;
            renderContent.m_Doc = doc;
            doc.m_RenderMaterials.Add(material);
            ContentAdded?.Invoke(renderContent, new RenderContentEventArgs(renderContent));
            return true;
        }

        /// <summary>Removes a material from its document: announced first, then taken off the objects and layers using it and out of the editor.</summary>
        internal static bool Delete(RenderMaterial material)
        {
            RhinoDoc doc = material.m_Doc;
            if (doc == null || !doc.m_RenderMaterials.Contains(material))
                return false;
            ContentDeleting?.Invoke(material, new RenderContentEventArgs(material));
            doc.m_RenderMaterials.Remove(material);
            foreach (RhinoObject o in doc.Objects.m_Objects.Where(o => o.RenderMaterial == material))
                o.RenderMaterial = null;
            foreach (Layer layer in doc.Layers.Where(l => l.RenderMaterial == material))
                layer.RenderMaterial = null;
            if (MaterialEditor.Current != null && MaterialEditor.Current.m_Content == material)
                MaterialEditor.Current.Close();
            return true;
        }

        public static RenderContent FromId(RhinoDoc doc, Guid renderContentId)
        {
            RenderContent found = doc.m_RenderMaterials.FirstOrDefault(m => m.Id == renderContentId);
            return found ?? s_Created.FirstOrDefault(c => c.Id == renderContentId && (c.m_Doc == doc || c.m_Doc == null));
        }

        /// <summary>Makes the plug-in's content types (non-abstract RenderContent classes in its assembly) known to the host.</summary>
        public static bool RegisterContent(PlugIn plugin)
        {
            foreach (Type t in plugin.GetType().Assembly.GetTypes())
                if (typeof(RenderContent).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    s_Types[t] = plugin;
            return true;
        }

        public static event EventHandler<RenderContentEventArgs> ContentAdded;
        public static event EventHandler<RenderContentEventArgs> ContentDeleting;
        public static event EventHandler<RenderContentEventArgs> ContentRenamed;
        public static event EventHandler<RenderContentEventArgs> ContentReplacing;
        public static event EventHandler<RenderContentEventArgs> ContentReplaced;
        public static event EventHandler<RenderContentChangedEventArgs> ContentChanged;
    }

    public abstract class RenderMaterial : RenderContent
    {
        public enum StandardChildSlots { Diffuse = 1 }

        protected RenderMaterial() { }

        /// <summary>Fills the viewport material with this content's name and plain defaults.</summary>
        public virtual void SimulateMaterial(ref Material simulatedMaterial, bool forDataOnly)
        {
            if (simulatedMaterial == null)
                simulatedMaterial = new Material();
            simulatedMaterial.Name = Name;
        }

        public abstract string TextureChildSlotName(StandardChildSlots slot);
    }

    public abstract class RenderTexture : RenderContent
    {
        protected RenderTexture() { }

        public abstract TextureEvaluator CreateEvaluator();

        /// <summary>A named parameter: the value of the field with that name, or null.</summary>
        public object GetParameter(string parameterName)
        {
            StringField field = Fields.GetField(parameterName) as StringField;
            return field != null ? field.Value : null;
        }
    }

    public abstract class RenderEnvironment : RenderContent
    {
        protected RenderEnvironment() { }

        /// <summary>The active document's environment.</summary>
        public static RenderEnvironment CurrentEnvironment { get { return RhinoDoc.ActiveDoc != null ? RhinoDoc.ActiveDoc.m_Environment : null; } }
    }

    // A document's environment: a plain background, or an image texture in its "texture" slot.
    internal class BasicEnvironment : RenderEnvironment
    {
        public override string TypeName { get { return "Basic Environment"; } }
        public override string TypeDescription { get { return "A background colour or image"; } }
        public override Bitmap Icon(System.Drawing.Size size) { return new Bitmap(size.Width, size.Height); }
        protected override void OnAddUserInterfaceSections() { }

        /// <summary>Sets the image file of the "texture" child (made the first time); an empty name empties the slot.</summary>
        internal void SetImage(string fileName)
        {
            if (fileName == "")
            {
                m_Children.Remove("texture");
                return;
            }
            RenderContent texture = FindChild("texture");
            if (texture == null)
            {
                texture = new ImageTexture();
                m_Children["texture"] = texture;
            }
            texture.Fields.Set("filename", fileName);
        }
    }

    // An image file texture; its "filename" field holds the path.
    internal class ImageTexture : RenderTexture
    {
        internal ImageTexture() { Fields.Add("filename", ""); }

        public override string TypeName { get { return "Image Texture"; } }
        public override string TypeDescription { get { return "An image file"; } }
        public override Bitmap Icon(System.Drawing.Size size) { return new Bitmap(size.Width, size.Height); }
        protected override void OnAddUserInterfaceSections() { }

        public override TextureEvaluator CreateEvaluator() { return new ImageEvaluator(((StringField)Fields.GetField("filename")).Value); }

        class ImageEvaluator : TextureEvaluator
        {
            Bitmap m_Image;
            internal ImageEvaluator(string fileName) { m_Image = new Bitmap(fileName); }

            /// <summary>The pixel at (u, v), with v up from the bottom row.</summary>
            public override Color4f GetColor(Point3d uvw, Vector3d duvwdx, Vector3d duvwdy)
            {
                int x = Math.Max(0, Math.Min(m_Image.Width - 1, (int)(uvw.X * m_Image.Width)));
                int y = Math.Max(0, Math.Min(m_Image.Height - 1, (int)((1 - uvw.Y) * m_Image.Height)));
                return new Color4f(m_Image.GetPixel(x, y));
            }
        }
    }

    public abstract class TextureEvaluator : IDisposable
    {
        public abstract Color4f GetColor(Point3d uvw, Vector3d duvwdx, Vector3d duvwdy);
        /// <summary>
        /// Dispose does nothing in this stub; RhinoCommon's TextureEvaluator frees its native
        /// evaluator when disposed.
        /// </summary>
        public void Dispose() { }
    }

    public class RenderContentEventArgs : EventArgs
    {
        internal RenderContentEventArgs(RenderContent content) { Content = content; }
        public RenderContent Content { get; private set; }
    }

    public class RenderContentChangedEventArgs : RenderContentEventArgs
    {
        internal RenderContentChangedEventArgs(RenderContent content) : base(content) { }
    }

    public class RenderEndEventArgs : EventArgs
    {
        internal RenderEndEventArgs() { }
    }

    public class CreatePreviewEventArgs : EventArgs
    {
        internal CreatePreviewEventArgs(RenderContent content, PreviewSceneQuality quality, System.Drawing.Size size)
        {
            PreviewContent = content;
            Quality = quality;
            PreviewImageSize = size;
        }

        public RenderContent PreviewContent { get; private set; }
        public PreviewSceneQuality Quality { get; private set; }
        public System.Drawing.Size PreviewImageSize { get; private set; }
        public Bitmap PreviewImage { internal get; set; }
    }

    public class RenderPrimitiveList
    {
        Mesh[] m_Meshes;
        internal RenderPrimitiveList(Mesh[] meshes) { m_Meshes = meshes; }
        public Mesh[] ToMeshArray() { return m_Meshes; }
    }

    public class Sun
    {
        internal Sun() { Vector = new Vector3d(0, 0, -1); }
        public bool Enabled { get; internal set; }
        /// <summary>The direction the sunlight travels.</summary>
        public Vector3d Vector { get; internal set; }
    }

    public class GroundPlane
    {
        internal GroundPlane() { }
        public bool Enabled { get; internal set; }
        public double Altitude { get; internal set; }
        public Guid MaterialInstanceId { get; internal set; }
    }

    public class RenderSettings
    {
        internal RenderSettings()
        {
            UseViewportSize = true;
            ImageSize = new System.Drawing.Size(640, 480);
        }

        public bool UseViewportSize { get; set; }
        public System.Drawing.Size ImageSize { get; set; }
    }

    /// <summary>
    /// A modal render: Render() opens the render window, calls OnRenderBegin (false: the render failed), then
    /// ContinueModal while pumping messages until it returns false (or the user closes the window: Cancel), then OnRenderEnd.
    /// </summary>
    public abstract class RenderPipeline
    {
        public enum RenderReturnCode { Ok = 0, Cancel = 2, Failed = 3 }

        RhinoDoc m_Doc;
        PlugIn m_PlugIn;
        System.Drawing.Size m_Size;
        string m_Caption;
        bool m_Reuse, m_Clear;
        RenderWindow m_Window;

        protected RenderPipeline(RhinoDoc doc, RunMode mode, PlugIn plugin, System.Drawing.Size sizeRendering, string caption,
            RenderWindow.StandardChannels channels, bool reuseRenderWindow, bool clearLastRendering)
        {
            // The mode and channels arguments are neither stored nor used in this stub;
            // RhinoCommon uses channels to choose the channels the render window is given.
            m_Doc = doc;
            m_PlugIn = plugin;
            m_Size = sizeRendering;
            m_Caption = caption;
            m_Reuse = reuseRenderWindow;
            m_Clear = clearLastRendering;
        }

        protected abstract bool OnRenderBegin();
        protected abstract bool ContinueModal();
        protected abstract void OnRenderEnd(RenderEndEventArgs e);
        protected abstract bool OnRenderWindowBegin(RhinoView view, System.Drawing.Rectangle rectangle);

        public RenderWindow GetRenderWindow() { return m_Window; }

        public RenderReturnCode Render()
        {
            RenderWindow last = RenderWindow.s_Last;
            if (m_Reuse && last != null && !last.m_Form.IsDisposed && last.Size() == m_Size)
                m_Window = last;
            else
                m_Window = new RenderWindow(m_Size);
            if (m_Clear)
                m_Window.Clear();
            RenderWindow.s_Last = m_Window;
            m_Window.ShowWindow(m_Caption);

            if (!OnRenderBegin())
                return RenderReturnCode.Failed;
            bool cancelled = false;
            while (ContinueModal())
            {
                Application.DoEvents();
                if (m_Window.m_Form.IsDisposed || !m_Window.m_Form.Visible)
                {
                    cancelled = true;
                    break;
                }
                Thread.Sleep(10);
            }
            OnRenderEnd(new RenderEndEventArgs());
            m_Window.Invalidate();
            return cancelled ? RenderReturnCode.Cancel : RenderReturnCode.Ok;
        }
    }

    /// <summary>The render window: an RGBA image shown in a window, which can be saved.</summary>
    public class RenderWindow
    {
        internal static RenderWindow s_Last;

        internal int[] m_Pixels;
        internal System.Drawing.Size m_Size;
        internal RenderWindowForm m_Form;
        internal Bitmap m_Bitmap;

        public enum StandardChannels { RGBA = 1 }

        internal RenderWindow(System.Drawing.Size size)
        {
            m_Size = size;
            m_Pixels = new int[size.Width * size.Height];
            m_Bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), PixelFormat.Format32bppArgb);
            m_Form = new RenderWindowForm(m_Bitmap);
        }

        internal void ShowWindow(string caption)
        {
            m_Form.Text = caption;
            if (!m_Form.Visible)
                m_Form.Show(RhinoApp.MainWindow());
        }

        internal void Clear()
        {
            Array.Clear(m_Pixels, 0, m_Pixels.Length);
            Invalidate();
        }

        public System.Drawing.Size Size() { return m_Size; }

        public void SetProgress(string text, float progress)
        {
            m_Form.SetProgress(text, progress);
        }

        /// <summary>
        /// The id is ignored and a channel is always returned in this stub; RhinoCommon returns
        /// null when the window has no such channel.
        /// </summary>
        public Channel OpenChannel(StandardChannels id) { return new Channel(this); }

        /// <summary>Copies the channel's pixels into the shown image.</summary>
        public void Invalidate()
        {
            if (m_Size.Width == 0 || m_Size.Height == 0)
                return;
            lock (m_Bitmap)
            {
                BitmapData data = m_Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, m_Size.Width, m_Size.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < m_Size.Height; y++)
                    Marshal.Copy(m_Pixels, y * m_Size.Width, data.Scan0 + y * data.Stride, m_Size.Width);
                m_Bitmap.UnlockBits(data);
            }
            if (!m_Form.IsDisposed)
                m_Form.RefreshImage();
        }

        internal void SaveImage(string fileName)
        {
            Invalidate();
            lock (m_Bitmap)
                m_Bitmap.Save(fileName, ImageFormatFor(fileName));
        }

        static ImageFormat ImageFormatFor(string fileName)
        {
            switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".bmp": return ImageFormat.Bmp;
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                default: return ImageFormat.Png;
            }
        }

        /// <summary>
        /// This Channel does not implement IDisposable, so it cannot be used in a using statement;
        /// RhinoCommon's RenderWindow.Channel implements IDisposable.
        /// </summary>
        public class Channel
        {
            RenderWindow m_Window;

            internal Channel(RenderWindow window) { m_Window = window; }

            public void SetValue(int x, int y, Color4f value)
            {
                if (m_Window == null)
                    throw new ObjectDisposedException("Channel");
                if (x < 0 || y < 0 || x >= m_Window.m_Size.Width || y >= m_Window.m_Size.Height)
                    throw new ArgumentOutOfRangeException("x, y");
                m_Window.m_Pixels[y * m_Window.m_Size.Width + x] = value.AsSystemColor().ToArgb();
            }

            public void Dispose() { m_Window = null; }
        }
    }
}
