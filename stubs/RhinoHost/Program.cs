// Stand-in for the CAD program itself: a main window with a panel docking area and a command box, which loads the plug-in like the CAD program does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("OctaneRenderForRhino.Tests")]

namespace RhinoHost
{
    class MainWindow : Form
    {
        TextBox m_Log = new TextBox();
        TextBox m_CommandBox = new TextBox();
        HostCommands m_Commands;
        PlugIn m_PlugIn;
        bool m_ShutDown;

        internal MainWindow(string pluginPath)
        {
            Text = "RhinoHost";
            Width = 1200;
            Height = 800;

            TabControl dock = new TabControl();
            dock.Dock = DockStyle.Right;
            dock.Width = 480;
            Panels.s_DockArea = dock;

            m_Log.Multiline = true;
            m_Log.ReadOnly = true;
            m_Log.ScrollBars = ScrollBars.Vertical;
            m_Log.Dock = DockStyle.Fill;
            m_CommandBox.Dock = DockStyle.Bottom;
            m_CommandBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter)
                    return;
                e.SuppressKeyPress = true;
                string line = m_CommandBox.Text;
                m_CommandBox.Clear();
                RunLine(line);
            };
            Controls.Add(m_Log);
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(dock);
            Controls.Add(m_CommandBox);

            RhinoDoc.ActiveDoc = new RhinoDoc();
            RhinoApp.s_MainWindow = this;
            RhinoApp.s_RunScript = RunLine;
            m_Commands = new HostCommands(this);

            // Idle is raised whenever the message queue empties, except inside a modal dialog's loop (the CAD program raises
            // it from its main loop only): Mono raises Application.Idle in each message loop, also while a dialog is not yet
            // or no longer listed as open, so the loops on the stack are counted. The timer makes sure Idle keeps coming.
            Application.Idle += (s, e) =>
            {
                if (new System.Diagnostics.StackTrace().GetFrames().Count(f => f.GetMethod()?.Name == "RunLoop") <= 1)
                    RhinoApp.OnIdle();
            };
            System.Windows.Forms.Timer wake = new System.Windows.Forms.Timer { Interval = 250 };
            wake.Tick += (s, e) => { };
            wake.Start();

            Shown += (s, e) => LoadPlugIn(pluginPath);
            FormClosing += (s, e) => ShutDown();
        }

        internal PlugIn PlugIn { get { return m_PlugIn; } }

        /// <summary>Loads the plug-in assembly by file, creates its PlugIn class and its commands, and calls OnLoad.</summary>
        void LoadPlugIn(string path)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(path);
                Type[] types = assembly.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
                Type plugInType = types.FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t));
                if (plugInType == null)
                {
                    Log("No plug-in class in " + path);
                    return;
                }
                m_PlugIn = (PlugIn)Activator.CreateInstance(plugInType);
                foreach (Type t in types.Where(t => typeof(Command).IsAssignableFrom(t)))
                    Activator.CreateInstance(t);
                string error = "";
                LoadReturnCode code = m_PlugIn.Load(ref error);
                Log("Loaded plug-in " + plugInType.FullName + ": " + code + (error != "" ? " " + error : ""));
                Log("Plug-in commands: " + string.Join(", ", Command.s_Commands.Select(c => c.EnglishName)));
            }
            catch (Exception e)
            {
                Log("Could not load plug-in " + path + ": " + e);
            }
        }

        void ShutDown()
        {
            if (m_ShutDown)
                return;
            m_ShutDown = true;
            if (m_PlugIn != null)
                m_PlugIn.Shutdown();
        }

        internal void Log(string text)
        {
            Console.WriteLine(text);
            m_Log.AppendText(text + Environment.NewLine);
        }

        /// <summary>Runs one command line; false for an unknown command or a failure.</summary>
        internal bool RunLine(string line)
        {
            line = line.Trim();
            if (line == "")
                return true;
            Log("Command: " + line);
            bool ok;
            try
            {
                ok = m_Commands.Run(line);
            }
            catch (Exception e)
            {
                Log("Error: " + e.Message);
                ok = false;
            }
            Log(ok ? "Done: " + line : "Failed: " + line);
            return ok;
        }

        /// <summary>Reads standard input on a thread and runs each line on the UI thread, in order, waiting for each.</summary>
        void ReadStandardInput()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    string command = line;
                    try
                    {
                        Invoke((Action)(() => RunLine(command)));
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                        return;
                    }
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        [STAThread]
        static void Main(string[] args)
        {
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string pluginPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(exeDir, "OctaneRenderForRhino.dll");
            Application.EnableVisualStyles();
            MainWindow window = new MainWindow(pluginPath);
            window.Shown += (s, e) => window.ReadStandardInput();
            Application.Run(window);
        }
    }
}
