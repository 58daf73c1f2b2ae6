namespace MelveRo.OctaneRender.RhinoPlugin
{
    partial class ConfigurationForm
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
            // components is null when the designer added no components, so the null check is
            // required before disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call must run on both paths so the control's own handles are released even
            // when disposing is false.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.refreshRateLabel = new System.Windows.Forms.Label();
            this.progresiveSaveLabel = new System.Windows.Forms.Label();
            this.progressiveSaveCheckBox = new System.Windows.Forms.CheckBox();
            this.progressiveSaveFolderLabel = new System.Windows.Forms.Label();
            this.progressiveSaveSamplesLabel = new System.Windows.Forms.Label();
            this.progressiveSaveSamplesTextBox = new System.Windows.Forms.TextBox();
            this.progressiveSaveFolderButton = new System.Windows.Forms.Button();
            this.refreshRateTextBox = new System.Windows.Forms.TextBox();
            this.imageSaveFormatLabel = new System.Windows.Forms.Label();
            this.imageSaveFormatComboBox = new System.Windows.Forms.ComboBox();
            this.refreshOnViewChangeCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.glossyDiffuseThresholdTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.specularThresholdTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.emissionThresholdTtextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.defaultRoughnessTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.displayNodeIconsCheckBox = new System.Windows.Forms.CheckBox();
            this.useViewportRendertargetCheckBox = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.setRhinoResolutionFromOctaneCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.maxNumberPolygonsTextBox = new System.Windows.Forms.TextBox();
            this.warningIfTexturemapsNotFoundcheckBox = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.liveDbTexturemapFolderButton = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.liveUpdateComboBox = new System.Windows.Forms.ComboBox();
            this.appendOctaneToMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // refreshRateLabel
            // 
            this.refreshRateLabel.AutoSize = true;
            this.refreshRateLabel.Location = new System.Drawing.Point(13, 13);
            this.refreshRateLabel.Name = "refreshRateLabel";
            this.refreshRateLabel.Size = new System.Drawing.Size(142, 13);
            this.refreshRateLabel.TabIndex = 0;
            this.refreshRateLabel.Text = "Viewport Refresh Rate (ms) :";
            // 
            // progresiveSaveLabel
            // 
            this.progresiveSaveLabel.AutoSize = true;
            this.progresiveSaveLabel.Location = new System.Drawing.Point(13, 38);
            this.progresiveSaveLabel.Name = "progresiveSaveLabel";
            this.progresiveSaveLabel.Size = new System.Drawing.Size(138, 13);
            this.progresiveSaveLabel.TabIndex = 1;
            this.progresiveSaveLabel.Text = "Progressive Save Enabled :";
            // 
            // progressiveSaveCheckBox
            // 
            this.progressiveSaveCheckBox.AutoSize = true;
            this.progressiveSaveCheckBox.Location = new System.Drawing.Point(218, 38);
            this.progressiveSaveCheckBox.Name = "progressiveSaveCheckBox";
            this.progressiveSaveCheckBox.Size = new System.Drawing.Size(15, 14);
            this.progressiveSaveCheckBox.TabIndex = 1;
            this.progressiveSaveCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.progressiveSaveCheckBox.UseVisualStyleBackColor = true;
            // 
            // progressiveSaveFolderLabel
            // 
            this.progressiveSaveFolderLabel.AutoSize = true;
            this.progressiveSaveFolderLabel.Location = new System.Drawing.Point(48, 63);
            this.progressiveSaveFolderLabel.Name = "progressiveSaveFolderLabel";
            this.progressiveSaveFolderLabel.Size = new System.Drawing.Size(77, 13);
            this.progressiveSaveFolderLabel.TabIndex = 3;
            this.progressiveSaveFolderLabel.Text = "Output Folder :";
            // 
            // progressiveSaveSamplesLabel
            // 
            this.progressiveSaveSamplesLabel.AutoSize = true;
            this.progressiveSaveSamplesLabel.Location = new System.Drawing.Point(48, 88);
            this.progressiveSaveSamplesLabel.Name = "progressiveSaveSamplesLabel";
            this.progressiveSaveSamplesLabel.Size = new System.Drawing.Size(125, 13);
            this.progressiveSaveSamplesLabel.TabIndex = 4;
            this.progressiveSaveSamplesLabel.Text = "Save Interval (Samples) :";
            // 
            // progressiveSaveSamplesTextBox
            // 
            this.progressiveSaveSamplesTextBox.Location = new System.Drawing.Point(216, 84);
            this.progressiveSaveSamplesTextBox.Name = "progressiveSaveSamplesTextBox";
            this.progressiveSaveSamplesTextBox.Size = new System.Drawing.Size(66, 20);
            this.progressiveSaveSamplesTextBox.TabIndex = 3;
            // 
            // progressiveSaveFolderButton
            // 
            this.progressiveSaveFolderButton.Location = new System.Drawing.Point(216, 58);
            this.progressiveSaveFolderButton.Name = "progressiveSaveFolderButton";
            this.progressiveSaveFolderButton.Size = new System.Drawing.Size(159, 20);
            this.progressiveSaveFolderButton.TabIndex = 2;
            this.progressiveSaveFolderButton.UseVisualStyleBackColor = true;
            this.progressiveSaveFolderButton.Click += new System.EventHandler(this.progressiveSaveFolderButton_Click);
            // 
            // refreshRateTextBox
            // 
            this.refreshRateTextBox.Location = new System.Drawing.Point(216, 12);
            this.refreshRateTextBox.Name = "refreshRateTextBox";
            this.refreshRateTextBox.Size = new System.Drawing.Size(66, 20);
            this.refreshRateTextBox.TabIndex = 0;
            // 
            // imageSaveFormatLabel
            // 
            this.imageSaveFormatLabel.AutoSize = true;
            this.imageSaveFormatLabel.Location = new System.Drawing.Point(13, 113);
            this.imageSaveFormatLabel.Name = "imageSaveFormatLabel";
            this.imageSaveFormatLabel.Size = new System.Drawing.Size(105, 13);
            this.imageSaveFormatLabel.TabIndex = 10;
            this.imageSaveFormatLabel.Text = "Image Save Format :";
            // 
            // imageSaveFormatComboBox
            // 
            this.imageSaveFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.imageSaveFormatComboBox.FormattingEnabled = true;
            this.imageSaveFormatComboBox.Items.AddRange(new object[] {
            "PNG 8 bit",
            "PNG 16 bit",
            "EXR",
            "EXR Tonemapped"});
            this.imageSaveFormatComboBox.Location = new System.Drawing.Point(216, 110);
            this.imageSaveFormatComboBox.Name = "imageSaveFormatComboBox";
            this.imageSaveFormatComboBox.Size = new System.Drawing.Size(107, 21);
            this.imageSaveFormatComboBox.TabIndex = 4;
            // 
            // refreshOnViewChangeCheckBox
            // 
            this.refreshOnViewChangeCheckBox.AutoSize = true;
            this.refreshOnViewChangeCheckBox.Location = new System.Drawing.Point(307, 169);
            this.refreshOnViewChangeCheckBox.Name = "refreshOnViewChangeCheckBox";
            this.refreshOnViewChangeCheckBox.Size = new System.Drawing.Size(15, 14);
            this.refreshOnViewChangeCheckBox.TabIndex = 5;
            this.refreshOnViewChangeCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.refreshOnViewChangeCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 163);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(165, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Scene Refresh on View Change :";
            // 
            // glossyDiffuseThresholdTextBox
            // 
            this.glossyDiffuseThresholdTextBox.Enabled = false;
            this.glossyDiffuseThresholdTextBox.Location = new System.Drawing.Point(245, 15);
            this.glossyDiffuseThresholdTextBox.Name = "glossyDiffuseThresholdTextBox";
            this.glossyDiffuseThresholdTextBox.Size = new System.Drawing.Size(66, 20);
            this.glossyDiffuseThresholdTextBox.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(15, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(149, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Glossy Reflectivity Threshold :";
            // 
            // specularThresholdTextBox
            // 
            this.specularThresholdTextBox.Location = new System.Drawing.Point(245, 37);
            this.specularThresholdTextBox.Name = "specularThresholdTextBox";
            this.specularThresholdTextBox.Size = new System.Drawing.Size(66, 20);
            this.specularThresholdTextBox.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(173, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "Specular Transparency Threshold :";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.appendOctaneToMaterialNameCheckBox);
            this.groupBox2.Controls.Add(this.emissionThresholdTtextBox);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.defaultRoughnessTextBox);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.glossyDiffuseThresholdTextBox);
            this.groupBox2.Controls.Add(this.specularThresholdTextBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 327);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(363, 127);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Material Conversion";
            // 
            // emissionThresholdTtextBox
            // 
            this.emissionThresholdTtextBox.Location = new System.Drawing.Point(245, 59);
            this.emissionThresholdTtextBox.Name = "emissionThresholdTtextBox";
            this.emissionThresholdTtextBox.Size = new System.Drawing.Size(66, 20);
            this.emissionThresholdTtextBox.TabIndex = 27;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "Emission Threshold :";
            // 
            // defaultRoughnessTextBox
            // 
            this.defaultRoughnessTextBox.Enabled = false;
            this.defaultRoughnessTextBox.Location = new System.Drawing.Point(245, 81);
            this.defaultRoughnessTextBox.Name = "defaultRoughnessTextBox";
            this.defaultRoughnessTextBox.Size = new System.Drawing.Size(66, 20);
            this.defaultRoughnessTextBox.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Enabled = false;
            this.label6.Location = new System.Drawing.Point(15, 83);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(149, 13);
            this.label6.TabIndex = 26;
            this.label6.Text = "Default Roughness Pin Value:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 187);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(105, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "Display Node Icons :";
            // 
            // displayNodeIconsCheckBox
            // 
            this.displayNodeIconsCheckBox.AutoSize = true;
            this.displayNodeIconsCheckBox.Location = new System.Drawing.Point(307, 191);
            this.displayNodeIconsCheckBox.Name = "displayNodeIconsCheckBox";
            this.displayNodeIconsCheckBox.Size = new System.Drawing.Size(15, 14);
            this.displayNodeIconsCheckBox.TabIndex = 18;
            this.displayNodeIconsCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.displayNodeIconsCheckBox.UseVisualStyleBackColor = true;
            // 
            // useViewportRendertargetCheckBox
            // 
            this.useViewportRendertargetCheckBox.AutoSize = true;
            this.useViewportRendertargetCheckBox.Location = new System.Drawing.Point(307, 213);
            this.useViewportRendertargetCheckBox.Name = "useViewportRendertargetCheckBox";
            this.useViewportRendertargetCheckBox.Size = new System.Drawing.Size(15, 14);
            this.useViewportRendertargetCheckBox.TabIndex = 22;
            this.useViewportRendertargetCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.useViewportRendertargetCheckBox.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 211);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(273, 13);
            this.label8.TabIndex = 21;
            this.label8.Text = "Use Viewport Rendertarget Geometry When Rendering :";
            // 
            // setRhinoResolutionFromOctaneCheckBox
            // 
            this.setRhinoResolutionFromOctaneCheckBox.AutoSize = true;
            this.setRhinoResolutionFromOctaneCheckBox.Location = new System.Drawing.Point(307, 235);
            this.setRhinoResolutionFromOctaneCheckBox.Name = "setRhinoResolutionFromOctaneCheckBox";
            this.setRhinoResolutionFromOctaneCheckBox.Size = new System.Drawing.Size(15, 14);
            this.setRhinoResolutionFromOctaneCheckBox.TabIndex = 24;
            this.setRhinoResolutionFromOctaneCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.setRhinoResolutionFromOctaneCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 235);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(265, 13);
            this.label5.TabIndex = 23;
            this.label5.Text = "Set Rhino Render Resolution from Octane Resolution :";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 259);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(131, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "Max Number of Polygons :";
            // 
            // maxNumberPolygonsTextBox
            // 
            this.maxNumberPolygonsTextBox.Location = new System.Drawing.Point(217, 257);
            this.maxNumberPolygonsTextBox.Name = "maxNumberPolygonsTextBox";
            this.maxNumberPolygonsTextBox.Size = new System.Drawing.Size(105, 20);
            this.maxNumberPolygonsTextBox.TabIndex = 25;
            // 
            // warningIfTexturemapsNotFoundcheckBox
            // 
            this.warningIfTexturemapsNotFoundcheckBox.AutoSize = true;
            this.warningIfTexturemapsNotFoundcheckBox.Location = new System.Drawing.Point(307, 285);
            this.warningIfTexturemapsNotFoundcheckBox.Name = "warningIfTexturemapsNotFoundcheckBox";
            this.warningIfTexturemapsNotFoundcheckBox.Size = new System.Drawing.Size(15, 14);
            this.warningIfTexturemapsNotFoundcheckBox.TabIndex = 33;
            this.warningIfTexturemapsNotFoundcheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.warningIfTexturemapsNotFoundcheckBox.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 283);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(168, 13);
            this.label10.TabIndex = 34;
            this.label10.Text = "Warn If Texturemaps Not Found  :";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 138);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(138, 13);
            this.label11.TabIndex = 35;
            this.label11.Text = "LiveDb Texturemap Folder :";
            // 
            // liveDbTexturemapFolderButton
            // 
            this.liveDbTexturemapFolderButton.Location = new System.Drawing.Point(216, 137);
            this.liveDbTexturemapFolderButton.Name = "liveDbTexturemapFolderButton";
            this.liveDbTexturemapFolderButton.Size = new System.Drawing.Size(159, 20);
            this.liveDbTexturemapFolderButton.TabIndex = 36;
            this.liveDbTexturemapFolderButton.UseVisualStyleBackColor = true;
            this.liveDbTexturemapFolderButton.Click += new System.EventHandler(this.liveDbTexturemapFolderButton_Click);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 306);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(79, 13);
            this.label12.TabIndex = 37;
            this.label12.Text = "Live Updating :";
            // 
            // liveUpdateComboBox
            // 
            this.liveUpdateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.liveUpdateComboBox.FormattingEnabled = true;
            this.liveUpdateComboBox.Items.AddRange(new object[] {
            "As per Geometry Live Update settings",
            "All Meshes Live",
            "No Meshes Live"});
            this.liveUpdateComboBox.Location = new System.Drawing.Point(162, 303);
            this.liveUpdateComboBox.Name = "liveUpdateComboBox";
            this.liveUpdateComboBox.Size = new System.Drawing.Size(213, 21);
            this.liveUpdateComboBox.TabIndex = 38;
            // 
            // appendOctaneToMaterialNameCheckBox
            // 
            this.appendOctaneToMaterialNameCheckBox.AutoSize = true;
            this.appendOctaneToMaterialNameCheckBox.Location = new System.Drawing.Point(295, 103);
            this.appendOctaneToMaterialNameCheckBox.Name = "appendOctaneToMaterialNameCheckBox";
            this.appendOctaneToMaterialNameCheckBox.Size = new System.Drawing.Size(15, 14);
            this.appendOctaneToMaterialNameCheckBox.TabIndex = 39;
            this.appendOctaneToMaterialNameCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.appendOctaneToMaterialNameCheckBox.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(15, 104);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(184, 13);
            this.label13.TabIndex = 40;
            this.label13.Text = "Append \'(Octane)\' to Material Name  :";
            // 
            // ConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.liveUpdateComboBox);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.liveDbTexturemapFolderButton);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.warningIfTexturemapsNotFoundcheckBox);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.maxNumberPolygonsTextBox);
            this.Controls.Add(this.setRhinoResolutionFromOctaneCheckBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.useViewportRendertargetCheckBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.displayNodeIconsCheckBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.refreshOnViewChangeCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.imageSaveFormatComboBox);
            this.Controls.Add(this.imageSaveFormatLabel);
            this.Controls.Add(this.refreshRateTextBox);
            this.Controls.Add(this.progressiveSaveFolderButton);
            this.Controls.Add(this.progressiveSaveSamplesTextBox);
            this.Controls.Add(this.progressiveSaveSamplesLabel);
            this.Controls.Add(this.progressiveSaveFolderLabel);
            this.Controls.Add(this.progressiveSaveCheckBox);
            this.Controls.Add(this.progresiveSaveLabel);
            this.Controls.Add(this.refreshRateLabel);
            this.Name = "ConfigurationForm";
            this.Size = new System.Drawing.Size(387, 457);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label refreshRateLabel;
        private System.Windows.Forms.Label progresiveSaveLabel;
        private System.Windows.Forms.CheckBox progressiveSaveCheckBox;
        private System.Windows.Forms.Label progressiveSaveFolderLabel;
        private System.Windows.Forms.Label progressiveSaveSamplesLabel;
        private System.Windows.Forms.TextBox progressiveSaveSamplesTextBox;
        /// <summary>
        /// The button's Text holds the chosen output path, and SaveButtonClicked reads it back from
        /// there.
        /// </summary>
        private System.Windows.Forms.Button progressiveSaveFolderButton;
        private System.Windows.Forms.TextBox refreshRateTextBox;
        private System.Windows.Forms.Label imageSaveFormatLabel;
        /// <summary>
        /// The item order is the stored FileSaveFormat index, so reordering or inserting items
        /// changes which format a saved value selects.
        /// </summary>
        private System.Windows.Forms.ComboBox imageSaveFormatComboBox;
        private System.Windows.Forms.CheckBox refreshOnViewChangeCheckBox;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// This box is disabled in the designer, so save writes back whatever the constructor
        /// loaded.
        /// </summary>
        private System.Windows.Forms.TextBox glossyDiffuseThresholdTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox specularThresholdTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Also disabled, so DefaultRoughness round-trips unchanged through its loaded text.
        /// </summary>
        private System.Windows.Forms.TextBox defaultRoughnessTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox displayNodeIconsCheckBox;
        private System.Windows.Forms.TextBox emissionThresholdTtextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox useViewportRendertargetCheckBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox setRhinoResolutionFromOctaneCheckBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox maxNumberPolygonsTextBox;
        private System.Windows.Forms.CheckBox warningIfTexturemapsNotFoundcheckBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// The button's Text holds the LiveDb folder path, and SaveButtonClicked reads it back from
        /// there.
        /// </summary>
        private System.Windows.Forms.Button liveDbTexturemapFolderButton;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// The item order is the stored LiveUpdate index, so keep it matched to the values the
        /// configuration holds.
        /// </summary>
        private System.Windows.Forms.ComboBox liveUpdateComboBox;
        private System.Windows.Forms.CheckBox appendOctaneToMaterialNameCheckBox;
        private System.Windows.Forms.Label label13;
    }
}
