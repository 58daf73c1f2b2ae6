// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.DocObjects: document objects, attributes, materials, textures, layers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.DocObjects
{
    public enum ObjectMaterialSource { MaterialFromLayer = 0, MaterialFromObject = 1 }

    public enum ObjectType { InstanceReference = 4096 }

    public enum TextureCombineMode { Decal = 1 }

    public class RhinoObject
    {
        internal bool m_Selected;
        internal List<Mesh> m_RenderMeshes = new List<Mesh>();

        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes)
        {
            Id = Guid.NewGuid();
            Document = doc;
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
        }

        public Guid Id { get; internal set; }
        public RhinoDoc Document { get; private set; }
        public ObjectAttributes Attributes { get; internal set; }
        public GeometryBase Geometry { get; internal set; }
        /// <summary>
        /// Every object that is not a block instance reports 0 here, whereas Rhino gives its actual
        /// type, such as mesh, surface or light.
        /// </summary>
        public ObjectType ObjectType { get { return this is InstanceObject ? ObjectType.InstanceReference : default(ObjectType); } }
        public bool IsDeleted { get; internal set; }
        public RenderMaterial RenderMaterial { get; internal set; }

        /// <summary>
        /// This stub ignores checkSubObjects and only gives 0 or 2, whereas Rhino also gives 1 for
        /// a non-persistent selection and 3 for selected sub-objects.
        /// </summary>
        public int IsSelected(bool checkSubObjects) { return m_Selected ? 2 : 0; }

        /// <summary>The object's own material or its layer's; the table's default material when neither has one.</summary>
        public Material GetMaterial(bool frontMaterial)
        {
            int index = -1;
            if (Attributes.MaterialSource == ObjectMaterialSource.MaterialFromObject)
                index = Attributes.m_MaterialIndex;
            else if (Attributes.LayerIndex >= 0 && Attributes.LayerIndex < Document.Layers.Count)
                index = Document.Layers[Attributes.LayerIndex].RenderMaterialIndex;
            if (index >= 0 && index < Document.Materials.Count)
                return Document.Materials[index];
            return Document.Materials.m_Default;
        }

        /// <summary>A mesh or surface is; a block instance is when its definition holds a meshable object.</summary>
        public bool IsMeshable(MeshType meshType)
        {
            InstanceObject instance = this as InstanceObject;
            if (instance != null)
                return instance.InstanceDefinition.m_Objects.Exists(o => o.IsMeshable(meshType));
            return Geometry is Mesh || Geometry is Surface;
        }

        /// <summary>
        /// The parameters are always new defaults here, whereas Rhino returns the render mesh
        /// settings that apply to the object.
        /// </summary>
        public MeshingParameters GetRenderMeshParameters() { return new MeshingParameters(); }

        public int MeshCount(MeshType meshType, MeshingParameters parameters)
        {
            if (Geometry is Mesh)
                return 1;
            return m_RenderMeshes.Count;
        }

        /// <summary>
        /// Only a PlaneSurface gets a mesh in this stub, so any other geometry leaves the list
        /// empty and returns 0, whereas Rhino meshes every meshable object.
        /// </summary>
        public int CreateMeshes(MeshType meshType, MeshingParameters parameters, bool ignoreCustomParameters)
        {
            PlaneSurface surface = Geometry as PlaneSurface;
            m_RenderMeshes.Clear();
            if (surface != null)
                m_RenderMeshes.Add(surface.ToMesh());
            return m_RenderMeshes.Count;
        }

        public Mesh[] GetMeshes(MeshType meshType)
        {
            Mesh mesh = Geometry as Mesh;
            if (mesh != null)
                return new Mesh[] { mesh };
            return m_RenderMeshes.ToArray();
        }

        /// <summary>The host's objects have no custom render primitives; their meshes are used.</summary>
        public bool SupportsRenderPrimitiveList(ViewportInfo viewport, bool preview) { return false; }

        /// <summary>
        /// This stub always returns null.
        /// </summary>
        public RenderPrimitiveList GetRenderPrimitiveList(ViewportInfo viewport, bool preview) { return null; }
    }

    public class LightObject : RhinoObject
    {
        internal LightObject(RhinoDoc doc, Light light) : base(doc, light, null) { }
        public Light LightGeometry { get { return (Light)Geometry; } }
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, InstanceDefinition definition, Transform xform, ObjectAttributes attributes)
            : base(doc, new GeometryBase(), attributes)
        {
            InstanceDefinition = definition;
            InstanceXform = xform;
        }

        public InstanceDefinition InstanceDefinition { get; private set; }
        public Transform InstanceXform { get; internal set; }
    }

    public class InstanceDefinition
    {
        internal List<RhinoObject> m_Objects = new List<RhinoObject>();
        internal string m_Name;

        internal InstanceDefinition(string name)
        {
            Id = Guid.NewGuid();
            m_Name = name;
        }

        public Guid Id { get; internal set; }
        public RhinoObject[] GetObjects() { return m_Objects.ToArray(); }
    }

    public class ObjectAttributes
    {
        internal int m_MaterialIndex = -1;

        public ObjectAttributes() { }

        public string Name { internal get; set; }
        public ObjectMaterialSource MaterialSource { get; set; }
        public int MaterialIndex { set { m_MaterialIndex = value; } }
        public int LayerIndex { get; internal set; }
    }

    public class ObjectEnumeratorSettings
    {
        public ObjectEnumeratorSettings() { }

        public bool IncludeLights { internal get; set; }
        // The host has no grips, reference, hidden or locked objects, so these select nothing more or less.
        public bool IncludeGrips { internal get; set; }
        public bool ReferenceObjects { internal get; set; }
        public bool HiddenObjects { internal get; set; }
        public bool LockedObjects { internal get; set; }
    }

    public class Material
    {
        NameValueCollection m_UserStrings = new NameValueCollection();
        Texture m_Bitmap, m_Bump, m_Transparency;

        public Material()
        {
            Id = Guid.NewGuid();
            Name = "";
            DiffuseColor = Color.FromArgb(255, 255, 255);
            EmissionColor = Color.Black;
            ReflectionColor = Color.White;
            IndexOfRefraction = 1.0;
        }

        public Guid Id { get; internal set; }
        public string Name { get; set; }
        public Color DiffuseColor { get; set; }
        public Color EmissionColor { get; set; }
        public Color ReflectionColor { internal get; set; }
        public double Transparency { get; set; }
        public double Reflectivity { get; set; }
        public double IndexOfRefraction { get; internal set; }
        /// <summary>0..255</summary>
        public double Shine { get; set; }

        public NameValueCollection GetUserStrings() { return m_UserStrings; }

        public Texture GetBitmapTexture() { return m_Bitmap; }
        public Texture GetBumpTexture() { return m_Bump; }
        public Texture GetTransparencyTexture() { return m_Transparency; }
        public bool SetBitmapTexture(Texture texture) { m_Bitmap = texture; return true; }
        public bool SetBumpTexture(Texture texture) { m_Bump = texture; return true; }
        public bool SetTransparencyTexture(Texture texture) { m_Transparency = texture; return true; }
    }

    public class Texture
    {
        public Texture()
        {
            FileName = "";
            Enabled = true;
            UvwTransform = Transform.Identity;
        }

        public string FileName { get; set; }
        public bool Enabled { get; internal set; }
        public bool ApplyUvwTransform { internal get; set; }
        public Transform UvwTransform { get; set; }
        public TextureCombineMode TextureCombineMode { internal get; set; }
    }

    public class Layer
    {
        internal RhinoDoc m_Doc;
        internal string m_Name;

        internal Layer(RhinoDoc doc, string name)
        {
            m_Doc = doc;
            m_Name = name;
            RenderMaterialIndex = -1;
            IsVisible = true;
        }

        public RenderMaterial RenderMaterial { get; set; }
        public int RenderMaterialIndex { get; internal set; }
        public bool IsVisible { get; internal set; }

        public bool CommitChanges()
        {
            m_Doc.OnLayerTable();
            return true;
        }
    }

    public class ViewportInfo
    {
        /// <summary>
        /// This stub ignores the viewport and keeps no projection, whereas Rhino copies the
        /// viewport's camera and frustum into the new object.
        /// </summary>
        public ViewportInfo(RhinoViewport rhinoViewport) { }
    }

    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(Guid id) { ObjectId = id; }
        public Guid ObjectId { get; private set; }
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(Guid id) { ObjectId = id; }
        public Guid ObjectId { get; private set; }
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        internal RhinoModifyObjectAttributesEventArgs(RhinoObject o) { RhinoObject = o; }
        public RhinoObject RhinoObject { get; private set; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs { internal RhinoObjectSelectionEventArgs() { } }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs { internal RhinoDeselectAllObjectsEventArgs() { } }
}
