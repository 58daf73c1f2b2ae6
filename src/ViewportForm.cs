namespace MelveRo.OctaneRender.RhinoPlugin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Rhino;
    using Vector3d = Rhino.Geometry.Vector3d;
    using MeshType = Rhino.Geometry.MeshType;

    /// <summary>
    /// The OctaneRender viewport window. It shows the render bitmap, turns mouse drags into camera
    /// moves while the camera is locked, and handles the pick modes (focus, material, white
    /// balance, render region).
    /// </summary>
    public class ViewportForm : System.Windows.Forms.Form
	{		
     	#region Dispose 
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing && (components != null))
            {
                    components.Dispose();
            }
            
            base.Dispose( disposing );
		}

	
        #endregion
		
		#region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportForm));
            this.ViewportButton2 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.RenderStatisticsLabel1 = new System.Windows.Forms.Label();
            this.RenderStatisticsLabel2 = new System.Windows.Forms.Label();
            this.RenderStatisticsLabel3 = new System.Windows.Forms.Label();
            this.toolStrip1 = new MelveRo.OctaneRender.RhinoPlugin.ViewportForm.ToolStripEx();
            this.ViewportPauseButton = new System.Windows.Forms.ToolStripButton();
            this.ViewportPlayButton = new System.Windows.Forms.ToolStripButton();
            this.ViewportRefreshButton = new System.Windows.Forms.ToolStripButton();
            this.AutofocusCheckBox = new System.Windows.Forms.ToolStripButton();
            this.pickMaterialCheckBox = new System.Windows.Forms.ToolStripButton();
            this.pickWhiteBalanceCheckBox = new System.Windows.Forms.ToolStripButton();
            this.pickRenderRegionCheckBox = new System.Windows.Forms.ToolStripButton();
            this.cameraLockCheckBox = new System.Windows.Forms.ToolStripButton();
            this.buttonSaveImage = new System.Windows.Forms.ToolStripButton();
            this.buttonSavePasses = new System.Windows.Forms.ToolStripButton();
            this.LockCheckBox = new System.Windows.Forms.ToolStripButton();
            this.lockViewCheckBox = new System.Windows.Forms.ToolStripButton();
            this.claySplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.clayNormalStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clayStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clayColoredToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.animationButton = new System.Windows.Forms.ToolStripButton();
            this.zoomComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.demoLabel = new System.Windows.Forms.ToolStripLabel();
            this.renderPassComboBox = new System.Windows.Forms.ToolStripComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ViewportButton2
            // 
            this.ViewportButton2.Image = ((System.Drawing.Image)(resources.GetObject("ViewportButton2.Image")));
            this.ViewportButton2.Location = new System.Drawing.Point(12, 12);
            this.ViewportButton2.Name = "ViewportButton2";
            this.ViewportButton2.Size = new System.Drawing.Size(36, 23);
            this.ViewportButton2.TabIndex = 0;
            this.ViewportButton2.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(2, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 50);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseClick);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(3, 25);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(655, 332);
            this.panel1.TabIndex = 15;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(-1, -1);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(150, 115);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // RenderStatisticsLabel1
            // 
            this.RenderStatisticsLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RenderStatisticsLabel1.AutoSize = true;
            this.RenderStatisticsLabel1.BackColor = System.Drawing.SystemColors.Menu;
            this.RenderStatisticsLabel1.Location = new System.Drawing.Point(3, 359);
            this.RenderStatisticsLabel1.MinimumSize = new System.Drawing.Size(300, 2);
            this.RenderStatisticsLabel1.Name = "RenderStatisticsLabel1";
            this.RenderStatisticsLabel1.Size = new System.Drawing.Size(300, 13);
            this.RenderStatisticsLabel1.TabIndex = 6;
            // 
            // RenderStatisticsLabel2
            // 
            this.RenderStatisticsLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RenderStatisticsLabel2.AutoSize = true;
            this.RenderStatisticsLabel2.BackColor = System.Drawing.SystemColors.Menu;
            this.RenderStatisticsLabel2.Location = new System.Drawing.Point(3, 374);
            this.RenderStatisticsLabel2.MinimumSize = new System.Drawing.Size(300, 2);
            this.RenderStatisticsLabel2.Name = "RenderStatisticsLabel2";
            this.RenderStatisticsLabel2.Size = new System.Drawing.Size(300, 13);
            this.RenderStatisticsLabel2.TabIndex = 7;
            // 
            // RenderStatisticsLabel3
            // 
            this.RenderStatisticsLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RenderStatisticsLabel3.AutoSize = true;
            this.RenderStatisticsLabel3.BackColor = System.Drawing.SystemColors.Menu;
            this.RenderStatisticsLabel3.Location = new System.Drawing.Point(3, 389);
            this.RenderStatisticsLabel3.MinimumSize = new System.Drawing.Size(300, 2);
            this.RenderStatisticsLabel3.Name = "RenderStatisticsLabel3";
            this.RenderStatisticsLabel3.Size = new System.Drawing.Size(300, 13);
            this.RenderStatisticsLabel3.TabIndex = 8;
            // 
            // toolStrip1
            // 
            this.toolStrip1.ClickThrough = false;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewportPauseButton,
            this.ViewportPlayButton,
            this.ViewportRefreshButton,
            this.AutofocusCheckBox,
            this.pickMaterialCheckBox,
            this.pickWhiteBalanceCheckBox,
            this.pickRenderRegionCheckBox,
            this.cameraLockCheckBox,
            this.buttonSaveImage,
            this.buttonSavePasses,
            this.LockCheckBox,
            this.lockViewCheckBox,
            this.claySplitButton,
            this.animationButton,
            this.zoomComboBox,
            this.demoLabel,
            this.renderPassComboBox});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Margin = new System.Windows.Forms.Padding(50, 0, 0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(659, 25);
            this.toolStrip1.TabIndex = 19;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // ViewportPauseButton
            // 
            this.ViewportPauseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ViewportPauseButton.Image = ((System.Drawing.Image)(resources.GetObject("ViewportPauseButton.Image")));
            this.ViewportPauseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ViewportPauseButton.Margin = new System.Windows.Forms.Padding(5, 1, 2, 1);
            this.ViewportPauseButton.Name = "ViewportPauseButton";
            this.ViewportPauseButton.Size = new System.Drawing.Size(23, 23);
            this.ViewportPauseButton.Text = "toolStripButton1";
            this.ViewportPauseButton.ToolTipText = "Pause the render";
            this.ViewportPauseButton.Click += new System.EventHandler(this.ViewportPauseButton_Click_1);
            // 
            // ViewportPlayButton
            // 
            this.ViewportPlayButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ViewportPlayButton.Image = ((System.Drawing.Image)(resources.GetObject("ViewportPlayButton.Image")));
            this.ViewportPlayButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ViewportPlayButton.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.ViewportPlayButton.Name = "ViewportPlayButton";
            this.ViewportPlayButton.Size = new System.Drawing.Size(23, 23);
            this.ViewportPlayButton.Text = "toolStripButton2";
            this.ViewportPlayButton.ToolTipText = "Continue the render (after pausing).";
            this.ViewportPlayButton.Click += new System.EventHandler(this.ViewportPlayButton_Click_1);
            // 
            // ViewportRefreshButton
            // 
            this.ViewportRefreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ViewportRefreshButton.Image = ((System.Drawing.Image)(resources.GetObject("ViewportRefreshButton.Image")));
            this.ViewportRefreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ViewportRefreshButton.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.ViewportRefreshButton.Name = "ViewportRefreshButton";
            this.ViewportRefreshButton.Size = new System.Drawing.Size(23, 23);
            this.ViewportRefreshButton.Text = "toolStripButton3";
            this.ViewportRefreshButton.ToolTipText = "Refresh the geometry in the OctaneRender Viewport from the current Rhino view.  C" +
    "an only be done when viewing a 3d perspective view.";
            this.ViewportRefreshButton.Click += new System.EventHandler(this.ViewportRefreshButton_Click_1);
            // 
            // AutofocusCheckBox
            // 
            this.AutofocusCheckBox.CheckOnClick = true;
            this.AutofocusCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AutofocusCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("AutofocusCheckBox.Image")));
            this.AutofocusCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AutofocusCheckBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.AutofocusCheckBox.Name = "AutofocusCheckBox";
            this.AutofocusCheckBox.Size = new System.Drawing.Size(23, 23);
            this.AutofocusCheckBox.Text = "toolStripButton4";
            this.AutofocusCheckBox.ToolTipText = "Activate this button to enable the ability to click on the Viewport to set the fo" +
    "cal distance.";
            this.AutofocusCheckBox.Click += new System.EventHandler(this.AutofocusCheckBox_Click);
            // 
            // pickMaterialCheckBox
            // 
            this.pickMaterialCheckBox.CheckOnClick = true;
            this.pickMaterialCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pickMaterialCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("pickMaterialCheckBox.Image")));
            this.pickMaterialCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pickMaterialCheckBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.pickMaterialCheckBox.Name = "pickMaterialCheckBox";
            this.pickMaterialCheckBox.Size = new System.Drawing.Size(23, 23);
            this.pickMaterialCheckBox.Text = "toolStripButton5";
            this.pickMaterialCheckBox.ToolTipText = "Activate this button to enable the ability to click on the Viewport to set the ma" +
    "terial in the Material Tab of the plugin.  Does not pick materials from proxy ob" +
    "jects.";
            this.pickMaterialCheckBox.Click += new System.EventHandler(this.pickMaterialCheckBox_Click);
            // 
            // pickWhiteBalanceCheckBox
            // 
            this.pickWhiteBalanceCheckBox.CheckOnClick = true;
            this.pickWhiteBalanceCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pickWhiteBalanceCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("pickWhiteBalanceCheckBox.Image")));
            this.pickWhiteBalanceCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pickWhiteBalanceCheckBox.Name = "pickWhiteBalanceCheckBox";
            this.pickWhiteBalanceCheckBox.Size = new System.Drawing.Size(23, 22);
            this.pickWhiteBalanceCheckBox.Text = "pickWhiteBalanceCheckBox";
            this.pickWhiteBalanceCheckBox.ToolTipText = "Activate this button to pick the Imager white point from the Viewport.";
            this.pickWhiteBalanceCheckBox.Click += new System.EventHandler(this.pickWhiteBalanceCheckBox_Click);
            // 
            // pickRenderRegionCheckBox
            // 
            this.pickRenderRegionCheckBox.CheckOnClick = true;
            this.pickRenderRegionCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pickRenderRegionCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("pickRenderRegionCheckBox.Image")));
            this.pickRenderRegionCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pickRenderRegionCheckBox.Name = "pickRenderRegionCheckBox";
            this.pickRenderRegionCheckBox.Size = new System.Drawing.Size(23, 22);
            this.pickRenderRegionCheckBox.Text = "pickRenderRegionCheckBox";
            this.pickRenderRegionCheckBox.ToolTipText = "Activate this button to enable selection of a Render Region from the Viewport.";
            this.pickRenderRegionCheckBox.Click += new System.EventHandler(this.pickRenderRegionCheckBox_Click);
            // 
            // cameraLockCheckBox
            // 
            this.cameraLockCheckBox.CheckOnClick = true;
            this.cameraLockCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cameraLockCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("cameraLockCheckBox.Image")));
            this.cameraLockCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cameraLockCheckBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.cameraLockCheckBox.Name = "cameraLockCheckBox";
            this.cameraLockCheckBox.Size = new System.Drawing.Size(23, 23);
            this.cameraLockCheckBox.Text = "toolStripButton4";
            this.cameraLockCheckBox.ToolTipText = "Activate this button to navigate the scene from within the Viewport.  Mousewheel " +
    "= zoom, MMB/RMB = rotate, MMB/RMB + shift = pan";
            this.cameraLockCheckBox.Click += new System.EventHandler(this.cameraLockCheckBox_Click);
            // 
            // buttonSaveImage
            // 
            this.buttonSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSaveImage.Image = ((System.Drawing.Image)(resources.GetObject("buttonSaveImage.Image")));
            this.buttonSaveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSaveImage.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.buttonSaveImage.Name = "buttonSaveImage";
            this.buttonSaveImage.Size = new System.Drawing.Size(23, 23);
            this.buttonSaveImage.Text = "toolStripButton5";
            this.buttonSaveImage.ToolTipText = "Saves the image to disk.  Set the save format in the plugin Configuration.";
            this.buttonSaveImage.Click += new System.EventHandler(this.buttonSaveImage_Click_1);
            // 
            // buttonSavePasses
            // 
            this.buttonSavePasses.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSavePasses.Image = global::OctaneRenderForRhino.Properties.Resources.savelayers3;
            this.buttonSavePasses.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSavePasses.Name = "buttonSavePasses";
            this.buttonSavePasses.Size = new System.Drawing.Size(23, 22);
            this.buttonSavePasses.Text = "toolStripButton1";
            this.buttonSavePasses.ToolTipText = "Save all enabled Render Passes to a layered EXR file.";
            this.buttonSavePasses.Click += new System.EventHandler(this.buttonSavePasses_Click);
            // 
            // LockCheckBox
            // 
            this.LockCheckBox.CheckOnClick = true;
            this.LockCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LockCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("LockCheckBox.Image")));
            this.LockCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LockCheckBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.LockCheckBox.Name = "LockCheckBox";
            this.LockCheckBox.Size = new System.Drawing.Size(23, 23);
            this.LockCheckBox.Text = "toolStripButton6";
            this.LockCheckBox.ToolTipText = "Activate this button to stop all changes to the Octane node system - stops the re" +
    "nder restarting.";
            // 
            // lockViewCheckBox
            // 
            this.lockViewCheckBox.CheckOnClick = true;
            this.lockViewCheckBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.lockViewCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("lockViewCheckBox.Image")));
            this.lockViewCheckBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.lockViewCheckBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.lockViewCheckBox.Name = "lockViewCheckBox";
            this.lockViewCheckBox.Size = new System.Drawing.Size(23, 23);
            this.lockViewCheckBox.Text = "toolStripButton7";
            this.lockViewCheckBox.ToolTipText = "Activating this button locks the Octane camera to the current Rhino view, so you " +
    "can still work in another Rhino view without restarting the render.";
            this.lockViewCheckBox.Click += new System.EventHandler(this.lockViewCheckBox_Click);
            // 
            // claySplitButton
            // 
            this.claySplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.claySplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clayNormalStripMenuItem,
            this.clayStripMenuItem,
            this.clayColoredToolStripMenuItem});
            this.claySplitButton.Image = global::OctaneRenderForRhino.Properties.Resources.CLAY_OFF_window;
            this.claySplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.claySplitButton.Name = "claySplitButton";
            this.claySplitButton.Size = new System.Drawing.Size(32, 22);
            this.claySplitButton.Text = "toolStripSplitButton1";
            this.claySplitButton.ToolTipText = "Select the clay rendering mode";
            // 
            // clayNormalStripMenuItem
            // 
            this.clayNormalStripMenuItem.Image = global::OctaneRenderForRhino.Properties.Resources.CLAY_OFF_window;
            this.clayNormalStripMenuItem.Name = "clayNormalStripMenuItem";
            this.clayNormalStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.clayNormalStripMenuItem.Text = "Normal";
            this.clayNormalStripMenuItem.ToolTipText = "Normal Rendering";
            this.clayNormalStripMenuItem.Click += new System.EventHandler(this.clayNormalStripMenuItem_Click);
            // 
            // clayStripMenuItem
            // 
            this.clayStripMenuItem.Image = global::OctaneRenderForRhino.Properties.Resources.CLAY_GREY_window;
            this.clayStripMenuItem.Name = "clayStripMenuItem";
            this.clayStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.clayStripMenuItem.Text = "Clay";
            this.clayStripMenuItem.ToolTipText = "Clay Rendering";
            this.clayStripMenuItem.Click += new System.EventHandler(this.clayStripMenuItem_Click);
            // 
            // clayColoredToolStripMenuItem
            // 
            this.clayColoredToolStripMenuItem.Image = global::OctaneRenderForRhino.Properties.Resources.CLAY_COLOUR_window;
            this.clayColoredToolStripMenuItem.Name = "clayColoredToolStripMenuItem";
            this.clayColoredToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.clayColoredToolStripMenuItem.Text = "Clay Colored";
            this.clayColoredToolStripMenuItem.ToolTipText = "Colored Clay Rendering";
            this.clayColoredToolStripMenuItem.Click += new System.EventHandler(this.clayColoredToolStripMenuItem_Click);
            // 
            // animationButton
            // 
            this.animationButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.animationButton.Image = ((System.Drawing.Image)(resources.GetObject("animationButton.Image")));
            this.animationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.animationButton.Name = "animationButton";
            this.animationButton.Size = new System.Drawing.Size(23, 22);
            this.animationButton.Text = "animationButton";
            this.animationButton.ToolTipText = "Open the Camera Animation panel.  Only available if there in a Rhino animation (" +
    "Sun Study, Fly Thru, etc) setup.";
            this.animationButton.Click += new System.EventHandler(this.animationButton_Click);
            // 
            // zoomComboBox
            // 
            this.zoomComboBox.AutoSize = false;
            this.zoomComboBox.DropDownWidth = 60;
            this.zoomComboBox.Items.AddRange(new object[] {
            "100%",
            "75%",
            "50%",
            "25%"});
            this.zoomComboBox.Margin = new System.Windows.Forms.Padding(5, 0, 1, 0);
            this.zoomComboBox.Name = "zoomComboBox";
            this.zoomComboBox.Size = new System.Drawing.Size(60, 23);
            // 
            // demoLabel
            // 
            this.demoLabel.Name = "demoLabel";
            this.demoLabel.Size = new System.Drawing.Size(0, 22);
            // 
            // renderPassComboBox
            // 
            this.renderPassComboBox.Items.AddRange(new object[] {
            "Beauty"});
            this.renderPassComboBox.Name = "renderPassComboBox";
            this.renderPassComboBox.Size = new System.Drawing.Size(121, 25);
            // 
            // ViewportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(659, 405);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.RenderStatisticsLabel3);
            this.Controls.Add(this.RenderStatisticsLabel2);
            this.Controls.Add(this.RenderStatisticsLabel1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(4000, 4000);
            this.Name = "ViewportForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OctaneRender Viewport";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Button ViewportButton2;
        public System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox2;
        public System.Windows.Forms.Label RenderStatisticsLabel1;
        public System.Windows.Forms.Label RenderStatisticsLabel2;
        public System.Windows.Forms.Label RenderStatisticsLabel3;
        private ViewportForm.ToolStripEx toolStrip1;
        public System.Windows.Forms.ToolStripButton ViewportPlayButton;
        private System.Windows.Forms.ToolStripButton ViewportRefreshButton;
        public System.Windows.Forms.ToolStripButton pickMaterialCheckBox;
        public System.Windows.Forms.ToolStripButton AutofocusCheckBox;
        public System.Windows.Forms.ToolStripButton cameraLockCheckBox;
        private System.Windows.Forms.ToolStripButton buttonSaveImage;
        private System.Windows.Forms.ToolStripButton LockCheckBox;
        public System.Windows.Forms.ToolStripButton lockViewCheckBox;
        public System.Windows.Forms.ToolStripComboBox zoomComboBox;
        private System.Windows.Forms.ToolStripLabel demoLabel;
        public System.Windows.Forms.ToolStripButton pickWhiteBalanceCheckBox;
        private System.Windows.Forms.ToolStripSplitButton claySplitButton;
        private System.Windows.Forms.ToolStripMenuItem clayStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clayNormalStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clayColoredToolStripMenuItem;
        public System.Windows.Forms.ToolStripButton ViewportPauseButton;
        public System.Windows.Forms.ToolStripButton animationButton;
        public System.Windows.Forms.ToolStripButton pickRenderRegionCheckBox;
        private System.Windows.Forms.ToolStripComboBox renderPassComboBox;
        private System.Windows.Forms.ToolStripButton buttonSavePasses;

        /// <summary>
        /// -1 in any of the four values means there is no region; MouseUp and DrawRenderRegion both
        /// test for it.
        /// </summary>
        public void ClearRenderRegion()
        {
            m_RenderRegionStartX = -1;
            m_RenderRegionStartY = -1;
            m_RenderRegionEndX = -1;
            m_RenderRegionEndY = -1;
        }

        /// <summary>
        /// Settings are saved and rendering paused on every close request, before the form goes
        /// away.
        /// </summary>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            ShutdownViewport();
        }

        public void ShutdownViewport()
        {
            // A minimized or maximized window keeps the bounds it had in its normal state.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            // The bounds are saved before rendering is paused, so the next viewport opens where
            // this one was.
            UiManager.GetConfiguration().m_ConfigurationData.ViewportX = bounds.X;
            UiManager.GetConfiguration().m_ConfigurationData.ViewportY = bounds.Y;
            UiManager.GetConfiguration().m_ConfigurationData.ViewportWidth = bounds.Width;
            UiManager.GetConfiguration().m_ConfigurationData.ViewportHeight = bounds.Height;
            UiManager.GetConfiguration().SaveSettings();

            // The log callback is unregistered before rendering pauses, and the open-viewport
            // button is re-enabled once this form stops using the render.
            OctaneWrapper.UnregisterLogCallback();
            OctaneWrapper.PauseRendering();
            UiManager.EnableOpenViewportButton();
            HostManager.SetAnimationButtonsStatus();
        }

        public ViewportForm()
        {
            InitializeComponent();
            // The custom renderer paints checked toggle buttons dark grey so the active mode is
            // visible.
            toolStrip1.Renderer = new MyRenderer(); 
            // This lets the first click on an inactive window press the button as well; see
            // ToolStripEx.
            toolStrip1.ClickThrough = true;

            demoLabel.Text = "DEMO version maximum render resolution is 1000 x 600";
            // SetupRenderPassCombobox reads SelectedItem, so an item must be selected before it is
            // called or it would dereference null.
            renderPassComboBox.SelectedIndex = 0;

            SetupRenderPassCombobox();


            panel1.Layout += new System.Windows.Forms.LayoutEventHandler(this.MyForm_Layout);
            lockViewCheckBox.Checked = UiManager.GetConfiguration().m_ConfigurationData.LockView;
            // Calling the click handler applies the saved LockView setting, including capturing
            // the active Rhino view when it is on.
            lockViewCheckBox_Click(null, null);

            ToolTip toolTip = new ToolTip();
            toolTip.ShowAlways = true;
            this.MouseWheel += mouseEventHandler;

            StartPosition = FormStartPosition.Manual;
            // The saved position and size replace the designer's CenterScreen placement.
            Location = new Point(
                UiManager.GetConfiguration().m_ConfigurationData.ViewportX,
                UiManager.GetConfiguration().m_ConfigurationData.ViewportY);
            Size = new Size(
                UiManager.GetConfiguration().m_ConfigurationData.ViewportWidth,
                UiManager.GetConfiguration().m_ConfigurationData.ViewportHeight);

            // The index is set before the handler is attached, so building the form does not
            // trigger a bitmap refresh.
            zoomComboBox.SelectedIndex = 0;
            zoomComboBox.SelectedIndexChanged += new EventHandler(zoomComboBox_SelectedIndexChanged);

            // Attached after the combo box is filled, so filling it does not switch the render
            // pass.
            renderPassComboBox.SelectedIndexChanged += new EventHandler(renderPassComboBox_SelectedIndexChanged);
        }

        void zoomComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UiManager.RefreshRenderBitmap();
        }
        
        private static System.Windows.Forms.Timer m_ViewportTimer = null;

        /// <summary>
        /// There is one static timer for all instances. The previous one is stopped first so only
        /// one keeps ticking.
        /// </summary>
        public void StartTimer()
        {
            if (m_ViewportTimer != null) m_ViewportTimer.Stop();
            m_ViewportTimer = new System.Windows.Forms.Timer();
            // RefreshRate is taken as milliseconds, because Timer.Interval is in milliseconds.
            m_ViewportTimer.Interval = UiManager.GetConfiguration().m_ConfigurationData.RefreshRate;
            m_ViewportTimer.Tick += new EventHandler(TimerTickEvent);
            m_ViewportTimer.Start();
        }

        private void TimerTickEvent(object sender, EventArgs args)
        {
            try
            {
                // The timer stops itself once the viewport is closed, so ticks never update a
                // closed viewport.
                if (!UiManager.IsViewportOpen())
                {
                    m_ViewportTimer.Stop();
                    m_ViewportTimer = null;
                }
                else
                {
                    RenderManager.CheckCameraMonitor();
                    RenderManager.UpdateViewport();
                }
            }
            catch (Exception exc)
            {
                UiManager.DisplayException("TimerTickEvent", exc);
            }

        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shrinks the rectangle to fit the working area of its screen, then slides it inside.
        /// Example: working area 0,0,1920x1040 and bounds at x=1800 with width 400 give width 400
        /// and left = min(1920-400, 1800) = 1520.
        /// </summary>
        Rectangle ConstrainToScreen(Rectangle bounds)
        {
            Screen screen = Screen.FromRectangle(bounds);
            Rectangle workingArea = screen.WorkingArea;

            int width = Math.Min(bounds.Width, workingArea.Width);
            int height = Math.Min(bounds.Height, workingArea.Height);
            int left = Math.Min(workingArea.Right - width, Math.Max(bounds.Left, workingArea.Left));
            int top = Math.Min(workingArea.Bottom - height, Math.Max(bounds.Top, workingArea.Top));
            return new Rectangle(left, top, width, height);
        }

        private bool m_ConstraintToScreen;

        private void MyForm_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            try
            {
                // Runs at most once per set, because the flag is cleared right after use.
                if (m_ConstraintToScreen)
                {
                    this.Bounds = ConstrainToScreen(new Rectangle(
                        UiManager.Configuration.ViewportX,
                        UiManager.Configuration.ViewportY,
                        this.Width,
                        this.Height));
                    m_ConstraintToScreen = false;
                }

                if (!UiManager.IsResolutionLocked())
                {
                    // Only panel layouts in the normal state resize the render. Otherwise
                    // minimizing or maximizing would push the window's odd sizes into the
                    // resolution.
                    if (e.AffectedComponent == panel1 && WindowState == FormWindowState.Normal)
                    {

                        Node resolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");

                        // The render resolution follows the panel size less the padding. For
                        // example, a 655x332 panel with padding 10 gives 645x322.
                        int panelWidth = panel1.Width - UiManager.viewportPadding;
                        int panelHeight = panel1.Height - UiManager.viewportPadding;

                        // Writing only on a real change stops repeated layout passes from updating
                        // the node and tree every time.
                        if (resolutionNode.m_NodeValueInt3.x != panelWidth ||
                            resolutionNode.m_NodeValueInt3.y != panelHeight)
                        {
                            resolutionNode.m_NodeValueInt3.x = panelWidth;
                            resolutionNode.m_NodeValueInt3.y = panelHeight;
                            resolutionNode.SetOctaneApiNodeValue();
                            resolutionNode.SetTreeItemText();
                            RenderManager.UpdateChangeManager(false);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                UiManager.DisplayException("MyForm_Layout", exc);
            }
        }

        public bool IsChangeLocked()
        {
            return LockCheckBox.Checked;
        }

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // A rotate or pan drag also ends in a click, and WinForms raises MouseClick before
            // MouseUp clears the flag, so a drag here never picks anything.
            if (m_MouseMoved)
            {
                m_MouseMoved = false;
                return;
            }
            try
            {
                int mouseX = e.X;
                int mouseY = e.Y;

                // The picture is shown at 100/75/50/25 % (index 0..3). Display pixels are scaled
                // back to render pixels: at 75 %, x=300 becomes 400; at 25 %, x=300 becomes 1200.
                switch (UiManager.GetViewportForm().zoomComboBox.SelectedIndex)
                {
                    case 1:
                        mouseX = (int)(mouseX * 4.0 / 3);
                        mouseY = (int)(mouseY * 4.0 / 3);
                        break;
                    case 2:
                        mouseX *= 2;
                        mouseY *= 2;
                        break;
                    case 3:
                        mouseX *= 4;
                        mouseY *= 4;
                        break;
                }

                if (UiManager.IsInPickFocusMode())
                {
                    UiManager.PickFocus(mouseX, mouseY);
                }
                else if (UiManager.IsInPickMaterialMode())
                {
                    UiManager.PickMaterial(mouseX, mouseY);
                }
                else if (UiManager.IsInPickWhiteBalanceMode())
                {
                    UiManager.PickWhiteBalance(mouseX, mouseY);
                }

            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in pictureBox1_MouseClick : " + exc.ToString());
            }
        }

        private bool m_MouseRotating;
        private bool m_MousePanning;
        private bool m_MouseScaling;

        private System.Drawing.Point m_OldMousePosition;
        private Float4 m_StartCameraPos;
        private Float4 m_StartCameraTarget;
        private Float4 m_StartCameraUp;
        private ApiVector m_RotationPoint;

        private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Region mode takes priority over camera navigation. Pressing the mouse starts a new
            // region and clears its end, so a plain click leaves the region incomplete.
            if (UiManager.IsInRenderRegionMode())
            {
                int mouseX = e.X;
                int mouseY = e.Y;

                switch (UiManager.GetViewportForm().zoomComboBox.SelectedIndex)
                {
                    case 1:
                        mouseX = (int)(mouseX * 4.0 / 3);
                        mouseY = (int)(mouseY * 4.0 / 3);
                        break;
                    case 2:
                        mouseX *= 2;
                        mouseY *= 2;
                        break;
                    case 3:
                        mouseX *= 4;
                        mouseY *= 4;
                        break;
                }

                // Region corners are stored in render pixels, not display pixels.
                m_RenderRegionStartX = mouseX;
                m_RenderRegionStartY = mouseY;
                m_RenderRegionEndX = -1;
                m_RenderRegionEndY = -1;
            }
            else if (UiManager.IsCameraLocked() && ViewportPauseButton.Enabled)
            {
                bool mouseRotating = false;
                bool mousePanning = false;
                bool mouseScaling = false;

                // Right and middle buttons behave the same: with Shift they pan, with no modifier
                // they rotate, and with any other modifier they do nothing.
                if (e.Button == MouseButtons.Right)
                {
                    if ((ModifierKeys & Keys.Shift) != 0)
                    {
                        mousePanning = true;
                    }
                    else if (ModifierKeys == Keys.None)
                    {
                        mouseRotating = true;
                    }

                }
                else if (e.Button == MouseButtons.Middle)
                {
                    if ((ModifierKeys & Keys.Shift) != 0)
                    {
                        mousePanning = true;
                    }
                    else if (ModifierKeys == Keys.None)
                    {
                        mouseRotating = true;
                    }
                }

                if (mouseRotating == true)
                {
                    m_MouseRotating = true;
                    m_MousePanning = false;
                    m_MouseScaling = false;
                    m_OldMousePosition = e.Location;

                    // The pivot defaults to the Rhino camera target, converted to the render's
                    // axes the same way as the selection centre below.
                    Rhino.Geometry.Point3d point = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraTarget;

                    m_RotationPoint = HostManager.ConvertAxis(point.X, point.Y, point.Z);

                    //Set the rotation point to the center of any selected Geometry.
                    List<Rhino.DocObjects.RhinoObject> selectedObjects = new List<Rhino.DocObjects.RhinoObject>();
                    foreach (Rhino.DocObjects.RhinoObject rhinoObject in Rhino.RhinoDoc.ActiveDoc.Objects)
                    {
                        if (rhinoObject.IsSelected(true) != 0 && rhinoObject.IsMeshable(MeshType.Render))
                        {
                            selectedObjects.Add(rhinoObject);
                        }
                    }

                    // The pivot moves to the bounding-box centre only when exactly one
                    // render-meshable object is selected; with none or several, the camera target
                    // stays the pivot.
                    if (selectedObjects.Count == 1)
                    {
                        Rhino.Geometry.GeometryBase geometry = selectedObjects[0].Geometry;
                        if (geometry != null)
                        {
                            Rhino.Geometry.BoundingBox bb = geometry.GetBoundingBox(false);
                            point = bb.Center;
                            m_RotationPoint = HostManager.ConvertAxis(point.X, point.Y, point.Z);
                        }
                    }

                }
                else if (mousePanning == true)
                {
                    m_MouseRotating = false;
                    m_MousePanning = true;
                    m_MouseScaling = false;
                    m_OldMousePosition = e.Location;
                }
                else if (mouseScaling == true)
                {
                    m_MouseRotating = false;
                    m_MousePanning = false;
                    m_MouseScaling = true;
                    m_OldMousePosition = e.Location;
                }

                // The camera is captured at press time. Every move applies its total offset from
                // the press point to these start values, so movements do not add up frame by
                // frame.
                Node cameraNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
                Node targetNode = cameraNode.GetChildNode("target");
                Node posNode = cameraNode.GetChildNode("pos");
                Node upNode = cameraNode.GetChildNode("up");

                m_StartCameraPos = posNode.m_NodeValueFloat4;
                m_StartCameraTarget = targetNode.m_NodeValueFloat4;
                m_StartCameraUp = upNode.m_NodeValueFloat4;
            }
            else
            {
                m_MouseRotating = false;
                m_MousePanning = false;
                m_MouseScaling = false;
            }
        }

        private void mouseEventHandler(object sender, MouseEventArgs e)
        {
            try
            {
                // Each wheel notch of 120 moves the position and target together by 5 % of their
                // separation. A delta of +120 scales pos-target by -0.05, which moves both toward
                // the target; -120 moves them back.
                float zoomFactor = 0.05f;

                if (UiManager.IsCameraLocked() && ViewportPauseButton.Enabled)
                {
                    if (e.Delta != 0)
                    {
                        Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");

                        Node target = camera.GetChildNode("target");
                        Node pos = camera.GetChildNode("pos");

                        if (target != null && pos != null)
                        {
                            Float4 p = pos.m_NodeValueFloat4;
                            Float4 t = target.m_NodeValueFloat4;

                            Vector3d d = new Vector3d(p.x - t.x, p.y - t.y, p.z - t.z);
                            d *= -e.Delta / 120.0 * zoomFactor;
                            target.m_NodeValueFloat4.x = t.x + (float)d.X;
                            target.m_NodeValueFloat4.y = t.y + (float)d.Y;
                            target.m_NodeValueFloat4.z = t.z + (float)d.Z;

                            pos.m_NodeValueFloat4.x = p.x + (float)d.X;
                            pos.m_NodeValueFloat4.y = p.y + (float)d.Y;
                            pos.m_NodeValueFloat4.z = p.z + (float)d.Z;

                            target.SetOctaneApiNodeValue();
                            pos.SetOctaneApiNodeValue();

                            target.SetTreeItemText();
                            pos.SetTreeItemText();

                            RenderManager.UpdateChangeManager(false);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                UiManager.DisplayException("mouseEventHandler", exc);
            }

        }

        private bool m_MouseMoved;
        /// <summary>
        /// These are static so the static DrawRenderRegion can read them. They are shared by every
        /// viewport instance.
        /// </summary>
        private static int m_RenderRegionStartX = -1;
        private static int m_RenderRegionStartY = -1;
        private static int m_RenderRegionEndX = -1;
        private static int m_RenderRegionEndY = -1;

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (UiManager.IsInRenderRegionMode())
                {
                    // The end corner is updated only while the left button is down, but the bitmap
                    // is redrawn on every move in region mode.
                    if (Control.MouseButtons == MouseButtons.Left)
                    {
                        int mouseX = e.X;
                        int mouseY = e.Y;

                        switch (UiManager.GetViewportForm().zoomComboBox.SelectedIndex)
                        {
                            case 1:
                                mouseX = (int)(mouseX * 4.0 / 3);
                                mouseY = (int)(mouseY * 4.0 / 3);
                                break;
                            case 2:
                                mouseX *= 2;
                                mouseY *= 2;
                                break;
                            case 3:
                                mouseX *= 4;
                                mouseY *= 4;
                                break;
                        }

                        m_RenderRegionEndX = mouseX;
                        m_RenderRegionEndY = mouseY;
                    }

                    UiManager.RefreshRenderBitmap();
                    // Region mode never falls through to camera navigation.
                    return;
                }

                float moveFactor = 0.002f;
                float rotateFactor = 0.002f;
                float scaleFactor = 0.02f;

                if (m_MouseRotating || m_MousePanning || m_MouseScaling)
                {
                    // The first move of a drag marks the gesture as a drag, which suppresses the
                    // pick in MouseClick. If that move is still at the press point, nothing is
                    // applied.
                    if (!m_MouseMoved)
                    {
                        m_MouseMoved = true;
                        if (e.Location.X == m_OldMousePosition.X)
                        {
                            if (e.Location.Y == m_OldMousePosition.Y)
                            {
                                return;
                            }
                        }
                    }
                }
                if (m_MouseRotating)
                {
                    Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");

                    Node target = camera.GetChildNode("target");
                    Node pos = camera.GetChildNode("pos");

                    if (target != null && pos != null)
                    {
                        // The vector from the pivot to the start position, turned 90 degrees about
                        // Y and flattened below, becomes the horizontal pitch axis. It has zero
                        // length when the camera sits straight above or below the pivot.
                        Vector3d cameraRelativePos = new Vector3d(
                            m_StartCameraPos.x - m_RotationPoint.x,
                            m_StartCameraPos.y - m_RotationPoint.y,
                            m_StartCameraPos.z - m_RotationPoint.z);

                        Vector3d cameraOrigin = new Vector3d(
                            m_StartCameraPos.x - m_RotationPoint.x,
                            m_StartCameraPos.y - m_RotationPoint.y,
                            m_StartCameraPos.z - m_RotationPoint.z);

                        // Yaw is always about the axis (0,1,0), so navigation assumes Y is up;
                        // enabling camera lock sets the up vector to match.
                        Vector3d rotationAxis = new Vector3d(0.0, 1.0, 0.0);
                        // Five pixels of drag make one degree. A drag of 50 pixels to the right
                        // gives -10 degrees.
                        double xMoveDelta = -((double)e.Location.X - m_OldMousePosition.X) / 5.0;
                        double yMoveDelta = -((double)e.Location.Y - m_OldMousePosition.Y) / 5.0;

                        Vector3d camPos = new Vector3d(m_StartCameraPos.x - m_RotationPoint.x, m_StartCameraPos.y - m_RotationPoint.y, m_StartCameraPos.z - m_RotationPoint.z);
                        Vector3d camTarget = new Vector3d(m_StartCameraTarget.x - m_RotationPoint.x, m_StartCameraTarget.y - m_RotationPoint.y, m_StartCameraTarget.z - m_RotationPoint.z);


                        // Position and target are turned by the same amounts around the pivot, so
                        // the view direction turns with the orbit.
                        camPos.Rotate(RhinoMath.ToRadians(xMoveDelta), rotationAxis);
                        camTarget.Rotate(RhinoMath.ToRadians(xMoveDelta), rotationAxis);

                        cameraRelativePos.Rotate(RhinoMath.ToRadians(90.0), rotationAxis);
                        cameraRelativePos.Y = 0;

                        // Pitch is applied after yaw, about the horizontal axis taken from the
                        // start position, not the yawed one.
                        camPos.Rotate(RhinoMath.ToRadians(yMoveDelta), cameraRelativePos);
                        camTarget.Rotate(RhinoMath.ToRadians(yMoveDelta), cameraRelativePos);

                        pos.m_NodeValueFloat4.x = (float)(m_RotationPoint.x + camPos.X);
                        pos.m_NodeValueFloat4.y = (float)(m_RotationPoint.y + camPos.Y);
                        pos.m_NodeValueFloat4.z = (float)(m_RotationPoint.z + camPos.Z);

                        pos.SetOctaneApiNodeValue();
                        pos.SetTreeItemText();

                        target.m_NodeValueFloat4.x = (float)(m_RotationPoint.x + camTarget.X);
                        target.m_NodeValueFloat4.y = (float)(m_RotationPoint.y + camTarget.Y);
                        target.m_NodeValueFloat4.z = (float)(m_RotationPoint.z + camTarget.Z);

                        target.SetOctaneApiNodeValue();
                        target.SetTreeItemText();

                        RenderManager.UpdateChangeManager(false);
                    }
                }
                if (m_MousePanning)
                {
                    Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");

                    Node target = camera.GetChildNode("target");
                    Node pos = camera.GetChildNode("pos");

                    if (target != null && pos != null)
                    {
                        // The target-to-position vector turned -90 degrees about Y gives the
                        // sideways pan direction. Its length is the camera-target distance, so
                        // panning scales with that distance.
                        Vector3d viewVector = new Vector3d(
                            m_StartCameraPos.x - m_StartCameraTarget.x,
                            m_StartCameraPos.y - m_StartCameraTarget.y,
                            m_StartCameraPos.z - m_StartCameraTarget.z);

                        Vector3d upVector = new Vector3d(0.0, 1.0, 0.0);

                        viewVector.Rotate(RhinoMath.ToRadians(-90.0), upVector);

                        //Note:  We need to scale the displacements based on the cameraOrigin-target distance.

                        double scaleFactorDistance = viewVector.Length;

                        // A horizontal drag of 100 pixels moves the camera sideways by 0.2 times
                        // that distance.
                        viewVector *= (e.Location.X - m_OldMousePosition.X) * moveFactor;

                        target.m_NodeValueFloat4.x = m_StartCameraTarget.x + (float)viewVector.X;
                        target.m_NodeValueFloat4.y = m_StartCameraTarget.y + (float)viewVector.Y;
                        target.m_NodeValueFloat4.z = m_StartCameraTarget.z + (float)viewVector.Z;

                        pos.m_NodeValueFloat4.x = m_StartCameraPos.x + (float)viewVector.X;
                        pos.m_NodeValueFloat4.y = m_StartCameraPos.y + (float)viewVector.Y;
                        pos.m_NodeValueFloat4.z = m_StartCameraPos.z + (float)viewVector.Z;

                        Vector3d vertVect = upVector;

                        // The vertical pan runs along the world Y axis at the same rate (0.002
                        // times the distance per pixel), whatever the camera pitch is.
                        vertVect *= (e.Location.Y - m_OldMousePosition.Y) * rotateFactor * scaleFactorDistance;

                        target.m_NodeValueFloat4.x += (float)vertVect.X;
                        target.m_NodeValueFloat4.y += (float)vertVect.Y;
                        target.m_NodeValueFloat4.z += (float)vertVect.Z;


                        pos.m_NodeValueFloat4.x += (float)vertVect.X;
                        pos.m_NodeValueFloat4.y += (float)vertVect.Y;
                        pos.m_NodeValueFloat4.z += (float)vertVect.Z;

                        target.SetOctaneApiNodeValue();
                        pos.SetOctaneApiNodeValue();

                        target.SetTreeItemText();
                        pos.SetTreeItemText();

                        RenderManager.UpdateChangeManager(false);
                    }
                }

                if (m_MouseScaling)
                {
                    Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");

                    Node target = camera.GetChildNode("target");
                    Node pos = camera.GetChildNode("pos");
                    Node up = camera.GetChildNode("up");

                    if (target != null && pos != null)
                    {
                        Vector3d vect = new Vector3d(
                            m_StartCameraPos.x - m_StartCameraTarget.x,
                            m_StartCameraPos.y - m_StartCameraTarget.y,
                            m_StartCameraPos.z - m_StartCameraTarget.z);

                        // Each pixel of vertical drag shifts position and target by 2 % of the
                        // target-to-position vector.
                        vect *= (e.Location.Y - m_OldMousePosition.Y) * scaleFactor;

                        target.m_NodeValueFloat4.x = m_StartCameraTarget.x + (float)vect.X;
                        target.m_NodeValueFloat4.y = m_StartCameraTarget.y + (float)vect.Y;
                        target.m_NodeValueFloat4.z = m_StartCameraTarget.z + (float)vect.Z;

                        pos.m_NodeValueFloat4.x = m_StartCameraPos.x + (float)vect.X;
                        pos.m_NodeValueFloat4.y = m_StartCameraPos.y + (float)vect.Y;
                        pos.m_NodeValueFloat4.z = m_StartCameraPos.z + (float)vect.Z;

                        target.SetOctaneApiNodeValue();
                        pos.SetOctaneApiNodeValue();

                        target.SetTreeItemText();
                        pos.SetTreeItemText();

                        RenderManager.UpdateChangeManager(false);
                    }
                }

            }
            catch (Exception exc)
            {
                UiManager.DisplayException("pictureBox1_MouseMove", exc);
            }

        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Every release ends the drag state, including the moved flag, which MouseClick reads
            // before this runs.
            m_MouseRotating = false;
            m_MousePanning = false;
            m_MouseScaling = false;
            m_MouseMoved = false;

            if (UiManager.IsInRenderRegionMode())
            {
                // A region is applied only when both corners are set. A click with no drag clears
                // the region instead.
                if (m_RenderRegionStartX != -1 &&
                    m_RenderRegionStartY != -1 &&
                    m_RenderRegionEndX != -1 &&
                    m_RenderRegionEndY != -1)
                {
                    OctaneWrapper.SetRenderRegion(true,
                        m_RenderRegionStartX,
                        m_RenderRegionStartY,
                        m_RenderRegionEndX,
                        m_RenderRegionEndY);
                }
                else
                {
                    OctaneWrapper.SetRenderRegion(false, 0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Locking the camera resets up to (0,1,0), which the mouse rotation and panning math
        /// assumes. Unlocking hands the camera back to the monitor.
        /// </summary>
        private void cameraLockCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            RenderManager.GetCurrentRenderTargetNode().m_IsCameraLocked = cameraLockCheckBox.Checked;
            if (cameraLockCheckBox.Checked)
            {
                Node camera = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
                Node up = camera.GetChildNode("up");
                if (up != null)
                {
                    up.m_NodeValueFloat4 = new Float4(0f, 1f, 0f, 0f);
                    up.SetOctaneApiNodeValue();
                    up.SetTreeItemText();
                    RenderManager.UpdateChangeManager(false);
                }
            }
            else
            {
                RenderManager.UpdateCameraMonitor();
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }


        private void pickMaterialCheckBox_Click(object sender, System.EventArgs e)
        {
            // Focus, material, white-balance and region picking are exclusive; checking one clears
            // the others.
            if (pickMaterialCheckBox.Checked == true)
            {
                AutofocusCheckBox.Checked = false;
                pickWhiteBalanceCheckBox.Checked = false;
                pickRenderRegionCheckBox.Checked = false;
            }


            // The cursor follows the one mode left checked, tested in a fixed order, and falls
            // back to the arrow when none is checked.
            if (pickMaterialCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_MAT));
            }
            else if (AutofocusCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_AF));
            }

            else if (pickWhiteBalanceCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_WB));
            }
            else if (pickRenderRegionCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_RR));
            }
            else
            {
                panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

        private void AutofocusCheckBox_Click(object sender, EventArgs e)
        {
            if (AutofocusCheckBox.Checked == true)
            {
                pickMaterialCheckBox.Checked = false;
                pickWhiteBalanceCheckBox.Checked = false;
                pickRenderRegionCheckBox.Checked = false;
            }

            if (pickMaterialCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_MAT));
            }
            else if (AutofocusCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_AF));
            }

            else if (pickWhiteBalanceCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_WB));
            }
            else if (pickRenderRegionCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_RR));
            }
            else
            {
                panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            }

         }

        private void pickWhiteBalanceCheckBox_Click(object sender, EventArgs e)
        {
            if (pickWhiteBalanceCheckBox.Checked == true)
            {
                pickMaterialCheckBox.Checked = false;
                AutofocusCheckBox.Checked = false;
                pickRenderRegionCheckBox.Checked = false;
            }

            if (pickMaterialCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_MAT));
            }
            else if (AutofocusCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_AF));
            }

            else if (pickWhiteBalanceCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_WB));
            }
            else if (pickRenderRegionCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_RR));
            }
            else
            {
                panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

        private void pickRenderRegionCheckBox_Click(object sender, EventArgs e)
        {
            if (pickRenderRegionCheckBox.Checked == true)
            {
                pickMaterialCheckBox.Checked = false;
                AutofocusCheckBox.Checked = false;
                pickWhiteBalanceCheckBox.Checked = false;
                // Region picking also clears camera lock, because both use mouse drags on the
                // picture.
                cameraLockCheckBox.Checked = false;
            }

            // Any toggle, on or off, drops the current region both locally and in the renderer.
            m_RenderRegionStartX = -1;
            m_RenderRegionStartY = -1;
            m_RenderRegionEndX = -1;
            m_RenderRegionEndY = -1;
            OctaneWrapper.SetRenderRegion(false, 0, 0, 0, 0);


            if (pickMaterialCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_MAT));
            }
            else if (AutofocusCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_AF));
            }

            else if (pickWhiteBalanceCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_WB));
            }
            else if (pickRenderRegionCheckBox.Checked)
            {
                panel1.Cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(OctaneRenderForRhino.Properties.Resources.PICK_RR));
            }
            else
            {
                panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

        private void ViewportPauseButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                RenderManager.MenuCommand_PauseRendering();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in MenuCommand_PauseRendering : " + exc.ToString());
            }

        }
        private void ViewportRefreshButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                RenderManager.MenuCommand_Refresh();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in MenuCommand_Refresh : " + exc.ToString());
            }
        }

        private void ViewportPlayButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                RenderManager.MenuCommand_ContinueRendering();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in MenuCommand_ContinueRendering : " + exc.ToString());
            }
        }
        private void cameraLockCheckBox_Click(object sender, EventArgs e)
        {
            // While change-lock mode is reported, turning this button on or off also switches
            // region picking off.
            if (UiManager.IsInChangeLockMode())
            {
                pickRenderRegionCheckBox.Checked = false;
                RenderManager.UpdateChangeManager(false);
            }
        }

        private void buttonSaveImage_Click_1(object sender, EventArgs e)
        {
            try
            {
                RenderManager.MenuCommand_SaveRender();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in MenuCommand_SaveRender : " + exc.ToString());
            }
        }

        public Rhino.Display.RhinoView m_LockedRhinoView = null;

        private void lockViewCheckBox_Click(object sender, EventArgs e)
        {
            UiManager.GetConfiguration().m_ConfigurationData.LockView = lockViewCheckBox.Checked;
            if (lockViewCheckBox.Checked)
            {
                // The view active at check time is the one kept; switching Rhino views afterwards
                // does not change it.
                m_LockedRhinoView = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView;
            }
            else
            {
                m_LockedRhinoView = null;
            }
        }


        private void clayStripMenuItem_Click(object sender, EventArgs e)
        {
            claySplitButton.Image = OctaneRenderForRhino.Properties.Resources.CLAY_GREY_window;
            // Clay mode values: 0 normal, 1 grey clay, 2 coloured clay; each split-button image
            // matches its menu item.
            OctaneWrapper.SetClayMode(1);
        }

        private void clayNormalStripMenuItem_Click(object sender, EventArgs e)
        {
            claySplitButton.Image = OctaneRenderForRhino.Properties.Resources.CLAY_OFF_window;
            OctaneWrapper.SetClayMode(0);
        }

        private void clayColoredToolStripMenuItem_Click(object sender, EventArgs e)
        {
            claySplitButton.Image = OctaneRenderForRhino.Properties.Resources.CLAY_COLOUR_window;
            OctaneWrapper.SetClayMode(2);
        }

        private void animationButton_Click(object sender, EventArgs e)
        {
            AnimationForm form = new AnimationForm();
            // An empty camera track shows a message instead of the dialog. The form is disposed
            // either way.
            if (AnimationForm.m_CameraEyePositions.Count == 0)
            {
                MessageBox.Show("No camera track found.  Make sure an animation is setup with Capture Method set the RenderFull.");
            }
            else
            {
                form.ShowDialog();
            }
            form.Dispose();
        }

        public static void DrawRenderRegion(Bitmap bitmap)
        {
            if (UiManager.IsInRenderRegionMode())
            {
                ViewportForm form = UiManager.GetViewportForm();
                if (form != null &&
                    m_RenderRegionStartX != -1 &&
                    m_RenderRegionStartY != -1 &&
                    m_RenderRegionEndX != -1 &&
                    m_RenderRegionEndY != -1)
                {
                    // The corners are ordered so dragging up or left still gives a positive width
                    // and height.
                    int startX = Math.Min(m_RenderRegionStartX, m_RenderRegionEndX);
                    int endX = Math.Max(m_RenderRegionStartX, m_RenderRegionEndX);

                    int startY = Math.Min(m_RenderRegionStartY, m_RenderRegionEndY);
                    int endY = Math.Max(m_RenderRegionStartY, m_RenderRegionEndY);

                    // This is the inverse of the mouse scaling: render pixels go back to display
                    // pixels. At 75 %, 401 becomes 300 because integer division drops the
                    // remainder.
                    switch (UiManager.GetViewportForm().zoomComboBox.SelectedIndex)
                    {
                        case 1:
                            startX = startX * 3 / 4;
                            endX = endX * 3 / 4;
                            startY = startY * 3 / 4;
                            endY = endY * 3 / 4;
                            break;
                        case 2:
                            startX = startX / 2;
                            endX = endX / 2;
                            startY = startY / 2;
                            endY = endY / 2;
                            break;
                        case 3:
                            startX = startX / 4;
                            endX = endX / 4;
                            startY = startY / 4;
                            endY = endY / 4;
                            break;
                    }

                    Graphics graphics = Graphics.FromImage(bitmap);
                    Pen pen = new Pen(Color.FromArgb(255, 255, 0, 0), 2);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    graphics.DrawRectangle(pen, startX, startY, endX - startX, endY - startY);
                    pen.Dispose();
                    graphics.Dispose();

                }
            }
        }

        /// <summary>
        /// Passes from this index on ("Geometric normals" and later) are information passes and are
        /// sent with a different numbering.
        /// </summary>
        internal static int FIRST_INFO_RENDER_PASS = 11;

        internal static string[] RenderPasses = 
        {
            "Beauty",
            "Environment",
            "Emitters",
            "Diffuse direct",
            "Diffuse indirect",
            "Reflection direct",
            "Reflection indirect",
            "Refraction",
            "Transmission",
            "Subsurface scattering",
            "Post processing",
            "Geometric normals",
            "Shading normals",
            "Position",
            "Z-depth",
            "Material id",
            "Texture coordinates",
            "Tangents",
            "Wireframe",
            "Vertex normals",
            "Object id",
            "Ambient occlusion",
            "Motion vector"
        };

        /// <summary>
        /// Returns 0 when the combo box does not exist, and -1 when the selected name is not in
        /// RenderPasses.
        /// </summary>
        public int GetCurrentRenderPass()
        {
            if (renderPassComboBox == null)
            {
                return 0;
            }

            string selectedRenderPass = renderPassComboBox.SelectedItem.ToString();
            int renderPass = -1;
            // Names in RenderPasses are unique, so at most one index matches.
            for (int i = 0; i < RenderPasses.Length; i++)
            {
                if (RenderPasses[i] == selectedRenderPass)
                {
                    renderPass = i;
                }
            }

            // Information passes are numbered from 100000: "Geometric normals" (11) becomes
            // 100000, and "Z-depth" (14) becomes 100003.
            if (renderPass != -1 && renderPass >= FIRST_INFO_RENDER_PASS)
            {
                renderPass = 100000 + renderPass - FIRST_INFO_RENDER_PASS;
            }

            return renderPass;
        }

        public void SetupRenderPassCombobox()
        {
            // SelectedItem must not be null here, so the constructor selects an item before the
            // first call.
            string selectedRenderPass = renderPassComboBox.SelectedItem.ToString();
            renderPassComboBox.Items.Clear();
            // Beauty is always the first entry and the fallback selection.
            renderPassComboBox.Items.Add(RenderPasses[0]);

            Node targetNode = RenderManager.GetCurrentRenderTargetNode();
            if (targetNode != null)
            {
                Node renderpasses = targetNode.GetChildNode("renderPasses");
                if (renderpasses != null)
                {
                    Node node = renderpasses.m_FirstChild;

                    while (node != null)
                    {
                        // Only bool pins that are switched on (x != 0) are listed. Their full pin
                        // names must match RenderPasses exactly, or GetCurrentRenderPass returns
                        // -1.
                        if (node.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_BOOL && node.m_NodeValueInt3.x != 0)
                        {
                            renderPassComboBox.Items.Add(node.m_PinInfo.mFullPinName);
                        }
                        node = node.m_NextSibling;
                    }
                }
            }

            // The previous selection is kept if it is still enabled; otherwise Beauty is selected
            // again.
            if (renderPassComboBox.Items.Contains(selectedRenderPass))
            {
                renderPassComboBox.SelectedItem = selectedRenderPass;
            }
            else
            {
                renderPassComboBox.SelectedIndex = 0;
            }
        }

        public void ActivateCurrentRenderPass()
        {
            int renderPass = GetCurrentRenderPass();

            // -1 means the selected name is unknown, so the renderer's current pass is left
            // unchanged.
            if (renderPass != -1)
            {
                OctaneWrapper.SetAsyncTonemapRenderPass(renderPass);
            }
        }

        void renderPassComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateCurrentRenderPass();
        }

        private void buttonSavePasses_Click(object sender, EventArgs e)
        {
            try
            {
                RenderManager.MenuCommand_SaveRenderPasses();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Exception in buttonSavePasses_Click : " + exc.ToString());
            }
        }

        class CustomProfessionalColorTable : ProfessionalColorTable
        {
            public override Color ToolStripGradientBegin
            {
                get
                {
                    return SystemColors.Control;
                }
            }
            public override Color ToolStripGradientMiddle
            {
                get
                {
                    return SystemColors.Control;
                }
            }
            public override Color ToolStripGradientEnd
            {
                get
                {
                    return SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// A ToolStrip that, with ClickThrough set, lets one click both activate the window and
        /// press an item.
        /// </summary>
        public class ToolStripEx : ToolStrip
        {
            private bool clickThrough = false;
            public bool ClickThrough
            {
                get { return clickThrough; }
                set { clickThrough = value; }
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                base.WndProc(ref m);

                if (clickThrough)
                {
                    // The base handler answers MA_ACTIVATEANDEAT when the window is inactive,
                    // which swallows the click. Replacing it with MA_ACTIVATE lets the click reach
                    // the item.
                    if (m.Msg == NativeConstants.WM_MOUSEACTIVATE
                        && m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT)
                    {
                        m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
                    }
                }
            }
        }

        internal sealed class NativeConstants
        {
            private NativeConstants() { }

            internal const UInt32 WM_MOUSEACTIVATE = 0x0021;
            internal const UInt32 MA_ACTIVATE = 1;
            internal const UInt32 MA_ACTIVATEANDEAT = 2;
            internal const UInt32 MA_NOACTIVATE = 3;
            internal const UInt32 MA_NOACTIVATEANDEAT = 4;
        }

        private class MyRenderer : ToolStripProfessionalRenderer
        {
            public MyRenderer()
                : base(new ViewportForm.CustomProfessionalColorTable())
            {

            }

            /// <summary>
            /// Checked toggle buttons are filled dark grey; every other button keeps the default
            /// look.
            /// </summary>
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                ToolStripButton button = e.Item as ToolStripButton;
                if (button != null && button.CheckOnClick && button.Checked)
                {
                    var r = new Rectangle(Point.Empty, e.Item.Size);
                    e.Graphics.FillRectangle(System.Drawing.Brushes.DarkGray, r);
                }
                else
                {
                    base.OnRenderButtonBackground(e);
                }
            }

            /// <summary>
            /// Left empty so the strip is drawn without a border line.
            /// </summary>
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
            }
        }
    }
}
