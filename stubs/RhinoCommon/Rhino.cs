// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino: the document, the application and unit maths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Render;

[assembly: InternalsVisibleTo("RhinoHost")]

namespace Rhino
{
    /// <summary>
    /// Only two units are defined here, while the RhinoCommon enum has many more; these two keep
    /// the same numeric values as in RhinoCommon.
    /// </summary>
    public enum UnitSystem { Millimeters = 2, Meters = 4 }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs() { }
    }

    public class RhinoDoc
    {
        internal List<RenderMaterial> m_RenderMaterials = new List<RenderMaterial>();
        internal string m_Path = "";
        internal RenderEnvironment m_Environment = new BasicEnvironment();

        internal RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Materials = new MaterialTable(this);
            Layers = new LayerTable(this);
            Lights = new LightTable(this);
            Views = new ViewTable(this);
            Bitmaps = new BitmapTable();
            GroundPlane = new GroundPlane();
            RenderSettings = new RenderSettings();
            ModelUnitSystem = UnitSystem.Millimeters;
            // The angle tolerance is fixed at one degree, in radians, and cannot be set from
            // outside the class, whereas RhinoCommon takes it from the document's settings.
            ModelAngleToleranceRadians = Math.PI / 180;
        }

        public static RhinoDoc ActiveDoc { get; internal set; }

        public ObjectTable Objects { get; private set; }
        public MaterialTable Materials { get; private set; }
        public LayerTable Layers { get; private set; }
        public LightTable Lights { get; private set; }
        public ViewTable Views { get; private set; }
        public BitmapTable Bitmaps { get; private set; }
        public IEnumerable<RenderMaterial> RenderMaterials { get { return m_RenderMaterials.ToArray(); } }
        public GroundPlane GroundPlane { get; private set; }
        public RenderSettings RenderSettings { get; set; }
        public UnitSystem ModelUnitSystem { get; internal set; }
        public double ModelAngleToleranceRadians { get; private set; }

        /// <summary>Looks for a file as given, then by name next to the document; "" when not found.</summary>
        public string FindFile(string fileName)
        {
            if (File.Exists(fileName))
                return Path.GetFullPath(fileName);
            if (m_Path != "")
            {
                string near = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(m_Path)), Path.GetFileName(fileName));
                if (File.Exists(near))
                    return near;
            }
            return "";
        }

        public class TextureMappingEventArgs : EventArgs { internal TextureMappingEventArgs() { } }
        public class RenderContentTableEventArgs : EventArgs { internal RenderContentTableEventArgs() { } }

        // UndeleteRhinoObject, RenderTextureTableEvent and TextureMappingEvent: the host has no undo, textures or mappings, so they never fire.
        public static event EventHandler<LightTableEventArgs> LightTableEvent;
        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
        public static event EventHandler<LayerTableEventArgs> LayerTableEvent;
        public static event EventHandler<MaterialTableEventArgs> MaterialTableEvent;
        public static event EventHandler<RenderContentTableEventArgs> RenderTextureTableEvent;
        public static event EventHandler<TextureMappingEventArgs> TextureMappingEvent;

        // Raised by the tables and the host when what the event reports changes.
        internal void OnLightTable(int index) { LightTableEvent?.Invoke(this, new LightTableEventArgs(this, index)); }
        internal void OnNewDocument() { NewDocument?.Invoke(this, new DocumentEventArgs()); }
        internal void OnCloseDocument() { CloseDocument?.Invoke(this, new DocumentEventArgs()); }
        internal void OnDeselectAll() { DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs()); }
        internal void OnSelect() { SelectObjects?.Invoke(this, new RhinoObjectSelectionEventArgs()); }
        internal void OnAdd(RhinoObject o) { AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o.Id)); }
        internal void OnDelete(RhinoObject o) { DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o.Id)); }
        internal void OnReplace(RhinoObject o) { ReplaceRhinoObject?.Invoke(this, new RhinoReplaceObjectEventArgs(o.Id)); }
        internal void OnModifyAttributes(RhinoObject o) { ModifyObjectAttributes?.Invoke(this, new RhinoModifyObjectAttributesEventArgs(o)); }
        internal void OnLayerTable() { LayerTableEvent?.Invoke(this, new LayerTableEventArgs()); }
        internal void OnMaterialTable(Material old) { MaterialTableEvent?.Invoke(this, new MaterialTableEventArgs(old)); }
    }

    public static class RhinoApp
    {
        // Set by the host program: its main window and its command-line runner.
        internal static System.Windows.Forms.IWin32Window s_MainWindow;
        internal static Func<string, bool> s_RunScript;

        public static event EventHandler Idle;

        internal static void OnIdle() { Idle?.Invoke(null, EventArgs.Empty); }

        /// <summary>Runs one command line; false when the command is unknown or fails.</summary>
        public static bool RunScript(string script, bool echo)
        {
            if (echo)
                Console.WriteLine(script);
            return s_RunScript != null && s_RunScript(script);
        }

        public static System.Windows.Forms.IWin32Window MainWindow() { return s_MainWindow; }
    }

    public static class RhinoMath
    {
        static double Metres(UnitSystem unit)
        {
            // Every unit other than millimetres counts as metres, so UnitScale(Millimeters,
            // Meters) gives 0.001 / 1.0 = 0.001 and the reverse gives 1000. This matches
            // RhinoCommon for these two units only.
            return unit == UnitSystem.Millimeters ? 0.001 : 1.0;
        }

        public static double UnitScale(UnitSystem from, UnitSystem to) { return Metres(from) / Metres(to); }

        public static double ToRadians(double degrees) { return degrees * Math.PI / 180.0; }
    }
}
