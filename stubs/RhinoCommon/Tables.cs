// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.DocObjects.Tables: the document's object, material, layer, light, view and bitmap tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        RhinoDoc m_Doc;
        internal List<RhinoObject> m_Objects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc doc) { m_Doc = doc; }

        internal IEnumerable<RhinoObject> Live { get { return m_Objects.Where(o => !o.IsDeleted).ToList(); } }

        public IEnumerator<RhinoObject> GetEnumerator() { return Live.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>Finds an object of the document or of a block definition; null when there is none or it is deleted.</summary>
        public RhinoObject Find(Guid objectId)
        {
            foreach (RhinoObject o in Live)
            {
                if (o.Id == objectId)
                    return o;
                InstanceObject instance = o as InstanceObject;
                if (instance != null)
                    foreach (RhinoObject member in instance.InstanceDefinition.m_Objects)
                        if (member.Id == objectId)
                            return member;
            }
            return null;
        }

        public List<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            // Only IncludeLights is honoured here, and deleted objects are always left out; the
            // other filters of ObjectEnumeratorSettings are ignored, unlike RhinoCommon.
            return Live.Where(o => settings.IncludeLights || !(o is LightObject)).ToList();
        }

        public Guid AddSurface(Surface surface, ObjectAttributes attributes)
        {
            if (surface == null)
                return Guid.Empty;
            return Add(new RhinoObject(m_Doc, surface, Copy(attributes))).Id;
        }

        public bool ModifyRenderMaterial(Guid objectId, RenderMaterial material)
        {
            RhinoObject o = Find(objectId);
            if (o == null)
                return false;
            o.RenderMaterial = material;
            o.Attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
            m_Doc.OnModifyAttributes(o);
            return true;
        }

        static ObjectAttributes Copy(ObjectAttributes a)
        {
            ObjectAttributes copy = new ObjectAttributes();
            if (a != null)
            {
                copy.Name = a.Name;
                copy.MaterialSource = a.MaterialSource;
                copy.m_MaterialIndex = a.m_MaterialIndex;
                copy.LayerIndex = a.LayerIndex;
            }
            return copy;
        }

        internal RhinoObject Add(RhinoObject o)
        {
            m_Objects.Add(o);
            m_Doc.OnAdd(o);
            if (o is LightObject)
                m_Doc.OnLightTable(m_Doc.Lights.IndexOf((LightObject)o));
            return o;
        }

        internal RhinoObject AddMesh(Mesh mesh, string name)
        {
            ObjectAttributes attributes = new ObjectAttributes();
            attributes.Name = name;
            return Add(new RhinoObject(m_Doc, mesh, attributes));
        }

        internal void Delete(RhinoObject o)
        {
            int lightIndex = o is LightObject ? m_Doc.Lights.IndexOf((LightObject)o) : -1;
            o.m_Selected = false;
            o.IsDeleted = true;
            m_Doc.OnDelete(o);
            if (lightIndex >= 0)
                m_Doc.OnLightTable(lightIndex);
        }

        /// <summary>Moves an object; the document reports it as replaced.</summary>
        internal void Transform(RhinoObject o, Transform xform)
        {
            InstanceObject instance = o as InstanceObject;
            if (instance != null)
                instance.InstanceXform = xform * instance.InstanceXform;
            else
                o.Geometry.Transform(xform);
            o.m_RenderMeshes.Clear();
            m_Doc.OnReplace(o);
            if (o is LightObject)
                m_Doc.OnLightTable(m_Doc.Lights.IndexOf((LightObject)o));
        }

        internal void Select(IEnumerable<RhinoObject> objects)
        {
            foreach (RhinoObject o in objects)
                o.m_Selected = true;
            m_Doc.OnSelect();
        }

        internal void UnselectAll()
        {
            foreach (RhinoObject o in m_Objects)
                o.m_Selected = false;
            m_Doc.OnDeselectAll();
        }

        internal List<RhinoObject> Selected { get { return Live.Where(o => o.m_Selected).ToList(); } }

        /// <summary>Turns the selected objects into a block definition and puts one instance of it in their place.</summary>
        internal InstanceObject MakeBlock(string name)
        {
            List<RhinoObject> members = Selected;
            if (members.Count == 0)
                return null;
            InstanceDefinition definition = new InstanceDefinition(name);
            foreach (RhinoObject o in members)
            {
                Delete(o);
                o.IsDeleted = false;
                definition.m_Objects.Add(o);
                m_Objects.Remove(o);
            }
            ObjectAttributes attributes = new ObjectAttributes();
            attributes.Name = name;
            return (InstanceObject)Add(new InstanceObject(m_Doc, definition, Geometry.Transform.Identity, attributes));
        }
    }

    public class MaterialTable : IEnumerable<Material>
    {
        RhinoDoc m_Doc;
        internal List<Material> m_Materials = new List<Material>();
        internal Material m_Default = new Material();

        internal MaterialTable(RhinoDoc doc) { m_Doc = doc; m_Default.Name = "Default"; }

        public IEnumerator<Material> GetEnumerator() { return m_Materials.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal int Count { get { return m_Materials.Count; } }

        public Material this[int index] { get { return m_Materials[index]; } }

        public int Add(Material material)
        {
            m_Materials.Add(material);
            m_Doc.OnMaterialTable(null);
            return m_Materials.Count - 1;
        }

        public int Find(Guid materialId, bool ignoreDeletedMaterials)
        {
            // ignoreDeletedMaterials is ignored because this table never deletes materials; as in
            // RhinoCommon, an id that is not found gives -1.
            return m_Materials.FindIndex(m => m.Id == materialId);
        }
    }

    public class LayerTable : IEnumerable<Layer>
    {
        internal List<Layer> m_Layers = new List<Layer>();

        internal LayerTable(RhinoDoc doc) { m_Layers.Add(new Layer(doc, "Default")); }

        public IEnumerator<Layer> GetEnumerator() { return m_Layers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal int Count { get { return m_Layers.Count; } }

        public Layer this[int index] { get { return m_Layers[index]; } }
    }

    public class LightTable : IEnumerable<LightObject>
    {
        RhinoDoc m_Doc;

        internal LightTable(RhinoDoc doc)
        {
            m_Doc = doc;
            Sun = new Sun();
        }

        // Indexes count deleted lights too, so an index reported by LightTableEvent stays valid.
        List<LightObject> All { get { return m_Doc.Objects.m_Objects.OfType<LightObject>().ToList(); } }

        internal int IndexOf(LightObject light) { return All.IndexOf(light); }

        public Sun Sun { get; private set; }
        public int Count { get { return All.Count; } }
        /// <summary>null for an index out of range.</summary>
        public LightObject this[int index] { get { List<LightObject> all = All; return index >= 0 && index < all.Count ? all[index] : null; } }

        public IEnumerator<LightObject> GetEnumerator() { return All.Where(l => !l.IsDeleted).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal LightObject Add(Light light) { return (LightObject)m_Doc.Objects.Add(new LightObject(m_Doc, light)); }

        internal void SetSun(bool enabled, Vector3d vector)
        {
            Sun.Enabled = enabled;
            Sun.Vector = vector;
        }
    }

    public class ViewTable
    {
        internal List<RhinoView> m_Views = new List<RhinoView>();
        RhinoView m_Active;

        internal ViewTable(RhinoDoc doc)
        {
            m_Views.Add(new RhinoView("Perspective", new Point3d(-500, -500, 400), new Point3d(0, 0, 0), true));
            m_Views.Add(new RhinoView("Top", new Point3d(0, 0, 1000), new Point3d(0, 0, 0), false));
            m_Views.Add(new RhinoView("Front", new Point3d(0, -1000, 0), new Point3d(0, 0, 0), false));
            m_Views.Add(new RhinoView("Right", new Point3d(1000, 0, 0), new Point3d(0, 0, 0), false));
            m_Active = m_Views[0];
        }

        public RhinoView ActiveView
        {
            get { return m_Active; }
            internal set
            {
                m_Active = value;
                RhinoView.OnSetActive(value);
            }
        }

        /// <summary>The host has no display; a redraw only refreshes its window.</summary>
        public void Redraw()
        {
            System.Windows.Forms.Form main = RhinoApp.s_MainWindow as System.Windows.Forms.Form;
            if (main != null)
                main.Invalidate(true);
        }
    }

    public class BitmapTable
    {
        internal BitmapTable() { }

        /// <summary>The host keeps no embedded bitmaps: an existing file is found as it is, otherwise fileName is "".</summary>
        public bool Find(string name, bool createFile, out string fileName)
        {
            // createFile is ignored, since no embedded bitmap is ever written out to a file.
            fileName = File.Exists(name) ? Path.GetFullPath(name) : "";
            return fileName != "";
        }
    }

    public class LightTableEventArgs : EventArgs
    {
        internal LightTableEventArgs(RhinoDoc doc, int index) { Document = doc; LightIndex = index; }
        public RhinoDoc Document { get; private set; }
        public int LightIndex { get; private set; }
    }

    public class LayerTableEventArgs : EventArgs { internal LayerTableEventArgs() { } }

    public class MaterialTableEventArgs : EventArgs
    {
        internal MaterialTableEventArgs(Material old) { OldSettings = old; }
        public Material OldSettings { get; private set; }
    }
}
