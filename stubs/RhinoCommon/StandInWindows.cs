// Stand-in for the CAD program's material editor and render window (host windows the SDK opens); internal to the SDK stand-in.
using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.UI;

namespace RhinoCommonStandIn
{
    /// <summary>The material editor: the content's preview above its user-interface sections.</summary>
    internal class MaterialEditor : Form
    {
        static MaterialEditor s_Editor;

        internal RenderContent m_Content;
        PictureBox m_Preview = new PictureBox();
        Panel m_Sections = new Panel();

        MaterialEditor()
        {
            Text = "Material Editor";
            Size = new Size(480, 720);
            m_Preview.Dock = DockStyle.Top;
            m_Preview.Height = 128;
            m_Preview.SizeMode = PictureBoxSizeMode.CenterImage;
            m_Sections.Dock = DockStyle.Fill;
            m_Sections.AutoScroll = true;
            Controls.Add(m_Sections);
            Controls.Add(m_Preview);
        }

        internal static MaterialEditor Current { get { return s_Editor != null && !s_Editor.IsDisposed ? s_Editor : null; } }

        internal static void Show(RenderContent content)
        {
            if (Current == null)
                s_Editor = new MaterialEditor();
            s_Editor.Display(content);
            if (!s_Editor.Visible)
                s_Editor.Show(RhinoApp.MainWindow());
            s_Editor.Activate();
        }

        /// <summary>Shows the content's new data in the open editor's sections and asks for a new preview.</summary>
        internal static void Refresh(RenderContent content)
        {
            if (Current == null || Current.m_Content != content)
                return;
            foreach (UserInterfaceSection section in content.m_Sections)
            {
                IUserInterfaceSection ui = section.m_Control as IUserInterfaceSection;
                if (ui != null)
                    ui.UserInterfaceDisplayData(section, new RenderContent[] { content });
            }
            // The content changed: a new preview, asked for once the plug-in's edit has returned (Display, which has not
            // yet shown the editor, ends with one).
            if (Current.IsHandleCreated)
                Current.BeginInvoke((MethodInvoker)(() => { if (Current != null && Current.m_Content == content) Current.ShowPreview(content); }));
        }

        void Display(RenderContent content)
        {
            m_Content = content;
            Text = "Material Editor - " + content.Name + " (" + content.TypeName + ")";
            foreach (Control c in m_Sections.Controls)
                c.Dispose();
            m_Sections.Controls.Clear();

            content.CallAddUserInterfaceSections();
            for (int i = content.m_Sections.Count - 1; i >= 0; i--)
            {
                UserInterfaceSection section = content.m_Sections[i];
                section.m_Control = (Control)Activator.CreateInstance(section.m_Type);
                section.m_Control.Dock = DockStyle.Fill;
                GroupBox box = new GroupBox();
                box.Text = section.m_Caption;
                box.Dock = DockStyle.Top;
                box.Height = section.m_Control.Height + 24;
                box.Visible = section.m_Visible;
                box.Controls.Add(section.m_Control);
                m_Sections.Controls.Add(box);
            }
            foreach (UserInterfaceSection section in content.m_Sections)
            {
                IUserInterfaceSection ui = section.m_Control as IUserInterfaceSection;
                if (ui == null)
                    continue;
                if (section.m_Expanded)
                    ui.OnUserInterfaceSectionExpanding(section, true);
                ui.UserInterfaceDisplayData(section, new RenderContent[] { content });
            }
            ShowPreview(content);
        }

        /// <summary>Asks the content's plug-in for a quick, then a full preview.</summary>
        void ShowPreview(RenderContent content)
        {
            PlugIn plugin;
            RenderPlugIn renderPlugIn = RenderContent.s_Types.TryGetValue(content.GetType(), out plugin) ? plugin as RenderPlugIn : null;
            m_Preview.Image = content.Icon(new Size(100, 100));
            if (renderPlugIn == null)
                return;
            foreach (PreviewSceneQuality quality in new[] { PreviewSceneQuality.Low, PreviewSceneQuality.Full })
            {
                CreatePreviewEventArgs args = new CreatePreviewEventArgs(content, quality, new Size(120, 120));
                renderPlugIn.CallCreatePreview(args);
                if (args.PreviewImage != null)
                    m_Preview.Image = args.PreviewImage;
                Application.DoEvents();
            }
        }
    }

    /// <summary>The window a render pipeline draws into, with the progress text under the image.</summary>
    internal class RenderWindowForm : Form
    {
        PictureBox m_Picture = new PictureBox();
        Label m_Status = new Label();
        ProgressBar m_Progress = new ProgressBar();

        internal RenderWindowForm(Bitmap image)
        {
            m_Picture.Image = image;
            m_Picture.SizeMode = PictureBoxSizeMode.AutoSize;
            Panel scroll = new Panel();
            scroll.Dock = DockStyle.Fill;
            scroll.AutoScroll = true;
            scroll.Controls.Add(m_Picture);
            m_Status.Dock = DockStyle.Bottom;
            m_Progress.Dock = DockStyle.Bottom;
            Controls.Add(scroll);
            Controls.Add(m_Status);
            Controls.Add(m_Progress);
            ClientSize = new Size(Math.Min(image.Width, 1024) + 4, Math.Min(image.Height, 768) + 50);
        }

        internal void SetProgress(string text, float progress)
        {
            m_Status.Text = text;
            m_Progress.Value = (int)(Math.Max(0f, Math.Min(1f, progress)) * 100);
        }

        internal void RefreshImage() { m_Picture.Invalidate(); }
    }
}
