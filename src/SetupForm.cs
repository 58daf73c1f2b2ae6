/*
 * Hosts the plugin's setup panel in Rhino: a tabbed user control for render-target node settings,
 * proxy geometry on block instances, GPU device selection and activation. The constructor builds
 * the controls, registers this form with UiManager, subscribes to Rhino document, view, command
 * and render-content events, and loads the project's Octane state before filling the settings
 * tree. Most document events only set a dirty flag or queue object ids in two lists. RhinoApp_Idle
 * drains those queues while the viewport is open, refreshes the network status and camera tree
 * items at most once a second, and rebuilds the proxy button when flagged. Proxy edits flow from
 * the Geometry tab's text boxes and track bars through UpdateProxyFromDialog into the selected
 * ProxyInfo, which is saved to scene data on every change.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;
using System.Runtime.InteropServices;
using System.Reflection;
using Application = System.Windows.Forms.Application;
using RichTextBox = System.Windows.Forms.RichTextBox;
using MessageBox = System.Windows.Forms.MessageBox;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Rhino.Render.Fields;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// The fixed GUID here is what PanelId returns through typeof(SetupForm).GUID, so the panel is
    /// identified by the same id in every session.
    /// </summary>
    [System.Runtime.InteropServices.Guid("186B0648-F088-4A52-B77A-93112F7D8A42")]
    public class SetupForm : UserControl
    {
        /// <summary>
        /// Holds components that need disposal, such as the image list and both context menus,
        /// which InitializeComponent creates against it; Dispose releases it together with the
        /// control.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Button SettingsOpenViewportButton;
        public System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage settingsTabPage;
        private System.Windows.Forms.TabPage cudaDevicesTabPage;
        private System.Windows.Forms.TabPage activationTabPage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox1;
        private System.Windows.Forms.Button cudaDevicesResetButton;
        private System.Windows.Forms.Button cudaDevicesApplyButton;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox7;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox6;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox5;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox3;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox4;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox2;
        private System.Windows.Forms.Button deactivateButton;
        private System.Windows.Forms.Button activateButton;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cudaDeviceCheckBox8;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        public System.Windows.Forms.Label activationLabel1;
        /// <summary>
        /// Shown from treeView1MouseUp on a right-click over a tree item rather than attached to
        /// the tree, so it only opens when an item is under the pointer;
        /// contextMenuStripSettings_Opening refreshes its items each time it opens.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSettings;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripMaterials;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem saveAsDeafultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadFromDeafultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconvertFromRevitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem saveAsDeafultToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem loadFromDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem liveDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAllSceneMaterialsToDefaultsToolStripMenuItem;
        private System.Windows.Forms.Label statusLabel;
        public System.Windows.Forms.Button ConfigurationButton;
        private System.Windows.Forms.ToolStripMenuItem deleteRendertargetFromViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveRendertargetToViewToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportRendertargetSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importRendertargetSettingsToolStripMenuItem;
        private System.Windows.Forms.Button cudaErrorsButton;
        public System.Windows.Forms.CheckBox resolutionLockCheckBox;
        private System.Windows.Forms.Button cancelButton;
        public System.Windows.Forms.ComboBox renderPriorityComboBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label cudaDeviceLabel8;
        private System.Windows.Forms.Label cudaDeviceLabel7;
        private System.Windows.Forms.Label cudaDeviceLabel6;
        private System.Windows.Forms.Label cudaDeviceLabel5;
        private System.Windows.Forms.Label cudaDeviceLabel4;
        private System.Windows.Forms.Label cudaDeviceLabel3;
        private System.Windows.Forms.Label cudaDeviceLabel2;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox8;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox7;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox6;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox5;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox3;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox4;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox2;
        private System.Windows.Forms.CheckBox cudaPriorityCheckBox1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label cudaDeviceLabel1;
        private System.Windows.Forms.ToolStripMenuItem viewNodeGraphToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsFavoriteToolStripMenuItem;
        public System.Windows.Forms.Label activationStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem loadBackgroundImageToolStripMenuItem;
        private System.Windows.Forms.Label releaseNumberLabel;
        /// <summary>
        /// Tree icons at positions 0 to 30; SetupTreeIcons attaches or detaches this list, and
        /// index 0 is the icon a node falls back to when comboBoxNodeType_SelectedIndexChanged
        /// deletes it.
        /// </summary>
        public System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label label14;
        public System.Windows.Forms.CheckBox liveUpdateCheckBox;
        public System.Windows.Forms.Label liveUpdateLabel;
        public System.Windows.Forms.TextBox objFileTextBox;
        public System.Windows.Forms.TabPage geometryTabPage;
        public System.Windows.Forms.CheckBox scaleAllAxisCheckBox;
        public System.Windows.Forms.Label scaleAllAxisLabel;
        public System.Windows.Forms.TextBox csvFileTextBox;
        public System.Windows.Forms.Button csvDeleteButton;
        public System.Windows.Forms.Button csvSelectFileButton;
        public System.Windows.Forms.Label csvFileLabel;
        /// <summary>
        /// The rotation bars run 0 to 360 and the scale bars 0 to 1000, as set in
        /// InitializeComponent; UpdateProxyFromDialog clamps typed values to each bar's own range,
        /// and the constructor stores each bar's partner text box in its Tag.
        /// </summary>
        public System.Windows.Forms.TrackBar zRotationTrackBar;
        public System.Windows.Forms.TrackBar yRotationTrackBar;
        public System.Windows.Forms.TrackBar xRotationTrackBar;
        public System.Windows.Forms.TrackBar zScaleTrackBar;
        public System.Windows.Forms.TrackBar yScaleTrackBar;
        public System.Windows.Forms.TrackBar xScaleTrackBar;
        public System.Windows.Forms.TextBox zRotationTextBox;
        public System.Windows.Forms.Label zRotationLabel;
        public System.Windows.Forms.TextBox yRotationTextBox;
        public System.Windows.Forms.Label yRotationLabel;
        public System.Windows.Forms.TextBox zScaleTextBox;
        public System.Windows.Forms.Label zScaleLabel;
        public System.Windows.Forms.TextBox yScaleTextBox;
        public System.Windows.Forms.Label yScaleLabel;
        public System.Windows.Forms.TextBox xScaleTextBox;
        public System.Windows.Forms.Label xScaleLabel;
        public System.Windows.Forms.TextBox xRotationTextBox;
        public System.Windows.Forms.Label xRotationLabel;
        public System.Windows.Forms.Button objDeleteButton;
        public System.Windows.Forms.Button objSelectFileButton;
        private System.Windows.Forms.ToolStripMenuItem loadEnvironmentFromRhinoToolStripMenuItem;
        public System.Windows.Forms.Label objFilenameLabel;
        public System.Windows.Forms.Button createEmitterButton;
        private System.Windows.Forms.ToolStripMenuItem reloadAllTexturemapsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reloadAllTexturemapsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportSceneToOCSToolStripMenuItem;
        public System.Windows.Forms.CheckBox proxyHideCheckBox;
        public System.Windows.Forms.Label proxyHideLabel;
        private System.Windows.Forms.ToolStripMenuItem exportSceneToORBXToolStripMenuItem;
        private System.Windows.Forms.Button networkRenderingButton;
        private System.Windows.Forms.Label networkRenderStatusLabel;
        public System.Windows.Forms.Label objScaleLabel;
        public System.Windows.Forms.ComboBox objScaleComboBox;
        /// <summary>
        /// Its Checked state is the on/off switch for keeping the Octane environment texture in
        /// step with Rhino's environment; toolStripMenuItem1_Click flips it, and
        /// RenderContent_ContentChanged and SyncEnvironmentToRhino read it.
        /// </summary>
        public System.Windows.Forms.ToolStripMenuItem syncEnvironmentStripMenuItem;
        /// <summary>
        /// Each tree item's Tag holds the Node it shows; handlers in this form cast Tag back to
        /// Node to build edit controls or to find the item a menu command acts on.
        /// </summary>
        public BufferedTreeView settingsTreeView;
        public System.Windows.Forms.Button objReplicateButton;
        public System.Windows.Forms.Button objSelectORBXButton;
        private System.Windows.Forms.ToolStripMenuItem exportBongoAnimationToOCSORBXToolStripMenuItem;

        /// <summary>
        /// Slot i in each of these three lists is the row for device i: PopulateCudaDevices fills
        /// rows 0 to count−1 and hides the rest, so the lists must keep the 1-to-8 order the
        /// constructor builds.
        /// </summary>
        public List<CheckBox> m_CudaCheckBoxes;
        public List<CheckBox> m_CudaPriorityCheckBoxes;
        public List<Label> m_CudaDeviceLabels;
        /// <summary>
        /// Gate for every tab but Activation; SetActivationStatus sets it, and the tab-change and
        /// LocationChanged handlers read it.
        /// </summary>
        bool m_AccountActivated;
        /// <summary>
        /// When true, liveUpdateCheckBox_CheckedChanged does nothing; it is public so callers can
        /// set the box's state without running the live-geometry logic or showing the refresh
        /// message.
        /// </summary>
        public bool m_IgnoreLiveUpdateCheckboxChange;
        public bool m_IgnoreTreeSelectionEvents;
        /// <summary>
        /// Raised by selection, layer, material and object events; RhinoApp_Idle consumes it by
        /// rebuilding the proxy button once, so a burst of events costs a single rebuild.
        /// </summary>
        bool m_SceneMaterialsDirty;
        /// <summary>
        /// When true, TextBox_TextChanged returns at once, so code can fill the six scale and
        /// rotation boxes from a ProxyInfo without writing those values straight back into it.
        /// </summary>
        public bool m_IgnoreProxyTextChangedEvent;
        /// <summary>
        /// Same role for objScaleComboBox: while true, comboBox1_SelectedIndexChanged neither
        /// changes the proxy's unit nor asks for a refresh.
        /// </summary>
        public bool m_IgnoreObjScaleChangedEvent;
        /// <summary>
        /// The control whose tooltip SetupForm_MouseMove is showing by hand, or null; while it is
        /// set no other disabled control's tip is shown.
        /// </summary>
        Control m_CurrentToolTipControl;
        /// <summary>
        /// Request flag for RhinoApp_Idle to redraw the camera child items' text; the idle handler
        /// clears it after the redraw.
        /// </summary>
        public bool m_UpdateCameraTree;
        /// <summary>
        /// Carries a plain-material copy of the content being replaced from
        /// RenderContent_ContentReplacing to RenderContent_ContentReplaced, or null when nothing is
        /// to be carried over.
        /// </summary>
        Material m_ReplacingMaterial;

        /// <summary>
        /// Name of the last active viewport seen by the view events; a change of name is what
        /// triggers HostManager.HandleViewChangeEvent.
        /// </summary>
        string m_CurrentViewName = "";
        public static System.Guid PanelId { get { return typeof(SetupForm).GUID; } }
        public bool AccountActivated { get { return m_AccountActivated; } set { m_AccountActivated = value; } }

        /// <summary>
        /// Ids of objects added, deleted, undeleted, replaced or changed while the viewport is
        /// open; an id already present is not added again, and RhinoApp_Idle updates each one and
        /// then empties the list.
        /// </summary>
        List<System.Guid> m_LiveGeomtryUpdateList = new List<Guid>();
        /// <summary>
        /// One ToolTip serves every control; SetupForm_MouseMove also shows it by hand for disabled
        /// controls, which raise no mouse events of their own.
        /// </summary>
        ToolTip m_FormToolTips = new ToolTip();
        /// <summary>
        /// Maps a material id to one object id that uses it; a later link for the same material
        /// overwrites the earlier one, so a material-table change queues only the last object seen
        /// for that material.
        /// </summary>
        Dictionary<System.Guid, System.Guid> m_MaterialGeometryDictionary = new Dictionary<System.Guid, System.Guid>();
        /// <summary>
        /// Object ids whose material changed; RhinoApp_Idle updates them after the geometry list,
        /// first dropping ids the geometry pass already updated.
        /// </summary>
        List<System.Guid> m_LiveMaterialUpdateList = new List<System.Guid>();
        /// <summary>
        /// Time of the last network-status refresh; RhinoApp_Idle compares it with the clock to
        /// refresh at most once per second.
        /// </summary>
        DateTime m_LastNetRenderStatusUpdate = DateTime.Now;
        /// <summary>
        /// Builds the controls first, since every later step uses them, then registers this
        /// instance with UiManager before any call that goes through UiManager.GetSetupForm(). The
        /// Rhino and render-content events subscribed here are static, so the handlers respond to
        /// events from any document.
        /// </summary>
        public SetupForm()
        {
            InitializeComponent();

            // Reads the file version of the plugin assembly, not its assembly version, for the
            // label on the Activation tab.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo info =
               System.Diagnostics.FileVersionInfo.GetVersionInfo(myAssembly.Location);
            String strAssemblyVersion = info.FileVersion;
            this.releaseNumberLabel.Text = "Release Number : " + strAssemblyVersion;

            // Must come before PopulateCudaDevices and FillTreeView below, which reach this form
            // through UiManager.GetSetupForm().
            UiManager.m_SetupForm = this;
            tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);

            m_CudaCheckBoxes = new List<CheckBox>();
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox1);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox2);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox3);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox4);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox5);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox6);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox7);
            m_CudaCheckBoxes.Add(cudaDeviceCheckBox8);

            m_CudaPriorityCheckBoxes = new List<CheckBox>();
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox1);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox2);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox3);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox4);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox5);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox6);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox7);
            m_CudaPriorityCheckBoxes.Add(cudaPriorityCheckBox8);


            m_CudaDeviceLabels = new List<Label>();
            m_CudaDeviceLabels.Add(cudaDeviceLabel1);
            m_CudaDeviceLabels.Add(cudaDeviceLabel2);
            m_CudaDeviceLabels.Add(cudaDeviceLabel3);
            m_CudaDeviceLabels.Add(cudaDeviceLabel4);
            m_CudaDeviceLabels.Add(cudaDeviceLabel5);
            m_CudaDeviceLabels.Add(cudaDeviceLabel6);
            m_CudaDeviceLabels.Add(cudaDeviceLabel7);
            m_CudaDeviceLabels.Add(cudaDeviceLabel8);


            // Hands the tree and the parameter group box to ViewManager before the view-change
            // handling and the tree filling further down.
            ViewManager.SetTreeView(settingsTreeView, groupBoxSettings);
            HostManager.HandleViewChangeEvent();
            SetupTreeIcons();
            // Setting Checked raises resolutionLockCheckBox_CheckedChanged when the stored value
            // is true, because the box starts unchecked.
            resolutionLockCheckBox.Checked = UiManager.GetConfiguration().m_ConfigurationData.ResolutionLocked;

            // Disabled controls raise no mouse events, so the Geometry page's own MouseMove drives
            // their tooltips instead.
            geometryTabPage.MouseMove += SetupForm_MouseMove;

            // ShowAlways lets tips appear even when the panel's window is not the active one.
            m_FormToolTips.ShowAlways = true;

            m_FormToolTips.SetToolTip(settingsTreeView, "Rightclick for options.");
            m_FormToolTips.SetToolTip(resolutionLockCheckBox, "Toggles between setting the render resolution by the Viewport size or by setting the 'resolution' in the 'rendertarget'.");
            m_FormToolTips.SetToolTip(createEmitterButton, "If a rectangular light is selected, click this button to create an emitter mesh, with the Octane materials setup as a diffuse emitter.");
            m_FormToolTips.SetToolTip(proxyHideCheckBox, "Tick this checkbox to NOT load this proxy when the scene is next loaded or refreshed.");
            m_FormToolTips.SetToolTip(objScaleComboBox, "Sets the geometry scale of the OBJ file being loaded.");
            m_FormToolTips.SetToolTip(objReplicateButton, "Replicates these proxy settings to all instances of this instances block definition.");
            m_FormToolTips.SetToolTip(objSelectFileButton, "Loads Obj format geometry to use as a proxy for the selected Revit family instance.  Materials belonging to the Obj file can be edited in the plugin as Octane materials.");
            m_FormToolTips.SetToolTip(objSelectORBXButton, "Loads Orbx format geometry to use as a proxy for the selected Revit family instance.  Materials belonging to the "+
                "Obbx file cannot be edited.  To edit material, edit the Orbx file in Octane Standalone.");

            // Logging is started and any stale log error cleared before the project loads, and the
            // network-status listener is started for RhinoApp_Idle to read from.
            OctaneWrapper.RegisterLogCallback();
            OctaneWrapper.ClearLastLogError();
            OctaneWrapper.StartNetStatusListener();
            HandleCreated += SetupForm_HandleCreated;

            // Most of these handlers only set m_SceneMaterialsDirty or queue object ids for
            // RhinoApp_Idle; the work itself happens on idle.
            RhinoDoc.LightTableEvent += RhinoDoc_LightTableEvent;
            RhinoDoc.NewDocument += RhinoDoc_NewDocument;
            RhinoDoc.CloseDocument += RhinoDoc_CloseDocument;
            RhinoDoc.DeselectAllObjects += RhinoDoc_DeselectAllObjects;
            RhinoDoc.SelectObjects += RhinoDoc_SelectObjects;
            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
            RhinoDoc.LayerTableEvent += RhinoDoc_LayerTableEvent;
            RhinoDoc.MaterialTableEvent += RhinoDoc_MaterialTableEvent;
            RhinoDoc.RenderTextureTableEvent += RhinoDoc_RenderTextureTableEvent;
            RhinoDoc.TextureMappingEvent += RhinoDoc_TextureMappingEvent;
            RhinoDoc.ModifyObjectAttributes += RhinoDoc_ModifyObjectAttributes;
            RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
            RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            RhinoView.Rename += RhinoView_Rename;
            RhinoView.SetActive += RhinoView_SetActive;

            RhinoApp.Idle += RhinoApp_Idle;

            Command.BeginCommand += Command_BeginCommand;
            // The end-of-command handler lives on AnimationForm and pairs with
            // Command_BeginCommand, which starts camera capture.
            Command.EndCommand += AnimationForm.Command_EndCommand;

            // These keep Octane material nodes in step with Rhino's render content: add, change,
            // delete, rename and the two-step replace.
            RenderContent.ContentAdded += RenderContent_ContentAdded;
            RenderContent.ContentChanged += RenderContent_ContentChanged;
            RenderContent.ContentDeleting += RenderContent_ContentDeleting;
            RenderContent.ContentRenamed += RenderContent_ContentRenamed;
            RenderContent.ContentReplaced += RenderContent_ContentReplaced;
            RenderContent.ContentReplacing += RenderContent_ContentReplacing;

            // Each bar's Tag holds its text box so the shared trackBar_Scroll can write the value
            // back without knowing which bar moved.
            xRotationTrackBar.Tag = xRotationTextBox;
            yRotationTrackBar.Tag = yRotationTextBox;
            zRotationTrackBar.Tag = zRotationTextBox;
            xScaleTrackBar.Tag = xScaleTextBox;
            yScaleTrackBar.Tag = yScaleTextBox;
            zScaleTrackBar.Tag = zScaleTextBox;
            scaleAllAxisCheckBox.CheckedChanged += scaleAllAxisCheckBox_CheckedChanged;
            // All six text boxes share TextBox_TextChanged and all six bars share trackBar_Scroll;
            // a bar writes its box, and a box change moves all the bars.
            xScaleTextBox.TextChanged += TextBox_TextChanged;
            yScaleTextBox.TextChanged += TextBox_TextChanged;
            zScaleTextBox.TextChanged += TextBox_TextChanged;
            xRotationTextBox.TextChanged += TextBox_TextChanged;
            yRotationTextBox.TextChanged += TextBox_TextChanged;
            zRotationTextBox.TextChanged += TextBox_TextChanged;
            xScaleTrackBar.Scroll += trackBar_Scroll;
            yScaleTrackBar.Scroll += trackBar_Scroll;
            zScaleTrackBar.Scroll += trackBar_Scroll;
            xRotationTrackBar.Scroll += trackBar_Scroll;
            yRotationTrackBar.Scroll += trackBar_Scroll;
            zRotationTrackBar.Scroll += trackBar_Scroll;

            HostManager.FillFavouritesComboBox(this);
            UiManager.SetActivationStatus();
            // Clears the Octane project and every stored API node reference before reloading, so
            // no handle from an earlier scene survives into this one.
            OctaneWrapper.ResetProject();
            RenderManager.ClearAllOctaneApiNodeReferences();
            // With no default render-target node yet, all Octane information is read from the
            // project file; otherwise only the proxies are reloaded.
            if (ViewManager.m_DefaultRenderTargetNode == null)
            {
                RenderManager.LoadAllOctaneInfoFromProjectFile();
            }
            else
            {
                ProxyManager.LoadAllProxies();
            }

            // Devices are listed first, then the current render target and views are cleared so
            // the tree is filled from whatever target RenderManager returns next.
            UiManager.GetSetupForm().PopulateCudaDevices();
            RenderManager.ClearCurrentRenderTarget();
            ViewManager.ClearAllViews();
            RenderManager.GetCurrentRenderTargetNode().FillTreeView(UiManager.GetSetupForm().settingsTreeView);
            ProxyManager.SetupProxyButton();
            HostManager.PopulateSelectionMaterialsComboBox();

            LocationChanged += SetupForm_VisibleChanged;


            // A resolution pin without an API node (IntPtr.Zero) means the render target's nodes
            // do not exist in Octane yet, so every pin is created.
            if (RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution").m_OctaneApiNode == IntPtr.Zero)
            {
                RenderManager.GetCurrentRenderTargetNode().CreateOctaneApiNodesForAllPins();
            }
        }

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
        /// Generated layout for the four tabs (Settings, Geometry, Devices, Activation), the footer
        /// buttons and both context menus, plus the handler wiring. Device rows 2 to 8 start
        /// disabled; PopulateCudaDevices enables or hides them at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupForm));
            this.SettingsOpenViewportButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.settingsTabPage = new System.Windows.Forms.TabPage();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.geometryTabPage = new System.Windows.Forms.TabPage();
            this.objSelectORBXButton = new System.Windows.Forms.Button();
            this.objReplicateButton = new System.Windows.Forms.Button();
            this.objScaleComboBox = new System.Windows.Forms.ComboBox();
            this.objScaleLabel = new System.Windows.Forms.Label();
            this.proxyHideCheckBox = new System.Windows.Forms.CheckBox();
            this.proxyHideLabel = new System.Windows.Forms.Label();
            this.createEmitterButton = new System.Windows.Forms.Button();
            this.csvFileTextBox = new System.Windows.Forms.TextBox();
            this.csvDeleteButton = new System.Windows.Forms.Button();
            this.csvSelectFileButton = new System.Windows.Forms.Button();
            this.csvFileLabel = new System.Windows.Forms.Label();
            this.zRotationTrackBar = new System.Windows.Forms.TrackBar();
            this.yRotationTrackBar = new System.Windows.Forms.TrackBar();
            this.xRotationTrackBar = new System.Windows.Forms.TrackBar();
            this.zScaleTrackBar = new System.Windows.Forms.TrackBar();
            this.yScaleTrackBar = new System.Windows.Forms.TrackBar();
            this.xScaleTrackBar = new System.Windows.Forms.TrackBar();
            this.zRotationTextBox = new System.Windows.Forms.TextBox();
            this.zRotationLabel = new System.Windows.Forms.Label();
            this.yRotationTextBox = new System.Windows.Forms.TextBox();
            this.yRotationLabel = new System.Windows.Forms.Label();
            this.zScaleTextBox = new System.Windows.Forms.TextBox();
            this.zScaleLabel = new System.Windows.Forms.Label();
            this.yScaleTextBox = new System.Windows.Forms.TextBox();
            this.yScaleLabel = new System.Windows.Forms.Label();
            this.xScaleTextBox = new System.Windows.Forms.TextBox();
            this.xScaleLabel = new System.Windows.Forms.Label();
            this.xRotationTextBox = new System.Windows.Forms.TextBox();
            this.xRotationLabel = new System.Windows.Forms.Label();
            this.scaleAllAxisCheckBox = new System.Windows.Forms.CheckBox();
            this.objFileTextBox = new System.Windows.Forms.TextBox();
            this.objDeleteButton = new System.Windows.Forms.Button();
            this.scaleAllAxisLabel = new System.Windows.Forms.Label();
            this.objSelectFileButton = new System.Windows.Forms.Button();
            this.objFilenameLabel = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.liveUpdateCheckBox = new System.Windows.Forms.CheckBox();
            this.liveUpdateLabel = new System.Windows.Forms.Label();
            this.cudaDevicesTabPage = new System.Windows.Forms.TabPage();
            this.networkRenderStatusLabel = new System.Windows.Forms.Label();
            this.networkRenderingButton = new System.Windows.Forms.Button();
            this.renderPriorityComboBox = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel8 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel7 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel6 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel5 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel4 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel3 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel2 = new System.Windows.Forms.Label();
            this.cudaPriorityCheckBox8 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox7 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox6 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox5 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox3 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox4 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox2 = new System.Windows.Forms.CheckBox();
            this.cudaPriorityCheckBox1 = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.cudaDeviceLabel1 = new System.Windows.Forms.Label();
            this.cudaErrorsButton = new System.Windows.Forms.Button();
            this.cudaDeviceCheckBox8 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox7 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox6 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox5 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox3 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox4 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox2 = new System.Windows.Forms.CheckBox();
            this.cudaDeviceCheckBox1 = new System.Windows.Forms.CheckBox();
            this.cudaDevicesResetButton = new System.Windows.Forms.Button();
            this.cudaDevicesApplyButton = new System.Windows.Forms.Button();
            this.activationTabPage = new System.Windows.Forms.TabPage();
            this.releaseNumberLabel = new System.Windows.Forms.Label();
            this.activationStatusLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.activationLabel1 = new System.Windows.Forms.Label();
            this.deactivateButton = new System.Windows.Forms.Button();
            this.activateButton = new System.Windows.Forms.Button();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStripSettings = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.saveAsDeafultToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.loadFromDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportRendertargetSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importRendertargetSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveRendertargetToViewToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRendertargetFromViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadBackgroundImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadEnvironmentFromRhinoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.syncEnvironmentStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadAllTexturemapsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.viewNodeGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportSceneToOCSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportSceneToORBXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportBongoAnimationToOCSORBXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripMaterials = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.liveDBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconvertFromRevitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsDeafultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadFromDeafultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsFavoriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAllSceneMaterialsToDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadAllTexturemapsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusLabel = new System.Windows.Forms.Label();
            this.ConfigurationButton = new System.Windows.Forms.Button();
            this.resolutionLockCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.settingsTreeView = new BufferedTreeView();
            this.tabControl1.SuspendLayout();
            this.settingsTabPage.SuspendLayout();
            this.geometryTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zRotationTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.yRotationTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xRotationTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zScaleTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.yScaleTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xScaleTrackBar)).BeginInit();
            this.cudaDevicesTabPage.SuspendLayout();
            this.activationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStripSettings.SuspendLayout();
            this.contextMenuStripMaterials.SuspendLayout();
            this.SuspendLayout();
            // 
            // SettingsOpenViewportButton
            // 
            this.SettingsOpenViewportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SettingsOpenViewportButton.Location = new System.Drawing.Point(7, 473);
            this.SettingsOpenViewportButton.Name = "SettingsOpenViewportButton";
            this.SettingsOpenViewportButton.Size = new System.Drawing.Size(85, 23);
            this.SettingsOpenViewportButton.TabIndex = 2;
            this.SettingsOpenViewportButton.Text = "Open Viewport";
            this.SettingsOpenViewportButton.UseVisualStyleBackColor = true;
            this.SettingsOpenViewportButton.Click += new System.EventHandler(this.SettingsOpenViewportButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.settingsTabPage);
            this.tabControl1.Controls.Add(this.geometryTabPage);
            this.tabControl1.Controls.Add(this.cudaDevicesTabPage);
            this.tabControl1.Controls.Add(this.activationTabPage);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(352, 464);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.TabStop = false;
            // 
            // settingsTabPage
            // 
            this.settingsTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.settingsTabPage.Controls.Add(this.groupBoxSettings);
            this.settingsTabPage.Controls.Add(this.settingsTreeView);
            this.settingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.settingsTabPage.Name = "settingsTabPage";
            this.settingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.settingsTabPage.Size = new System.Drawing.Size(344, 438);
            this.settingsTabPage.TabIndex = 1;
            this.settingsTabPage.Text = "Settings";
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSettings.Location = new System.Drawing.Point(6, 323);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(332, 112);
            this.groupBoxSettings.TabIndex = 1;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Node Parameters";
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
            // geometryTabPage
            // 
            this.geometryTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.geometryTabPage.Controls.Add(this.objSelectORBXButton);
            this.geometryTabPage.Controls.Add(this.objReplicateButton);
            this.geometryTabPage.Controls.Add(this.objScaleComboBox);
            this.geometryTabPage.Controls.Add(this.objScaleLabel);
            this.geometryTabPage.Controls.Add(this.proxyHideCheckBox);
            this.geometryTabPage.Controls.Add(this.proxyHideLabel);
            this.geometryTabPage.Controls.Add(this.createEmitterButton);
            this.geometryTabPage.Controls.Add(this.csvFileTextBox);
            this.geometryTabPage.Controls.Add(this.csvDeleteButton);
            this.geometryTabPage.Controls.Add(this.csvSelectFileButton);
            this.geometryTabPage.Controls.Add(this.csvFileLabel);
            this.geometryTabPage.Controls.Add(this.zRotationTrackBar);
            this.geometryTabPage.Controls.Add(this.yRotationTrackBar);
            this.geometryTabPage.Controls.Add(this.xRotationTrackBar);
            this.geometryTabPage.Controls.Add(this.zScaleTrackBar);
            this.geometryTabPage.Controls.Add(this.yScaleTrackBar);
            this.geometryTabPage.Controls.Add(this.xScaleTrackBar);
            this.geometryTabPage.Controls.Add(this.zRotationTextBox);
            this.geometryTabPage.Controls.Add(this.zRotationLabel);
            this.geometryTabPage.Controls.Add(this.yRotationTextBox);
            this.geometryTabPage.Controls.Add(this.yRotationLabel);
            this.geometryTabPage.Controls.Add(this.zScaleTextBox);
            this.geometryTabPage.Controls.Add(this.zScaleLabel);
            this.geometryTabPage.Controls.Add(this.yScaleTextBox);
            this.geometryTabPage.Controls.Add(this.yScaleLabel);
            this.geometryTabPage.Controls.Add(this.xScaleTextBox);
            this.geometryTabPage.Controls.Add(this.xScaleLabel);
            this.geometryTabPage.Controls.Add(this.xRotationTextBox);
            this.geometryTabPage.Controls.Add(this.xRotationLabel);
            this.geometryTabPage.Controls.Add(this.scaleAllAxisCheckBox);
            this.geometryTabPage.Controls.Add(this.objFileTextBox);
            this.geometryTabPage.Controls.Add(this.objDeleteButton);
            this.geometryTabPage.Controls.Add(this.scaleAllAxisLabel);
            this.geometryTabPage.Controls.Add(this.objSelectFileButton);
            this.geometryTabPage.Controls.Add(this.objFilenameLabel);
            this.geometryTabPage.Controls.Add(this.label14);
            this.geometryTabPage.Controls.Add(this.liveUpdateCheckBox);
            this.geometryTabPage.Controls.Add(this.liveUpdateLabel);
            this.geometryTabPage.Location = new System.Drawing.Point(4, 22);
            this.geometryTabPage.Name = "geometryTabPage";
            this.geometryTabPage.Size = new System.Drawing.Size(344, 438);
            this.geometryTabPage.TabIndex = 6;
            this.geometryTabPage.Text = "Geometry";
            // 
            // objSelectORBXButton
            // 
            this.objSelectORBXButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.objSelectORBXButton.Location = new System.Drawing.Point(121, 111);
            this.objSelectORBXButton.Name = "objSelectORBXButton";
            this.objSelectORBXButton.Size = new System.Drawing.Size(79, 23);
            this.objSelectORBXButton.TabIndex = 62;
            this.objSelectORBXButton.Text = "Load ORBX";
            this.objSelectORBXButton.UseVisualStyleBackColor = true;
            this.objSelectORBXButton.Click += new System.EventHandler(this.objSelectORBXButton_Click);
            // 
            // objReplicateButton
            // 
            this.objReplicateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.objReplicateButton.Location = new System.Drawing.Point(266, 111);
            this.objReplicateButton.Name = "objReplicateButton";
            this.objReplicateButton.Size = new System.Drawing.Size(68, 23);
            this.objReplicateButton.TabIndex = 61;
            this.objReplicateButton.Text = "Replicate";
            this.objReplicateButton.UseVisualStyleBackColor = true;
            this.objReplicateButton.Click += new System.EventHandler(this.objReplicateButton_Click);
            // 
            // objScaleComboBox
            // 
            this.objScaleComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.objScaleComboBox.FormattingEnabled = true;
            this.objScaleComboBox.Items.AddRange(new object[] {
            "Millimeters",
            "Centimeters",
            "Decimeters",
            "Meters",
            "Decameters",
            "Hectometers",
            "Kilometers",
            "Inches",
            "Feet",
            "Yards",
            "Furlongs",
            "Miles",
            "Daz Studio Unit",
            "Poser Unit"});
            this.objScaleComboBox.Location = new System.Drawing.Point(192, 148);
            this.objScaleComboBox.Name = "objScaleComboBox";
            this.objScaleComboBox.Size = new System.Drawing.Size(142, 21);
            this.objScaleComboBox.TabIndex = 60;
            this.objScaleComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // objScaleLabel
            // 
            this.objScaleLabel.AutoSize = true;
            this.objScaleLabel.Location = new System.Drawing.Point(131, 151);
            this.objScaleLabel.Name = "objScaleLabel";
            this.objScaleLabel.Size = new System.Drawing.Size(53, 13);
            this.objScaleLabel.TabIndex = 59;
            this.objScaleLabel.Text = "Obj Units:";
            // 
            // proxyHideCheckBox
            // 
            this.proxyHideCheckBox.AutoSize = true;
            this.proxyHideCheckBox.Location = new System.Drawing.Point(59, 91);
            this.proxyHideCheckBox.Name = "proxyHideCheckBox";
            this.proxyHideCheckBox.Size = new System.Drawing.Size(15, 14);
            this.proxyHideCheckBox.TabIndex = 57;
            this.proxyHideCheckBox.UseVisualStyleBackColor = true;
            this.proxyHideCheckBox.CheckedChanged += new System.EventHandler(this.proxyHideCheckBox_CheckedChanged);
            // 
            // proxyHideLabel
            // 
            this.proxyHideLabel.AutoSize = true;
            this.proxyHideLabel.Location = new System.Drawing.Point(21, 92);
            this.proxyHideLabel.Name = "proxyHideLabel";
            this.proxyHideLabel.Size = new System.Drawing.Size(32, 13);
            this.proxyHideLabel.TabIndex = 58;
            this.proxyHideLabel.Text = "Hide:";
            // 
            // createEmitterButton
            // 
            this.createEmitterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.createEmitterButton.Location = new System.Drawing.Point(253, 5);
            this.createEmitterButton.Name = "createEmitterButton";
            this.createEmitterButton.Size = new System.Drawing.Size(81, 23);
            this.createEmitterButton.TabIndex = 56;
            this.createEmitterButton.Text = "Create Emitter";
            this.createEmitterButton.UseVisualStyleBackColor = true;
            this.createEmitterButton.Click += new System.EventHandler(this.createEmitterButton_Click);
            // 
            // csvFileTextBox
            // 
            this.csvFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.csvFileTextBox.Location = new System.Drawing.Point(99, 350);
            this.csvFileTextBox.Multiline = true;
            this.csvFileTextBox.Name = "csvFileTextBox";
            this.csvFileTextBox.ReadOnly = true;
            this.csvFileTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.csvFileTextBox.Size = new System.Drawing.Size(235, 45);
            this.csvFileTextBox.TabIndex = 55;
            // 
            // csvDeleteButton
            // 
            this.csvDeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.csvDeleteButton.Location = new System.Drawing.Point(264, 401);
            this.csvDeleteButton.Name = "csvDeleteButton";
            this.csvDeleteButton.Size = new System.Drawing.Size(70, 23);
            this.csvDeleteButton.TabIndex = 16;
            this.csvDeleteButton.Text = "Delete";
            this.csvDeleteButton.UseVisualStyleBackColor = true;
            this.csvDeleteButton.Click += new System.EventHandler(this.csvDeleteButton_Click);
            // 
            // csvSelectFileButton
            // 
            this.csvSelectFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.csvSelectFileButton.Location = new System.Drawing.Point(186, 401);
            this.csvSelectFileButton.Name = "csvSelectFileButton";
            this.csvSelectFileButton.Size = new System.Drawing.Size(70, 23);
            this.csvSelectFileButton.TabIndex = 15;
            this.csvSelectFileButton.Text = "Select File";
            this.csvSelectFileButton.UseVisualStyleBackColor = true;
            this.csvSelectFileButton.Click += new System.EventHandler(this.csvSelectFileButton_Click);
            // 
            // csvFileLabel
            // 
            this.csvFileLabel.AutoSize = true;
            this.csvFileLabel.Location = new System.Drawing.Point(6, 353);
            this.csvFileLabel.Name = "csvFileLabel";
            this.csvFileLabel.Size = new System.Drawing.Size(87, 13);
            this.csvFileLabel.TabIndex = 54;
            this.csvFileLabel.Text = "Scatter CSV File:";
            // 
            // zRotationTrackBar
            // 
            this.zRotationTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.zRotationTrackBar.Location = new System.Drawing.Point(155, 317);
            this.zRotationTrackBar.Maximum = 360;
            this.zRotationTrackBar.Name = "zRotationTrackBar";
            this.zRotationTrackBar.Size = new System.Drawing.Size(183, 45);
            this.zRotationTrackBar.TabIndex = 14;
            this.zRotationTrackBar.TickFrequency = 36;
            // 
            // yRotationTrackBar
            // 
            this.yRotationTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.yRotationTrackBar.Location = new System.Drawing.Point(155, 291);
            this.yRotationTrackBar.Maximum = 360;
            this.yRotationTrackBar.Name = "yRotationTrackBar";
            this.yRotationTrackBar.Size = new System.Drawing.Size(183, 45);
            this.yRotationTrackBar.TabIndex = 12;
            this.yRotationTrackBar.TickFrequency = 36;
            // 
            // xRotationTrackBar
            // 
            this.xRotationTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xRotationTrackBar.Location = new System.Drawing.Point(155, 265);
            this.xRotationTrackBar.Maximum = 360;
            this.xRotationTrackBar.Name = "xRotationTrackBar";
            this.xRotationTrackBar.Size = new System.Drawing.Size(183, 45);
            this.xRotationTrackBar.TabIndex = 10;
            this.xRotationTrackBar.TickFrequency = 36;
            // 
            // zScaleTrackBar
            // 
            this.zScaleTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.zScaleTrackBar.Location = new System.Drawing.Point(155, 227);
            this.zScaleTrackBar.Maximum = 1000;
            this.zScaleTrackBar.Name = "zScaleTrackBar";
            this.zScaleTrackBar.Size = new System.Drawing.Size(183, 45);
            this.zScaleTrackBar.TabIndex = 8;
            this.zScaleTrackBar.TickFrequency = 1000;
            // 
            // yScaleTrackBar
            // 
            this.yScaleTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.yScaleTrackBar.Location = new System.Drawing.Point(155, 203);
            this.yScaleTrackBar.Maximum = 1000;
            this.yScaleTrackBar.Name = "yScaleTrackBar";
            this.yScaleTrackBar.Size = new System.Drawing.Size(183, 45);
            this.yScaleTrackBar.TabIndex = 6;
            this.yScaleTrackBar.TickFrequency = 1000;
            // 
            // xScaleTrackBar
            // 
            this.xScaleTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xScaleTrackBar.LargeChange = 200;
            this.xScaleTrackBar.Location = new System.Drawing.Point(155, 174);
            this.xScaleTrackBar.Maximum = 1000;
            this.xScaleTrackBar.Name = "xScaleTrackBar";
            this.xScaleTrackBar.Size = new System.Drawing.Size(183, 45);
            this.xScaleTrackBar.TabIndex = 4;
            this.xScaleTrackBar.TickFrequency = 1000;
            // 
            // zRotationTextBox
            // 
            this.zRotationTextBox.Location = new System.Drawing.Point(100, 317);
            this.zRotationTextBox.Name = "zRotationTextBox";
            this.zRotationTextBox.Size = new System.Drawing.Size(49, 20);
            this.zRotationTextBox.TabIndex = 13;
            // 
            // zRotationLabel
            // 
            this.zRotationLabel.AutoSize = true;
            this.zRotationLabel.Location = new System.Drawing.Point(81, 320);
            this.zRotationLabel.Name = "zRotationLabel";
            this.zRotationLabel.Size = new System.Drawing.Size(17, 13);
            this.zRotationLabel.TabIndex = 53;
            this.zRotationLabel.Text = "Z:";
            // 
            // yRotationTextBox
            // 
            this.yRotationTextBox.Location = new System.Drawing.Point(100, 291);
            this.yRotationTextBox.Name = "yRotationTextBox";
            this.yRotationTextBox.Size = new System.Drawing.Size(49, 20);
            this.yRotationTextBox.TabIndex = 11;
            // 
            // yRotationLabel
            // 
            this.yRotationLabel.AutoSize = true;
            this.yRotationLabel.Location = new System.Drawing.Point(81, 294);
            this.yRotationLabel.Name = "yRotationLabel";
            this.yRotationLabel.Size = new System.Drawing.Size(17, 13);
            this.yRotationLabel.TabIndex = 52;
            this.yRotationLabel.Text = "Y:";
            // 
            // zScaleTextBox
            // 
            this.zScaleTextBox.Location = new System.Drawing.Point(100, 227);
            this.zScaleTextBox.Name = "zScaleTextBox";
            this.zScaleTextBox.Size = new System.Drawing.Size(49, 20);
            this.zScaleTextBox.TabIndex = 7;
            // 
            // zScaleLabel
            // 
            this.zScaleLabel.AutoSize = true;
            this.zScaleLabel.Location = new System.Drawing.Point(82, 230);
            this.zScaleLabel.Name = "zScaleLabel";
            this.zScaleLabel.Size = new System.Drawing.Size(17, 13);
            this.zScaleLabel.TabIndex = 48;
            this.zScaleLabel.Text = "Z:";
            // 
            // yScaleTextBox
            // 
            this.yScaleTextBox.Location = new System.Drawing.Point(100, 200);
            this.yScaleTextBox.Name = "yScaleTextBox";
            this.yScaleTextBox.Size = new System.Drawing.Size(49, 20);
            this.yScaleTextBox.TabIndex = 5;
            // 
            // yScaleLabel
            // 
            this.yScaleLabel.AutoSize = true;
            this.yScaleLabel.Location = new System.Drawing.Point(82, 203);
            this.yScaleLabel.Name = "yScaleLabel";
            this.yScaleLabel.Size = new System.Drawing.Size(17, 13);
            this.yScaleLabel.TabIndex = 45;
            this.yScaleLabel.Text = "Y:";
            // 
            // xScaleTextBox
            // 
            this.xScaleTextBox.Location = new System.Drawing.Point(100, 174);
            this.xScaleTextBox.Name = "xScaleTextBox";
            this.xScaleTextBox.Size = new System.Drawing.Size(49, 20);
            this.xScaleTextBox.TabIndex = 3;
            // 
            // xScaleLabel
            // 
            this.xScaleLabel.AutoSize = true;
            this.xScaleLabel.Location = new System.Drawing.Point(6, 177);
            this.xScaleLabel.Name = "xScaleLabel";
            this.xScaleLabel.Size = new System.Drawing.Size(93, 26);
            this.xScaleLabel.TabIndex = 42;
            this.xScaleLabel.Text = "Scale axis    All/X:\r\n(%)";
            // 
            // xRotationTextBox
            // 
            this.xRotationTextBox.Location = new System.Drawing.Point(100, 265);
            this.xRotationTextBox.Name = "xRotationTextBox";
            this.xRotationTextBox.Size = new System.Drawing.Size(49, 20);
            this.xRotationTextBox.TabIndex = 9;
            // 
            // xRotationLabel
            // 
            this.xRotationLabel.AutoSize = true;
            this.xRotationLabel.Location = new System.Drawing.Point(6, 268);
            this.xRotationLabel.Name = "xRotationLabel";
            this.xRotationLabel.Size = new System.Drawing.Size(90, 26);
            this.xRotationLabel.TabIndex = 38;
            this.xRotationLabel.Text = "Rotation           X:\r\n(degrees)";
            // 
            // scaleAllAxisCheckBox
            // 
            this.scaleAllAxisCheckBox.AutoSize = true;
            this.scaleAllAxisCheckBox.Location = new System.Drawing.Point(100, 150);
            this.scaleAllAxisCheckBox.Name = "scaleAllAxisCheckBox";
            this.scaleAllAxisCheckBox.Size = new System.Drawing.Size(15, 14);
            this.scaleAllAxisCheckBox.TabIndex = 3;
            this.scaleAllAxisCheckBox.UseVisualStyleBackColor = true;
            this.scaleAllAxisCheckBox.CheckedChanged += new System.EventHandler(this.scaleAllAxisCheckBox_CheckedChanged);
            // 
            // objFileTextBox
            // 
            this.objFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.objFileTextBox.Location = new System.Drawing.Point(99, 60);
            this.objFileTextBox.Multiline = true;
            this.objFileTextBox.Name = "objFileTextBox";
            this.objFileTextBox.ReadOnly = true;
            this.objFileTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.objFileTextBox.Size = new System.Drawing.Size(235, 45);
            this.objFileTextBox.TabIndex = 33;
            // 
            // objDeleteButton
            // 
            this.objDeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.objDeleteButton.Location = new System.Drawing.Point(206, 111);
            this.objDeleteButton.Name = "objDeleteButton";
            this.objDeleteButton.Size = new System.Drawing.Size(54, 23);
            this.objDeleteButton.TabIndex = 2;
            this.objDeleteButton.Text = "Delete";
            this.objDeleteButton.UseVisualStyleBackColor = true;
            this.objDeleteButton.Click += new System.EventHandler(this.objDeleteButton_Click);
            // 
            // scaleAllAxisLabel
            // 
            this.scaleAllAxisLabel.AutoSize = true;
            this.scaleAllAxisLabel.Location = new System.Drawing.Point(6, 151);
            this.scaleAllAxisLabel.Name = "scaleAllAxisLabel";
            this.scaleAllAxisLabel.Size = new System.Drawing.Size(73, 13);
            this.scaleAllAxisLabel.TabIndex = 32;
            this.scaleAllAxisLabel.Text = "Scale All Axis:";
            // 
            // objSelectFileButton
            // 
            this.objSelectFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.objSelectFileButton.Location = new System.Drawing.Point(47, 111);
            this.objSelectFileButton.Name = "objSelectFileButton";
            this.objSelectFileButton.Size = new System.Drawing.Size(68, 23);
            this.objSelectFileButton.TabIndex = 1;
            this.objSelectFileButton.Text = "Load OBJ";
            this.objSelectFileButton.UseVisualStyleBackColor = true;
            this.objSelectFileButton.Click += new System.EventHandler(this.objSelectFileButton_Click);
            // 
            // objFilenameLabel
            // 
            this.objFilenameLabel.AutoSize = true;
            this.objFilenameLabel.Location = new System.Drawing.Point(6, 63);
            this.objFilenameLabel.Name = "objFilenameLabel";
            this.objFilenameLabel.Size = new System.Drawing.Size(78, 13);
            this.objFilenameLabel.TabIndex = 29;
            this.objFilenameLabel.Text = "Proxy OBJ File:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(96, 44);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(240, 13);
            this.label14.TabIndex = 27;
            this.label14.Text = "Block instances can be assigned proxy geometry.";
            // 
            // liveUpdateCheckBox
            // 
            this.liveUpdateCheckBox.AutoSize = true;
            this.liveUpdateCheckBox.Location = new System.Drawing.Point(100, 10);
            this.liveUpdateCheckBox.Name = "liveUpdateCheckBox";
            this.liveUpdateCheckBox.Size = new System.Drawing.Size(15, 14);
            this.liveUpdateCheckBox.TabIndex = 0;
            this.liveUpdateCheckBox.UseVisualStyleBackColor = true;
            this.liveUpdateCheckBox.CheckedChanged += new System.EventHandler(this.liveUpdateCheckBox_CheckedChanged);
            // 
            // liveUpdateLabel
            // 
            this.liveUpdateLabel.AutoSize = true;
            this.liveUpdateLabel.Location = new System.Drawing.Point(3, 10);
            this.liveUpdateLabel.Name = "liveUpdateLabel";
            this.liveUpdateLabel.Size = new System.Drawing.Size(68, 13);
            this.liveUpdateLabel.TabIndex = 25;
            this.liveUpdateLabel.Text = "Live Update:";
            // 
            // cudaDevicesTabPage
            // 
            this.cudaDevicesTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.cudaDevicesTabPage.Controls.Add(this.networkRenderStatusLabel);
            this.cudaDevicesTabPage.Controls.Add(this.networkRenderingButton);
            this.cudaDevicesTabPage.Controls.Add(this.renderPriorityComboBox);
            this.cudaDevicesTabPage.Controls.Add(this.label20);
            this.cudaDevicesTabPage.Controls.Add(this.label19);
            this.cudaDevicesTabPage.Controls.Add(this.label18);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel8);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel7);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel6);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel5);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel4);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel3);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel2);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox8);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox7);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox6);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox5);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox3);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox4);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox2);
            this.cudaDevicesTabPage.Controls.Add(this.cudaPriorityCheckBox1);
            this.cudaDevicesTabPage.Controls.Add(this.label17);
            this.cudaDevicesTabPage.Controls.Add(this.label16);
            this.cudaDevicesTabPage.Controls.Add(this.label15);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceLabel1);
            this.cudaDevicesTabPage.Controls.Add(this.cudaErrorsButton);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox8);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox7);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox6);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox5);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox3);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox4);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox2);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDeviceCheckBox1);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDevicesResetButton);
            this.cudaDevicesTabPage.Controls.Add(this.cudaDevicesApplyButton);
            this.cudaDevicesTabPage.Location = new System.Drawing.Point(4, 22);
            this.cudaDevicesTabPage.Name = "cudaDevicesTabPage";
            this.cudaDevicesTabPage.Size = new System.Drawing.Size(344, 438);
            this.cudaDevicesTabPage.TabIndex = 4;
            this.cudaDevicesTabPage.Text = "Devices";
            // 
            // networkRenderStatusLabel
            // 
            this.networkRenderStatusLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.networkRenderStatusLabel.AutoSize = true;
            this.networkRenderStatusLabel.Location = new System.Drawing.Point(22, 391);
            this.networkRenderStatusLabel.MaximumSize = new System.Drawing.Size(300, 0);
            this.networkRenderStatusLabel.MinimumSize = new System.Drawing.Size(300, 0);
            this.networkRenderStatusLabel.Name = "networkRenderStatusLabel";
            this.networkRenderStatusLabel.Size = new System.Drawing.Size(300, 13);
            this.networkRenderStatusLabel.TabIndex = 36;
            this.networkRenderStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // networkRenderingButton
            // 
            this.networkRenderingButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.networkRenderingButton.Location = new System.Drawing.Point(113, 360);
            this.networkRenderingButton.Name = "networkRenderingButton";
            this.networkRenderingButton.Size = new System.Drawing.Size(118, 23);
            this.networkRenderingButton.TabIndex = 35;
            this.networkRenderingButton.Text = "Network Rendering";
            this.networkRenderingButton.UseVisualStyleBackColor = true;
            this.networkRenderingButton.Click += new System.EventHandler(this.networkRenderingButton_Click);
            // 
            // renderPriorityComboBox
            // 
            this.renderPriorityComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.renderPriorityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.renderPriorityComboBox.FormattingEnabled = true;
            this.renderPriorityComboBox.Items.AddRange(new object[] {
            "Low",
            "Medium",
            "High"});
            this.renderPriorityComboBox.Location = new System.Drawing.Point(127, 224);
            this.renderPriorityComboBox.Name = "renderPriorityComboBox";
            this.renderPriorityComboBox.Size = new System.Drawing.Size(175, 21);
            this.renderPriorityComboBox.TabIndex = 34;
            this.renderPriorityComboBox.SelectedIndexChanged += new System.EventHandler(this.renderPriorityComboBox_SelectedIndexChanged);
            // 
            // label20
            // 
            this.label20.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(31, 227);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(79, 13);
            this.label20.TabIndex = 33;
            this.label20.Text = "Render Priority:";
            // 
            // label19
            // 
            this.label19.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(20, 323);
            this.label19.MaximumSize = new System.Drawing.Size(300, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(293, 26);
            this.label19.TabIndex = 32;
            this.label19.Text = "If you have one card being used as both display adapter and for rendering, set a low priority for it.";
            this.label19.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label18
            // 
            this.label18.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(20, 280);
            this.label18.MaximumSize = new System.Drawing.Size(300, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(296, 39);
            this.label18.TabIndex = 31;
            this.label18.Text = "Tick 'Use Priority' for any devices which you want to manually set the priority for.  Then set the render priority for all the devices in the 'Render Priority' popup.";
            this.label18.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cudaDeviceLabel8
            // 
            this.cudaDeviceLabel8.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel8.Location = new System.Drawing.Point(31, 192);
            this.cudaDeviceLabel8.Name = "cudaDeviceLabel8";
            this.cudaDeviceLabel8.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel8.TabIndex = 30;
            this.cudaDeviceLabel8.Text = "Not Available";
            // 
            // cudaDeviceLabel7
            // 
            this.cudaDeviceLabel7.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel7.Location = new System.Drawing.Point(31, 170);
            this.cudaDeviceLabel7.Name = "cudaDeviceLabel7";
            this.cudaDeviceLabel7.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel7.TabIndex = 29;
            this.cudaDeviceLabel7.Text = "Not Available";
            // 
            // cudaDeviceLabel6
            // 
            this.cudaDeviceLabel6.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel6.Location = new System.Drawing.Point(31, 148);
            this.cudaDeviceLabel6.Name = "cudaDeviceLabel6";
            this.cudaDeviceLabel6.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel6.TabIndex = 28;
            this.cudaDeviceLabel6.Text = "Not Available";
            // 
            // cudaDeviceLabel5
            // 
            this.cudaDeviceLabel5.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel5.Location = new System.Drawing.Point(31, 126);
            this.cudaDeviceLabel5.Name = "cudaDeviceLabel5";
            this.cudaDeviceLabel5.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel5.TabIndex = 27;
            this.cudaDeviceLabel5.Text = "Not Available";
            // 
            // cudaDeviceLabel4
            // 
            this.cudaDeviceLabel4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel4.Location = new System.Drawing.Point(31, 104);
            this.cudaDeviceLabel4.Name = "cudaDeviceLabel4";
            this.cudaDeviceLabel4.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel4.TabIndex = 26;
            this.cudaDeviceLabel4.Text = "Not Available";
            // 
            // cudaDeviceLabel3
            // 
            this.cudaDeviceLabel3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel3.Location = new System.Drawing.Point(31, 82);
            this.cudaDeviceLabel3.Name = "cudaDeviceLabel3";
            this.cudaDeviceLabel3.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel3.TabIndex = 25;
            this.cudaDeviceLabel3.Text = "Not Available";
            // 
            // cudaDeviceLabel2
            // 
            this.cudaDeviceLabel2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel2.Location = new System.Drawing.Point(31, 60);
            this.cudaDeviceLabel2.Name = "cudaDeviceLabel2";
            this.cudaDeviceLabel2.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel2.TabIndex = 24;
            this.cudaDeviceLabel2.Text = "Not Available";
            // 
            // cudaPriorityCheckBox8
            // 
            this.cudaPriorityCheckBox8.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox8.AutoSize = true;
            this.cudaPriorityCheckBox8.Enabled = false;
            this.cudaPriorityCheckBox8.Location = new System.Drawing.Point(287, 191);
            this.cudaPriorityCheckBox8.Name = "cudaPriorityCheckBox8";
            this.cudaPriorityCheckBox8.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox8.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox8.TabIndex = 23;
            this.cudaPriorityCheckBox8.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox8.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox7
            // 
            this.cudaPriorityCheckBox7.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox7.AutoSize = true;
            this.cudaPriorityCheckBox7.Enabled = false;
            this.cudaPriorityCheckBox7.Location = new System.Drawing.Point(287, 169);
            this.cudaPriorityCheckBox7.Name = "cudaPriorityCheckBox7";
            this.cudaPriorityCheckBox7.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox7.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox7.TabIndex = 22;
            this.cudaPriorityCheckBox7.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox7.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox6
            // 
            this.cudaPriorityCheckBox6.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox6.AutoSize = true;
            this.cudaPriorityCheckBox6.Enabled = false;
            this.cudaPriorityCheckBox6.Location = new System.Drawing.Point(287, 147);
            this.cudaPriorityCheckBox6.Name = "cudaPriorityCheckBox6";
            this.cudaPriorityCheckBox6.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox6.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox6.TabIndex = 21;
            this.cudaPriorityCheckBox6.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox6.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox5
            // 
            this.cudaPriorityCheckBox5.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox5.AutoSize = true;
            this.cudaPriorityCheckBox5.Enabled = false;
            this.cudaPriorityCheckBox5.Location = new System.Drawing.Point(287, 125);
            this.cudaPriorityCheckBox5.Name = "cudaPriorityCheckBox5";
            this.cudaPriorityCheckBox5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox5.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox5.TabIndex = 20;
            this.cudaPriorityCheckBox5.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox5.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox3
            // 
            this.cudaPriorityCheckBox3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox3.AutoSize = true;
            this.cudaPriorityCheckBox3.Enabled = false;
            this.cudaPriorityCheckBox3.Location = new System.Drawing.Point(287, 81);
            this.cudaPriorityCheckBox3.Name = "cudaPriorityCheckBox3";
            this.cudaPriorityCheckBox3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox3.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox3.TabIndex = 19;
            this.cudaPriorityCheckBox3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox3.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox4
            // 
            this.cudaPriorityCheckBox4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox4.AutoSize = true;
            this.cudaPriorityCheckBox4.Enabled = false;
            this.cudaPriorityCheckBox4.Location = new System.Drawing.Point(287, 103);
            this.cudaPriorityCheckBox4.Name = "cudaPriorityCheckBox4";
            this.cudaPriorityCheckBox4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox4.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox4.TabIndex = 18;
            this.cudaPriorityCheckBox4.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox4.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox2
            // 
            this.cudaPriorityCheckBox2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox2.AutoSize = true;
            this.cudaPriorityCheckBox2.Enabled = false;
            this.cudaPriorityCheckBox2.Location = new System.Drawing.Point(287, 59);
            this.cudaPriorityCheckBox2.Name = "cudaPriorityCheckBox2";
            this.cudaPriorityCheckBox2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox2.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox2.TabIndex = 17;
            this.cudaPriorityCheckBox2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox2.UseVisualStyleBackColor = true;
            // 
            // cudaPriorityCheckBox1
            // 
            this.cudaPriorityCheckBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaPriorityCheckBox1.AutoSize = true;
            this.cudaPriorityCheckBox1.Location = new System.Drawing.Point(287, 37);
            this.cudaPriorityCheckBox1.Name = "cudaPriorityCheckBox1";
            this.cudaPriorityCheckBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaPriorityCheckBox1.Size = new System.Drawing.Size(15, 14);
            this.cudaPriorityCheckBox1.TabIndex = 16;
            this.cudaPriorityCheckBox1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaPriorityCheckBox1.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(276, 20);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(38, 13);
            this.label17.TabIndex = 15;
            this.label17.Text = "Priority";
            // 
            // label16
            // 
            this.label16.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(280, 6);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(26, 13);
            this.label16.TabIndex = 14;
            this.label16.Text = "Use";
            // 
            // label15
            // 
            this.label15.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(236, 20);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(37, 13);
            this.label15.TabIndex = 13;
            this.label15.Text = "Active";
            // 
            // cudaDeviceLabel1
            // 
            this.cudaDeviceLabel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceLabel1.Location = new System.Drawing.Point(31, 38);
            this.cudaDeviceLabel1.Name = "cudaDeviceLabel1";
            this.cudaDeviceLabel1.Size = new System.Drawing.Size(199, 13);
            this.cudaDeviceLabel1.TabIndex = 12;
            this.cudaDeviceLabel1.Text = "Not Available";
            // 
            // cudaErrorsButton
            // 
            this.cudaErrorsButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaErrorsButton.Location = new System.Drawing.Point(220, 252);
            this.cudaErrorsButton.Name = "cudaErrorsButton";
            this.cudaErrorsButton.Size = new System.Drawing.Size(75, 23);
            this.cudaErrorsButton.TabIndex = 11;
            this.cudaErrorsButton.Text = "Octane Log";
            this.cudaErrorsButton.UseVisualStyleBackColor = true;
            this.cudaErrorsButton.Click += new System.EventHandler(this.cudaErrorsButton_Click);
            // 
            // cudaDeviceCheckBox8
            // 
            this.cudaDeviceCheckBox8.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox8.AutoSize = true;
            this.cudaDeviceCheckBox8.Enabled = false;
            this.cudaDeviceCheckBox8.Location = new System.Drawing.Point(248, 191);
            this.cudaDeviceCheckBox8.Name = "cudaDeviceCheckBox8";
            this.cudaDeviceCheckBox8.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox8.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox8.TabIndex = 10;
            this.cudaDeviceCheckBox8.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox8.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox7
            // 
            this.cudaDeviceCheckBox7.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox7.AutoSize = true;
            this.cudaDeviceCheckBox7.Enabled = false;
            this.cudaDeviceCheckBox7.Location = new System.Drawing.Point(248, 169);
            this.cudaDeviceCheckBox7.Name = "cudaDeviceCheckBox7";
            this.cudaDeviceCheckBox7.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox7.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox7.TabIndex = 9;
            this.cudaDeviceCheckBox7.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox7.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox6
            // 
            this.cudaDeviceCheckBox6.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox6.AutoSize = true;
            this.cudaDeviceCheckBox6.Enabled = false;
            this.cudaDeviceCheckBox6.Location = new System.Drawing.Point(248, 147);
            this.cudaDeviceCheckBox6.Name = "cudaDeviceCheckBox6";
            this.cudaDeviceCheckBox6.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox6.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox6.TabIndex = 8;
            this.cudaDeviceCheckBox6.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox6.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox5
            // 
            this.cudaDeviceCheckBox5.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox5.AutoSize = true;
            this.cudaDeviceCheckBox5.Enabled = false;
            this.cudaDeviceCheckBox5.Location = new System.Drawing.Point(248, 125);
            this.cudaDeviceCheckBox5.Name = "cudaDeviceCheckBox5";
            this.cudaDeviceCheckBox5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox5.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox5.TabIndex = 7;
            this.cudaDeviceCheckBox5.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox5.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox3
            // 
            this.cudaDeviceCheckBox3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox3.AutoSize = true;
            this.cudaDeviceCheckBox3.Enabled = false;
            this.cudaDeviceCheckBox3.Location = new System.Drawing.Point(248, 81);
            this.cudaDeviceCheckBox3.Name = "cudaDeviceCheckBox3";
            this.cudaDeviceCheckBox3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox3.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox3.TabIndex = 6;
            this.cudaDeviceCheckBox3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox3.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox4
            // 
            this.cudaDeviceCheckBox4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox4.AutoSize = true;
            this.cudaDeviceCheckBox4.Enabled = false;
            this.cudaDeviceCheckBox4.Location = new System.Drawing.Point(248, 103);
            this.cudaDeviceCheckBox4.Name = "cudaDeviceCheckBox4";
            this.cudaDeviceCheckBox4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox4.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox4.TabIndex = 5;
            this.cudaDeviceCheckBox4.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox4.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox2
            // 
            this.cudaDeviceCheckBox2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox2.AutoSize = true;
            this.cudaDeviceCheckBox2.Enabled = false;
            this.cudaDeviceCheckBox2.Location = new System.Drawing.Point(248, 59);
            this.cudaDeviceCheckBox2.Name = "cudaDeviceCheckBox2";
            this.cudaDeviceCheckBox2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox2.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox2.TabIndex = 4;
            this.cudaDeviceCheckBox2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox2.UseVisualStyleBackColor = true;
            // 
            // cudaDeviceCheckBox1
            // 
            this.cudaDeviceCheckBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDeviceCheckBox1.AutoSize = true;
            this.cudaDeviceCheckBox1.Location = new System.Drawing.Point(248, 37);
            this.cudaDeviceCheckBox1.Name = "cudaDeviceCheckBox1";
            this.cudaDeviceCheckBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cudaDeviceCheckBox1.Size = new System.Drawing.Size(15, 14);
            this.cudaDeviceCheckBox1.TabIndex = 3;
            this.cudaDeviceCheckBox1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cudaDeviceCheckBox1.UseVisualStyleBackColor = true;
            // 
            // cudaDevicesResetButton
            // 
            this.cudaDevicesResetButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDevicesResetButton.Location = new System.Drawing.Point(127, 252);
            this.cudaDevicesResetButton.Name = "cudaDevicesResetButton";
            this.cudaDevicesResetButton.Size = new System.Drawing.Size(75, 23);
            this.cudaDevicesResetButton.TabIndex = 2;
            this.cudaDevicesResetButton.Text = "Reset";
            this.cudaDevicesResetButton.UseVisualStyleBackColor = true;
            this.cudaDevicesResetButton.Click += new System.EventHandler(this.cudaDevicesResetButton_Click);
            // 
            // cudaDevicesApplyButton
            // 
            this.cudaDevicesApplyButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cudaDevicesApplyButton.Location = new System.Drawing.Point(34, 252);
            this.cudaDevicesApplyButton.Name = "cudaDevicesApplyButton";
            this.cudaDevicesApplyButton.Size = new System.Drawing.Size(75, 23);
            this.cudaDevicesApplyButton.TabIndex = 1;
            this.cudaDevicesApplyButton.Text = "Apply";
            this.cudaDevicesApplyButton.UseVisualStyleBackColor = true;
            this.cudaDevicesApplyButton.Click += new System.EventHandler(this.cudaDevicesApplyButton_Click);
            // 
            // activationTabPage
            // 
            this.activationTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.activationTabPage.Controls.Add(this.releaseNumberLabel);
            this.activationTabPage.Controls.Add(this.activationStatusLabel);
            this.activationTabPage.Controls.Add(this.pictureBox1);
            this.activationTabPage.Controls.Add(this.activationLabel1);
            this.activationTabPage.Controls.Add(this.deactivateButton);
            this.activationTabPage.Controls.Add(this.activateButton);
            this.activationTabPage.Controls.Add(this.passwordTextBox);
            this.activationTabPage.Controls.Add(this.label3);
            this.activationTabPage.Controls.Add(this.usernameTextBox);
            this.activationTabPage.Controls.Add(this.label1);
            this.activationTabPage.Location = new System.Drawing.Point(4, 22);
            this.activationTabPage.Name = "activationTabPage";
            this.activationTabPage.Size = new System.Drawing.Size(344, 438);
            this.activationTabPage.TabIndex = 5;
            this.activationTabPage.Text = "Activation";
            // 
            // releaseNumberLabel
            // 
            this.releaseNumberLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.releaseNumberLabel.AutoSize = true;
            this.releaseNumberLabel.Location = new System.Drawing.Point(108, 201);
            this.releaseNumberLabel.Name = "releaseNumberLabel";
            this.releaseNumberLabel.Size = new System.Drawing.Size(128, 13);
            this.releaseNumberLabel.TabIndex = 13;
            this.releaseNumberLabel.Text = "Release Number : 0.0.0.0";
            // 
            // activationStatusLabel
            // 
            this.activationStatusLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.activationStatusLabel.Location = new System.Drawing.Point(16, 161);
            this.activationStatusLabel.MaximumSize = new System.Drawing.Size(1000, 0);
            this.activationStatusLabel.MinimumSize = new System.Drawing.Size(0, 40);
            this.activationStatusLabel.Name = "activationStatusLabel";
            this.activationStatusLabel.Size = new System.Drawing.Size(312, 40);
            this.activationStatusLabel.TabIndex = 12;
            this.activationStatusLabel.Text = "Activation Status";
            this.activationStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Image = global::OctaneRenderForRhino.Properties.Resources.Header2;
            this.pictureBox1.Location = new System.Drawing.Point(8, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(328, 57);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // activationLabel1
            // 
            this.activationLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.activationLabel1.Location = new System.Drawing.Point(16, 228);
            this.activationLabel1.MaximumSize = new System.Drawing.Size(1000, 0);
            this.activationLabel1.MinimumSize = new System.Drawing.Size(0, 210);
            this.activationLabel1.Name = "activationLabel1";
            this.activationLabel1.Size = new System.Drawing.Size(310, 210);
            this.activationLabel1.TabIndex = 7;
            this.activationLabel1.Text = resources.GetString("activationLabel1.Text");
            this.activationLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // deactivateButton
            // 
            this.deactivateButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.deactivateButton.Location = new System.Drawing.Point(187, 124);
            this.deactivateButton.Name = "deactivateButton";
            this.deactivateButton.Size = new System.Drawing.Size(75, 23);
            this.deactivateButton.TabIndex = 6;
            this.deactivateButton.Text = "Deactivate";
            this.deactivateButton.UseVisualStyleBackColor = true;
            this.deactivateButton.Click += new System.EventHandler(this.deactivateButton_Click);
            // 
            // activateButton
            // 
            this.activateButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.activateButton.Location = new System.Drawing.Point(77, 124);
            this.activateButton.Name = "activateButton";
            this.activateButton.Size = new System.Drawing.Size(75, 23);
            this.activateButton.TabIndex = 5;
            this.activateButton.Text = "Activate";
            this.activateButton.UseVisualStyleBackColor = true;
            this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.passwordTextBox.Location = new System.Drawing.Point(167, 94);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(100, 20);
            this.passwordTextBox.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(63, 97);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Password";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.usernameTextBox.Location = new System.Drawing.Point(167, 68);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(100, 20);
            this.usernameTextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(63, 71);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "OctaneLive User Id";
            // 
            // contextMenuStripSettings
            // 
            this.contextMenuStripSettings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem1,
            this.toolStripSeparator2,
            this.saveAsDeafultToolStripMenuItem1,
            this.loadFromDefaultToolStripMenuItem,
            this.exportRendertargetSettingsToolStripMenuItem,
            this.importRendertargetSettingsToolStripMenuItem,
            this.saveRendertargetToViewToolStripMenuItem1,
            this.deleteRendertargetFromViewToolStripMenuItem,
            this.loadBackgroundImageToolStripMenuItem,
            this.loadEnvironmentFromRhinoToolStripMenuItem,
            this.syncEnvironmentStripMenuItem,
            this.reloadAllTexturemapsToolStripMenuItem1,
            this.viewNodeGraphToolStripMenuItem,
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem,
            this.exportSceneToOCSToolStripMenuItem,
            this.exportSceneToORBXToolStripMenuItem,
            this.exportBongoAnimationToOCSORBXToolStripMenuItem});
            this.contextMenuStripSettings.Name = "contextMenuStrip1";
            this.contextMenuStripSettings.Size = new System.Drawing.Size(289, 406);
            this.contextMenuStripSettings.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripSettings_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem1
            // 
            this.pasteToolStripMenuItem1.Name = "pasteToolStripMenuItem1";
            this.pasteToolStripMenuItem1.Size = new System.Drawing.Size(288, 22);
            this.pasteToolStripMenuItem1.Text = "Paste";
            this.pasteToolStripMenuItem1.Click += new System.EventHandler(this.pasteToolStripMenuItem1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(285, 6);
            // 
            // saveAsDeafultToolStripMenuItem1
            // 
            this.saveAsDeafultToolStripMenuItem1.Name = "saveAsDeafultToolStripMenuItem1";
            this.saveAsDeafultToolStripMenuItem1.Size = new System.Drawing.Size(288, 22);
            this.saveAsDeafultToolStripMenuItem1.Text = "Save as Default";
            this.saveAsDeafultToolStripMenuItem1.Click += new System.EventHandler(this.saveAsDefaultToolStripMenuItem1_Click);
            // 
            // loadFromDefaultToolStripMenuItem
            // 
            this.loadFromDefaultToolStripMenuItem.Name = "loadFromDefaultToolStripMenuItem";
            this.loadFromDefaultToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.loadFromDefaultToolStripMenuItem.Text = "Load from Default";
            this.loadFromDefaultToolStripMenuItem.Click += new System.EventHandler(this.loadFromDefaultToolStripMenuItem_Click_1);
            // 
            // exportRendertargetSettingsToolStripMenuItem
            // 
            this.exportRendertargetSettingsToolStripMenuItem.Name = "exportRendertargetSettingsToolStripMenuItem";
            this.exportRendertargetSettingsToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.exportRendertargetSettingsToolStripMenuItem.Text = "Export Rendertarget Settings";
            this.exportRendertargetSettingsToolStripMenuItem.Click += new System.EventHandler(this.exportRendertargetSettingsToolStripMenuItem_Click);
            // 
            // importRendertargetSettingsToolStripMenuItem
            // 
            this.importRendertargetSettingsToolStripMenuItem.Name = "importRendertargetSettingsToolStripMenuItem";
            this.importRendertargetSettingsToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.importRendertargetSettingsToolStripMenuItem.Text = "Import Rendertarget Settings";
            this.importRendertargetSettingsToolStripMenuItem.Click += new System.EventHandler(this.importRendertargetSettingsToolStripMenuItem_Click);
            // 
            // saveRendertargetToViewToolStripMenuItem1
            // 
            this.saveRendertargetToViewToolStripMenuItem1.Name = "saveRendertargetToViewToolStripMenuItem1";
            this.saveRendertargetToViewToolStripMenuItem1.Size = new System.Drawing.Size(288, 22);
            this.saveRendertargetToViewToolStripMenuItem1.Text = "Save Rendertarget to View";
            this.saveRendertargetToViewToolStripMenuItem1.Click += new System.EventHandler(this.saveRendertargetToViewToolStripMenuItem1_Click);
            // 
            // deleteRendertargetFromViewToolStripMenuItem
            // 
            this.deleteRendertargetFromViewToolStripMenuItem.Name = "deleteRendertargetFromViewToolStripMenuItem";
            this.deleteRendertargetFromViewToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.deleteRendertargetFromViewToolStripMenuItem.Text = "Delete Rendertarget from View";
            this.deleteRendertargetFromViewToolStripMenuItem.Click += new System.EventHandler(this.deleteRendertargetFromViewToolStripMenuItem_Click);
            // 
            // loadBackgroundImageToolStripMenuItem
            // 
            this.loadBackgroundImageToolStripMenuItem.Name = "loadBackgroundImageToolStripMenuItem";
            this.loadBackgroundImageToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.loadBackgroundImageToolStripMenuItem.Text = "Load Background Image";
            this.loadBackgroundImageToolStripMenuItem.Click += new System.EventHandler(this.loadBackgroundImageToolStripMenuItem_Click);
            // 
            // loadEnvironmentFromRhinoToolStripMenuItem
            // 
            this.loadEnvironmentFromRhinoToolStripMenuItem.Name = "loadEnvironmentFromRhinoToolStripMenuItem";
            this.loadEnvironmentFromRhinoToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.loadEnvironmentFromRhinoToolStripMenuItem.Text = "Load Environment from Rhino";
            this.loadEnvironmentFromRhinoToolStripMenuItem.Click += new System.EventHandler(this.loadEnvironmentFromRhinoToolStripMenuItem_Click);
            // 
            // syncEnvironmentStripMenuItem
            // 
            this.syncEnvironmentStripMenuItem.Name = "syncEnvironmentStripMenuItem";
            this.syncEnvironmentStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.syncEnvironmentStripMenuItem.Text = "Sync Octane Enviro to Rhino Enviro";
            this.syncEnvironmentStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // reloadAllTexturemapsToolStripMenuItem1
            // 
            this.reloadAllTexturemapsToolStripMenuItem1.Name = "reloadAllTexturemapsToolStripMenuItem1";
            this.reloadAllTexturemapsToolStripMenuItem1.Size = new System.Drawing.Size(288, 22);
            this.reloadAllTexturemapsToolStripMenuItem1.Text = "Reload All Texturemaps";
            this.reloadAllTexturemapsToolStripMenuItem1.Click += new System.EventHandler(this.reloadAllTexturemapsToolStripMenuItem1_Click);
            // 
            // viewNodeGraphToolStripMenuItem
            // 
            this.viewNodeGraphToolStripMenuItem.Name = "viewNodeGraphToolStripMenuItem";
            this.viewNodeGraphToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.viewNodeGraphToolStripMenuItem.Text = "Show Node Graph";
            this.viewNodeGraphToolStripMenuItem.Click += new System.EventHandler(this.viewNodeGraphToolStripMenuItem_Click);
            // 
            // convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem
            // 
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem.Name = "convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem";
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem.Text = "Convert all Materials to Octane Materials";
            this.convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem.Click += new System.EventHandler(this.convertAllMaterialsToOctaneMaterialsToolStripMenuItem_Click);
            // 
            // exportSceneToOCSToolStripMenuItem
            // 
            this.exportSceneToOCSToolStripMenuItem.Name = "exportSceneToOCSToolStripMenuItem";
            this.exportSceneToOCSToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.exportSceneToOCSToolStripMenuItem.Text = "Export Scene to OCS";
            this.exportSceneToOCSToolStripMenuItem.Click += new System.EventHandler(this.exportSceneToOCSToolStripMenuItem_Click);
            // 
            // exportSceneToORBXToolStripMenuItem
            // 
            this.exportSceneToORBXToolStripMenuItem.Name = "exportSceneToORBXToolStripMenuItem";
            this.exportSceneToORBXToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.exportSceneToORBXToolStripMenuItem.Text = "Export Scene to ORBX";
            this.exportSceneToORBXToolStripMenuItem.Click += new System.EventHandler(this.exportSceneToORBXToolStripMenuItem_Click);
            // 
            // exportBongoAnimationToOCSORBXToolStripMenuItem
            // 
            this.exportBongoAnimationToOCSORBXToolStripMenuItem.Name = "exportBongoAnimationToOCSORBXToolStripMenuItem";
            this.exportBongoAnimationToOCSORBXToolStripMenuItem.Size = new System.Drawing.Size(288, 22);
            this.exportBongoAnimationToOCSORBXToolStripMenuItem.Text = "Export Bongo Animation to OCS/ORBX";
            this.exportBongoAnimationToOCSORBXToolStripMenuItem.Visible = false;
            this.exportBongoAnimationToOCSORBXToolStripMenuItem.Click += new System.EventHandler(this.exportBongoAnimationToOCSORBXToolStripMenuItem_Click);
            // 
            // contextMenuStripMaterials
            // 
            this.contextMenuStripMaterials.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem1,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator1,
            this.liveDBToolStripMenuItem,
            this.reconvertFromRevitToolStripMenuItem,
            this.saveAsDeafultToolStripMenuItem,
            this.loadFromDeafultToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.importToolStripMenuItem,
            this.saveAsFavoriteToolStripMenuItem,
            this.saveAllSceneMaterialsToDefaultsToolStripMenuItem,
            this.reloadAllTexturemapsToolStripMenuItem});
            this.contextMenuStripMaterials.Name = "contextMenuStrip2";
            this.contextMenuStripMaterials.Size = new System.Drawing.Size(199, 252);
            this.contextMenuStripMaterials.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMaterials_Opening);
            // 
            // copyToolStripMenuItem1
            // 
            this.copyToolStripMenuItem1.Name = "copyToolStripMenuItem1";
            this.copyToolStripMenuItem1.Size = new System.Drawing.Size(198, 22);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(195, 6);
            // 
            // liveDBToolStripMenuItem
            // 
            this.liveDBToolStripMenuItem.Name = "liveDBToolStripMenuItem";
            this.liveDBToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // reconvertFromRevitToolStripMenuItem
            // 
            this.reconvertFromRevitToolStripMenuItem.Name = "reconvertFromRevitToolStripMenuItem";
            this.reconvertFromRevitToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // saveAsDeafultToolStripMenuItem
            // 
            this.saveAsDeafultToolStripMenuItem.Name = "saveAsDeafultToolStripMenuItem";
            this.saveAsDeafultToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // loadFromDeafultToolStripMenuItem
            // 
            this.loadFromDeafultToolStripMenuItem.Name = "loadFromDeafultToolStripMenuItem";
            this.loadFromDeafultToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // saveAsFavoriteToolStripMenuItem
            // 
            this.saveAsFavoriteToolStripMenuItem.Name = "saveAsFavoriteToolStripMenuItem";
            this.saveAsFavoriteToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // saveAllSceneMaterialsToDefaultsToolStripMenuItem
            // 
            this.saveAllSceneMaterialsToDefaultsToolStripMenuItem.Name = "saveAllSceneMaterialsToDefaultsToolStripMenuItem";
            this.saveAllSceneMaterialsToDefaultsToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            // 
            // reloadAllTexturemapsToolStripMenuItem
            // 
            this.reloadAllTexturemapsToolStripMenuItem.Name = "reloadAllTexturemapsToolStripMenuItem";
            this.reloadAllTexturemapsToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.reloadAllTexturemapsToolStripMenuItem.Text = "Reload All Texturemaps";
            this.reloadAllTexturemapsToolStripMenuItem.Click += new System.EventHandler(this.reloadAllTexturemapsToolStripMenuItem1_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.ForeColor = System.Drawing.Color.Red;
            this.statusLabel.Location = new System.Drawing.Point(66, 478);
            this.statusLabel.MinimumSize = new System.Drawing.Size(300, 0);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(300, 13);
            this.statusLabel.TabIndex = 4;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusLabel.Visible = false;
            // 
            // ConfigurationButton
            // 
            this.ConfigurationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ConfigurationButton.Location = new System.Drawing.Point(199, 473);
            this.ConfigurationButton.Name = "ConfigurationButton";
            this.ConfigurationButton.Size = new System.Drawing.Size(53, 23);
            this.ConfigurationButton.TabIndex = 13;
            this.ConfigurationButton.Text = "Settings";
            this.ConfigurationButton.UseVisualStyleBackColor = true;
            this.ConfigurationButton.Click += new System.EventHandler(this.ConfigurationButton_Click);
            // 
            // resolutionLockCheckBox
            // 
            this.resolutionLockCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resolutionLockCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.resolutionLockCheckBox.AutoSize = true;
            this.resolutionLockCheckBox.Location = new System.Drawing.Point(98, 473);
            this.resolutionLockCheckBox.Name = "resolutionLockCheckBox";
            this.resolutionLockCheckBox.Size = new System.Drawing.Size(94, 23);
            this.resolutionLockCheckBox.TabIndex = 5;
            this.resolutionLockCheckBox.Text = "Resolution Lock";
            this.resolutionLockCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.resolutionLockCheckBox.UseVisualStyleBackColor = true;
            this.resolutionLockCheckBox.CheckedChanged += new System.EventHandler(this.resolutionLockCheckBox_CheckedChanged);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.Location = new System.Drawing.Point(7, 473);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(53, 23);
            this.cancelButton.TabIndex = 14;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Visible = false;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // settingsTreeView
            // 
            this.settingsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.settingsTreeView.HideSelection = false;
            this.settingsTreeView.ImageIndex = 0;
            this.settingsTreeView.ImageList = this.imageList1;
            this.settingsTreeView.ItemHeight = 19;
            this.settingsTreeView.Location = new System.Drawing.Point(6, 6);
            this.settingsTreeView.Name = "settingsTreeView";
            this.settingsTreeView.SelectedImageIndex = 0;
            this.settingsTreeView.Size = new System.Drawing.Size(332, 311);
            this.settingsTreeView.TabIndex = 0;
            this.settingsTreeView.TabStop = false;
            this.settingsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.settingsTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1MouseUp);
            // 
            // SetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.resolutionLockCheckBox);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.SettingsOpenViewportButton);
            this.Controls.Add(this.ConfigurationButton);
            this.Controls.Add(this.statusLabel);
            this.MaximumSize = new System.Drawing.Size(1000, 2000);
            this.MinimumSize = new System.Drawing.Size(358, 509);
            this.Name = "SetupForm";
            this.Size = new System.Drawing.Size(358, 509);
            this.Load += new System.EventHandler(this.SetupForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.settingsTabPage.ResumeLayout(false);
            this.geometryTabPage.ResumeLayout(false);
            this.geometryTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zRotationTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.yRotationTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xRotationTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zScaleTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.yScaleTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xScaleTrackBar)).EndInit();
            this.cudaDevicesTabPage.ResumeLayout(false);
            this.cudaDevicesTabPage.PerformLayout();
            this.activationTabPage.ResumeLayout(false);
            this.activationTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStripSettings.ResumeLayout(false);
            this.contextMenuStripMaterials.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        void SetupForm_HandleCreated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Resets the animation frame counter and camera arrays whenever a RecordAnimation run
        /// starts, and starts capturing the camera until the run ends.
        /// </summary>
        void Command_BeginCommand(object sender, CommandEventArgs e)
        {
          try
          {
            // CommandEnglishName gives the same name whatever language Rhino runs in, so the match
            // holds on localized installs.
            if (e.CommandEnglishName == "RecordAnimation")
            {
              AnimationForm.m_CurrentRenderAnimationFrameNumber = 0;
              AnimationForm.ClearCameraPositionArrays();
              AnimationForm.m_CaptureCamera = true;
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("Command_BeginCommand", ex);
          }
        }

        void RhinoDoc_TextureMappingEvent(object sender, RhinoDoc.TextureMappingEventArgs e)
        {
          
        }

        void RhinoDoc_RenderTextureTableEvent(object sender, RhinoDoc.RenderContentTableEventArgs e)
        {
          
        }

        /// <summary>
        /// Runs with the content about to be replaced and leaves its result in m_ReplacingMaterial
        /// for RenderContent_ContentReplaced, which handles the new content.
        /// </summary>
        void RenderContent_ContentReplacing(object sender, RenderContentEventArgs e)
        {
            try
            {
                RenderMaterial theRhinoMaterial = e.Content as RenderMaterial;
                OctaneRenderMaterial theOctaneMaterial = e.Content as OctaneRenderMaterial;
                // Octane is tested before RenderMaterial because an OctaneRenderMaterial also
                // casts to RenderMaterial; an outgoing Octane material has its node deleted and
                // passes nothing on.
                if (theOctaneMaterial != null)
                {
                    theOctaneMaterial.DeleteMaterialNode();
                    m_ReplacingMaterial = null;
                }
                else if (theRhinoMaterial != null)
                {
                    m_ReplacingMaterial = new Material();
                    // SimulateMaterial fills a plain Material with the render material's
                    // approximation, so its look can be converted into Octane nodes once the new
                    // content exists.
                    theRhinoMaterial.SimulateMaterial(ref m_ReplacingMaterial,true);
                }
                else
                {
                    // Any other content, such as a texture, clears the field so an old material is
                    // not applied to the next replacement.
                    m_ReplacingMaterial = null;
                }
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RenderContent_ContentReplacing", ex);
            }
        }


        void RenderContent_ContentReplaced(object sender, RenderContentEventArgs e)
        {
            try
            {
                OctaneRenderMaterial theMaterial = e.Content as OctaneRenderMaterial;
                if (theMaterial != null)
                {
                    // With a simulated predecessor, the new Octane material starts from a
                    // conversion of it; without one it is built from its own state.
                    if (m_ReplacingMaterial != null)
                    {
                        Node theRhinoMaterialNode = HostManager.ConvertMaterial(m_ReplacingMaterial);
                        theMaterial.CreateNodesFromApiNodes(theRhinoMaterialNode.m_OctaneApiNode);
                    }
                    // Created first and connected second, so meshes are attached to the freshly
                    // built material.
                    theMaterial.CreateOctaneMaterial();
                    theMaterial.ConnectThisMaterialToAllMeshes();
                }
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RenderContent_ContentReplaced", ex);
            }
        }

        void RenderContent_ContentRenamed(object sender, RenderContentEventArgs e)
        {
            // Keeps the Octane material's name in step with Rhino's rename; other content is
            // ignored.
            OctaneRenderMaterial theOctaneMaterial = e.Content as OctaneRenderMaterial;
            if (theOctaneMaterial != null)
            {
                theOctaneMaterial.RenameMaterial();
            }
        }

        void RenderContent_ContentDeleting(object sender, RenderContentEventArgs e)
        {
            try
            {
                // Deletes the Octane node while the content still exists, so no node is left tied
                // to a removed material.
                OctaneRenderMaterial theOctaneMaterial = e.Content as OctaneRenderMaterial;
                if (theOctaneMaterial != null)
                {
                    theOctaneMaterial.DeleteMaterialNode();
                }
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RenderContent_ContentDeleting", ex);
            }
        }

        void RenderContent_ContentChanged(object sender, RenderContentChangedEventArgs e)
        {
          try
          {
            RenderTexture aRhinoTexture;
            aRhinoTexture = e.Content as RenderTexture;
            // Any texture change, not only the environment's own, triggers a full environment sync
            // while the sync menu item is checked.
            if (aRhinoTexture != null)
            {
              if (syncEnvironmentStripMenuItem.Checked)
              {
                SyncEnvironmentToRhino();
              }
            }

            RenderMaterial aRhinoMaterial;
            aRhinoMaterial = e.Content as RenderMaterial;
            // Octane materials are skipped by type name; only other Rhino materials are mirrored,
            // and only while the viewport is open.
            if ((aRhinoMaterial != null) && (aRhinoMaterial.TypeName != "Octane Material"))
            {
              if (UiManager.IsViewportOpen())
              {
                Material aMaterialSimulatedSrc = new Material();
                // The material is simulated to a plain Material, converted into an Octane node,
                // and the result replaces whatever API node MaterialManager holds under this Rhino
                // material's id.
                aRhinoMaterial.SimulateMaterial(ref aMaterialSimulatedSrc, true);

                Node aMaterialSimulatedDest = HostManager.ConvertMaterial(aMaterialSimulatedSrc);
                if (aMaterialSimulatedDest != null)
                {
                  // A converted node may have no Octane handle yet; its pins are created first so
                  // a real handle is passed on.
                  if (aMaterialSimulatedDest.m_OctaneApiNode == IntPtr.Zero)
                    aMaterialSimulatedDest.CreateOctaneApiNodesForAllPins();
                  MaterialManager.ReplaceOctaneApiNode(aRhinoMaterial.Id, aMaterialSimulatedDest.m_OctaneApiNode);
                }



              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RenderContent_ContentChanged", ex);
          }
        }

        void RenderContent_ContentAdded(object sender, RenderContentEventArgs e)
        {
            // New Octane materials get their Octane node as soon as Rhino adds them.
            OctaneRenderMaterial theOctaneMaterial = e.Content as OctaneRenderMaterial;
            if (theOctaneMaterial != null)
            {
                theOctaneMaterial.CreateOctaneMaterial();
            } 
        }

        void RhinoDoc_LightTableEvent(object sender, LightTableEventArgs e)
        {
            LightObject lightObject = e.Document.Lights[e.LightIndex];

            if ((lightObject != null) && (!lightObject.IsDeleted))
            {
                if (lightObject.LightGeometry.IsSunLight)
                {
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Shows tooltips for disabled controls on the Geometry tab: the pointer position is mapped
        /// to the child under it, and a disabled child's tip is shown by hand. Only one tip is
        /// tracked at a time; it is hidden once the pointer is over no child.
        /// </summary>
        void SetupForm_MouseMove(object sender, MouseEventArgs e)
        {
            TabPage theTabPage = sender as TabPage;
            if (theTabPage != null)
            {
                Control theControl = theTabPage.GetChildAtPoint(e.Location);
                if (theControl != null)
                {
                    if ((!theControl.Enabled)&&(m_CurrentToolTipControl==null))
                    {
                        string toolTipText = m_FormToolTips.GetToolTip(theControl);
                        // The tip is placed at the control's centre by integer division: a 68×23
                        // button gets it at (34, 11) in its own coordinates.
                        m_FormToolTips.Show(toolTipText, theControl, theControl.Width/2, theControl.Height/2);
                        m_CurrentToolTipControl = theControl;
                    }
                }
                else
                {
                    if (m_CurrentToolTipControl != null)
                    {
                        m_FormToolTips.Hide(m_CurrentToolTipControl);
                    }
                    m_CurrentToolTipControl = null;
                }
            } 
        }

        /// <summary>
        /// Does the work the event handlers defer: status text and camera items at most once a
        /// second, the proxy button when flagged, and queued live geometry and material updates
        /// while the viewport is open. Exceptions are reported rather than passed back into Rhino's
        /// idle loop.
        /// </summary>
        void RhinoApp_Idle(object sender, EventArgs e)
        {
          try
          {
            // update the network render status (once every second)
            if ((DateTime.Now.Ticks - m_LastNetRenderStatusUpdate.Ticks) > TimeSpan.TicksPerSecond)
            {
              networkRenderStatusLabel.Text = OctaneWrapper.GetNetworkRenderStatusStr();
              // The stamp is taken after the refresh and the test is strictly greater than
              // TicksPerSecond (10,000,000), so a refresh at tick T is followed by the next no
              // earlier than T + 10,000,001.
              m_LastNetRenderStatusUpdate = DateTime.Now;

              // update camera list display
              if (m_UpdateCameraTree && (MouseButtons == MouseButtons.None))
              {
                // Runs only inside the once-a-second block and while no mouse button is held, so
                // the camera items are not rewritten mid-drag; each of the five camera children is
                // redrawn if present.
                Node cameraNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("camera");
                Node orthographicNode = cameraNode.GetChildNode("orthographic");
                if (orthographicNode != null) orthographicNode.SetTreeItemText();
                Node fovNode = cameraNode.GetChildNode("fov");
                if (fovNode != null) fovNode.SetTreeItemText();
                Node targetNode = cameraNode.GetChildNode("target");
                if (targetNode != null) targetNode.SetTreeItemText();
                Node posNode = cameraNode.GetChildNode("pos");
                if (posNode != null) posNode.SetTreeItemText();
                Node upNode = cameraNode.GetChildNode("up");
                if (upNode != null) upNode.SetTreeItemText();

                m_UpdateCameraTree = false;
              }
            }
        
            // The flag lets many document events share one SetupProxyButton call.
            if (m_SceneMaterialsDirty)
            {
              ProxyManager.SetupProxyButton();
              m_SceneMaterialsDirty = false;
            }

            if (UiManager.IsViewportOpen())
            {
              // Each queued object is updated once here; removing it from the material list keeps
              // the second loop from updating it again.
              foreach (Guid aGeomId in m_LiveGeomtryUpdateList)
              {
                OctaneMeshLoader.UpdateLiveGeometry(aGeomId);
                if (m_LiveMaterialUpdateList.Contains(aGeomId))
                {
                  m_LiveMaterialUpdateList.Remove(aGeomId);
                }
              }
              foreach (Guid aGeomId in m_LiveMaterialUpdateList)
              {
                OctaneMeshLoader.UpdateLiveGeometry(aGeomId);
              }
              // Both queues are emptied only while the viewport is open, so ids queued while it is
              // closed wait until it opens.
              ClearDirtyGeometyList();
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoApp_Idle", ex);
          }
        }

        /// <summary>
        /// Replaces both queues with new empty lists; public so other code can discard pending live
        /// updates.
        /// </summary>
        public void ClearDirtyGeometyList()
        {
            m_LiveGeomtryUpdateList = new List<Guid>();
            m_LiveMaterialUpdateList = new List<Guid>();
        }

        void RhinoView_SetActive(object sender, ViewEventArgs e)
        {
            try
            {
                // With the viewport's lock-view box ticked the handler returns before recording
                // the name, so view switches are ignored and m_CurrentViewName keeps the view from
                // before the lock.
                if (UiManager.IsViewportOpen() && UiManager.GetViewportForm().lockViewCheckBox.Checked)
                {
                    return;
                }
                // Compared by name, so reactivating the same view does nothing; the view-change
                // handling also needs a render target and Octane authentication, though the name
                // is recorded either way.
                if ((RenderManager.m_CurrentRenderTargetNode!=null)&&(e.View.ActiveViewport.Name!=m_CurrentViewName))
                {
                    if (UiManager.m_OctaneAuthenticated)
                    {
                        HostManager.HandleViewChangeEvent();
                    }
                }
                m_CurrentViewName = e.View.ActiveViewport.Name;
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RhinoView_SetActive", ex);
            }

        }

        void RhinoView_Rename(object sender, ViewEventArgs e)
        {
            try
            {
                // Unlike the activation handler, the name is recorded here only when there is a
                // render target and the viewport has a valid camera.
                if ((RenderManager.m_CurrentRenderTargetNode != null) && (e.View.ActiveViewport.IsValidCamera))
                {
                    if (e.View.ActiveViewport.Name != m_CurrentViewName)
                    {
                        if (UiManager.m_OctaneAuthenticated)
                        {
                            HostManager.HandleViewChangeEvent();
                        }
                    }
                    m_CurrentViewName = e.View.ActiveViewport.Name;
                }
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RhinoView_Rename", ex);
            }
        }

        /// <summary>
        /// Icons follow the DisplayNodeIcons setting; the constructor calls this, and it is public
        /// so other code can reapply it.
        /// </summary>
        public void SetupTreeIcons()
        {
            if (UiManager.GetConfiguration().m_ConfigurationData.DisplayNodeIcons)
            {
                settingsTreeView.ImageList = imageList1;
            }
            else
            {
                settingsTreeView.ImageList = null;
            }
        }

        /// <summary>
        /// A new document resets RenderManager's scene, refills the tree, drops the
        /// material-to-object links from the previous document and flags the proxy button for
        /// rebuild.
        /// </summary>
        void RhinoDoc_NewDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                RenderManager.SetupForNewScene();
                RenderManager.GetCurrentRenderTargetNode().FillTreeView(UiManager.GetSetupForm().settingsTreeView);
                m_MaterialGeometryDictionary = new Dictionary<System.Guid, System.Guid>();
                m_SceneMaterialsDirty = true;
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RhinoDoc_NewDocument", ex);
            }
        }

        void RhinoDoc_ReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {
          try
          {
            // Like the add, delete and undelete handlers, this acts only while the viewport is
            // open; the id is queued at most once until the next idle pass empties the list.
            if (UiManager.IsViewportOpen())
            {
              m_SceneMaterialsDirty = true;
              if (!m_LiveGeomtryUpdateList.Contains(e.ObjectId))
              {
                m_LiveGeomtryUpdateList.Add(e.ObjectId);
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_ReplaceRhinoObject", ex);
          }
            
        }

        void RhinoDoc_UndeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
          try
          {
            // Same queueing as the replace handler, keyed by the undeleted object's id.
            if (UiManager.IsViewportOpen())
            {
              m_SceneMaterialsDirty = true;
              if (!m_LiveGeomtryUpdateList.Contains(e.ObjectId))
              {
                m_LiveGeomtryUpdateList.Add(e.ObjectId);
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_UndeleteRhinoObject", ex);
          }
        }

        void RhinoDoc_ModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs e)
        {
          try
          {
            // Besides queueing the object, records which object uses its material so a later
            // material-table change can find it, and queues the object for a material update;
            // RhinoApp_Idle updates an id found in both lists once.
            if (UiManager.IsViewportOpen())
            {
              m_SceneMaterialsDirty = true;
              if (!m_LiveGeomtryUpdateList.Contains(e.RhinoObject.Id))
              {
                m_LiveGeomtryUpdateList.Add(e.RhinoObject.Id);
              }

              Material theMaterial = e.RhinoObject.GetMaterial(false);
              m_MaterialGeometryDictionary[theMaterial.Id] = e.RhinoObject.Id;
              m_LiveMaterialUpdateList.Add(e.RhinoObject.Id);
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_ModifyObjectAttributes", ex);
          }
        }

        void RhinoDoc_MaterialTableEvent(object sender, MaterialTableEventArgs e)
        {
          try
          {
            // Flags the proxy button for any table change; when the event carries the material's
            // previous settings and that material is linked to an object, the object is queued for
            // a material update. Unlike the object handlers, this runs whether or not the viewport
            // is open.
            m_SceneMaterialsDirty = true;
            if (e.OldSettings != null)
            {
              if (m_MaterialGeometryDictionary.ContainsKey(e.OldSettings.Id))
              {
                m_LiveMaterialUpdateList.Add(m_MaterialGeometryDictionary[e.OldSettings.Id]);
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_MaterialTableEvent", ex);
          }
        }

        void RhinoDoc_LayerTableEvent(object sender, LayerTableEventArgs e)
        {
            // Layer edits only flag the proxy button for rebuild on the next idle pass.
            m_SceneMaterialsDirty = true;
        }

        void RhinoDoc_DeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
          try
          {
            if (UiManager.IsViewportOpen())
            {
              m_SceneMaterialsDirty = true;
              if (!m_LiveGeomtryUpdateList.Contains(e.ObjectId))
              {
                m_LiveGeomtryUpdateList.Add(e.ObjectId);
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_DeleteRhinoObject", ex);
          }
        }

        void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
          try
          {
            if (UiManager.IsViewportOpen())
            {
              m_SceneMaterialsDirty = true;
              if (!m_LiveGeomtryUpdateList.Contains(e.ObjectId))
              {
                m_LiveGeomtryUpdateList.Add(e.ObjectId);
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_AddRhinoObject", ex);
          }
          
        }

        /// <summary>
        /// Wired to LocationChanged in the constructor, so each move of the panel while not
        /// activated shows this warning.
        /// </summary>
        void SetupForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!m_AccountActivated)
            {
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage image = MessageBoxImage.Exclamation;
                // DefaultDesktopOnly shows the box on the default desktop rather than owning it by
                // the panel's window.
                System.Windows.MessageBox.Show("OctaneRender for Rhino not activated.  Activate the plugin prior to use.", "Warning", button, image, MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
            }

        }

        private void RhinoDoc_SelectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            // Selection changes only flag the proxy button; RhinoApp_Idle rebuilds it.
            m_SceneMaterialsDirty = true;
        }

        private void RhinoDoc_DeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            m_SceneMaterialsDirty = true;
        }

        private void RhinoDoc_CloseDocument(object sender, DocumentEventArgs e)
        {
          try
          {
              // Closing a document closes the setup window with it.
              UiManager.CloseSetupWindow();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("RhinoDoc_CloseDocument", ex);
          }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
          try
          {
            // Until activated, any tab other than Activation bounces back; setting SelectedTab
            // raises this handler again, which then finds the Activation tab and does nothing.
            if (!m_AccountActivated)
            {
              if (tabControl1.SelectedTab != activationTabPage)
              {
                MessageBox.Show("Activate the plugin to access this Tab.");
                tabControl1.SelectedTab = activationTabPage;
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("tabControl1_SelectedIndexChanged", ex);
          }
        }

        /// <summary>
        /// Marks the account activated without any check and sets the status text; after this every
        /// tab can be opened.
        /// </summary>
        public void SetActivationStatus()
        {
            activationStatusLabel.Text = "Activation not required in DEMO version";
            m_AccountActivated = true;
        }

        /// <summary>
        /// Fills the eight device rows from Octane: for each device its name with compute model,
        /// whether it renders and whether it uses render priority; rows beyond the device count are
        /// hidden and cleared. The lists hold eight slots, so the first loop relies on there being
        /// at most eight devices.
        /// </summary>
        public void PopulateCudaDevices()
        {
            int deviceCount = OctaneWrapper.GetDeviceCount();

            // The log callback is detached while devices are queried and reattached at the end of
            // the method.
            OctaneWrapper.UnregisterLogCallback();

            int i;
            for (i = 0; i < deviceCount; i++)
            {
                String aLabel = OctaneWrapper.GetDeviceName(i);
                int aComputeModel = OctaneWrapper.GetDeviceComputeModel(i);
                // The compute model is divided by ten and shown with one decimal: 52 gives
                // "(compute model 5.2)", 61 gives "6.1".
                aLabel = aLabel + " (compute model " + (aComputeModel / 10.0).ToString("0.0") + ")";

                 m_CudaCheckBoxes[i].Enabled = true;
                 m_CudaDeviceLabels[i].Text = aLabel;
                 m_CudaCheckBoxes[i].Checked = OctaneWrapper.GetDeviceRenderActivity(i);
                 m_CudaPriorityCheckBoxes[i].Enabled = true;
                 m_CudaPriorityCheckBoxes[i].Checked = OctaneWrapper.GetDeviceUsesRenderPriority(i);
            }

            // With two devices, slots 2 to 7 (rows 3 to 8) are hidden, unchecked, disabled and
            // relabelled "Not Available".
            for (i=deviceCount; i<8; i++)
            {
                 m_CudaCheckBoxes[i].Visible = false;
                 m_CudaCheckBoxes[i].Checked = false;
                 m_CudaDeviceLabels[i].Text = "Not Available";
                 m_CudaDeviceLabels[i].Visible = false;
                 m_CudaCheckBoxes[i].Enabled = false;
                 m_CudaPriorityCheckBoxes[i].Enabled = false;
                 m_CudaPriorityCheckBoxes[i].Visible = false;
             }

            // Setting SelectedIndex raises renderPriorityComboBox_SelectedIndexChanged only when
            // the index changes; the explicit call below applies the stored priority in the
            // unchanged case too. Index 0 is Low, 1 Medium, 2 High.
            renderPriorityComboBox.SelectedIndex = UiManager.GetConfiguration().m_ConfigurationData.RenderPriority;
            OctaneWrapper.SetRenderPriority(UiManager.GetConfiguration().m_ConfigurationData.RenderPriority);
            OctaneWrapper.RegisterLogCallback();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
        }

        private void cudaDevicesApplyButton_Click(object sender, EventArgs e)
        {
          try
          {
            RenderManager.MenuCommand_ApplyCudaDevices();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("cudaDevicesApplyButton_Click", ex);
          }
        }

        private void cudaDevicesResetButton_Click(object sender, EventArgs e)
        {
          try
          {
            RenderManager.MenuCommand_ResetCudaDevices();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("cudaDevicesResetButton_Click", ex);
          }
        }

        private void SettingsOpenViewportButton_Click(object sender, EventArgs e)
        {
          try
          {
            UiManager.ShowViewportForm();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("SettingsOpenViewportButton_Click", ex);
          }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The selected item's Tag must be a Node; an item without one gets a message and the
            // parameter box is left as it was.
            Node theSelectedNode = settingsTreeView.SelectedNode.Tag as Node;
            if (theSelectedNode == null)
            {
                MessageBox.Show("Internal Error - unable to fill node edit box - no node info for the selected tree item.");
                return;
            }
            theSelectedNode.CreateNodeEditControls(groupBoxSettings);
        }


        private void treeView2_AfterSelect(object sender, TreeViewEventArgs e)
        {
            
        }

        private void treeView1MouseUp(object sender, MouseEventArgs e)
        {
            // A right-click first selects the item under the pointer, so menu commands act on it;
            // clicking empty space clears the selection and shows no menu. Selecting raises
            // AfterSelect, so the parameter box also switches to that item.
            if (e.Button == MouseButtons.Right)
            {
                settingsTreeView.SelectedNode = settingsTreeView.GetNodeAt(e.X, e.Y);

                if (settingsTreeView.SelectedNode != null)
                {
                    contextMenuStripSettings.Show(settingsTreeView.PointToScreen(e.Location));
                }
            }
        }

        private void treeView2MouseUp(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Handles a node-type combo box inside a group box. A node with no Octane API node that is
        /// not a null node is refused and its controls rebuilt; the delete entry detaches the node
        /// and makes it a null node; any other type name is looked up and swapped in through
        /// Node.ChangeNodeType. Choosing NOT_CONNECTED_STRING changes nothing.
        /// </summary>
        public void comboBoxNodeType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
          try
          {
            ComboBox tmpComboBox = sender as ComboBox;

            if (tmpComboBox != null)
            {
              String strComboItem = tmpComboBox.SelectedItem.ToString();

              // get the first combobox
              GroupBox PropertiesGroupBox = tmpComboBox.Parent as GroupBox;
              TreeView theTreeView = null;

              // A combo two levels below an OctaneMaterialTreeControl belongs to that control's
              // tree; any other combo is taken to belong to the settings tree.
              OctaneMaterialTreeControl octaneUserControl = tmpComboBox.Parent.Parent as OctaneMaterialTreeControl;
              if (octaneUserControl != null)
              {
                theTreeView = octaneUserControl.treeView1;
              }
              else
              {
                theTreeView = settingsTreeView;
              }

              if (theTreeView != null)
              {
                Node theNewSelectedTreeNode = theTreeView.SelectedNode.Tag as Node;

                if (theNewSelectedTreeNode.m_OctaneApiNode == IntPtr.Zero && theNewSelectedTreeNode.m_NullNode == false)
                {
                  MessageBox.Show("Node types cannot be changed on materials not used in the scene if the Viewport is open.");
                  // Rebuilding the edit controls resets the combo to the node's current type,
                  // undoing the user's pick.
                  theNewSelectedTreeNode.CreateNodeEditControls(PropertiesGroupBox);
                }
                else if (strComboItem != Node.NOT_CONNECTED_STRING)
                {
                  if (strComboItem == Node.DELETE_NODE_STRING)
                  {
                    // remove all children
                    Node nodeChild = theNewSelectedTreeNode.m_FirstChild;
                    // Child tree items are removed and unlinked from their Nodes before the child
                    // chain itself is dropped below.
                    while (nodeChild != null)
                    {
                      nodeChild.m_TreeNode.Remove();
                      nodeChild.m_TreeNode = null;
                      nodeChild = nodeChild.m_NextSibling;
                    }

                    // Clearing the pin on the parent's API node disconnects this node in Octane;
                    // with no parent API node only the local tree is reset.
                    if (theNewSelectedTreeNode.m_Parent.m_OctaneApiNode != System.IntPtr.Zero)
                    {
                      OctaneWrapper.SetPinNodeByPinName(theNewSelectedTreeNode.m_Parent.m_OctaneApiNode, theNewSelectedTreeNode.m_PinName, System.IntPtr.Zero);
                      RenderManager.UpdateChangeManager(false);
                    }

                    theNewSelectedTreeNode.m_FirstChild = null;
                    // The node becomes a null node of unknown type showing icon 0; SetChangedFlag
                    // then marks it modified.
                    theNewSelectedTreeNode.m_NullNode = true;
                    theNewSelectedTreeNode.m_OctaneApiNodeType = OctaneNodeType.NODETYPE_UNKNOWN;
                    theNewSelectedTreeNode.m_TreeNode.ImageIndex = 0;
                    theNewSelectedTreeNode.m_TreeNode.SelectedImageIndex = 0;
                    theNewSelectedTreeNode.SetTreeItemText();

                    theNewSelectedTreeNode.CreateNodeEditControls(PropertiesGroupBox);
                    theNewSelectedTreeNode.SetChangedFlag();
                  }
                  else
                  {
                    int index = 0;
                    int newNodeTypeIndex = -1;
                    // The type table is scanned until a row whose first column is "end"; the third
                    // column holds the display name compared with the combo text. The loop does
                    // not stop at a match, so with duplicate names the last row wins, and no match
                    // shows an error and leaves the node unchanged.
                    while (OctaneWrapper.ApiNodeTypesStr[index, 0] != "end")
                    {
                      if (strComboItem == OctaneWrapper.ApiNodeTypesStr[index, 2])
                      {
                        newNodeTypeIndex = index;
                      }
                      index++;
                    }

                    if (newNodeTypeIndex == -1)
                    {
                      MessageBox.Show("Error - node type not found");
                      return;
                    }

                    Node newNode = Node.ChangeNodeType(theNewSelectedTreeNode, newNodeTypeIndex);
                    newNode.CreateNodeEditControls(PropertiesGroupBox);
                    newNode.SetChangedFlag();
                  }
                }
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("comboBoxNodeType_SelectedIndexChanged", ex);
          }
        }

      /// <summary>
      /// Swaps the footer buttons for the status label and Cancel; ShowButtons reverses it.
      /// DoEvents repaints at once and also processes any queued input, such as a Cancel click, at
      /// that moment.
      /// </summary>
      public void HideButtons()
        {
            SettingsOpenViewportButton.Visible = false;
            ConfigurationButton.Visible = false;
            resolutionLockCheckBox.Visible = false;
            statusLabel.Visible = true;
            cancelButton.Visible = true;
            Application.DoEvents();
        }

        public void ShowButtons()
        {
            SettingsOpenViewportButton.Visible = true;
            ConfigurationButton.Visible = true;
            resolutionLockCheckBox.Visible = true;
            statusLabel.Visible = false;
            cancelButton.Visible = false;
            Application.DoEvents();
        }

        /// <summary>
        /// Each status update also pumps messages, so a queued Cancel click can run between steps
        /// of the caller's work.
        /// </summary>
        public void SetStatusText(String statusText)
        {
            this.statusLabel.Text = statusText;
            Application.DoEvents();
        }

        private void ConfigurationButton_Click(object sender, EventArgs e)
        {
          try
          {
            // The "_" prefix selects the English command name so the script works in any Rhino
            // language, and "-" selects the command-line form of the command.
            RhinoApp.RunScript("-_OptionsPage OctaneRender", false);
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("ConfigurationButton_Click", ex);
          }
        }

        /// <summary>
        /// Runs each time the menu opens. A tree render target other than the scene default must be
        /// the one saved for the active view, otherwise an error is shown and the method returns
        /// before the items are refreshed. Every item is then re-enabled and those that cannot
        /// apply are disabled. Items are found by their Text, so renaming one in the designer
        /// removes its rule.
        /// </summary>
        private void contextMenuStripSettings_Opening(object sender, CancelEventArgs e)
        {
          try
          {
            Node selectedNode = settingsTreeView.SelectedNode.Tag as Node;
            Node rendertarget = settingsTreeView.Nodes[0].Tag as Node;
            string viewportName = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.Name;
            if (rendertarget != ViewManager.GetDefaultSceneRenderTargetNode())
            {
              Node viewRendertarget = ViewManager.GetViewNode(new ElementIndex(viewportName));
              if (viewRendertarget != rendertarget)
              {
                MessageBox.Show("Error in contextMenuStripSettings_Opening - tree rendertarget does not match the view rendertarget");
                return;
              }
            }

            bool backgroundNodeExists = false;

            // The Rhino environment counts as having a background when it has a "texture" child;
            // without one, "Load Environment from Rhino" is disabled.
            Rhino.Render.RenderContent theTextureContent = Rhino.Render.RenderEnvironment.CurrentEnvironment.FindChild("texture");
            if (theTextureContent != null)
            {
              theTextureContent.Fields.GetField("filename");
              backgroundNodeExists = true;
            }

            ToolStripItemCollection items = contextMenuStripSettings.Items;
            ToolStripItem toolStripNodeGraphItem = null;
            ToolStripItem toolStripDownloadLiveDbItem = null;
            foreach (ToolStripItem item in items)
            {
              item.Enabled = true;
              if (item.Text == "Show Node Graph")
              {
                toolStripNodeGraphItem = item;
              }
              if (item.Text == "Download LiveDb")
              {
                toolStripDownloadLiveDbItem = item;
              }
              if (item.Text == "Export Scene to OCS")
              {
                UiManager.IsViewportOpen();
              }
              // This item's text flips between two labels, so both are matched;
              // loadBackgroundImageToolStripMenuItem_Click chooses its action by the same test.
              if ((item.Text == "Load Background Image") || (item.Text == "Clear Background Image"))
              {
                if (RenderManager.IsBackgroundImageLoaded())
                {
                  item.Text = "Clear Background Image";
                }
                else
                {
                  item.Text = "Load Background Image";
                }
              }
              if ((item.Text == "Load Environment from Rhino") && (!backgroundNodeExists))
              {
                item.Enabled = false;
              }
              // Paste is enabled only when the selected node accepts what is on the clipboard.
              if (item.Text == "Paste" && !selectedNode.CanPasteFromClipboard())
              {
                item.Enabled = false;
              }
              if ((item.Text == "Load from Default") && !Node.DefaultFileExists("default rendertarget"))
              {
                item.Enabled = false;
              }

              // Delete is enabled only when the render target has a saved view entry and Save only
              // when it has none; with no element index only Delete is disabled, and with no
              // render target both are.
              if (rendertarget != null)
              {
                if (rendertarget.m_ElementIndex == null)
                {
                  if (item.Text == "Delete Rendertarget from View")
                  {
                    item.Enabled = false;
                  }
                }
                else
                {
                  if ((item.Text == "Delete Rendertarget from View") && (ViewManager.GetViewNode(rendertarget.m_ElementIndex) == null))
                  {
                    item.Enabled = false;
                  }
                  if ((item.Text == "Save Rendertarget to View") && (ViewManager.GetViewNode(rendertarget.m_ElementIndex) != null))
                  {
                    item.Enabled = false;
                  }
                }
              }
              else
              {
                if (item.Text == "Delete Rendertarget from View")
                {
                  item.Enabled = false;
                }
                if (item.Text == "Save Rendertarget to View")
                {
                  item.Enabled = false;
                }
              }
            }
            // Removal waits until after the loop because changing the collection during foreach
            // would throw; the items stay off the menu from then on.
            if (toolStripNodeGraphItem != null)
            {
              items.Remove(toolStripNodeGraphItem);
            }
            if (toolStripDownloadLiveDbItem != null)
            {
              items.Remove(toolStripDownloadLiveDbItem);
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("contextMenuStripSettings_Opening", ex);
          }
        }

        private void contextMenuStripMaterials_Opening(object sender, CancelEventArgs e)
        {
            
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            // This and the menu handlers below each forward to one ViewManager command and report
            // any exception instead of letting it reach Rhino.
            ViewManager.MenuCommand_Copy();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("copyToolStripMenuItem_Click", ex);
          }
        }

        private void pasteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_Paste();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("pasteToolStripMenuItem1_Click", ex);
          }

        }

        private void saveAsDefaultToolStripMenuItem1_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_SaveToDefault();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("saveAsDeafultToolStripMenuItem1_Click", ex);
          }
        }

        private void loadFromDefaultToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_LoadFromDefault();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("loadFromDefaultToolStripMenuItem_Click_1", ex);
          }
        }

        private void saveRendertargetToViewToolStripMenuItem1_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_SaveToView();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("saveRendertargetToViewToolStripMenuItem1_Click", ex);
          }
        }

        private void deleteRendertargetFromViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_DeleteFromView();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("deleteRendertargetFromViewToolStripMenuItem_Click", ex);
          }
        }

        private void exportRendertargetSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_Export();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("exportRendertargetSettingsToolStripMenuItem_Click", ex);
          }
        }

        private void importRendertargetSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            ViewManager.MenuCommand_Import();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("importRendertargetSettingsToolStripMenuItem_Click", ex);
          }
        }

        private void activateButton_Click(object sender, EventArgs e)
        {
          try
          {
            // The credentials go straight from the two text boxes to RenderManager; nothing is
            // checked in this form.
            RenderManager.MenuCommand_Activate(usernameTextBox.Text, passwordTextBox.Text);
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("activateButton_Click", ex);
          }
        }

        private void deactivateButton_Click(object sender, EventArgs e)
        {
          try
          {
            RenderManager.MenuCommand_Deactivate(usernameTextBox.Text, passwordTextBox.Text);
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("deactivateButton_Click", ex);
          }
        }

        private void SetupForm_Load(object sender, EventArgs e)
        {
        }

        private void cudaErrorsButton_Click(object sender, EventArgs e)
        {
            OctaneWrapper.OpenLogWindow();
        }

        private void resolutionLockCheckBox_CheckedChanged(object sender, EventArgs e)
        {
          try
          {
            // With the lock off and the viewport open, the resolution node takes the viewport
            // panel's size less UiManager.viewportPadding on each axis, so a 900×600 panel gives
            // (900 − p, 600 − p); the value goes to Octane and the tree, and the edit box is
            // rebuilt if resolution is selected. Otherwise only the item text and edit box are
            // refreshed.
            if (UiManager.IsSetupWindowOpen())
            {
              if (!UiManager.IsResolutionLocked() && UiManager.IsViewportOpen())
              {
                Node theResolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                theResolutionNode.m_NodeValueInt3.x = UiManager.GetViewportForm().panel1.Width - UiManager.viewportPadding;
                theResolutionNode.m_NodeValueInt3.y = UiManager.GetViewportForm().panel1.Height - UiManager.viewportPadding;
                theResolutionNode.SetOctaneApiNodeValue();
                theResolutionNode.SetTreeItemText();

                if (settingsTreeView.SelectedNode != null)
                {
                  Node theSelectedNode = settingsTreeView.SelectedNode.Tag as Node;
                  if (theSelectedNode == theResolutionNode)
                  {
                    theResolutionNode.CreateNodeEditControls(groupBoxSettings);
                  }
                }
                RenderManager.UpdateChangeManager(false);
              }
              else
              {
                Node theResolutionNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");
                theResolutionNode.SetTreeItemText();
                if (settingsTreeView.SelectedNode != null)
                {
                  Node theSelectedNode = settingsTreeView.SelectedNode.Tag as Node;
                  if (theSelectedNode == theResolutionNode)
                  {
                    theResolutionNode.CreateNodeEditControls(groupBoxSettings);
                  }
                }
              }
            }
            // The lock state is saved whenever the steps above did not throw, whether or not the
            // setup window is open.
            UiManager.SaveResolutionLockToConfiguration();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("resolutionLockCheckBox_CheckedChanged", ex);
          }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The Cancel button is visible only between HideButtons and ShowButtons.
            RenderManager.CancelLoad();
        }

        private void renderPriorityComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
          try
          {
            // Saved first, so the choice persists even if applying it to Octane fails.
            UiManager.GetConfiguration().m_ConfigurationData.RenderPriority = renderPriorityComboBox.SelectedIndex;
            UiManager.GetConfiguration().SaveSettings();
            OctaneWrapper.SetRenderPriority(UiManager.GetConfiguration().m_ConfigurationData.RenderPriority);
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("renderPriorityComboBox_SelectedIndexChanged", ex);
          }
        }

        private void viewNodeGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            OctaneWrapper.ShowGraphWindow();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("viewNodeGraphToolStripMenuItem_Click", ex);
          }
        }


        private void showNodeWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            OctaneWrapper.ShowGraphWindow();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("showNodeWindowToolStripMenuItem_Click", ex);
          }
        }
        public void SelectMaterialTab()
        {
        }

        private void loadBackgroundImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles by the same test the Settings menu uses to label this item.
            if (RenderManager.IsBackgroundImageLoaded())
            {
                RenderManager.MenuCommand_ClearBackgroundImage();
            }
            else
            {
                RenderManager.MenuCommand_LoadBackgroundImage();
            }
        }

        private void comboBoxSelectionMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void sceneMaterialsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Creates a proxy for the selected block instance on first load, then reads the OBJ. The
        /// proxy is saved to the scene before the refresh prompt, since a refresh drops proxies
        /// without saved data, and the text box is updated after it.
        /// </summary>
        private void objSelectFileButton_Click(object sender, EventArgs e)
        {
          try
          {
            OpenFileDialog objFileDialog = new OpenFileDialog();
            objFileDialog.Filter = "OBJ Files|*.obj";
            objFileDialog.Title = "Select a Geometry File";
            if (objFileTextBox.Text != "")
            {
              // The dialog starts in the folder of the file already shown, if any.
              objFileDialog.InitialDirectory = Path.GetDirectoryName(objFileTextBox.Text);
            }

            if (objFileDialog.ShowDialog() == DialogResult.OK)
            {
              // Proxies are keyed by the selected element's proxy index; an entry is created only
              // when the element has none yet.
              if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex) == false)
              {
                if (objFileDialog.FileName != "")
                {
                  ProxyManager.AddProxy();
                }
              }
              ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
              theProxyInfo.m_ObjFilename = objFileDialog.FileName;
              theProxyInfo.SetIsOrbx();
              // The wait cursor covers the load; the catch block also restores the default cursor
              // so a failing load does not leave it set.
              this.Cursor = Cursors.WaitCursor;
              theProxyInfo.LoadObj();
              this.Cursor = Cursors.Default;
              theProxyInfo.SaveToSceneData();

              if (UiManager.IsViewportOpen())
              {
                if (MessageBox.Show("You will need to refresh the Octane scene for this change to be seen.  Refresh now?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                  RenderManager.MenuCommand_Refresh();
                }
              }

              // Button states depend on this text, so it is set before they are recomputed.
              objFileTextBox.Text = objFileDialog.FileName;
              SetObjButtonStatus();
              SetCsvButtonStatus();
              RenderManager.UpdateChangeManager(false);
              ProxyManager.DeleteUnusedMaterials();
              ProxyManager.SetupProxyButton();
            }
          }
          catch (System.Exception ex)
          {
            this.Cursor = Cursors.Default;
            UiManager.DisplayException("objSelectFileButton_Click", ex);
          }
        }

        /// <summary>
        /// Delete is available only while a proxy file is shown.
        /// </summary>
        public void SetObjButtonStatus()
        {
            if (objFileTextBox.Text == "")
            {
                objDeleteButton.Enabled = false;
            }
            else
            {
                objDeleteButton.Enabled = true;
            }
        }

        /// <summary>
        /// CSV controls depend on the proxy file: with no file both are disabled; with one, Select
        /// is enabled and Delete only while a CSV path is shown.
        /// </summary>
        public void SetCsvButtonStatus()
        {
            if (objFileTextBox.Text == "")
            {
                csvSelectFileButton.Enabled = false;
                csvDeleteButton.Enabled = false;
            }
            else
            {
                csvSelectFileButton.Enabled = true;
                if (csvFileTextBox.Text == "")
                {
                    csvDeleteButton.Enabled = false;
                }
                else
                {
                    csvDeleteButton.Enabled = true;
                }
            }
        }

        private void objDeleteButton_Click(object sender, EventArgs e)
        {
          try
          {
            // Scene data is deleted while the ProxyInfo is still reachable, then its dictionary
            // entry is removed.
            if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex))
            {
              ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
              theProxyInfo.DeleteSceneData();
              ProxyManager.m_Proxys.Remove(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex);
            }

            if (UiManager.IsViewportOpen())
            {
              if (MessageBox.Show("You will need to refresh the Octane scene for this change to be seen.  Refresh now?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
              {
                RenderManager.MenuCommand_Refresh();
              }
            }
            // The controls are reset even when the element had no proxy.
            objFileTextBox.Text = "";

            SetObjButtonStatus();
            SetCsvButtonStatus();
            RenderManager.UpdateChangeManager(false);
            ProxyManager.DeleteUnusedMaterials();
            ProxyManager.SetupProxyButton();
            HostManager.PopulateSelectionMaterialsComboBox();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("objDeleteButton_Click", ex);
          }
        }

        public void scaleAllAxisCheckBox_CheckedChanged(object sender, EventArgs e)
        {
          try
          {
            // Updates which boxes are editable, then pushes the new setting together with all
            // current values into the proxy.
            EnableScaleTextBoxes();
            UpdateProxyFromDialog();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("scaleAllAxisCheckBox_CheckedChanged", ex);
          }
        }

        /// <summary>
        /// Y and Z are disabled when scaling all axes, since TextBox_TextChanged then copies X into
        /// both, or when the selection is not a proxy; X stays enabled in both cases.
        /// </summary>
        public void EnableScaleTextBoxes()
        {
            if ((scaleAllAxisCheckBox.Checked)||(!ProxyManager.ElementIsAProxy()))
            {
                yScaleTextBox.Enabled = false;
                zScaleTextBox.Enabled = false;
                yScaleTrackBar.Enabled = false;
                zScaleTrackBar.Enabled = false;
            }
            else
            {
                yScaleTextBox.Enabled = true;
                zScaleTextBox.Enabled = true;
                yScaleTrackBar.Enabled = true;
                zScaleTrackBar.Enabled = true;
            }
        }

        private void trackBar_Scroll(object sender, EventArgs e)
        {
            // Writing the text raises TextBox_TextChanged, which already pushes the values, and
            // the direct call then pushes them again. Scroll is raised only by user moves, so
            // setting Value in TextBox_TextChanged does not loop back here.
            int value = (sender as TrackBar).Value;
            TextBox theTextBox = (sender as TrackBar).Tag as TextBox;
            theTextBox.Text = value.ToString();
            UpdateProxyFromDialog();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
          try
          {
            // After pushing the boxes into the proxy, X is mirrored into Y and Z when scaling all
            // axes, and all six bars move to the proxy's values. The cast truncates: a typed 12.7
            // puts the bar at 12. UpdateProxyFromDialog has already clamped each value to its
            // bar's range, so setting Value stays in range.
            if (m_IgnoreProxyTextChangedEvent)
            {
              return;
            }
            UpdateProxyFromDialog();
            if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex))
            {
              ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
              if (theProxyInfo.m_ScaleAllAxis == true)
              {
                theProxyInfo.m_YScale = theProxyInfo.m_XScale;
                theProxyInfo.m_ZScale = theProxyInfo.m_XScale;
                // These writes raise this handler again for the Y and Z boxes; those passes copy
                // the same X value, so the chain settles.
                yScaleTextBox.Text = theProxyInfo.m_YScale.ToString();
                zScaleTextBox.Text = theProxyInfo.m_ZScale.ToString();
              }
              xScaleTrackBar.Value = (int)theProxyInfo.m_XScale;
              yScaleTrackBar.Value = (int)theProxyInfo.m_YScale;
              zScaleTrackBar.Value = (int)theProxyInfo.m_ZScale;
              xRotationTrackBar.Value = (int)theProxyInfo.m_XRotation;
              yRotationTrackBar.Value = (int)theProxyInfo.m_YRotation;
              zRotationTrackBar.Value = (int)theProxyInfo.m_ZRotation;
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("TextBox_TextChanged", ex);
          }
        }

        private void csvSelectFileButton_Click(object sender, EventArgs e)
        {
          try
          {
            OpenFileDialog csvFileDialog = new OpenFileDialog();
            csvFileDialog.Filter = "CSV Files|*.csv";
            csvFileDialog.Title = "Select a Transform File";
            if (csvFileTextBox.Text != "")
            {
              csvFileDialog.InitialDirectory = Path.GetDirectoryName(csvFileTextBox.Text);
            }

            if (csvFileDialog.ShowDialog() == DialogResult.OK)
            {
              csvFileTextBox.Text = csvFileDialog.FileName;
              // The proxy must already exist for the selected element; the CSV buttons are enabled
              // only while a proxy file is shown.
              ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
              theProxyInfo.m_CsvFilename = csvFileDialog.FileName;
              theProxyInfo.LoadCsv();
              theProxyInfo.SaveToSceneData();
              SetCsvButtonStatus();
              RenderManager.UpdateChangeManager(false);
            } 
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("csvSelectFileButton_Click", ex);
          }
        }

        private void csvDeleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                csvFileTextBox.Text = "";
                // Loading with an empty filename is how the CSV is dropped here; the result is
                // then saved to the scene.
                ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
                theProxyInfo.m_CsvFilename = "";
                theProxyInfo.LoadCsv();
                theProxyInfo.SaveToSceneData();
                SetCsvButtonStatus();
                RenderManager.UpdateChangeManager(false);
            }
            catch (System.Exception ex)
            {
              UiManager.DisplayException("csvSelectFileButton_Click", ex);
            }
        }

        /// <summary>
        /// Copies the Geometry tab into the selected proxy, then saves it to scene data and updates
        /// its live parameters. Each of the six values is parsed on its own: text that does not
        /// parse, such as "" or "abc", throws inside its own try and leaves that field's previous
        /// value. A parsed value outside its bar's range is clamped and written back, so a scale of
        /// "1500" becomes 1000 and a rotation of "-15" becomes 0. Double.Parse follows the current
        /// culture's number format.
        /// </summary>
        private void UpdateProxyFromDialog()
        {
            if (ProxyManager.m_CurrentSelectedElementIndex == null)
            {
                return;
            }
            if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex) == false)
            {
                return;
            }

            ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];

            theProxyInfo.m_ScaleAllAxis = scaleAllAxisCheckBox.Checked;
            theProxyInfo.m_HideProxyItem = proxyHideCheckBox.Checked;
            try
            {
                theProxyInfo.m_XScale = Double.Parse(xScaleTextBox.Text);
                if (theProxyInfo.m_XScale < xScaleTrackBar.Minimum)
                {
                    theProxyInfo.m_XScale = xScaleTrackBar.Minimum;
                    // Rewriting the text raises TextBox_TextChanged, which runs this method again
                    // with the now in-range value, so the recursion ends after one more pass.
                    xScaleTextBox.Text = theProxyInfo.m_XScale.ToString();
                }
                if (theProxyInfo.m_XScale > xScaleTrackBar.Maximum)
                {
                    theProxyInfo.m_XScale = xScaleTrackBar.Maximum;
                    xScaleTextBox.Text = theProxyInfo.m_XScale.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                theProxyInfo.m_YScale = Double.Parse(yScaleTextBox.Text);
                if (theProxyInfo.m_YScale < yScaleTrackBar.Minimum)
                {
                    theProxyInfo.m_YScale = yScaleTrackBar.Minimum;
                    yScaleTextBox.Text = theProxyInfo.m_YScale.ToString();
                }
                if (theProxyInfo.m_YScale > yScaleTrackBar.Maximum)
                {
                    theProxyInfo.m_YScale = yScaleTrackBar.Maximum;
                    yScaleTextBox.Text = theProxyInfo.m_YScale.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                theProxyInfo.m_ZScale = Double.Parse(zScaleTextBox.Text);
                if (theProxyInfo.m_ZScale < zScaleTrackBar.Minimum)
                {
                    theProxyInfo.m_ZScale = zScaleTrackBar.Minimum;
                    zScaleTextBox.Text = theProxyInfo.m_ZScale.ToString();
                }
                if (theProxyInfo.m_ZScale > zScaleTrackBar.Maximum)
                {
                    theProxyInfo.m_ZScale = zScaleTrackBar.Maximum;
                    zScaleTextBox.Text = theProxyInfo.m_ZScale.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                theProxyInfo.m_XRotation = Double.Parse(xRotationTextBox.Text);
                if (theProxyInfo.m_XRotation < xRotationTrackBar.Minimum)
                {
                    theProxyInfo.m_XRotation = xRotationTrackBar.Minimum;
                    xRotationTextBox.Text = theProxyInfo.m_XRotation.ToString();
                }
                if (theProxyInfo.m_XRotation > xRotationTrackBar.Maximum)
                {
                    theProxyInfo.m_XRotation = xRotationTrackBar.Maximum;
                    xRotationTextBox.Text = theProxyInfo.m_XRotation.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                theProxyInfo.m_YRotation = Double.Parse(yRotationTextBox.Text);
                if (theProxyInfo.m_YRotation < yRotationTrackBar.Minimum)
                {
                    theProxyInfo.m_YRotation = yRotationTrackBar.Minimum;
                    yRotationTextBox.Text = theProxyInfo.m_YRotation.ToString();
                }
                if (theProxyInfo.m_YRotation > yRotationTrackBar.Maximum)
                {
                    theProxyInfo.m_YRotation = yRotationTrackBar.Maximum;
                    yRotationTextBox.Text = theProxyInfo.m_YRotation.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                theProxyInfo.m_ZRotation = Double.Parse(zRotationTextBox.Text);
                if (theProxyInfo.m_ZRotation < zRotationTrackBar.Minimum)
                {
                    theProxyInfo.m_ZRotation = zRotationTrackBar.Minimum;
                    zRotationTextBox.Text = theProxyInfo.m_ZRotation.ToString();
                }
                if (theProxyInfo.m_ZRotation > zRotationTrackBar.Maximum)
                {
                    theProxyInfo.m_ZRotation = zRotationTrackBar.Maximum;
                    zRotationTextBox.Text = theProxyInfo.m_ZRotation.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            // Saved on every change so the scene always holds the latest values.
            theProxyInfo.SaveToSceneData();
            theProxyInfo.UpdateLiveParameters();
            RenderManager.UpdateChangeManager(false);
        }

        private void liveUpdateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_IgnoreLiveUpdateCheckboxChange)
            {
                // The live-geometry object is registered or removed either way; the message only
                // tells the user a refresh is needed while the viewport is open.
                if (UiManager.IsViewportOpen())
                {
                    MessageBox.Show("You will need to refresh the Octane scene in order for this change to be made.");
                }
                if (liveUpdateCheckBox.Checked == true)
                {
                    ProxyManager.SetLiveGeometryObject();
                }
                else
                {
                    ProxyManager.RemoveLiveGeometryObject();
                }
            }
        }

        private void loadEnvironmentFromRhinoToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            // Reads the file path from the environment's "texture" child and switches the render
            // target's environment to lighting from that file; nothing happens if any link in that
            // chain is missing.
            var theTextureContent = Rhino.Render.RenderEnvironment.CurrentEnvironment.FindChild("texture");
            if (theTextureContent != null)
            {
              Rhino.Render.Fields.StringField filenameField = theTextureContent.Fields.GetField("filename") as Rhino.Render.Fields.StringField;
              if (filenameField != null)
              {
                Node theEnvironmentNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("environment");
                if (theEnvironmentNode != null)
                {
                  string theFilename = filenameField.Value;
                  ViewManager.ChangeToEnvironmentLighting(theFilename);
                }
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("loadEnvironmentFromRhinoToolStripMenuItem_Click_1", ex);
          }
        }

        private void createEmitterButton_Click(object sender, EventArgs e)
        {
          try
          {
            HostManager.MenuCommand_CreateEmitter();
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("createEmitterButton_Click", ex);
          }
        }

        private void reloadAllTexturemapsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
          try
          {
            // Texture maps are reloaded for the render target's tree and for every Octane material
            // that has a node, then one change-manager update covers all of them.
            RenderManager.GetCurrentRenderTargetNode().ReloadAllTexturemaps();
            foreach (RenderMaterial renderMaterial in RhinoDoc.ActiveDoc.RenderMaterials)
            {
              OctaneRenderMaterial octaneRenderMaterial = renderMaterial as OctaneRenderMaterial;
              if ((octaneRenderMaterial != null) && (octaneRenderMaterial.m_MaterialNode != null))
                octaneRenderMaterial.m_MaterialNode.ReloadAllTexturemaps();
            }
            RenderManager.UpdateChangeManager(false);
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("reloadAllTexturemapsToolStripMenuItem_Click", ex);
          }
        }

        private void convertAllMaterialsToOctaneMaterialsToolStripMenuItem_Click(object sender, EventArgs e)
        {
          try
          {
            HostManager.MenuCommand_ConvertAllRhinoMaterialsToOctaneMaterials();
            // The success message appears only when the conversion returns without throwing.
            Rhino.UI.Dialogs.ShowMessageBox("All used Rhino materials and layers have been converted to Octane materials.", "Success");
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("convertAllMaterialsToOctaneMaterialsToolStripMenuItem_Click", ex);
          }
        }

        private void downloadLiveDbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HostManager.DownloadLiveDb();
        }

        private void exportSceneToOCSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Rhino.UI.Dialogs.ShowMessageBox("Export to OCS is not available in the demo version of the plugin", "Error");
        }

        private void proxyHideCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // UpdateProxyFromDialog reads the Hide box together with all the scale and
                // rotation boxes, so toggling it also re-saves those values.
                UpdateProxyFromDialog();
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("scaleAllAxisCheckBox_CheckedChanged", ex);
            }
        }

        private void exportSceneToORBXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Rhino.UI.Dialogs.ShowMessageBox("Export to ORBX is not available in the demo version of the plugin", "Error");
        }

        public void LinkMaterialToObject(System.Guid materialId, System.Guid objectId)
        {
            // One object per material: linking a second object to the same material replaces the
            // first.
            m_MaterialGeometryDictionary[materialId] = objectId;
        }

        public void ClearMaterialToObjectLinks()
        {
            m_MaterialGeometryDictionary = new Dictionary<System.Guid, System.Guid>();
        }

        private void captureCameraPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AnimationForm.LoadCameraTrackIntoOctane();
        }

        private void networkRenderingButton_Click(object sender, EventArgs e)
        {
            OctaneWrapper.OpenOctaneNetworkPreferences();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the unit choice as the list index plus one: "Millimeters" (index 0) gives 1,
            // "Meters" (index 3) gives 4, and no selection (index −1) gives 0.
            if (m_IgnoreObjScaleChangedEvent)
            {
                return;
            }
            ProxyInfo aProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
            aProxyInfo.m_OctaneScale = objScaleComboBox.SelectedIndex + 1;
            aProxyInfo.SaveToSceneData();

            if (UiManager.IsViewportOpen())
            {
                if (MessageBox.Show("You will need to refresh the Octane scene for this change to be seen.  Refresh now?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    RenderManager.MenuCommand_Refresh();
                }
            } 

        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Turning sync off only unchecks the item; turning it on syncs at once, and later
            // texture changes sync again through RenderContent_ContentChanged.
            if (syncEnvironmentStripMenuItem.Checked)
            {
                syncEnvironmentStripMenuItem.Checked = false;
                return;
            }
            syncEnvironmentStripMenuItem.Checked = true;
            SyncEnvironmentToRhino();        
        }

        /// <summary>
        /// Pushes Rhino's environment into the render target's environment texture, only while the
        /// viewport is open, sync is on and that texture node is one of the three image types. A
        /// file-based texture passes its path; otherwise the texture is sampled pixel by pixel into
        /// an RGBA float buffer handed to Octane.
        /// </summary>
        public void SyncEnvironmentToRhino()
        {
          try
          {
            if (!UiManager.IsViewportOpen())
            {
              return;
            }

            RenderEnvironment theRenderEnvironment = RenderEnvironment.CurrentEnvironment;
            if (theRenderEnvironment != null)
            {
              if (syncEnvironmentStripMenuItem.Checked)
              {
                Node environmentNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("environment");
                if (environmentNode != null)
                {
                  Node textureNode = environmentNode.GetChildNode("texture");
                  if (textureNode != null)
                  {
                    if ((textureNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE) ||
                       (textureNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_IMAGE) ||
                       (textureNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE))
                    {
                      RenderTexture theTexture = RenderEnvironment.CurrentEnvironment.FindChild("texture") as RenderTexture;
                      if (theTexture != null)
                      {
                        Rhino.Render.Fields.StringField theFilename = theTexture.Fields.GetField("filename") as Rhino.Render.Fields.StringField;
                        if (theFilename != null)
                        {
                          textureNode.m_NodeValueString = theFilename.Value;
                          textureNode.SetOctaneApiNodeValue();
                          textureNode.SetTreeItemText();
                          // The node is updated without restarting the render, then marked
                          // changed.
                          textureNode.UpdateWithoutRestarting();
                          textureNode.SetChangedFlag();
                        }
                        else
                        {
                          TextureEvaluator theTextureEvaluator = theTexture.CreateEvaluator();
                          object aValue = theTexture.GetParameter("pixel-height");
                          // Convert.ToInt32 of a missing (null) parameter gives 0, so a texture
                          // without pixel sizes yields size 0 and nothing is sampled.
                          Int32 imageHeight = Convert.ToInt32(aValue);
                          aValue = theTexture.GetParameter("pixel-width");
                          Int32 imageWidth = Convert.ToInt32(aValue);
    
                          int size;
                          size = imageHeight * imageWidth;
                          if (size > 0)
                          {
                            // Four floats per pixel in row order: in a 4×2 image the buffer holds
                            // 32 floats, and pixel (3, 1) fills slots 28 to 31 as R, G, B, A.
                            float[] texturemapData = new float[size * 4];
                            for (int y = 0; y < imageHeight; y++)
                            {
                              for (int x = 0; x < imageWidth; x++)
                              {
                                // Our texture map image is a spherical map which means we need
                                //  to attempt to remap our image according to spherical coordinates.
                                //  Let's evaluate pixels incrementally according to the width and
                                //  height and adjust according to the parametric span of (0-1) 
                                //  ... note that textureValue.U represents the "width" for the image
                                //      whereas textureValue.V is actually the height.
                                //  Additionally, we're going to add an offset of 1/4 as our HDR images
                                //   are a bit offset by default.
                                double u = (((double)x / (double)imageWidth)) + 0.25;
                                // With width 4, x = 3 gives 0.75 + 0.25 = 1.0, which is not above
                                // 1 and stays; x = 0 gives 0.25; with width 8, x = 7 gives 1.125
                                // and wraps to 0.125. V is y / height, so row 1 of 2 samples at
                                // 0.5.
                                if (u > 1)
                                {
                                  u = u - 1;
                                }
                                Color4f pixel = theTextureEvaluator.GetColor(new Point3d(u, ((double)y / (double)imageHeight), 0), new Vector3d(0, 0, 0), new Vector3d(0, 0, 0));
                                texturemapData[(y * imageWidth + x) * 4] = pixel.R;
                                texturemapData[(y * imageWidth + x) * 4 + 1] = pixel.G;
                                texturemapData[(y * imageWidth + x) * 4 + 2] = pixel.B;
                                texturemapData[(y * imageWidth + x) * 4 + 3] = pixel.A;
                              }
                            }
                            ;
                            // Passing the first element by ref gives Octane the start of the
                            // contiguous array; the size check above keeps this from indexing an
                            // empty array.
                            OctaneWrapper.SetImageBitmap(textureNode.m_OctaneApiNode, ref texturemapData[0], imageWidth, imageHeight);
                            textureNode.UpdateWithoutRestarting();
                          }
                          if (theTextureEvaluator != null)
                          {
                            // The evaluator is released whether or not any pixels were sampled.
                            theTextureEvaluator.Dispose();
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("SyncEnvironmentToRhino", ex);
          }
        }

        /// <summary>
        /// Copies the selected proxy's settings to every other instance of the same block
        /// definition, including reference objects but not grips or lights. Existing proxies on
        /// those instances are overwritten field by field, and missing ones are created and added
        /// under the instance's id. Each replica reloads its geometry and is saved, and one refresh
        /// prompt follows at the end.
        /// </summary>
        private void objReplicateButton_Click(object sender, EventArgs e)
        {
          try
          {
            if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex) == false)
            {
              MessageBox.Show("There is no proxy information saved to this block instance.", "Error");
              return;
            }
            ProxyInfo theStartProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];

            // Proxy indexes are object ids, so the start instance is found directly from its
            // proxy's index.
            RhinoObject theStartInstanceObject = RhinoDoc.ActiveDoc.Objects.Find(theStartProxyInfo.m_ElementIndex.m_ProxyIndex);
            InstanceObject startInstanceObject = theStartInstanceObject as InstanceObject;
            InstanceDefinition theInstanceDefinition = startInstanceObject.InstanceDefinition;
            ObjectEnumeratorSettings objectsSettings = new ObjectEnumeratorSettings();
            objectsSettings.IncludeGrips = false;
            objectsSettings.IncludeLights = false;
            objectsSettings.ReferenceObjects = true;
            RhinoDoc.ActiveDoc.Objects.GetObjectList(objectsSettings);

            foreach (var theRhinoObject in RhinoDoc.ActiveDoc.Objects.GetObjectList(objectsSettings))
            {
              InstanceObject theInstanceObject = theRhinoObject as InstanceObject;
              // The start instance is skipped; only other instances of the same definition are
              // changed.
              if ((theInstanceObject != null) && (theInstanceObject.Id != startInstanceObject.Id) && (theInstanceObject.InstanceDefinition.Id == theInstanceDefinition.Id))
              {
                ProxyInfo theReplicaInfo = null;
                if (ProxyManager.m_Proxys.ContainsKey(theInstanceObject.Id))
                {
                  theReplicaInfo = ProxyManager.m_Proxys[theInstanceObject.Id];
                }
                bool newInfo = false;
                if (theReplicaInfo == null)
                {
                  newInfo = true;
                  theReplicaInfo = new ProxyInfo();
                }
                theReplicaInfo.m_ElementIndex = new ElementIndex(theInstanceObject.Id);
                theReplicaInfo.m_ObjFilename = theStartProxyInfo.m_ObjFilename;
                theReplicaInfo.SetIsOrbx();
                theReplicaInfo.m_CsvFilename = theStartProxyInfo.m_CsvFilename;
                theReplicaInfo.m_ScaleAllAxis = theStartProxyInfo.m_ScaleAllAxis;
                theReplicaInfo.m_Scale = theStartProxyInfo.m_Scale;
                theReplicaInfo.m_XScale = theStartProxyInfo.m_XScale;
                theReplicaInfo.m_YScale = theStartProxyInfo.m_YScale;
                theReplicaInfo.m_ZScale = theStartProxyInfo.m_ZScale;
                theReplicaInfo.m_XRotation = theStartProxyInfo.m_XRotation;
                theReplicaInfo.m_YRotation = theStartProxyInfo.m_YRotation;
                theReplicaInfo.m_ZRotation = theStartProxyInfo.m_ZRotation;
                theReplicaInfo.m_HideProxyItem = theStartProxyInfo.m_HideProxyItem;
                theReplicaInfo.m_OctaneScale = theStartProxyInfo.m_OctaneScale;
                if (newInfo == true)
                {
                  ProxyManager.m_Proxys.Add(theReplicaInfo.m_ElementIndex.m_ProxyIndex, theReplicaInfo);
                }
                // Loaded through the dictionary entry, which is the same object as theReplicaInfo
                // in both the new and the existing case.
                ProxyManager.m_Proxys[theReplicaInfo.m_ElementIndex.m_ProxyIndex].LoadObj();
                theReplicaInfo.SaveToSceneData();
              }
            }

            if (UiManager.IsViewportOpen())
            {
              if (MessageBox.Show("You will need to refresh the Octane scene for this change to be seen.  Refresh now?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
              {
                RenderManager.MenuCommand_Refresh();
              }
            } 
          }
          catch (System.Exception ex)
          {
            UiManager.DisplayException("objReplicateButton_Click", ex);
          }
        }

        private void objSelectORBXButton_Click(object sender, EventArgs e)
        {
          try
          {
            // Follows the OBJ path step for step, storing the ORBX path in the same filename field
            // and text box.
            OpenFileDialog objFileDialog = new OpenFileDialog();
            objFileDialog.Filter = "ORBX Files|*.orbx";
            objFileDialog.Title = "Select a Geometry File";
            if (objFileTextBox.Text != "")
            {
              objFileDialog.InitialDirectory = Path.GetDirectoryName(objFileTextBox.Text);
            }

            if (objFileDialog.ShowDialog() == DialogResult.OK)
            {
              if (ProxyManager.m_Proxys.ContainsKey(ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex) == false)
              {
                if (objFileDialog.FileName != "")
                {
                  ProxyManager.AddProxy();
                }
              }
              ProxyInfo theProxyInfo = ProxyManager.m_Proxys[ProxyManager.m_CurrentSelectedElementIndex.m_ProxyIndex];
              theProxyInfo.m_ObjFilename = objFileDialog.FileName;
              this.Cursor = Cursors.WaitCursor;
              theProxyInfo.SetIsOrbx();
              theProxyInfo.LoadObj();
              this.Cursor = Cursors.Default;
              theProxyInfo.SaveToSceneData();

              if (UiManager.IsViewportOpen())
              {
                if (MessageBox.Show("You will need to refresh the Octane scene for this change to be seen.  Refresh now?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                  RenderManager.MenuCommand_Refresh();
                }
              }

              objFileTextBox.Text = objFileDialog.FileName;
              SetObjButtonStatus();
              SetCsvButtonStatus();
              RenderManager.UpdateChangeManager(false);
              ProxyManager.DeleteUnusedMaterials();
              ProxyManager.SetupProxyButton();
            }
          }
          catch (System.Exception ex)
          {
            this.Cursor = Cursors.Default;
            UiManager.DisplayException("objSelectORBXButton_Click", ex);
          }
        }

        /// <summary>
        /// Runs three scripted commands in turn; the third is repeated with tick 0, 1, 2 and so on
        /// until a run reports failure. The menu item that calls this is hidden in
        /// InitializeComponent.
        /// </summary>
        private void exportBongoAnimationToOCSORBXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (RhinoApp.RunScript("_Bongo", false))
            {
                if (RhinoApp.RunScript("_BongoTimeLine", false))
                {
                    int currentBongoFrame = 0;
                    while (RhinoApp.RunScript("_BongoSetCurrentTick " + currentBongoFrame.ToString(), false))
                    {
                        currentBongoFrame++;
                    }
                }
            }
        }

    }
}
