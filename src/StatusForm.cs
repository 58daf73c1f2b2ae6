using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Small "please wait" window for long operations on the UI thread. The constructor shows
    /// and paints it at once, because the caller keeps the UI thread busy and never calls Show().
    /// Hiding it disposes it.
    /// </summary>
    public class StatusForm : Form
    {
        private Label m_MessageLabel;

        public StatusForm(string message)
        {
            m_MessageLabel = new Label();
            m_MessageLabel.Text = message;
            m_MessageLabel.Dock = DockStyle.Fill;
            m_MessageLabel.TextAlign = ContentAlignment.MiddleCenter;

            this.Text = "OctaneRender";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(m_MessageLabel);

            Show();
            Refresh();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible && IsHandleCreated)
                BeginInvoke(new MethodInvoker(Dispose));
        }
    }
}
