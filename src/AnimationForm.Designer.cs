namespace MelveRo.OctaneRender.RhinoPlugin
{
    partial class AnimationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackLabel = new System.Windows.Forms.Label();
            this.frameLabel = new System.Windows.Forms.Label();
            this.frameNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.shutterLabel = new System.Windows.Forms.Label();
            this.shutterNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.loadButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.frameNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shutterNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // trackLabel
            // 
            this.trackLabel.AutoSize = true;
            this.trackLabel.Location = new System.Drawing.Point(13, 13);
            this.trackLabel.Name = "trackLabel";
            this.trackLabel.Size = new System.Drawing.Size(80, 13);
            this.trackLabel.TabIndex = 0;
            this.trackLabel.Text = "Camera track:";
            // 
            // frameLabel
            // 
            this.frameLabel.AutoSize = true;
            this.frameLabel.Location = new System.Drawing.Point(13, 42);
            this.frameLabel.Name = "frameLabel";
            this.frameLabel.Size = new System.Drawing.Size(36, 13);
            this.frameLabel.TabIndex = 1;
            this.frameLabel.Text = "Frame";
            // 
            // frameNumericUpDown
            // 
            this.frameNumericUpDown.Location = new System.Drawing.Point(160, 40);
            this.frameNumericUpDown.Name = "frameNumericUpDown";
            this.frameNumericUpDown.Size = new System.Drawing.Size(80, 20);
            this.frameNumericUpDown.TabIndex = 2;
            // 
            // shutterLabel
            // 
            this.shutterLabel.AutoSize = true;
            this.shutterLabel.Location = new System.Drawing.Point(13, 70);
            this.shutterLabel.Name = "shutterLabel";
            this.shutterLabel.Size = new System.Drawing.Size(120, 13);
            this.shutterLabel.TabIndex = 3;
            this.shutterLabel.Text = "Shutter (% of a frame)";
            // 
            // shutterNumericUpDown
            // 
            this.shutterNumericUpDown.Location = new System.Drawing.Point(160, 68);
            this.shutterNumericUpDown.Name = "shutterNumericUpDown";
            this.shutterNumericUpDown.Size = new System.Drawing.Size(80, 20);
            this.shutterNumericUpDown.TabIndex = 4;
            // 
            // loadButton
            // 
            this.loadButton.Location = new System.Drawing.Point(16, 104);
            this.loadButton.Name = "loadButton";
            this.loadButton.Size = new System.Drawing.Size(120, 23);
            this.loadButton.TabIndex = 5;
            this.loadButton.Text = "Load into Octane";
            this.loadButton.UseVisualStyleBackColor = true;
            this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(165, 104);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AnimationForm
            // 
            this.AcceptButton = this.loadButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(256, 141);
            this.Controls.Add(this.trackLabel);
            this.Controls.Add(this.frameLabel);
            this.Controls.Add(this.frameNumericUpDown);
            this.Controls.Add(this.shutterLabel);
            this.Controls.Add(this.shutterNumericUpDown);
            this.Controls.Add(this.loadButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnimationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Camera Animation";
            ((System.ComponentModel.ISupportInitialize)(this.frameNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shutterNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label trackLabel;
        private System.Windows.Forms.Label frameLabel;
        /// <summary>
        /// Its Maximum is set to the last frame of the track when the dialog opens.
        /// </summary>
        private System.Windows.Forms.NumericUpDown frameNumericUpDown;
        private System.Windows.Forms.Label shutterLabel;
        /// <summary>
        /// Percent of one frame, 0 to 100. m_ShutterSpeed changes only when the track is loaded.
        /// </summary>
        private System.Windows.Forms.NumericUpDown shutterNumericUpDown;
        private System.Windows.Forms.Button loadButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
