using System;
namespace MelveRo.OctaneRender.RhinoPlugin
{
    partial class OctaneMaterialTreeControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OctaneMaterialTreeControl));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.loadFromLiveDbButton = new System.Windows.Forms.Button();
            this.groupBoxMaterials = new System.Windows.Forms.GroupBox();
            this.contextMenuStripMaterials = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importMaterialButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.importLocalDbButton = new System.Windows.Forms.Button();
            this.treeView1 = new MelveRo.OctaneRender.RhinoPlugin.BufferedTreeView();
            this.exportMaterialToOrbxButton = new System.Windows.Forms.Button();
            this.contextMenuStripMaterials.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Tomato;
            this.imageList1.Images.SetKeyName(0, "RENDER TARGET node.png");
            this.imageList1.Images.SetKeyName(1, "CAMERA node.png");
            this.imageList1.Images.SetKeyName(2, "POSTPROC node.png");
            this.imageList1.Images.SetKeyName(3, "ABSORPTION_MEDIUM node.png");
            this.imageList1.Images.SetKeyName(4, "EMITTER_BBODY node.png");
            this.imageList1.Images.SetKeyName(5, "EMITTER_TEXTURE node.png");
            this.imageList1.Images.SetKeyName(6, "ENVIRONMENT node.png");
            this.imageList1.Images.SetKeyName(7, "IMAGER node.png");
            this.imageList1.Images.SetKeyName(8, "MATERIAL_DIFFUSE node.png");
            this.imageList1.Images.SetKeyName(9, "MATERIAL_GLOSSY node.png");
            this.imageList1.Images.SetKeyName(10, "MATERIAL_MIX node.png");
            this.imageList1.Images.SetKeyName(11, "VALUE INT node.png");
            this.imageList1.Images.SetKeyName(12, "VALUE BOOL node.png");
            this.imageList1.Images.SetKeyName(13, "VALUE FLOAT node.png");
            this.imageList1.Images.SetKeyName(14, "SCATTERING_MEDIUM node.png");
            this.imageList1.Images.SetKeyName(15, "TEXTURE_SPECTRUM node.png");
            this.imageList1.Images.SetKeyName(16, "TEXTURE_ALPHA node.png");
            this.imageList1.Images.SetKeyName(17, "TEXTURE_BITMAP node.png");
            this.imageList1.Images.SetKeyName(18, "TEXTURE_PROCEDURAL B&W node.png");
            this.imageList1.Images.SetKeyName(19, "RENDER INFO KERNEL node.png");
            this.imageList1.Images.SetKeyName(20, "RENDER KERNEL node.png");
            this.imageList1.Images.SetKeyName(21, "TEXTURE_PROCEDURAL B&W node.png");
            this.imageList1.Images.SetKeyName(22, "MATERIAL_TRANSPARENT node.png");
            this.imageList1.Images.SetKeyName(23, "PORTAL node.png");
            this.imageList1.Images.SetKeyName(24, "TRANSFORM node.png");
            this.imageList1.Images.SetKeyName(25, "SCHLICK_PHASE_FUNCTION node.png");
            this.imageList1.Images.SetKeyName(26, "TEXTURE_GRADIENT node.png");
            this.imageList1.Images.SetKeyName(27, "FloatTexture.png");
            this.imageList1.Images.SetKeyName(28, "Mix.png");
            this.imageList1.Images.SetKeyName(29, "VALUE MATRIX node.png");
            this.imageList1.Images.SetKeyName(30, "RenderPasses.png");
            // 
            // loadFromLiveDbButton
            // 
            this.loadFromLiveDbButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.loadFromLiveDbButton.Location = new System.Drawing.Point(75, 2);
            this.loadFromLiveDbButton.Name = "loadFromLiveDbButton";
            this.loadFromLiveDbButton.Size = new System.Drawing.Size(56, 23);
            this.loadFromLiveDbButton.TabIndex = 1;
            this.loadFromLiveDbButton.Text = "LiveDb";
            this.loadFromLiveDbButton.UseVisualStyleBackColor = true;
            this.loadFromLiveDbButton.Click += new System.EventHandler(this.loadFromLiveDbButton_Click);
            // 
            // groupBoxMaterials
            // 
            this.groupBoxMaterials.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMaterials.Location = new System.Drawing.Point(3, 385);
            this.groupBoxMaterials.Name = "groupBoxMaterials";
            this.groupBoxMaterials.Size = new System.Drawing.Size(395, 112);
            this.groupBoxMaterials.TabIndex = 3;
            this.groupBoxMaterials.TabStop = false;
            this.groupBoxMaterials.Text = "Node Parameters";
            // 
            // contextMenuStripMaterials
            // 
            this.contextMenuStripMaterials.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem1,
            this.pasteToolStripMenuItem});
            this.contextMenuStripMaterials.Name = "contextMenuStrip2";
            this.contextMenuStripMaterials.Size = new System.Drawing.Size(103, 48);
            this.contextMenuStripMaterials.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMaterials_Opening);
            // 
            // copyToolStripMenuItem1
            // 
            this.copyToolStripMenuItem1.Name = "copyToolStripMenuItem1";
            this.copyToolStripMenuItem1.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem1.Text = "Copy";
            this.copyToolStripMenuItem1.Click += new System.EventHandler(this.copyToolStripMenuItem1_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // importMaterialButton
            // 
            this.importMaterialButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.importMaterialButton.Location = new System.Drawing.Point(137, 2);
            this.importMaterialButton.Name = "importMaterialButton";
            this.importMaterialButton.Size = new System.Drawing.Size(58, 23);
            this.importMaterialButton.TabIndex = 4;
            this.importMaterialButton.Text = "ORBX";
            this.importMaterialButton.UseVisualStyleBackColor = true;
            this.importMaterialButton.Click += new System.EventHandler(this.importMaterialButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Import From:";
            // 
            // importLocalDbButton
            // 
            this.importLocalDbButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.importLocalDbButton.Location = new System.Drawing.Point(201, 2);
            this.importLocalDbButton.Name = "importLocalDbButton";
            this.importLocalDbButton.Size = new System.Drawing.Size(63, 23);
            this.importLocalDbButton.TabIndex = 6;
            this.importLocalDbButton.Text = "LocalDb";
            this.importLocalDbButton.UseVisualStyleBackColor = true;
            this.importLocalDbButton.Click += new System.EventHandler(this.importLocalDbButton_Click);
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.ItemHeight = 19;
            this.treeView1.Location = new System.Drawing.Point(3, 28);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(395, 351);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp);
            // 
            // exportMaterialToOrbxButton
            // 
            this.exportMaterialToOrbxButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.exportMaterialToOrbxButton.Location = new System.Drawing.Point(270, 2);
            this.exportMaterialToOrbxButton.Name = "exportMaterialToOrbxButton";
            this.exportMaterialToOrbxButton.Size = new System.Drawing.Size(58, 23);
            this.exportMaterialToOrbxButton.TabIndex = 7;
            this.exportMaterialToOrbxButton.Text = "Export";
            this.exportMaterialToOrbxButton.UseVisualStyleBackColor = true;
            this.exportMaterialToOrbxButton.Click += new System.EventHandler(this.exportMaterialToOrbxButton_Click);
            // 
            // OctaneMaterialTreeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.exportMaterialToOrbxButton);
            this.Controls.Add(this.importLocalDbButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.loadFromLiveDbButton);
            this.Controls.Add(this.importMaterialButton);
            this.Controls.Add(this.groupBoxMaterials);
            this.Controls.Add(this.treeView1);
            this.Name = "OctaneMaterialTreeControl";
            this.Size = new System.Drawing.Size(401, 500);
            this.contextMenuStripMaterials.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button loadFromLiveDbButton;
        public System.Windows.Forms.GroupBox groupBoxMaterials;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripMaterials;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        public System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button importMaterialButton;
        public BufferedTreeView treeView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button importLocalDbButton;
        private System.Windows.Forms.Button exportMaterialToOrbxButton;
    }
}
