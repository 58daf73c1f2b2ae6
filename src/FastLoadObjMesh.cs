/*
 * Gathers one or more RhinoCommon meshes into a single set of flat vertex, normal, UV and
 * per-polygon index buffers, then hands them to a native object mesh and wires up its materials
 * and optional instancing. Callers first run AddMesh for each piece, passing its material and
 * world transform. They then run PackBuffers once to create and evaluate the native mesh, and
 * finally ConnectMaterials to attach materials and plug the mesh into a geometry group pin, either
 * directly or through a scatter node holding the transforms from AddTransform. All buffers share
 * one capacity taken from the configured polygon limit, and running past it sets a sticky overflow
 * flag instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using MelveRo.OctaneRender.RhinoPlugin.OctaneMaterials;

using Rhino;
using Rhino.Geometry;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Collects geometry for one native mesh; the running counters below are shared across every
    /// AddMesh call, so later meshes append after earlier ones.
    /// </summary>
    class FastLoadObjMesh
    {
        /// <summary>
        /// Shared pool of converted vertex positions; the poly index arrays below point into it,
        /// offset by the pool size at the time each mesh was added.
        /// </summary>
        public ApiVector[] m_Vertices = null;
        int[] m_PolyVertexIndices = null;
        /// <summary>
        /// Corner count (3 or 4) for each polygon, indexed by polygon number.
        /// </summary>
        int[] m_VerticesPerPoly = null;
        ApiVector[] m_Normals = null;
        int[] m_PolyNormalIndices = null;
        ApiVector[] m_Uvws = null;
        int[] m_PolyUvwIndices = null;
        /// <summary>
        /// Per-polygon index into m_Materials, filled from the value AddMaterial returned for the
        /// mesh.
        /// </summary>
        int[] m_PolyMaterialIndices = null;

        /// <summary>
        /// Count of used slots in m_Vertices, m_Normals and m_Uvws respectively; each is also the
        /// next free slot.
        /// </summary>
        int m_VertexIndex = 0;
        int m_NormalIndex = 0;
        int m_UvIndex = 0;

        /// <summary>
        /// m_PolygonIndex counts polygons and m_PolygonVertexIndex counts corners, so after one
        /// triangle and one quad they are 2 and 7.
        /// </summary>
        int m_PolygonIndex = 0;
        int m_PolygonVertexIndex = 0;
        /// <summary>
        /// Capacity of every buffer, read from the plugin configuration when the object is built;
        /// vertices, normals, UVs and corners are all capped by this same number.
        /// </summary>
        long m_NumTriangles = UiManager.Configuration.MaximumPolygons;

        /// <summary>
        /// Native mesh handle; stays IntPtr.Zero until PackBuffers creates it, and ConnectMaterials
        /// does nothing while it is zero.
        /// </summary>
        public IntPtr m_ObjectMesh = IntPtr.Zero;

        public MaterialLookupInt m_Materials = new MaterialLookupInt();

        /// <summary>
        /// World transforms for instancing; when non-empty, ConnectMaterials places the mesh under
        /// a scatter node with one entry per transform.
        /// </summary>
        public List<Transform> m_Transforms = new List<Transform>();

        /// <summary>
        /// Set by FlagOverflow and never cleared, so one overflow marks the whole object.
        /// </summary>
        bool m_Overflow = false;
        public bool Overflow { get { return m_Overflow; } }

        public FastLoadObjMesh()
        {
            AllocateBuffers();
        }

        #region Buffers

        /// <summary>
        /// Allocates all eight buffers at the configured capacity. Slot 0 of m_Uvws holds a zero UV
        /// and m_UvIndex then starts at 1, so faces of meshes without texture coordinates can all
        /// point their UV indices at 0, and real UVs of the first mesh begin at offset 1.
        /// </summary>
        public void AllocateBuffers()
        {
            m_VerticesPerPoly = new int[m_NumTriangles];
            m_Vertices = new ApiVector[m_NumTriangles];
            m_PolyVertexIndices = new int[m_NumTriangles];

            m_Normals = new ApiVector[m_NumTriangles];
            m_PolyNormalIndices = new int[m_NumTriangles];

            m_Uvws = new ApiVector[m_NumTriangles];
            m_PolyUvwIndices = new int[m_NumTriangles];

            m_PolyMaterialIndices = new int[m_NumTriangles];

            m_Uvws[m_UvIndex++] = new ApiVector(0, 0, 0);
        }

        #endregion

        /// <summary>
        /// Writes the message only on the first overflow, so repeated hits inside the loops leave
        /// the error string as first set.
        /// </summary>
        void FlagOverflow()
        {
            if (!m_Overflow)
            {
                OctaneMeshLoader.ErrorString = "Geometry item to large.  Polygon limit reached for a geometry item - increase the Max Number of Polygons in the plugin settings.";
                m_Overflow = true;
            }
        }

        /// <summary>
        /// Appends one mesh's points, normals and UVs, with points and normals transformed and
        /// passed through HostManager.ConvertAxis, then adds its faces with indices shifted by
        /// where this mesh's data starts in each pool. Returns false once any overflow has
        /// happened, including one from an earlier call.
        /// </summary>
        public bool AddMesh(Mesh mesh, System.Guid materialId, Transform transform)
        {
            // The material is registered before the null and empty checks, so it is listed even
            // when the mesh adds no geometry.
            int materialIndex = m_Materials.AddMaterial(materialId);

            // Offsets capture the pool sizes before this mesh is appended; e.g. if an earlier mesh
            // added 8 vertices, face index A = 0 here is stored as 8.
            int vertexIndexOffset = m_VertexIndex;
            int normalIndexOffset = m_NormalIndex;
            int uvIndexOffset = m_UvIndex;

            if (mesh == null)
            {
                return true;
            }
            if (mesh.Vertices == null)
            {
                return true;
            }
            if (mesh.Vertices.Count == 0)
            {
                return true;
            }

            // Points past capacity are dropped but the loop keeps going, so the overflow flag is
            // set rather than an exception thrown.
            foreach (Point3f point in mesh.Vertices)
            {
                Point3d transformedPoint = transform * (Point3d)point;
                if (m_VertexIndex < m_NumTriangles)
                {
                    m_Vertices[m_VertexIndex++] = HostManager.ConvertAxis(transformedPoint.X, transformedPoint.Y, transformedPoint.Z);
                }
                else
                {
                    FlagOverflow();
                }
            }
            foreach (Vector3f normal in mesh.Normals)
            {
                Vector3d transformedNormal = transform * (Vector3d)normal;
                if (m_NormalIndex < m_NumTriangles)
                {
                    m_Normals[m_NormalIndex++] = HostManager.ConvertAxis(transformedNormal.X, transformedNormal.Y, transformedNormal.Z);
                }
                else
                {
                    FlagOverflow();
                }
            }
            // UVs are stored with a zero third component and are not transformed.
            foreach (Point2f uv in mesh.TextureCoordinates)
            {
                if (m_UvIndex < m_NumTriangles)
                {
                    m_Uvws[m_UvIndex++] = new ApiVector(uv.X, uv.Y, 0);
                }
                else
                {
                    FlagOverflow();
                }
            }

            int pointCount = mesh.Vertices.Count;
            int normalCount = mesh.Normals.Count;
            int uvCount = mesh.TextureCoordinates.Count;

            // One face index addresses the point, normal and UV arrays alike, so their counts must
            // match; a mesh without UVs is allowed and falls back to the shared zero UV. On a
            // mismatch only the error string is set and no faces are added, though this mesh's
            // vertex data above has already been appended.
            if (mesh.Faces.Count > 0)
            {
                if (pointCount != normalCount || (normalCount != uvCount && uvCount > 0))
                {
                    OctaneMeshLoader.ErrorString = "Inconsistent geometry data";
                }
                else
                {
                    for (int faceIndex = 0; faceIndex < mesh.Faces.Count; faceIndex++)
                    {
                        // Room for four corners is required even for a triangle; with a capacity
                        // of 10 and 7 corners used, 7 + 4 = 11 exceeds it and the face is skipped,
                        // as are all later faces since the counter no longer moves.
                        if (m_PolygonVertexIndex + 4 > m_NumTriangles)
                        {
                            FlagOverflow();
                            continue;
                        }
                        // Set once a face passes the capacity check, before its type is tested.
                        OctaneMeshLoader.m_HasGeometry = true;
                        MeshFace face = mesh.Faces[faceIndex];
                        if (face.IsTriangle)
                        {
                            m_PolyVertexIndices[m_PolygonVertexIndex + 0] = face.A + vertexIndexOffset;
                            m_PolyVertexIndices[m_PolygonVertexIndex + 1] = face.B + vertexIndexOffset;
                            m_PolyVertexIndices[m_PolygonVertexIndex + 2] = face.C + vertexIndexOffset;

                            m_PolyNormalIndices[m_PolygonVertexIndex + 0] = face.A + normalIndexOffset;
                            m_PolyNormalIndices[m_PolygonVertexIndex + 1] = face.B + normalIndexOffset;
                            m_PolyNormalIndices[m_PolygonVertexIndex + 2] = face.C + normalIndexOffset;

                            // Without UVs every corner uses the zero UV placed in slot 0 by
                            // AllocateBuffers.
                            if (uvCount > 0)
                            {
                                m_PolyUvwIndices[m_PolygonVertexIndex + 0] = face.A + uvIndexOffset;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 1] = face.B + uvIndexOffset;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 2] = face.C + uvIndexOffset;
                            }
                            else
                            {
                                m_PolyUvwIndices[m_PolygonVertexIndex + 0] = 0;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 1] = 0;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 2] = 0;
                            }

                            // Counters advance only after the writes, so the indices above stay
                            // relative to this polygon's first corner.
                            m_PolygonVertexIndex += 3;
                            m_VerticesPerPoly[m_PolygonIndex] = 3;

                            m_PolyMaterialIndices[m_PolygonIndex] = materialIndex;

                            m_PolygonIndex++;
                        }
                        else if (face.IsQuad)
                        {
                            // Quad corners follow the same layout as triangles in A, B, C, D
                            // order, taking four slots instead of three.
                            m_PolyVertexIndices[m_PolygonVertexIndex + 0] = face.A + vertexIndexOffset;
                            m_PolyVertexIndices[m_PolygonVertexIndex + 1] = face.B + vertexIndexOffset;
                            m_PolyVertexIndices[m_PolygonVertexIndex + 2] = face.C + vertexIndexOffset;
                            m_PolyVertexIndices[m_PolygonVertexIndex + 3] = face.D + vertexIndexOffset;

                            m_PolyNormalIndices[m_PolygonVertexIndex + 0] = face.A + normalIndexOffset;
                            m_PolyNormalIndices[m_PolygonVertexIndex + 1] = face.B + normalIndexOffset;
                            m_PolyNormalIndices[m_PolygonVertexIndex + 2] = face.C + normalIndexOffset;
                            m_PolyNormalIndices[m_PolygonVertexIndex + 3] = face.D + normalIndexOffset;

                            if (uvCount > 0)
                            {
                                m_PolyUvwIndices[m_PolygonVertexIndex + 0] = face.A + uvIndexOffset;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 1] = face.B + uvIndexOffset;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 2] = face.C + uvIndexOffset;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 3] = face.D + uvIndexOffset;
                            }
                            else
                            {
                                m_PolyUvwIndices[m_PolygonVertexIndex + 0] = 0;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 1] = 0;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 2] = 0;
                                m_PolyUvwIndices[m_PolygonVertexIndex + 3] = 0;
                            }

                            m_PolygonVertexIndex += 4;
                            m_VerticesPerPoly[m_PolygonIndex] = 4;

                            m_PolyMaterialIndices[m_PolygonIndex] = materialIndex;

                            m_PolygonIndex++;
                        }
                        else
                        {
                            // Faces that are neither triangles nor quads are not stored and leave
                            // the counters unchanged.
                            OctaneMeshLoader.ErrorString = "Inconsistent geometry data";
                        }
                    }
                }
            }

            return (!m_Overflow);
        }

        /// <summary>
        /// Creates the native mesh from the filled part of each buffer, passes the material names,
        /// evaluates it, then drops the managed buffers. Returns early when no polygons were added,
        /// and on any later call because the buffers are then null; AddMesh cannot be used after
        /// this has run.
        /// </summary>
        public void PackBuffers()
        {
            if (m_PolygonIndex == 0)
            {
                return;
            }
            if (m_Vertices == null)
            {
                return;
            }

            RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;

            m_ObjectMesh = OctaneWrapper.CreateObjectMesh();

            // Names are built in m_Materials.Keys order as "Name Id", the same text
            // ConnectMaterials uses as the pin name. Render materials are tried first, then
            // document materials, then "Unknown".
            IntPtr[] materialNames = new IntPtr[m_Materials.Count];
            int nextMaterialName = 0;
            foreach (System.Guid id in m_Materials.Keys)
            {
                Rhino.Render.RenderMaterial material = Rhino.Render.RenderContent.FromId(doc, id) as Rhino.Render.RenderMaterial;
                if (material != null)
                {
                    // The ANSI strings allocated here are freed once the mesh has been evaluated.
                    materialNames[nextMaterialName++] = Marshal.StringToHGlobalAnsi(material.Name + " " + material.Id.ToString());
                }
                else
                {
                    int materialIndex = Rhino.RhinoDoc.ActiveDoc.Materials.Find(id, true);
                    if (materialIndex > -1)
                    {
                        Rhino.DocObjects.Material nativeMaterial = Rhino.RhinoDoc.ActiveDoc.Materials[materialIndex];
                        materialNames[nextMaterialName++] = Marshal.StringToHGlobalAnsi(nativeMaterial.Name + " " + nativeMaterial.Id.ToString());
                    }
                    else
                    {
                        materialNames[nextMaterialName++] = Marshal.StringToHGlobalAnsi("Unknown");
                    }
                }
            }

            // Each call passes the first element by ref so the native side reads the array in
            // place, with the used count rather than the array length; e.g. after one triangle and
            // one quad, the corner arrays send 7 entries and the per-polygon arrays send 2.
            OctaneWrapper.SetVerticesPerPoly(m_ObjectMesh, ref m_VerticesPerPoly[0], m_PolygonIndex);
            OctaneWrapper.SetVertices(m_ObjectMesh, ref m_Vertices[0], m_VertexIndex);
            OctaneWrapper.SetPolyVertexIndices(m_ObjectMesh, ref m_PolyVertexIndices[0], m_PolygonVertexIndex);

            OctaneWrapper.SetNormals(m_ObjectMesh, ref m_Normals[0], m_NormalIndex);
            OctaneWrapper.SetPolyNormalIndices(m_ObjectMesh, ref m_PolyNormalIndices[0], m_PolygonVertexIndex);

            OctaneWrapper.SetUvws(m_ObjectMesh, ref m_Uvws[0], m_UvIndex);
            OctaneWrapper.SetPolyUvwIndices(m_ObjectMesh, ref m_PolyUvwIndices[0], m_PolygonVertexIndex);

            OctaneWrapper.SetPolyMaterialIndices(m_ObjectMesh, ref m_PolyMaterialIndices[0], m_PolygonIndex);
            OctaneWrapper.SetMaterialNames(m_ObjectMesh, ref materialNames[0], m_Materials.Count);

            OctaneWrapper.Evaluate(m_ObjectMesh);
            foreach (IntPtr materialName in materialNames)
            {
                Marshal.FreeHGlobal(materialName);
            }

            // Nulling the buffers lets the forced collection below reclaim the capacity-sized
            // arrays once the native mesh has been evaluated.
            m_VerticesPerPoly = null;
            m_Vertices = null;
            m_PolyVertexIndices = null;
            m_Normals = null;
            m_PolyNormalIndices = null;
            m_Uvws = null;
            m_PolyUvwIndices = null;
            m_PolyMaterialIndices = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Attaches a material node to each named pin of the native mesh, then plugs the mesh, or a
        /// scatter node wrapping it, into pin pinNum of geometryGroupApiNode. Does nothing if
        /// PackBuffers never created the mesh.
        /// </summary>
        public void ConnectMaterials(IntPtr geometryGroupApiNode, int pinNum)
        {
            RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            if (m_ObjectMesh != IntPtr.Zero)
            {
                foreach (System.Guid id in m_Materials.Keys)
                {
                    Rhino.Render.RenderMaterial renderMaterial = Rhino.Render.RenderContent.FromId(doc, id) as Rhino.Render.RenderMaterial;
                    if (renderMaterial != null)
                    {
                        // Plugin materials connect themselves; other render materials are first
                        // simulated as a document Material and then converted through
                        // HostManager.ConvertMaterial.
                        OctaneRenderMaterial material = renderMaterial as OctaneRenderMaterial;
                        if (material != null)
                        {
                            material.ConnectToMesh(m_ObjectMesh);
                        }
                        else
                        {
                            Rhino.DocObjects.Material simulatedMaterial = new Rhino.DocObjects.Material();
                            renderMaterial.SimulateMaterial(ref simulatedMaterial, true);
                            Node convertedMaterial = HostManager.ConvertMaterial(simulatedMaterial);
                            if (convertedMaterial != null)
                            {
                                // The converted node's native handle is created on demand before
                                // it is attached.
                                if (convertedMaterial.m_OctaneApiNode == IntPtr.Zero)
                                {
                                    convertedMaterial.CreateOctaneApiNodesForAllPins();
                                }
                                // The pin name must equal the "Name Id" string passed in
                                // PackBuffers for the connection to land on the right material
                                // slot.
                                OctaneWrapper.SetPinNodeByPinName(m_ObjectMesh, renderMaterial.Name + " " + renderMaterial.Id.ToString(), convertedMaterial.m_OctaneApiNode);
                            }
                        }
                    }
                    else
                    {
                        // Ids that are not render content are looked up among document materials;
                        // ids found in neither place are left unconnected.
                        int materialIndex = Rhino.RhinoDoc.ActiveDoc.Materials.Find(id, true);
                        if (materialIndex > -1)
                        {
                            Rhino.DocObjects.Material nativeMaterial = Rhino.RhinoDoc.ActiveDoc.Materials[materialIndex];
                            Node convertedMaterial = HostManager.ConvertMaterial(nativeMaterial);
                            if (convertedMaterial != null)
                            {
                                if (convertedMaterial.m_OctaneApiNode == IntPtr.Zero)
                                {
                                    convertedMaterial.CreateOctaneApiNodesForAllPins();
                                }
                                OctaneWrapper.SetPinNodeByPinName(m_ObjectMesh, nativeMaterial.Name + " " + nativeMaterial.Id.ToString(), convertedMaterial.m_OctaneApiNode);
                            }
                        }
                    }
                }

                // Any added transforms make this mesh instanced, wrapped in a scatter node that
                // holds all the transforms. With no transforms, the mesh is attached directly.
                if (m_Transforms.Count > 0)
                {
                    IntPtr multiXform = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_GEOMETRY_SCATTER);

                    // Each transform becomes 12 floats: a 3x4 row-major matrix with its
                    // translation at offsets 3, 7 and 11.
                    float[] xforms = new float[m_Transforms.Count * 12];
                    int nxform = 0;
                    foreach (Transform xform in m_Transforms)
                    {
                        // Translation goes through the same axis conversion as the vertices.
                        ApiVector translate = HostManager.ConvertAxis(xform.M03, xform.M13, xform.M23);
                        xforms[nxform * 12 + 3] = translate.x;
                        xforms[nxform * 12 + 7] = translate.y;
                        xforms[nxform * 12 + 11] = translate.z;

                        // The 3x3 part is reordered and negated to match that conversion; an
                        // identity transform still yields rows (1,0,0), (0,1,0), (0,0,1).
                        xforms[nxform * 12 + 0] = (float)xform.M00;
                        xforms[nxform * 12 + 1] = (float)xform.M02;
                        xforms[nxform * 12 + 2] = -(float)xform.M01;

                        xforms[nxform * 12 + 4] = (float)xform.M20;
                        xforms[nxform * 12 + 5] = (float)xform.M22;
                        xforms[nxform * 12 + 6] = -(float)xform.M21;

                        xforms[nxform * 12 + 8] = -(float)xform.M10;
                        xforms[nxform * 12 + 9] = -(float)xform.M12;
                        xforms[nxform * 12 + 10] = (float)xform.M11;
                        nxform++;
                    }
                    // Count is the float total, not the transform count; two transforms give 24.
                    uint count = (uint)(m_Transforms.Count * 12);
                    // The mesh feeds the scatter node's first input pin, and the transforms go to
                    // its first float array parameter.
                    OctaneWrapper.SetPinNodeByPinNumber(multiXform, 0, m_ObjectMesh);
                    OctaneWrapper.SetFloatArrayParam(multiXform, 0, ref xforms[0], count);

                    OctaneWrapper.SetPinNodeByPinNumber(geometryGroupApiNode, pinNum, multiXform);
                }
                else
                {
                    OctaneWrapper.SetPinNodeByPinNumber(geometryGroupApiNode, pinNum, m_ObjectMesh);
                }
            }
        }

        /// <summary>
        /// Queues an instance transform; the list is read only by ConnectMaterials, so transforms
        /// must be added before it runs.
        /// </summary>
        public void AddTransform(Transform transform)
        {
            m_Transforms.Add(transform);
        }
    }
}
