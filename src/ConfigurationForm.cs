/*
 * Loads the shared configuration object returned by UiManager.GetConfiguration into a settings
 * panel and writes the edited values back into that same object. The constructor copies each
 * stored setting into its control and attaches tooltips. SaveButtonClicked is public and tied to
 * no control event in this class, so the host calls it. It parses the controls, persists the
 * settings, then refreshes the setup tree icons and the view tree. The two folder buttons hold
 * their paths in their captions, and SaveButtonClicked reads those captions back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI;
using Rhino.Display;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public partial class ConfigurationForm : UserControl
    {
        /// <summary>
        /// Builds the controls, then fills them from the current configuration, so the panel always
        /// opens showing the stored values rather than designer defaults.
        /// </summary>
        public ConfigurationForm()
        {
            // Must run before anything else here, because every control field is null until the
            // designer code creates it.
            InitializeComponent();
            
            Configuration config = UiManager.GetConfiguration();
            
            refreshRateTextBox.Text = config.m_ConfigurationData.RefreshRate.ToString();
            progressiveSaveCheckBox.Checked = config.m_ConfigurationData.ProgressiveSaveEnabled;
            // The button caption is the only place the chosen path lives in the form;
            // SaveButtonClicked copies it straight back into ProgressiveSaveOutputFolder.
            progressiveSaveFolderButton.Text = config.m_ConfigurationData.ProgressiveSaveOutputFolder.ToString();
            progressiveSaveSamplesTextBox.Text = config.m_ConfigurationData.ProgressiveSaveInterval.ToString();
            // FileSaveFormat is used as an index into the four designer entries, so it must be 0
            // to 3 or the Items lookup throws. Setting Text to an entry's own string selects that
            // entry, so SelectedIndex read in SaveButtonClicked gives the same index back unless
            // the user changes it.
            imageSaveFormatComboBox.Text = imageSaveFormatComboBox.Items[config.m_ConfigurationData.FileSaveFormat].ToString();
            refreshOnViewChangeCheckBox.Checked = config.m_ConfigurationData.RefreshOnViewChange;
            glossyDiffuseThresholdTextBox.Text = config.m_ConfigurationData.GlossyDiffuseThreshold.ToString();
            emissionThresholdTtextBox.Text = config.m_ConfigurationData.EmissionThreshold.ToString();
            specularThresholdTextBox.Text = config.m_ConfigurationData.SpecularThreshold.ToString();
            defaultRoughnessTextBox.Text = config.m_ConfigurationData.DefaultRoughness.ToString();
            maxNumberPolygonsTextBox.Text = config.m_ConfigurationData.MaximumPolygons.ToString();
            displayNodeIconsCheckBox.Checked = config.m_ConfigurationData.DisplayNodeIcons;
            useViewportRendertargetCheckBox.Checked = config.m_ConfigurationData.UseExistingRendertarget;
            setRhinoResolutionFromOctaneCheckBox.Checked = config.m_ConfigurationData.SetRhinoResolutionFromOctane;
            warningIfTexturemapsNotFoundcheckBox.Checked = config.m_ConfigurationData.WarnIfTexturemapsNotFound;
            liveDbTexturemapFolderButton.Text = config.m_ConfigurationData.LiveDbTexturemapFolder.ToString();
            // LiveUpdate indexes the three live update entries in the same way, so it must be 0 to
            // 2.
            liveUpdateComboBox.Text = liveUpdateComboBox.Items[config.m_ConfigurationData.LiveUpdate].ToString();
            appendOctaneToMaterialNameCheckBox.Checked = config.m_ConfigurationData.AppendOctaneToMaterialName;
            
            // The ToolTip is created per panel instance, and the texts below are attached to
            // individual controls only.
            ToolTip toolTip = new ToolTip();
            
            //Force the ToolTip text to be displayed whether or not the form is active.
            toolTip.ShowAlways = true;
            
            //Set up the tooltip text for the controls.
            toolTip.SetToolTip(this.refreshRateTextBox, "The amount of time between refresh checks of the Viewport.  The updated value will be applied the next time the Viewport is opened.");
            toolTip.SetToolTip(this.refreshOnViewChangeCheckBox, "When checked, this causes a scene refresh of the Viewport when you select a new 3D View.");
            toolTip.SetToolTip(this.glossyDiffuseThresholdTextBox, "The minimum material Reflectivity which will result in the converted Octane material being glossy rather than diffuse.");
            toolTip.SetToolTip(this.specularThresholdTextBox, "The minimum material Transparency which will result in the converted Octane material being specular rather than diffuse.");
            toolTip.SetToolTip(this.emissionThresholdTtextBox, "The Emission level required to convert a material to an Octane diffuse emitter.  100 = RGB 256/256/256.");
            toolTip.SetToolTip(this.displayNodeIconsCheckBox, "Displays the Octane node icons on the Settings and Materials trees.");
            toolTip.SetToolTip(this.useViewportRendertargetCheckBox, "If checked, when the Octane Viewport is open, this rendertarget's geometry will be used when rendering in the Rhino render window (instead of re-loading the scene from scratch).  This reduces the time required to render fly-thrus and sun studies.");
            toolTip.SetToolTip(this.setRhinoResolutionFromOctaneCheckBox, "Sets the Rhino resolution to the Octane resolution when you render via the Rhino render window.");
            toolTip.SetToolTip(this.maxNumberPolygonsTextBox, "The maximum number of polygons that can be loaded into the Octane scene.  Larger numbers require more memory to load.");
            toolTip.SetToolTip(this.liveUpdateComboBox, "Sets whether all meshes are Live, not Live, or Live according to the Geometry Live Update checkbox.  Setting to All Meshes Live will allow you to load larger scenes without increasing the Max Number of Polygons.  If the Octane Viewport is open, changing this setting will require an Octane scene Refresh in order for it to be applied to the Viewport.");
            toolTip.SetToolTip(this.appendOctaneToMaterialNameCheckBox, "If ticked, '(Octane)' is appended to the converted material name");
        }
        
        
        /// <summary>
        /// Copies every control back into the shared configuration, persists it, then rebuilds the
        /// trees.
        /// </summary>
        public void SaveButtonClicked()
        {
            Configuration config = UiManager.GetConfiguration();
            // Each numeric field is parsed in its own try block. On empty, non-numeric or
            // overflowing text the stored value is left as it was, and the remaining fields are
            // still saved. For example, "abc" in the refresh rate box keeps the old RefreshRate.
            try
            {
                config.m_ConfigurationData.RefreshRate = Int32.Parse(refreshRateTextBox.Text);
            }
            catch (Exception)
            {
            }
            
            config.m_ConfigurationData.ProgressiveSaveEnabled = progressiveSaveCheckBox.Checked;
            config.m_ConfigurationData.ProgressiveSaveOutputFolder = progressiveSaveFolderButton.Text;
            try
            {
                config.m_ConfigurationData.ProgressiveSaveInterval = Int32.Parse(progressiveSaveSamplesTextBox.Text);
            }
            catch (Exception)
            {
            }
            // SelectedIndex is -1 only when no entry is selected. Because the constructor always
            // selects an entry and the list is drop-down only, it normally stays within the item
            // range.
            config.m_ConfigurationData.FileSaveFormat = imageSaveFormatComboBox.SelectedIndex;
            config.m_ConfigurationData.RefreshOnViewChange = refreshOnViewChangeCheckBox.Checked;
            try
            {
                // The glossy and roughness boxes are disabled in the designer, so the user cannot
                // edit them. They are still parsed here, writing back the text they were loaded
                // with.
                config.m_ConfigurationData.GlossyDiffuseThreshold = Int32.Parse(glossyDiffuseThresholdTextBox.Text);
            }
            catch (Exception)
            {
            }
            try
            {
                config.m_ConfigurationData.EmissionThreshold = Int32.Parse(emissionThresholdTtextBox.Text);
            }
            catch (Exception)
            {
            }
            try
            {
                config.m_ConfigurationData.SpecularThreshold = Int32.Parse(specularThresholdTextBox.Text);
            }
            catch (Exception)
            {
            }
            try
            {
                // Double.Parse and the ToString in the constructor both use the current culture,
                // so a value like 0.5 shown as "0,5" under a comma-decimal culture parses back to
                // the same number.
                config.m_ConfigurationData.DefaultRoughness = Double.Parse(defaultRoughnessTextBox.Text);
            }
            catch (Exception)
            {
            }
            
            config.m_ConfigurationData.DisplayNodeIcons = displayNodeIconsCheckBox.Checked;
            config.m_ConfigurationData.UseExistingRendertarget = useViewportRendertargetCheckBox.Checked;
            config.m_ConfigurationData.SetRhinoResolutionFromOctane = setRhinoResolutionFromOctaneCheckBox.Checked;
            try
            {
                // Parsed as long, so counts above Int32.MaxValue are accepted.
                config.m_ConfigurationData.MaximumPolygons = long.Parse(maxNumberPolygonsTextBox.Text);
            }
            catch (Exception)
            {
            }
            config.m_ConfigurationData.WarnIfTexturemapsNotFound = warningIfTexturemapsNotFoundcheckBox.Checked;
            config.m_ConfigurationData.LiveUpdate = liveUpdateComboBox.SelectedIndex;
            // Takes the path from the button caption, which the folder handler below sets.
            config.m_ConfigurationData.LiveDbTexturemapFolder = liveDbTexturemapFolderButton.Text;
            config.m_ConfigurationData.AppendOctaneToMaterialName = appendOctaneToMaterialNameCheckBox.Checked;
            
            // Both refresh calls come after every field has been copied. Anything they read from
            // the configuration, such as DisplayNodeIcons, therefore sees the new values.
            UiManager.GetSetupForm().SetupTreeIcons();
            // Persists the settings only after the in-memory object is fully updated.
            config.SaveSettings();
            
            ViewManager.RecreateTree();
        }

        /// <summary>
        /// Lets the user pick the progressive save folder, starting the dialog at the currently
        /// stored path.
        /// </summary>
        private void progressiveSaveFolderButton_Click(object sender, EventArgs e)
        {
            Configuration config = UiManager.GetConfiguration();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Select a folder";
            dialog.SelectedPath = config.m_ConfigurationData.ProgressiveSaveOutputFolder;
            
            // Cancelling the dialog leaves both the configuration and the caption unchanged.
            if (dialog.ShowDialog(RhinoApp.MainWindow()) == DialogResult.OK)
            {
                // Writes into the shared configuration at once, so the in-memory value changes
                // even if SaveButtonClicked is never called. The settings are written to storage
                // only by SaveSettings.
                config.m_ConfigurationData.ProgressiveSaveOutputFolder = dialog.SelectedPath;
                progressiveSaveFolderButton.Text = config.m_ConfigurationData.ProgressiveSaveOutputFolder.ToString();
            }
        }

        /// <summary>
        /// Works like the progressive save folder handler, but for LiveDbTexturemapFolder. The
        /// caption is again the value that SaveButtonClicked copies back.
        /// </summary>
        private void liveDbTexturemapFolderButton_Click(object sender, EventArgs e)
        {
            Configuration config = UiManager.GetConfiguration();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Select the folder to store LiveDb texture files";
            dialog.SelectedPath = config.m_ConfigurationData.LiveDbTexturemapFolder;

            if (dialog.ShowDialog(RhinoApp.MainWindow()) == DialogResult.OK)
            {
                config.m_ConfigurationData.LiveDbTexturemapFolder = dialog.SelectedPath;
                liveDbTexturemapFolderButton.Text = config.m_ConfigurationData.LiveDbTexturemapFolder.ToString();
            }
        }
    }
}
