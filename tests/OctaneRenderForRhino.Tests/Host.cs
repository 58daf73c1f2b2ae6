using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OctaneRenderForRhino.Tests
{
    /// <summary>
    /// Runs the host program's main window, with the plug-in loaded by the host's own loader, on one UI thread
    /// for all tests. Commands go through the host's command line. Modal dialogs that come up meanwhile are
    /// answered from a queue, the way a user would answer them: a message box's text is recorded and the
    /// queued button is clicked (OK/Yes when nothing is queued); a file dialog gets the queued path typed into
    /// its file name box (Cancel when nothing is queued); any other dialog goes to the queued handler.
    /// </summary>
    public static class Host
    {
        static RhinoHost.MainWindow s_Window;
        static readonly Queue<object> s_Answers = new Queue<object>();
        public static readonly List<string> Messages = new List<string>();
        static readonly Dictionary<Form, DateTime> s_FileDialogSeen = new Dictionary<Form, DateTime>();
        public static readonly string TempDir = Path.Combine(Path.GetTempPath(), "octane-tests-" + Guid.NewGuid().ToString("N"));
        static readonly string s_DialogFolder = Path.Combine(TempDir, "dialogs");

        static readonly object s_StartLock = new object();

        /// <summary>The host's main window, started on its own UI thread the first time it is asked for.</summary>
        static RhinoHost.MainWindow Window
        {
            get
            {
                lock (s_StartLock)
                {
                    if (s_Window == null)
                        Start();
                    return s_Window;
                }
            }
        }

        static void Start()
        {
            Directory.CreateDirectory(s_DialogFolder);
            // The plug-in keeps its configuration, resolutions and defaults under the local application data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(TempDir, "appdata"));
            // Mono's file dialogs keep their last folder and recent files under the home folder; a fresh one each run.
            Environment.SetEnvironmentVariable("HOME", TempDir);
            string plugIn = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "OctaneRenderForRhino.dll");
            RhinoHost.MainWindow window = null;
            ManualResetEvent started = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                window = new RhinoHost.MainWindow(plugIn);
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 40 };
                answerer.Tick += (s, e) => AnswerDialogs();
                answerer.Start();
                window.Shown += (s, e) => window.BeginInvoke((Action)(() => started.Set()));
                Application.Run(window);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            started.WaitOne();
            s_Window = window;
        }

        /// <summary>Runs one line in the host's command line; false for an unknown or failed command.</summary>
        public static bool Run(string line)
        {
            return Ui(() => Window.RunLine(line));
        }

        public static T Ui<T>(Func<T> f)
        {
            return (T)Window.Invoke(f);
        }

        public static void Ui(Action a)
        {
            Window.Invoke(a);
        }

        /// <summary>Queues answers for the next modal dialogs: a button text, a file path, or a Func&lt;Form, bool&gt; for other dialogs.</summary>
        public static void Answer(params object[] answers)
        {
            lock (s_Answers)
                foreach (object a in answers)
                    s_Answers.Enqueue(a);
        }

        /// <summary>A fresh document, no queued answers, no recorded messages.</summary>
        public static void Reset()
        {
            lock (s_Answers)
                s_Answers.Clear();
            Run("New");
            Messages.Clear();
        }

        /// <summary>Polls the condition on the UI thread until it holds or the time is up.</summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Ui(condition))
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>A control or component of a form, by its field name (most of the plug-in's controls are private fields).</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Clicks a button, check box (OnClick toggles it) or menu item of a form the way a user does, on the UI thread.</summary>
        public static void Click(Func<object> owner, string name)
        {
            Ui(() =>
            {
                object control = Field<object>(owner(), name);
                if (control is ToolStripItem)
                    ((ToolStripItem)control).PerformClick();
                else if (control is Button)
                    ((Button)control).PerformClick();
                else
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            });
        }

        public static string WriteFile(string name, string text)
        {
            string path = Path.Combine(TempDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A 2x2x2 box OBJ with one group.</summary>
        public static string BoxObj(string name)
        {
            return WriteFile(name + ".obj", "g " + name + "\nv 0 0 0\nv 2 0 0\nv 2 2 0\nv 0 2 0\nv 0 0 2\nv 2 0 2\nv 2 2 2\nv 0 2 2\n" +
                "f 1 2 3 4\nf 5 8 7 6\nf 1 5 6 2\nf 2 6 7 3\nf 3 7 8 4\nf 4 8 5 1\n");
        }

        static object NextAnswer()
        {
            lock (s_Answers)
                return s_Answers.Count > 0 ? s_Answers.Dequeue() : null;
        }

        static void AnswerDialogs()
        {
            // Mono's file dialog opens in the last folder used, and makes thumbnails of the images it lists on a thread
            // of its own; an empty folder keeps that thread from running beside the plug-in's own drawing.
            MethodInfo setConfig = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?.GetMethod("SetValue");
            setConfig?.Invoke(null, new object[] { "FileDialog", "LastFolder", s_DialogFolder });
            foreach (Form form in new ArrayList(Application.OpenForms))
            {
                if (!form.Visible || !form.Modal)
                    continue;
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    Click(form, NextAnswer() as string ?? "OK", "Yes");
                }
                else if (form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm" && FindFileNameBox(form) != null)
                {
                    // Mono's file dialog makes thumbnails on a thread that calls back into the UI; closing it while that
                    // runs deadlocks, so the dialog is answered only once it has been up for a while.
                    if (!s_FileDialogSeen.ContainsKey(form))
                        s_FileDialogSeen[form] = DateTime.Now;
                    if (DateTime.Now - s_FileDialogSeen[form] < TimeSpan.FromMilliseconds(500))
                        continue;
                    s_FileDialogSeen.Remove(form);
                    string path = NextAnswer() as string;
                    if (path == null)
                    {
                        Click(form, "Cancel");
                        continue;
                    }
                    FindFileNameBox(form).Text = path;
                    Click(form, "Open", "Save");
                }
                else
                {
                    Func<Form, bool> handler = NextAnswer() as Func<Form, bool>;
                    if (handler == null || !handler(form))
                        form.DialogResult = DialogResult.Cancel;
                }
            }
        }

        static ComboBox FindFileNameBox(Form form)
        {
            foreach (Control c in form.Controls)
                if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    return (ComboBox)c;
            return null;
        }

        static void Click(Form form, params string[] texts)
        {
            foreach (string t in texts)
                foreach (Control c in form.Controls)
                    if (c is Button && c.Text == t)
                    {
                        ((Button)c).PerformClick();
                        return;
                    }
            form.DialogResult = DialogResult.Cancel;
        }
    }
}
