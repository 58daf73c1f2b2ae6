// Stand-in for the CAD program's own commands that the plug-in's jobs start from (render, files, geometry, selection, views, lights, materials, animation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI;

namespace RhinoHost
{
    /// <summary>
    /// Splits a typed command line and runs a matching plug-in command or one of these host
    /// commands. Each host command takes its inputs as words on the line, where Rhino's own
    /// commands mostly ask through prompts and dialogs.
    /// </summary>
    class HostCommands
    {
        MainWindow m_Window;
        // The cameras of the last RecordAnimation run, frame by frame (for ViewFirstFrame).
        List<Tuple<Point3d, Point3d>> m_AnimationFrames = new List<Tuple<Point3d, Point3d>>();

        static readonly string[] s_Names = { "Render", "New", "Save", "Open", "Import", "ImportObj", "Options", "OptionsPage", "Select", "Move", "Delete",
            "Block", "Camera", "View", "Light", "Sun", "Environment", "Material", "DeleteMaterial", "RecordAnimation", "ViewFirstFrame", "SaveRenderWindow", "Exit" };

        internal HostCommands(MainWindow window) { m_Window = window; }

        static RhinoDoc Doc { get { return RhinoDoc.ActiveDoc; } }

        static double D(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs "Name args": a plug-in command by English name, else a host command. Leading - and _ are ignored.</summary>
        internal bool Run(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Both prefixes are simply dropped here. In Rhino, a leading '-' runs a command's
            // scripted form without its dialog, and '_' selects the command by its English name.
            string name = words[0].TrimStart('-', '_');
            string[] a = words.Skip(1).ToArray();
            string rest = line.Substring(line.IndexOf(words[0]) + words[0].Length).Trim();

            Command command = Command.Find(name);
            if (command != null)
                return command.Run(Doc) == Result.Success;

            name = s_Names.FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name;
            Func<bool> host = Find(name.ToLowerInvariant(), a, rest);
            if (host == null)
            {
                m_Window.Log("Unknown command: " + name);
                return false;
            }
            Command.OnBeginCommand(name);
            try
            {
                return host();
            }
            finally
            {
                Command.OnEndCommand(name);
            }
        }

        Func<bool> Find(string name, string[] a, string rest)
        {
            switch (name)
            {
                case "render": return Render;
                case "new": return () => { DocumentFile.New(); return true; };
                case "save": return () => { DocumentFile.Save(rest, m_Window.PlugIn); return true; };
                case "open": return () => { DocumentFile.Open(rest, m_Window.PlugIn, false); return true; };
                case "import": return () => { DocumentFile.Open(rest, m_Window.PlugIn, true); return true; };
                case "importobj": return () => ObjFile.Import(rest) > 0;
                case "options": return () => Options(null, a.FirstOrDefault());
                case "optionspage": return () => Options(a.FirstOrDefault(), a.Skip(1).FirstOrDefault());
                case "select": return () => Select(rest);
                case "move": return () => Move(D(a[0]), D(a[1]), D(a[2]));
                case "delete": return Delete;
                case "block": return () => Doc.Objects.MakeBlock(a.Length > 0 ? a[0] : "Block") != null;
                case "camera": return () => Camera(a);
                case "view": return () => SetView(rest);
                case "light": return () => AddLight(a);
                case "sun": return () => Sun(a);
                case "environment": return () => SetEnvironment(rest);
                case "material": return () => NewMaterial(rest);
                case "deletematerial": return () => DeleteMaterial(rest);
                case "recordanimation": return () => RecordAnimation(int.Parse(a[0]));
                case "viewfirstframe": return ViewFirstFrame;
                case "saverenderwindow": return () => SaveRenderWindow(rest);
                case "exit": return () => { m_Window.BeginInvoke((Action)m_Window.Close); return true; };
            }
            return null;
        }

        bool Render()
        {
            RenderPlugIn plugin = m_Window.PlugIn as RenderPlugIn;
            return plugin != null && plugin.CallRender(Doc) == Result.Success;
        }

        /// <summary>Shows the Options dialog (at the given page); "OK" or "Cancel" presses that button once it is shown.</summary>
        bool Options(string pageTitle, string press)
        {
            // Only the plug-in's pages are shown, while Rhino's Options dialog also has its own
            // built-in pages.
            List<OptionsDialogPage> pages = m_Window.PlugIn != null ? m_Window.PlugIn.GetOptionsPages() : new List<OptionsDialogPage>();
            if (pageTitle != null && !pages.Any(p => p.EnglishPageTitle == pageTitle))
                return false;
            using (Form dialog = new Form { Text = "Options", Width = 720, Height = 640 })
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                foreach (OptionsDialogPage page in pages)
                {
                    TabPage tab = new TabPage(page.EnglishPageTitle);
                    page.PageControl.Dock = DockStyle.Fill;
                    tab.Controls.Add(page.PageControl);
                    tabs.TabPages.Add(tab);
                    if (page.EnglishPageTitle == pageTitle)
                        tabs.SelectedTab = tab;
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                dialog.Controls.Add(tabs);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (press != null)
                    dialog.Shown += (s, e) => (string.Equals(press, "OK", StringComparison.OrdinalIgnoreCase) ? ok : cancel).PerformClick();
                bool accepted = dialog.ShowDialog(m_Window) == DialogResult.OK;
                foreach (OptionsDialogPage page in pages)
                {
                    if (accepted)
                        page.OnApply();
                    else
                        page.OnCancel();
                    page.PageControl.Parent = null;
                }
                return true;
            }
        }

        bool Select(string what)
        {
            Doc.Objects.UnselectAll();
            if (what.Equals("None", StringComparison.OrdinalIgnoreCase))
                return true;
            List<RhinoObject> objects = Doc.Objects.Where(o => what.Equals("All", StringComparison.OrdinalIgnoreCase) || o.Attributes.Name == what).ToList();
            Doc.Objects.Select(objects);
            m_Window.Log("Selected " + objects.Count + " object(s)");
            return objects.Count > 0 || what.Equals("All", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rhino's Move asks for a base point and a target point; this stub takes the displacement
        /// as three numbers instead.
        /// </summary>
        bool Move(double dx, double dy, double dz)
        {
            List<RhinoObject> selected = Doc.Objects.Selected;
            foreach (RhinoObject o in selected)
                Doc.Objects.Transform(o, Transform.Translation(dx, dy, dz));
            return selected.Count > 0;
        }

        bool Delete()
        {
            List<RhinoObject> selected = Doc.Objects.Selected;
            foreach (RhinoObject o in selected)
                Doc.Objects.Delete(o);
            return selected.Count > 0;
        }

        /// <summary>Camera EX EY EZ TX TY TZ [LENS] [Perspective|Parallel] for the active view.</summary>
        bool Camera(string[] a)
        {
            RhinoViewport viewport = Doc.Views.ActiveView.ActiveViewport;
            bool perspective = viewport.IsPerspectiveProjection;
            if (a.Length > 6 && !char.IsLetter(a[6][0]))
                viewport.Camera35mmLensLength = D(a[6]);
            string projection = a.Skip(6).FirstOrDefault(s => char.IsLetter(s[0]));
            if (projection != null)
                perspective = projection.Equals("Perspective", StringComparison.OrdinalIgnoreCase);
            viewport.SetCamera(new Point3d(D(a[0]), D(a[1]), D(a[2])), new Point3d(D(a[3]), D(a[4]), D(a[5])), perspective);
            return viewport.IsValidCamera;
        }

        bool SetView(string name)
        {
            RhinoView view = Doc.Views.m_Views.FirstOrDefault(v => v.ActiveViewport.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (view == null)
                return false;
            Doc.Views.ActiveView = view;
            return true;
        }

        /// <summary>Light Point X Y Z | Directional DX DY DZ | Rectangular X Y Z LX LY LZ WX WY WZ (corner, length and width edges).</summary>
        bool AddLight(string[] a)
        {
            Light light = new Light();
            string kind = a[0].ToLowerInvariant();
            if (kind == "point")
            {
                light.IsPointLight = true;
                light.Location = new Point3d(D(a[1]), D(a[2]), D(a[3]));
            }
            else if (kind == "directional")
            {
                light.IsDirectionalLight = true;
                light.Direction = new Vector3d(D(a[1]), D(a[2]), D(a[3]));
            }
            else if (kind == "rectangular")
            {
                light.IsRectangularLight = true;
                light.Location = new Point3d(D(a[1]), D(a[2]), D(a[3]));
                light.Length = new Vector3d(D(a[4]), D(a[5]), D(a[6]));
                light.Width = new Vector3d(D(a[7]), D(a[8]), D(a[9]));
                light.Direction = Vector3d.Cross(light.Length, light.Width);
            }
            else
                return false;
            Doc.Lights.Add(light);
            return true;
        }

        /// <summary>Sun On|Off [DX DY DZ] (the direction the light travels).</summary>
        bool Sun(string[] a)
        {
            bool on = a[0].Equals("On", StringComparison.OrdinalIgnoreCase);
            Vector3d vector = a.Length > 3 ? new Vector3d(D(a[1]), D(a[2]), D(a[3])) : Doc.Lights.Sun.Vector;
            Doc.Lights.SetSun(on, vector);
            return true;
        }

        /// <summary>Environment FILE puts an image texture with that file in the environment's "texture" slot; None empties it.</summary>
        bool SetEnvironment(string fileName)
        {
            ((BasicEnvironment)RenderEnvironment.CurrentEnvironment).SetImage(fileName.Equals("None", StringComparison.OrdinalIgnoreCase) ? "" : fileName);
            return true;
        }

        /// <summary>Creates a material of the plug-in's type, assigns it to the selection and opens it in the material editor.</summary>
        bool NewMaterial(string name)
        {
            Type type = RenderContent.s_Types.Keys.FirstOrDefault(t => typeof(RenderMaterial).IsAssignableFrom(t));
            if (type == null)
                return false;
            RenderContent material = RenderContent.Create(type, RenderContent.ShowContentChooserFlags.None, Doc);
            if (name != "")
                material.Name = name;
            RenderContent.AddPersistentRenderContent(material);
            foreach (RhinoObject o in Doc.Objects.Selected)
                Doc.Objects.ModifyRenderMaterial(o.Id, (RenderMaterial)material);
            material.OpenInEditor();
            return true;
        }

        /// <summary>Deletes the document's materials of that name.</summary>
        bool DeleteMaterial(string name)
        {
            List<RenderMaterial> materials = Doc.RenderMaterials.Where(m => m.Name == name).ToList();
            foreach (RenderMaterial material in materials)
                RenderContent.Delete(material);
            return materials.Count > 0;
        }

        /// <summary>Renders N frames, turning the active camera 360/N degrees about the vertical through its target after each.</summary>
        bool RecordAnimation(int frames)
        {
            RhinoViewport viewport = Doc.Views.ActiveView.ActiveViewport;
            m_AnimationFrames.Clear();
            for (int i = 0; i < frames; i++)
            {
                m_AnimationFrames.Add(Tuple.Create(viewport.CameraLocation, viewport.CameraTarget));
                if (!Render())
                    return false;
                Application.DoEvents();
                Point3d target = viewport.CameraTarget;
                Vector3d offset = new Vector3d(viewport.CameraLocation.X - target.X, viewport.CameraLocation.Y - target.Y, viewport.CameraLocation.Z - target.Z);
                offset.Rotate(2 * Math.PI / frames, new Vector3d(0, 0, 1));
                viewport.SetCamera(new Point3d(target.X + offset.X, target.Y + offset.Y, target.Z + offset.Z), target, viewport.IsPerspectiveProjection);
            }
            return true;
        }

        /// <summary>Puts the active camera back to the first frame of the last RecordAnimation run.</summary>
        bool ViewFirstFrame()
        {
            if (m_AnimationFrames.Count == 0)
                return false;
            RhinoViewport viewport = Doc.Views.ActiveView.ActiveViewport;
            viewport.SetCamera(m_AnimationFrames[0].Item1, m_AnimationFrames[0].Item2, viewport.IsPerspectiveProjection);
            return true;
        }

        bool SaveRenderWindow(string fileName)
        {
            if (RenderWindow.s_Last == null)
                return false;
            RenderWindow.s_Last.SaveImage(fileName);
            return true;
        }
    }
}
