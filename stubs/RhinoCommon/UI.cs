// Stand-in for the CAD program's SDK (RhinoCommon), namespaces Rhino.UI (panels, message boxes, options pages) and Rhino.Render.UI (material editor sections).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.PlugIns;
using Rhino.Render;

namespace Rhino.UI
{
    /// <summary>Dockable panels, keyed by the panel type's Guid and shown as tabs in the host window's docking area.</summary>
    public static class Panels
    {
        internal static TabControl s_DockArea;
        static Dictionary<Guid, Type> s_Types = new Dictionary<Guid, Type>();
        static Dictionary<Guid, string> s_Captions = new Dictionary<Guid, string>();
        static Dictionary<Guid, TabPage> s_Pages = new Dictionary<Guid, TabPage>();

        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
        {
            s_Types[panelType.GUID] = panelType;
            s_Captions[panelType.GUID] = caption;
        }

        public static bool IsPanelVisible(Guid panelId)
        {
            TabPage page;
            return s_Pages.TryGetValue(panelId, out page) && !page.IsDisposed && s_DockArea.TabPages.Contains(page);
        }

        /// <summary>Creates the panel control the first time, docks it and brings it to the front.</summary>
        public static void OpenPanel(Guid panelId)
        {
            TabPage page;
            if (!s_Pages.TryGetValue(panelId, out page) || page.IsDisposed)
            {
                Type type;
                if (!s_Types.TryGetValue(panelId, out type))
                    return;
                Control control = (Control)Activator.CreateInstance(type);
                control.Dock = DockStyle.Fill;
                page = new TabPage(s_Captions[panelId]);
                page.Controls.Add(control);
                s_Pages[panelId] = page;
            }
            if (!s_DockArea.TabPages.Contains(page))
                s_DockArea.TabPages.Add(page);
            s_DockArea.Visible = true;
            s_DockArea.SelectedTab = page;
        }
    }

    public static class Dialogs
    {
        public static DialogResult ShowMessageBox(string message, string title)
        {
            Console.WriteLine("[" + title + "] " + message);
            return MessageBox.Show(RhinoApp.MainWindow(), message, title);
        }
    }

    /// <summary>A page of the host's Options dialog; the host calls OnApply for OK and OnCancel for Cancel.</summary>
    public abstract class OptionsDialogPage
    {
        protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }

        internal string EnglishPageTitle { get; private set; }

        public abstract Control PageControl { get; }
        public virtual bool OnApply() { return true; }
        public virtual void OnCancel() { }
        public virtual void OnDefaults() { }
        public virtual void OnHelp() { }
    }
}

namespace Rhino.Render.UI
{
    public interface IUserInterfaceSection
    {
        void UserInterfaceDisplayData(UserInterfaceSection userInterfaceSection, RenderContent[] renderContentList);
        void OnUserInterfaceSectionExpanding(UserInterfaceSection userInterfaceSection, bool expanding);
    }

    /// <summary>One section of the material editor: a user control of the given type under a caption.</summary>
    public class UserInterfaceSection
    {
        internal UserInterfaceSection(Type classType, string caption, bool createExpanded, bool createVisible)
        {
            m_Type = classType;
            m_Caption = caption;
            m_Expanded = createExpanded;
            m_Visible = createVisible;
        }

        internal Type m_Type;
        internal string m_Caption;
        internal bool m_Expanded, m_Visible;
        internal Control m_Control;
    }
}
