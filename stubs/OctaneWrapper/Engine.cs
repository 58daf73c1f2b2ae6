// Stand-in for the render engine's session calls: start/exit, version, log and last error, render devices and
// priority, network render status, and the engine's log, node-graph and network-preference windows (plain WinForms).
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        class Device
        {
            public string Name;
            public int ComputeModel;
            public bool Active = true, UsesPriority = true;
        }

        static readonly List<Device> s_Devices = new List<Device>
        {
            new Device { Name = "Stand-in GPU 0", ComputeModel = 52 },
            new Device { Name = "Stand-in GPU 1", ComputeModel = 61 }
        };

        static bool s_Started, s_LogCallback;
        static string s_LastError = "";
        static readonly StringBuilder s_Log = new StringBuilder();
        static int s_Priority = 1;

        static void Log(string text, bool error)
        {
            lock (s_Log)
            {
                if (!s_LogCallback) return;
                s_Log.AppendLine(DateTime.Now.ToString("HH:mm:ss ") + text);
                if (error) s_LastError = text;
            }
        }

        public static bool SharedStart(string pluginId)
        {
            s_Started = !string.IsNullOrEmpty(pluginId);
            return s_Started;
        }

        public static void SharedExit()
        {
            PauseRendering();
            ResetProject();
            s_Started = false;
        }

        /// <summary>2.15.0 encoded as major × 1000000 + minor × 10000 + patch × 100.</summary>
        public static int GetOctaneVersion()
        {
            // Always 2150000 in this stub, whatever engine is installed; the real call reports the
            // version of the engine it has loaded.
            return 2150000;
        }

        public static void RegisterLogCallback() { lock (s_Log) s_LogCallback = true; }

        public static void UnregisterLogCallback() { lock (s_Log) s_LogCallback = false; }

        public static void ClearLastLogError() { lock (s_Log) s_LastError = ""; }

        public static string GetLastLogError() { lock (s_Log) return s_LastError; }

        public static void OpenLogWindow()
        {
            string text;
            lock (s_Log) text = s_Log.ToString();
            var box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text };
            var form = new Form { Text = "Render engine log", Width = 600, Height = 400 };
            form.Controls.Add(box);
            form.Show();
        }

        /// <summary>The engine's node graph as a tree, from the current render target.</summary>
        public static void ShowGraphWindow()
        {
            var tree = new TreeView { Dock = DockStyle.Fill };
            lock (s_Lock)
            {
                if (s_RenderTarget != null) tree.Nodes.Add(GraphTreeNode(s_RenderTarget, "render target", 0));
            }
            tree.ExpandAll();
            var form = new Form { Text = "Render engine node graph", Width = 500, Height = 600 };
            form.Controls.Add(tree);
            form.Show();
        }

        static TreeNode GraphTreeNode(EngineNode node, string pin, int depth)
        {
            var item = new TreeNode(pin + " : " + ApiNodeTypesStr[node.Type, 2]);
            for (int i = 0; i < node.Pins.Count && depth < 32; i++)
            {
                item.Nodes.Add(node.Pins[i] == null ? new TreeNode(node.PinNames[i] + " : (empty)") : GraphTreeNode(node.Pins[i], node.PinNames[i], depth + 1));
            }
            return item;
        }

        static bool s_NetListening;
        static string s_NetMaster = "";

        public static void StartNetStatusListener() { s_NetListening = true; }

        public static string GetNetworkRenderStatusStr()
        {
            if (!s_NetListening) return "";
            return s_NetMaster == "" ? "Network rendering: no slaves (local devices only)" : "Network rendering: waiting for slaves at " + s_NetMaster;
        }

        /// <summary>A window to enter the network master address the status text reports.</summary>
        public static void OpenOctaneNetworkPreferences()
        {
            var form = new Form { Text = "Network render preferences", Width = 360, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog };
            var label = new Label { Text = "Master address:", Left = 10, Top = 14, Width = 100 };
            var box = new TextBox { Text = s_NetMaster, Left = 110, Top = 10, Width = 220 };
            var ok = new Button { Text = "OK", Left = 255, Top = 45, DialogResult = DialogResult.OK };
            form.Controls.AddRange(new Control[] { label, box, ok });
            form.AcceptButton = ok;
            if (form.ShowDialog() == DialogResult.OK) s_NetMaster = box.Text.Trim();
        }

        public static int GetDeviceCount() { return s_Devices.Count; }

        public static string GetDeviceName(int i) { return i >= 0 && i < s_Devices.Count ? s_Devices[i].Name : ""; }

        public static int GetDeviceComputeModel(int i) { return i >= 0 && i < s_Devices.Count ? s_Devices[i].ComputeModel : 0; }

        public static bool GetDeviceRenderActivity(int i) { return i >= 0 && i < s_Devices.Count && s_Devices[i].Active; }

        public static bool GetDeviceUsesRenderPriority(int i) { return i >= 0 && i < s_Devices.Count && s_Devices[i].UsesPriority; }

        public static void SetDeviceRenderActivity(int i, bool active) { if (i >= 0 && i < s_Devices.Count) s_Devices[i].Active = active; }

        public static void SetDeviceUsesRenderPriority(int i, bool uses) { if (i >= 0 && i < s_Devices.Count) s_Devices[i].UsesPriority = uses; }

        /// <summary>The device settings are kept for the session; the stand-in has no configuration file.</summary>
        public static void SaveDeviceRenderConfig()
        {
            foreach (Device d in s_Devices) Log(d.Name + (d.Active ? " active" : " inactive") + (d.UsesPriority ? ", uses priority" : ""), false);
        }

        /// <summary>0 low, 1 medium, 2 high: sets how fast devices that use the priority add samples.</summary>
        public static void SetRenderPriority(int priority) { s_Priority = Math.Max(0, Math.Min(2, priority)); }
    }
}
