/*
 * Edits one RGB colour in a modal dialog. Three boxes hold red, green and blue from 0 to 255, and
 * the swatch shows their combined colour. The Color property reads the boxes, and writing it sets
 * all three at once and repaints the swatch once. Clicking the swatch opens the system colour
 * dialog, starting from the current colour. Closing the form saves its position to the
 * configuration, so the next chooser opens in the same place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Modal colour chooser for a node's colour pin: red, green and blue boxes with a swatch that
    /// opens the system colour dialog. It opens where it was last closed (ColorChooserX/Y in the
    /// configuration).
    /// </summary>
    public class ColorChooser2 : Form
    {
        private NumericUpDown m_Red = new NumericUpDown();
        private NumericUpDown m_Green = new NumericUpDown();
        private NumericUpDown m_Blue = new NumericUpDown();
        private Panel m_Swatch = new Panel();
        /// <summary>
        /// True while the Color setter writes the three boxes, so Channel_ValueChanged does not
        /// repaint the swatch with part old and part new channels. The setter repaints it once at
        /// the end.
        /// </summary>
        private bool m_Updating = false;

        public ColorChooser2(Node node)
        {
            this.Text = "Colour - " + node.m_PinName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            // Manual start position is needed for this saved Location to take effect.
            this.Location = new Point(UiManager.Configuration.ColorChooserX, UiManager.Configuration.ColorChooserY);
            this.ClientSize = new Size(240, 150);

            m_Swatch.Location = new Point(12, 12);
            m_Swatch.Size = new Size(80, 86);
            m_Swatch.BorderStyle = BorderStyle.FixedSingle;
            m_Swatch.Cursor = Cursors.Hand;
            m_Swatch.Click += new EventHandler(Swatch_Click);
            Controls.Add(m_Swatch);

            AddChannel("R", m_Red, 12);
            AddChannel("G", m_Green, 44);
            AddChannel("B", m_Blue, 76);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(72, 114);
            Controls.Add(okButton);

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(156, 114);
            Controls.Add(cancelButton);

            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        public Color Color
        {
            // Color.FromArgb(r, g, b) always gives alpha 255, so any alpha in an assigned colour
            // is dropped.
            get { return Color.FromArgb((int)m_Red.Value, (int)m_Green.Value, (int)m_Blue.Value); }
            set
            {
                m_Updating = true;
                // Each channel is a byte from 0 to 255, which matches the box range of 0 to 255.
                m_Red.Value = value.R;
                m_Green.Value = value.G;
                m_Blue.Value = value.B;
                m_Updating = false;
                m_Swatch.BackColor = this.Color;
            }
        }

        private void AddChannel(string name, NumericUpDown box, int y)
        {
            Label label = new Label();
            label.Text = name;
            // With y at 12, 44 or 76, the label is 3 pixels lower than its box so the text lines
            // up with the box's text.
            label.Location = new Point(108, y + 3);
            label.Size = new Size(20, 20);
            Controls.Add(label);

            box.Minimum = 0;
            box.Maximum = 255;
            box.Location = new Point(132, y);
            box.Size = new Size(96, 20);
            box.ValueChanged += new EventHandler(Channel_ValueChanged);
            Controls.Add(box);
        }

        private void Channel_ValueChanged(object sender, EventArgs e)
        {
            if (!m_Updating)
                m_Swatch.BackColor = this.Color;
        }

        private void Swatch_Click(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.FullOpen = true;
            dialog.Color = this.Color;
            // Cancelling the system dialog leaves the boxes and swatch as they were.
            if (dialog.ShowDialog(this) == DialogResult.OK)
                this.Color = dialog.Color;
            dialog.Dispose();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // This runs on every close, OK or Cancel, and saves the settings straight away.
            UiManager.Configuration.ColorChooserX = Location.X;
            UiManager.Configuration.ColorChooserY = Location.Y;
            UiManager.GetConfiguration().SaveSettings();
            base.OnFormClosed(e);
        }
    }
}
