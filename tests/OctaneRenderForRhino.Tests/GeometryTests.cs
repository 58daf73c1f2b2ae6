/*
 * Tests the plug-in's geometry path end to end by driving the host through its command line and
 * the plug-in's setup panel, then inspecting the engine's node graph and the plug-in's static
 * dictionaries by reflection. Each test starts with Host.Reset, builds a scene, opens the panel
 * with the OctaneRenderForRhino command, selects objects and waits for the panel to react. Tests
 * that open the viewport close it in a finally block, because every test shares one host window.
 * Geometry is read off the render target's "mesh" pin. Its pin 0 is the main mesh, and blocks,
 * proxies and live objects follow on later pins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;
using System.Windows.Forms;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Panel() touches WinForms state, so callers reach it only inside Host.Ui, WaitUntil or
        /// Click, which all run their delegate on the UI thread.
        /// </summary>
        static SetupForm Panel() { return UiManager.GetSetupForm(); }

        /// <summary>The node on the render target's "mesh" pin (the geometry list the loader built).</summary>
        static IntPtr GeometryList()
        {
            // Every caller has the viewport open, because the scene is only loaded into a render
            // target then.
            return OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
        }

        /// <summary>What the engine stand-in holds for a mesh node: its private MeshData, field by field.</summary>
        static T MeshField<T>(IntPtr mesh, string field)
        {
            // The wrapper's private static s_Nodes dictionary is keyed by node handle, so a handle
            // taken from a pin finds its record here. The "Mesh" record's public fields are then
            // read by name, so a renamed field fails here with a null reference.
            IDictionary nodes = (IDictionary)typeof(OctaneWrapper).GetField("s_Nodes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object node = nodes[mesh];
            object data = node.GetType().GetField("Mesh").GetValue(node);
            return (T)data.GetType().GetField(field).GetValue(data);
        }

        /// <summary>The vectors' components in model units (the document is in millimetres, the engine in metres).</summary>
        static double[] Millimetres(ApiVector[] v)
        {
            // Vectors are flattened to x, y, z in turn, scaled by 1000 and rounded to 3 places to
            // absorb float error. Adding 0.0 turns a negative zero, such as -y for y = 0, into +0,
            // so it prints as plain 0.
            return v.SelectMany(a => new[] { a.x, a.y, a.z }).Select(f => Math.Round(f * 1000.0, 3) + 0.0).ToArray();
        }

        static List<string> PinNames(IntPtr node)
        {
            List<string> names = new List<string>();
            // Pins are read by index from 0 up to the node's pin count, so the names come out in
            // pin order, which is the order material indices refer to.
            for (int i = 0; i < OctaneWrapper.GetPinCount(node); i++)
                names.Add(OctaneWrapper.GetPinName(node, i));
            return names;
        }

        /// <summary>A static member of one of the plug-in's internal classes (ProxyManager, ProxyInfo...).</summary>
        static object Static(string type, string field)
        {
            // The type is looked up by full name in the plug-in's assembly. GetField(string) finds
            // only public fields, so the member read must be public as well as static.
            return typeof(UiManager).Assembly.GetType("MelveRo.OctaneRender.RhinoPlugin." + type).GetField(field).GetValue(null);
        }

        [Fact]
        public void SceneLoadSendsEachMeshAsBuiltToTheEngine()
        {
            // Vertex 1 is shared by the quad and the triangle in the OBJ. The assertions below
            // show that each polygon still gets its own copies in the engine mesh.
            Host.Reset();
            // A quad with UVs and normals, then a triangle with neither (the host computes its normals).
            string obj = Host.WriteFile("export.obj", "v 0 0 0\nv 2 0 0\nv 2 3 0\nv 0 3 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nvn 0 0 1\n" +
                "g quad\nf 1/1/1 2/2/1 3/3/1 4/4/1\ng tri\nf 1 2 3\n");
            Assert.True(Host.Run("ImportObj " + obj));
            // Only the triangle gets the Red material, so the quad ends up on the "Unknown"
            // material pin.
            Host.Run("Select tri");
            Host.Run("Material Red");
            Host.Run("OctaneRenderForRhino");
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Assert.True(Host.Ui(() => UiManager.IsViewportOpen()));
                Host.Ui(() =>
                {
                    IntPtr list = GeometryList();
                    IntPtr mesh = OctaneWrapper.GetPinNode(list, 0);
                    OctaneRenderMaterial red = OctaneRenderMaterial.FindOctaneRenderMaterialByName("Red");
                    // Host (x, y, z) in millimetres becomes (x, z, -y) in metres; the two objects share one main mesh.
                    Assert.Equal(new double[] { 0, 0, 0, 2, 0, 0, 2, 0, -3, 0, 0, -3, 0, 0, 0, 2, 0, 0, 2, 0, -3 }, Millimetres(MeshField<ApiVector[]>(mesh, "Vertices")));
                    // Seven polygon vertices, indexed 0 to 6 in order, so no vertex is reused
                    // across the two polygons.
                    Assert.Equal(new[] { 4, 3 }, MeshField<int[]>(mesh, "VerticesPerPoly"));
                    Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, MeshField<int[]>(mesh, "PolyVertexIndices"));
                    // Normals go through the same axis and unit conversion as points.
                    Assert.Equal(new double[] { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0 }, Millimetres(MeshField<ApiVector[]>(mesh, "Normals")));
                    Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, MeshField<int[]>(mesh, "PolyNormalIndices"));
                    // UV 0 is the loader's reserved zero; the quad's four follow; the triangle points at 0.
                    Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0 }, MeshField<ApiVector[]>(mesh, "Uvws").SelectMany(a => new[] { a.x, a.y, a.z }));
                    Assert.Equal(new[] { 1, 2, 3, 4, 0, 0, 0 }, MeshField<int[]>(mesh, "PolyUvwIndices"));
                    // The quad uses material pin 0 and the triangle pin 1. Those are the two pins
                    // listed by PinNames below.
                    Assert.Equal(new[] { 0, 1 }, MeshField<int[]>(mesh, "PolyMaterialIndices"));
                    // The first object has no material the document knows.
                    Assert.Equal(new List<string> { "Unknown", "Red " + red.Id }, PinNames(mesh));
                    // The mesh's material pin is wired to the very node the document's Red
                    // material owns, not to a copy.
                    Assert.Equal(red.OctaneApiNode, OctaneWrapper.GetPinNode(mesh, 1));
                });
            }
            finally
            {
                // This runs even after a failed assertion, so the next test starts with the
                // viewport closed.
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void BlockIsSentOnceWithEachInstanceTransform()
        {
            Host.Reset();
            // BoxObj writes 8 corners and six quads, 2 units a side.
            Host.Run("ImportObj " + Host.BoxObj("member"));
            Host.Run("Select member");
            Host.Run("Block Tree");
            Host.Run("Select Tree");
            Host.Run("Move 0 0 5");
            Host.Run("OctaneRenderForRhino");
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Host.Ui(() =>
                {
                    // Pin 0 is the (empty) main mesh, pin 1 the block: its mesh under a scatter node with the instance transforms.
                    IntPtr instances = OctaneWrapper.GetPinNode(GeometryList(), 1);
                    Assert.Equal(OctaneWrapper.NodesEnum.NT_SCATTER, OctaneWrapper.GetNodeType(instances));
                    // The scatter node holds one 12-float transform per instance. The host's move
                    // of 5 mm along z becomes 0.005 m along the engine's y, which is the fourth
                    // float of the second group. Values are rounded to 6 places to absorb float
                    // error.
                    Assert.Equal(new double[] { 1, 0, 0, 0, 0, 1, 0, 0.005, 0, 0, 1, 0 }, EngineFloats(instances).Select(f => Math.Round(f, 6)));
                    IntPtr mesh = OctaneWrapper.GetPinNode(instances, 0);
                    // Only the first three vertices are checked. (2, 2, 0) mm comes out as (2, 0,
                    // -2) under the same axis swap as loose meshes.
                    Assert.Equal(new double[] { 0, 0, 0, 2, 0, 0, 2, 0, -2 }, Millimetres(MeshField<ApiVector[]>(mesh, "Vertices")).Take(9));
                    // One four-sided polygon for each of the box's six faces.
                    Assert.Equal(Enumerable.Repeat(4, 6), MeshField<int[]>(mesh, "VerticesPerPoly"));
                });
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        static Guid IdOf(string name)
        {
            PropertyInfo nameOf = typeof(ObjectAttributes).GetProperty("Name");
            // The Name property is read through reflection and the lookup runs on the UI thread.
            // First throws when no object has that name, so callers must pass a name that exists.
            return Host.Ui(() => RhinoDoc.ActiveDoc.Objects.First(o => (string)nameOf.GetValue(o.Attributes) == name).Id);
        }

        /// <summary>
        /// Maps object ids to the objects marked for live update.
        /// </summary>
        static IDictionary LiveObjects() { return (IDictionary)Static("ProxyManager", "m_LiveGeometryObjects"); }

        /// <summary>
        /// Maps a live object's id to the geometry-list pin it occupies.
        /// </summary>
        static IDictionary LivePins() { return (IDictionary)Static("ProxyManager", "m_LiveGeometryReferences"); }

        [Fact]
        public void SelectionDecidesWhichGeometrySettingsAreOffered()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("plain"));
            Host.Run("ImportObj " + Host.BoxObj("member"));
            Host.Run("Select member");
            Host.Run("Block Tree");
            Host.Run("Light Rectangular 0 0 10 4 0 0 0 2 0");
            // Brighter than its white diffuse colour can show: the emission stays white.
            Host.Ui(() => typeof(Rhino.Geometry.Light).GetProperty("Intensity").SetValue(RhinoDoc.ActiveDoc.Lights.Last().LightGeometry, 1.5));
            Host.Run("OctaneRenderForRhino");

            Host.Run("Select plain");
            // A plain mesh offers live update, but neither proxy loading nor an emitter.
            Assert.True(Host.WaitUntil(() => Panel().liveUpdateCheckBox.Enabled && !Panel().objSelectFileButton.Enabled && !Panel().createEmitterButton.Enabled));
            Host.Run("Select Tree");
            // A block is the reverse: proxy loading is offered and live update is not. The file
            // box is empty because the block has no proxy yet.
            Assert.True(Host.WaitUntil(() => !Panel().liveUpdateCheckBox.Enabled && Panel().objSelectFileButton.Enabled && Panel().objFileTextBox.Text == ""));
            // A mesh, a block and the light: no live update with a block, an emitter from the one light.
            Host.Run("Select All");
            // Live update is still off because the selection holds a block. The emitter button
            // follows from the rectangular light in the selection.
            Assert.True(Host.WaitUntil(() => !Panel().liveUpdateCheckBox.Enabled && Panel().createEmitterButton.Enabled));
        }

        [Fact]
        public void LiveCheckBoxMarksTheSelectedObjects()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("a"));
            Host.Run("ImportObj " + Host.BoxObj("b"));
            Host.Run("OctaneRenderForRhino");
            Host.Run("Select a");
            Assert.True(Host.WaitUntil(() => Panel().liveUpdateCheckBox.Enabled && !Panel().liveUpdateCheckBox.Checked));
            Host.Click(() => Panel(), "liveUpdateCheckBox");
            // With the viewport closed, the click takes effect at once: "a" and only "a" is
            // recorded as live.
            Assert.True(Host.Ui(() => LiveObjects().Contains(IdOf("a")) && LiveObjects().Count == 1));
            // A mix of live and non-live objects can't be shown by one check box.
            Host.Run("Select All");
            Assert.True(Host.WaitUntil(() => !Panel().liveUpdateCheckBox.Enabled));
            Host.Run("Select a");
            // Re-selecting "a" alone shows its stored live state, so the box is enabled and
            // checked.
            Assert.True(Host.WaitUntil(() => Panel().liveUpdateCheckBox.Enabled && Panel().liveUpdateCheckBox.Checked));
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Host.Click(() => Panel(), "liveUpdateCheckBox");
                // With the viewport open, the change is still recorded at once, but the user is
                // told it shows only after a refresh.
                Assert.Contains("You will need to refresh the Octane scene in order for this change to be made.", Host.Messages);
                Assert.Equal(0, Host.Ui(() => LiveObjects().Count));
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void LiveObjectChangesReachTheEngineOnIdle()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("live"));
            Host.Run("ImportObj " + Host.BoxObj("still"));
            Host.Run("OctaneRenderForRhino");
            Host.Run("Select live");
            Assert.True(Host.WaitUntil(() => Panel().liveUpdateCheckBox.Enabled && !Panel().liveUpdateCheckBox.Checked));
            Host.Click(() => Panel(), "liveUpdateCheckBox");
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Guid live = IdOf("live");
                // Pin 0 holds the main mesh; with no ground plane the live object follows on pin 1.
                Assert.Equal(1, Host.Ui(() => (int)LivePins()[live]));
                IntPtr before = Host.Ui(() => OctaneWrapper.GetPinNode(GeometryList(), 1));
                // The live mesh holds the box's eight OBJ corners.
                Assert.Equal(8, Host.Ui(() => MeshField<ApiVector[]>(before, "Vertices").Length));

                Host.Run("Move 10 0 0");
                // A move replaces the whole node on pin 1 rather than editing it, so a changed
                // handle signals the update. WaitUntil polls because the update happens on idle.
                Assert.True(Host.WaitUntil(() => OctaneWrapper.GetPinNode(GeometryList(), 1) != before));
                Host.Ui(() =>
                {
                    double[] vertices = Millimetres(MeshField<ApiVector[]>(OctaneWrapper.GetPinNode(GeometryList(), 1), "Vertices"));
                    // The first two corners, (0, 0, 0) and (2, 0, 0), both moved 10 mm along x.
                    Assert.Equal(new double[] { 10, 0, 0, 12, 0, 0 }, vertices.Take(6));
                });

                IntPtr moved = Host.Ui(() => OctaneWrapper.GetPinNode(GeometryList(), 1));
                Host.Run("Material Blue");
                // A material change also rebuilds the node. The new node's only material pin is
                // Blue.
                Assert.True(Host.WaitUntil(() => OctaneWrapper.GetPinNode(GeometryList(), 1) != moved));
                Host.Ui(() => Assert.Equal(new List<string> { "Blue " + OctaneRenderMaterial.FindOctaneRenderMaterialByName("Blue").Id },
                    PinNames(OctaneWrapper.GetPinNode(GeometryList(), 1))));

                Host.Run("Delete");
                // Deleting the object empties its pin and drops it from the pin map.
                Assert.True(Host.WaitUntil(() => OctaneWrapper.GetPinNode(GeometryList(), 1) == IntPtr.Zero && !LivePins().Contains(live)));
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        /// <summary>
        /// The double space after the full stop is part of the exact message text the assertions
        /// compare against.
        /// </summary>
        const string RefreshPrompt = "You will need to refresh the Octane scene for this change to be seen.  Refresh now?";

        /// <summary>A one-triangle OBJ with one material, 1 unit a side.</summary>
        static string Leaf()
        {
            // The "green" material name becomes the mesh's only material pin.
            return Host.WriteFile("leaf.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\nusemtl green\nf 1 2 3\n");
        }

        /// <summary>A box made into block "Tree", with the panel open and the block selected.</summary>
        static void Tree()
        {
            Host.Run("ImportObj " + Host.BoxObj("member"));
            Host.Run("Select member");
            Host.Run("Block Tree");
            Host.Run("OctaneRenderForRhino");
            // The geometry tab is selected before the block is, so the proxy controls are the ones
            // tested.
            Host.Ui(() => Panel().tabControl1.SelectedTab = Panel().geometryTabPage);
            Host.Run("Select Tree");
            // Waits until the panel has caught up with the new selection.
            Assert.True(Host.WaitUntil(() => Panel().objSelectFileButton.Enabled));
        }

        static object Proxy(Guid id)
        {
            IDictionary proxies = (IDictionary)Static("ProxyManager", "m_Proxys");
            // Returns null rather than throwing when the block has no proxy.
            return proxies.Contains(id) ? proxies[id] : null;
        }

        static T ProxyField<T>(Guid id, string field)
        {
            object proxy = Proxy(id);
            // The proxy must exist, because a null proxy would throw here.
            return (T)proxy.GetType().GetField(field).GetValue(proxy);
        }

        static string UserString(Guid id, string key)
        {
            // Find returns the document object by id, and the user string is read from its
            // geometry, where the plug-in stores the proxy settings.
            return Host.Ui(() => RhinoDoc.ActiveDoc.Objects.Find(id).Geometry.GetUserString(key));
        }

        /// <summary>The mesh at the end of a proxy's scatter → placement → placement → placement chain.</summary>
        static IntPtr ProxyMesh(IntPtr scatter)
        {
            // The scatter's pin 0 starts the chain, and each step follows the "geometry" pin down
            // one level.
            IntPtr node = OctaneWrapper.GetPinNode(scatter, 0);
            for (int i = 0; i < 3; i++)
                node = OctaneWrapper.GetPinNodeByName(node, "geometry");
            return node;
        }

        static float[] EngineFloats(IntPtr node)
        {
            IDictionary nodes = (IDictionary)typeof(OctaneWrapper).GetField("s_Nodes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object n = nodes[node];
            // "FloatArray" holds the values set on the node. For a scatter node these are the
            // instance transforms, 12 floats each.
            return (float[])n.GetType().GetField("FloatArray").GetValue(n);
        }

        static Float4 Value(IntPtr node)
        {
            Float4 value = new Float4();
            // Reads the node's first float4 parameter, which the scale and rotation nodes use for
            // their values.
            OctaneWrapper.GetFloat4Param(node, 0, ref value);
            return value;
        }

        [Fact]
        public void ObjProxyReplacesTheBlockAfterTheRefresh()
        {
            Host.Reset();
            Tree();
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                string leaf = Leaf();
                Guid tree = IdOf("Tree");
                // Two answers are queued: the file dialog gets the leaf path, and the refresh
                // prompt that follows gets "Yes".
                Host.Answer(leaf, "Yes");
                Host.Click(() => Panel(), "objSelectFileButton");
                Assert.Contains(RefreshPrompt, Host.Messages);
                Assert.Equal(leaf, UserString(tree, "OctaneProxy_ObjFilename"));
                Host.Ui(() =>
                {
                    Assert.Equal(leaf, Panel().objFileTextBox.Text);
                    // The main mesh is empty (the block is the proxy), so the proxy's scatter node is on pin 1.
                    IntPtr scatter = OctaneWrapper.GetPinNode(GeometryList(), 1);
                    Assert.Equal(OctaneWrapper.NodesEnum.NT_SCATTER, OctaneWrapper.GetNodeType(scatter));
                    // A block with a proxy but no CSV is placed once with the identity transform.
                    Assert.Equal(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 }, EngineFloats(scatter));
                    IntPtr mesh = ProxyMesh(scatter);
                    // Raw engine floats with no unit conversion: the leaf's one-unit triangle
                    // arrives as 1, not 0.001.
                    Assert.Equal(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, MeshField<ApiVector[]>(mesh, "Vertices").SelectMany(a => new[] { a.x, a.y, a.z }));
                    Assert.Equal(new List<string> { "green" }, PinNames(mesh));
                    // The material is named "<mesh name>_<pin>"; the mesh name drops only a folder written with '\\', so here it keeps the path.
                    Assert.Equal(OctaneRenderMaterial.FindOctaneRenderMaterialByName(leaf.Substring(0, leaf.Length - 4) + "_green").OctaneApiNode, OctaneWrapper.GetPinNode(mesh, 0));
                });
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void OrbxProxyAndTheProxyFileErrors()
        {
            Host.Reset();
            Tree();
            Guid tree = IdOf("Tree");
            Leaf();
            string bad = Host.WriteFile("two.orbx", "<orbx><node type=\"mesh\" file=\"leaf.obj\"/><node type=\"mesh\" file=\"leaf.obj\"/></orbx>");
            // Only a path is queued, so the error box that follows gets the default OK.
            Host.Answer(bad);
            Host.Click(() => Panel(), "objSelectORBXButton");
            Assert.Contains("Error loading ORBX File " + bad + ".  Either zero, or multiple disconnected Mesh nodes were found.", Host.Messages);

            string orbx = Host.WriteFile("leaf.orbx", "<orbx><node type=\"mesh\" file=\"leaf.obj\"/></orbx>");
            Host.Answer(orbx);
            Host.Click(() => Panel(), "objSelectORBXButton");
            // The ORBX file names leaf.obj as its one mesh node, so the proxy loads that triangle.
            Assert.True(Host.Ui(() => ProxyField<bool>(tree, "m_IsOrbx")));
            IntPtr mesh = Host.Ui(() => ProxyField<IntPtr>(tree, "m_MeshApiNode"));
            Assert.Equal(3, Host.Ui(() => MeshField<ApiVector[]>(mesh, "Vertices").Length));

            // The document keeps the proxy; opened again after its file has gone, the file is reported missing.
            string doc = System.IO.Path.Combine(Host.TempDir, "proxy.3dm");
            Host.Run("Save " + doc);
            System.IO.File.Delete(orbx);
            // Messages are cleared first, so the assertion below sees only what reopening the
            // document reports.
            Host.Messages.Clear();
            Host.Run("Open " + doc);
            Assert.Contains("Cannot find geometry proxy file " + orbx + ".", Host.Messages);
        }

        /// <summary>Tree() with leaf.obj loaded as its proxy through the Load OBJ button (viewport closed).</summary>
        static Guid TreeWithLeaf()
        {
            Tree();
            Host.Answer(Leaf());
            // With the viewport closed, no refresh prompt comes up, so no "Yes" is queued.
            Host.Click(() => Panel(), "objSelectFileButton");
            Guid tree = IdOf("Tree");
            Assert.NotNull(Host.Ui(() => Proxy(tree)));
            return tree;
        }

        [Fact]
        public void RemovingTheProxyClearsItFromTheBlock()
        {
            Host.Reset();
            Guid tree = TreeWithLeaf();
            Assert.True(Host.Ui(() => Panel().objDeleteButton.Enabled));
            Host.Click(() => Panel(), "objDeleteButton");
            Assert.Null(Host.Ui(() => Proxy(tree)));
            // The filename key is removed entirely, so the lookup gives null, unlike the CSV key
            // below, which is left empty.
            Assert.Null(UserString(tree, "OctaneProxy_ObjFilename"));
            // CSV loading needs a proxy, so its button goes off along with the delete button.
            Assert.True(Host.Ui(() => Panel().objFileTextBox.Text == "" && !Panel().objDeleteButton.Enabled && !Panel().csvSelectFileButton.Enabled));
        }

        [Fact]
        public void CsvScattersTheProxyAndReportsABadLine()
        {
            Host.Reset();
            Guid tree = TreeWithLeaf();
            // Each line is 12 comma-separated numbers, a 3×4 transform written in rows.
            string csv = Host.WriteFile("two.csv", "1,0,0,5,0,1,0,0,0,0,1,0\n2,0,0,0,0,2,0,3,0,0,2,0\n");
            Host.Answer(csv);
            Host.Click(() => Panel(), "csvSelectFileButton");
            IntPtr scatter = Host.Ui(() => ProxyField<IntPtr>(tree, "m_ScatterApiNode"));
            // Both lines' transforms are concatenated in file order. The 5 and 3 translations stay
            // as written, with no unit conversion.
            Assert.Equal(new float[] { 1, 0, 0, 5, 0, 1, 0, 0, 0, 0, 1, 0, 2, 0, 0, 0, 0, 2, 0, 3, 0, 0, 2, 0 }, Host.Ui(() => EngineFloats(scatter)));
            Assert.Equal(csv, UserString(tree, "OctaneProxy_CsvFilename"));

            string bad = Host.WriteFile("bad.csv", "1,0,0,0,0,1,0,0,0,0,1,0\n1,0,0,0,0,1,0,0,0,0,1,0\n1,0,0,0,0,1,0\n");
            Host.Answer(bad);
            Host.Click(() => Panel(), "csvSelectFileButton");
            // Line numbers count from 1. The third line has only 7 numbers, so loading stops
            // there.
            Assert.Contains("Unable to load " + bad + " due to a transform formating error in line 3.  Transforms need to be 12 comma separated numbers per line.", Host.Messages);

            // Without a CSV the proxy is placed once, untransformed.
            Host.Click(() => Panel(), "csvDeleteButton");
            Assert.Equal(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 }, Host.Ui(() => EngineFloats(scatter)));
            // Deleting the CSV leaves the key as an empty string.
            Assert.Equal("", UserString(tree, "OctaneProxy_CsvFilename"));
        }

        [Fact]
        public void ScaleRotationAndHideReachTheProxy()
        {
            Host.Reset();
            Guid tree = TreeWithLeaf();
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Host.Ui(() => Panel().xScaleTextBox.Text = "250");
                Host.Ui(() => Panel().yRotationTextBox.Text = "90");
                IntPtr scale = Host.Ui(() => ProxyField<IntPtr>(tree, "m_ScaleApiNode"));
                IntPtr rotation = Host.Ui(() => ProxyField<IntPtr>(tree, "m_RotationApiNode"));
                // The text box is a percentage, so 250 becomes a factor of 2.5. That factor is
                // applied to all three axes, and the z box follows the x box.
                Assert.Equal(new Float4(2.5f, 2.5f, 2.5f, 0), Host.Ui(() => Value(scale)));
                // Rotation is passed through unchanged, here 90 about y.
                Assert.Equal(new Float4(0, 90, 0, 0), Host.Ui(() => Value(rotation)));
                Assert.Equal("250", Host.Ui(() => Panel().zScaleTextBox.Text));
                // Text that doesn't parse keeps the value; too large a value is clamped to the slider's end.
                Host.Ui(() => Panel().xScaleTextBox.Text = "abc");
                // The proxy keeps its percentage value, 250, not the factor.
                Assert.Equal(250.0, Host.Ui(() => ProxyField<double>(tree, "m_XScale")));
                Host.Ui(() => Panel().xScaleTextBox.Text = "1500");
                Assert.Equal(new Float4(10, 10, 10, 0), Host.Ui(() => Value(scale)));
                // 1500 is clamped to 1000, so the engine factor becomes 10.
                Assert.Equal("1000", Host.Ui(() => Panel().xScaleTextBox.Text));

                Host.Click(() => Panel(), "proxyHideCheckBox");
                Assert.Equal("True", UserString(tree, "OctaneProxy_HideProxyItem"));
                // A hidden proxy is not loaded at the next refresh.
                Host.Click(() => UiManager.GetViewportForm(), "ViewportRefreshButton");
                Assert.Equal(IntPtr.Zero, Host.Ui(() => ProxyField<IntPtr>(tree, "m_MeshApiNode")));
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void ProxyUnitsScaleTheObjAtTheRefresh()
        {
            Host.Reset();
            Guid tree = TreeWithLeaf();
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                // "Yes" answers the refresh prompt, so the scene is rebuilt before the mesh is
                // read.
                Host.Answer("Yes");
                Host.Ui(() => Panel().objScaleComboBox.SelectedIndex = 0);
                Assert.Contains(RefreshPrompt, Host.Messages);
                Assert.Equal("1", UserString(tree, "OctaneProxy_OctaneScale"));
                IntPtr mesh = Host.Ui(() => ProxyMesh(OctaneWrapper.GetPinNode(GeometryList(), 1)));
                // Scale setting "1" shrinks the leaf to 0.001 engine units a side, which
                // Millimetres shows as 1.
                Assert.Equal(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, Host.Ui(() => Millimetres(MeshField<ApiVector[]>(mesh, "Vertices"))));
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void BlockWithAProxySelectedWithOtherObjectsDisablesTheProxyFields()
        {
            Host.Reset();
            TreeWithLeaf();
            Host.Run("ImportObj " + Host.BoxObj("other"));
            Host.Run("Light Point 0 0 10");
            Host.Messages.Clear();
            Host.Run("Select All");
            Assert.True(Host.WaitUntil(() => !Panel().objSelectFileButton.Enabled));
            // Every proxy control is disabled for a mixed selection.
            Assert.True(Host.Ui(() => !Panel().objSelectORBXButton.Enabled && !Panel().objReplicateButton.Enabled && !Panel().xScaleTextBox.Enabled && !Panel().csvSelectFileButton.Enabled));
            // Disabling the fields raises no message box.
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void AProxyMaterialFileThatCannotBeLoadedKeepsTheMaterial()
        {
            Host.Reset();
            IDictionary materials = (IDictionary)Static("ProxyManager", "m_ProxyMaterials");
            MethodInfo load = typeof(UiManager).Assembly.GetType("MelveRo.OctaneRender.RhinoPlugin.ProxyManager").GetMethod("LoadNodesFromMaterialFile");
            // A NODETYPE_FLOAT node named "leaf_green" is planted as the material already held for
            // that name, so the test can check it is kept.
            Node material = new Node(OctaneNodeType.NODETYPE_FLOAT, "leaf_green", null);
            string missing = System.IO.Path.Combine(Host.TempDir, "missing.xml");
            string unreadable = Host.WriteFile("unreadable.xml", "not xml");
            try
            {
                foreach (string file in new[] { missing, unreadable })
                {
                    Host.Ui(() => { materials["leaf_green"] = material; });
                    // The method is public and static, so it is invoked on null. It returns null
                    // whether the file is missing or not XML.
                    Assert.Null(Host.Ui(() => load.Invoke(null, new object[] { "leaf_green", file })));
                    // The failed load leaves the same instance in place, neither removed nor
                    // replaced.
                    Assert.Same(material, Host.Ui(() => materials["leaf_green"]));
                }
            }
            finally
            {
                // The material dictionary is static and all tests share one host, so the planted
                // entry is removed here.
                Host.Ui(() => materials.Remove("leaf_green"));
            }
        }

        [Fact]
        public void ReplicateCopiesTheProxyToEveryInstanceOfTheBlock()
        {
            Host.Reset();
            Host.Run("ImportObj " + Host.BoxObj("member"));
            Host.Run("Select member");
            Host.Run("Block Tree");
            // A second instance of the block: the saved document with the instance repeated under another id and name.
            string doc = System.IO.Path.Combine(Host.TempDir, "trees.3dm");
            Host.Run("Save " + doc);
            // The saved document is read as XML. The Tree instance element is copied with a new id
            // and the name Tree2, then written back and reopened.
            System.Xml.Linq.XDocument xml = System.Xml.Linq.XDocument.Load(doc);
            System.Xml.Linq.XElement second = new System.Xml.Linq.XElement(xml.Root.Elements("object").Single(e => (string)e.Attribute("name") == "Tree"));
            second.SetAttributeValue("id", Guid.NewGuid());
            second.SetAttributeValue("name", "Tree2");
            xml.Root.Add(second);
            xml.Save(doc);
            Host.Run("Open " + doc);
            Host.Run("OctaneRenderForRhino");
            Host.Ui(() => Panel().tabControl1.SelectedTab = Panel().geometryTabPage);
            Host.Run("Select Tree");
            Assert.True(Host.WaitUntil(() => Panel().objSelectFileButton.Enabled));

            Host.Click(() => Panel(), "objReplicateButton");
            // Replicating before the block has a proxy only reports that nothing is saved on it.
            Assert.Contains("There is no proxy information saved to this block instance.", Host.Messages);

            string leaf = Leaf();
            Host.Answer(leaf);
            Host.Click(() => Panel(), "objSelectFileButton");
            Host.Ui(() => Panel().xScaleTextBox.Text = "50");
            // Replicating copies the proxy's file and its scale text of 50 to the other instance,
            // and builds that instance's mesh node.
            Host.Click(() => Panel(), "objReplicateButton");
            Guid tree2 = IdOf("Tree2");
            Assert.Equal(leaf, UserString(tree2, "OctaneProxy_ObjFilename"));
            Assert.Equal("50", UserString(tree2, "OctaneProxy_XScale"));
            Assert.NotEqual(IntPtr.Zero, Host.Ui(() => ProxyField<IntPtr>(tree2, "m_MeshApiNode")));
        }

        [Fact]
        public void EmitterSurfaceFromTheRectangularLight()
        {
            Host.Reset();
            // A point light selected beside it, ahead of it in the document.
            Host.Run("Light Point 0 0 5");
            // The light's corner is (0, 0, 10) and its sides are 4 along x and 2 along y, so its
            // centre is (2, 1, 10).
            Host.Run("Light Rectangular 0 0 10 4 0 0 0 2 0");
            // Brighter than its white diffuse colour can show: the emission stays white.
            Host.Ui(() => typeof(Rhino.Geometry.Light).GetProperty("Intensity").SetValue(RhinoDoc.ActiveDoc.Lights.Last().LightGeometry, 1.5));
            Host.Run("OctaneRenderForRhino");
            Host.Ui(() => Panel().tabControl1.SelectedTab = Panel().geometryTabPage);
            Host.Run("Select All");
            // The emitter button comes on even though the selection also holds the point light.
            Assert.True(Host.WaitUntil(() => Panel().createEmitterButton.Enabled));
            Host.Click(() => Panel(), "createEmitterButton");
            Host.Ui(() =>
            {
                RhinoObject emitter = RhinoDoc.ActiveDoc.Objects.Find(IdOf("Emitter_1"));
                Assert.Equal("Emitter_1", emitter.GetMaterial(false).Name);
                // The emitter's material is named after the emitter and emits white.
                Assert.Equal(System.Drawing.Color.White.ToArgb(), emitter.GetMaterial(false).EmissionColor.ToArgb());
                // The surface spans the light: its centre is the light's.
                Rhino.Geometry.Point3d centre = emitter.Geometry.GetBoundingBox(true).Center;
                Assert.Equal(new double[] { 2, 1, 10 }, new[] { centre.X, centre.Y, centre.Z }.Select(d => Math.Round(d, 6)));
            });
        }
    }
}
