/*
 * Tests the plug-in's material type through the host: creating it with the Material command,
 * saving and reopening it, and editing pins in the material editor's tree section. It also covers
 * importing ORBX files, converting plain host materials, copy and paste, and reloading textures.
 * Each test starts from Start, which resets the host, opens the plug-in panel and selects an
 * imported box, so the next new material lands on that box. The helpers read engine state through
 * OctaneWrapper and UI state inside Host.Ui calls, often reaching private fields and handlers by
 * reflection. Tests that open the render viewport close it again in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using MelveRo.OctaneRender.RhinoPlugin;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render.Fields;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    /// <summary>The plug-in's own material type: made with the host's Material command, edited in the host's material editor.</summary>
    public class MaterialTests
    {
        /// <summary>A box with the panel open (a second open only says so); the box is selected, so a new material goes on it.</summary>
        static void Start()
        {
            Host.Reset();
            Host.Run("OctaneRenderForRhino");
            Host.Run("ImportObj " + Host.BoxObj("box"));
            Host.Run("Select box");
            // Clears the messages left by setup, so tests that compare Host.Messages see only
            // messages raised by their own steps.
            Host.Messages.Clear();
        }

        static OctaneRenderMaterial Material(string name)
        {
            // Returns null when no plug-in material has this name; callers that assert Same or
            // read fields rely on it existing.
            return Host.Ui(() => RhinoDoc.ActiveDoc.RenderMaterials.OfType<OctaneRenderMaterial>().FirstOrDefault(m => m.Name == name));
        }

        static RhinoObject Object(string name)
        {
            // Reads the object's name through its backing field by reflection; First throws if no
            // object has the name.
            return Host.Ui(() => RhinoDoc.ActiveDoc.Objects.First(o => Host.Field<string>(o.Attributes, "<Name>k__BackingField") == name));
        }

        /// <summary>The node tree as the material saves it with the document.</summary>
        static string Saved(OctaneRenderMaterial material)
        {
            // Reads the "octanenodes" string field, the serialized node tree that the save and
            // import tests compare as text or parse as XML.
            return Host.Ui(() => ((StringField)material.Fields.GetField("octanenodes")).Value);
        }

        static int Type(IntPtr node)
        {
            // Deleted nodes are checked with this helper too: after a delete, the old pointer's
            // type reads 0.
            return Host.Ui(() => OctaneWrapper.GetNodeType(node));
        }

        /// <summary>The value of the node on a pin of an engine node.</summary>
        static Float4 Value(IntPtr node, string pin)
        {
            return Host.Ui(() =>
            {
                Float4 value = new Float4();
                // Reads parameter 0 of the node connected to the named pin, not of the material
                // node itself.
                OctaneWrapper.GetFloat4Param(OctaneWrapper.GetPinNodeByName(node, pin), 0, ref value);
                return value;
            });
        }

        /// <summary>The plug-in's section of the open material editor.</summary>
        static OctaneMaterialTreeControl Editor()
        {
            return Host.Ui(() =>
            {
                // The host's editor form is found by its type name and by being visible, so a
                // hidden editor instance is skipped.
                Form editor = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MaterialEditor" && f.Visible);
                return FindSection(editor);
            });
        }

        /// <summary>
        /// Searches the control tree depth first and returns the first match, or null if there is
        /// none; PanelEditTests reuses it.
        /// </summary>
        internal static OctaneMaterialTreeControl FindSection(Control c)
        {
            if (c is OctaneMaterialTreeControl)
                return (OctaneMaterialTreeControl)c;
            foreach (Control child in c.Controls)
            {
                OctaneMaterialTreeControl found = FindSection(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Clicks the tree item of a pin of the material (the root for null); returns its node.</summary>
        static Node Select(OctaneMaterialTreeControl editor, string pin)
        {
            return Host.Ui(() =>
            {
                TreeNode root = editor.treeView1.Nodes[0];
                // First throws if no child item's Node carries that pin name; only direct children
                // of the root are searched.
                TreeNode item = pin == null ? root : root.Nodes.Cast<TreeNode>().First(t => ((Node)t.Tag).m_PinName == pin);
                // Setting SelectedNode is what builds the item's edit controls, which callers then
                // reach through fields of the returned Node.
                editor.treeView1.SelectedNode = item;
                return (Node)item.Tag;
            });
        }

        static string[] TreeTexts(OctaneMaterialTreeControl editor)
        {
            // Returns the display texts of the root's direct children, such as "Roughness : 0.5",
            // which show a pin's name and value.
            return Host.Ui(() => editor.treeView1.Nodes[0].Nodes.Cast<TreeNode>().Select(t => t.Text).ToArray());
        }

        /// <summary>Right-clicks the root item of the open editor's tree and clicks the named item of the menu that opens.</summary>
        static void RootMenu(string item)
        {
            OctaneMaterialTreeControl editor = Editor();
            Host.Ui(() =>
            {
                // Clicking at two pixels inside the root item's bounds makes the hit land on the
                // root rather than on empty tree space.
                Rectangle r = editor.treeView1.Nodes[0].Bounds;
                // Calls the private mouse-up handler directly with a right-button event, since
                // that handler is what opens the materials menu.
                typeof(OctaneMaterialTreeControl).GetMethod("treeView1_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(editor, new object[] { editor.treeView1, new MouseEventArgs(MouseButtons.Right, 1, r.X + 2, r.Y + 2, 0) });
            });
            Host.Ui(() =>
            {
                ContextMenuStrip menu = Host.Field<ContextMenuStrip>(editor, "contextMenuStripMaterials");
                ToolStripItem menuItem = menu.Items.Cast<ToolStripItem>().First(i => i.Text == item);
                // Enabled is read before Close, and the assert follows Close, so a failed assert
                // does not leave the menu open.
                bool enabled = menuItem.Enabled;
                menu.Close();
                Assert.True(enabled);
                menuItem.PerformClick();
            });
        }

        /// <summary>The engine node on the material's pin of the meshes under the render target's "mesh" pin; puts another there first if given.</summary>
        static IntPtr MeshPin(OctaneRenderMaterial material, IntPtr put = default(IntPtr))
        {
            return Host.Ui(() =>
            {
                // The render target's "mesh" pin holds a list node whose pins are the meshes; each
                // mesh has one pin per material.
                IntPtr list = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                for (int i = 0; i < OctaneWrapper.GetPinCount(list); i++)
                {
                    IntPtr mesh = OctaneWrapper.GetPinNode(list, i);
                    for (int j = 0; j < OctaneWrapper.GetPinCount(mesh); j++)
                        if (OctaneWrapper.GetPinName(mesh, j).EndsWith(material.Id.ToString()))
                        {
                            // Only the first matching pin is replaced and returned; IntPtr.Zero
                            // means no mesh carries this material.
                            if (put != IntPtr.Zero)
                                OctaneWrapper.SetPinNodeByPinNumber(mesh, j, put);
                            return OctaneWrapper.GetPinNode(mesh, j);
                        }
                }
                return IntPtr.Zero;
            });
        }

        /// <summary>The pixel at the centre of the viewport's image.</summary>
        static Color ViewportCentre()
        {
            return Host.Ui(() =>
            {
                Bitmap image = (Bitmap)UiManager.GetViewportForm().pictureBox1.Image;
                // Samples one pixel at integer half-width and half-height; with a 4x4 texture
                // filling the view, this shows the texture's colour.
                return image.GetPixel(image.Width / 2, image.Height / 2);
            });
        }

        [Fact]
        public void NewMaterialLivesInTheEngineTheDocumentAndTheDisplayUntilDeleted()
        {
            Start();
            Assert.True(Host.Run("Material Red"));
            OctaneRenderMaterial red = Material("Red");
            // A new material is assigned to the selected box, and Same checks it is the very
            // object the document holds, not a copy.
            Assert.Same(red, Object("box").RenderMaterial);
            IntPtr node = Host.Ui(() => red.OctaneApiNode);
            // A fresh material's root engine node has type 16, and its saved tree names it glossy.
            Assert.Equal(16, Type(node));
            Assert.Contains("<NodeType>glossy</NodeType>", Saved(red));

            string file = Path.Combine(Host.TempDir, "red.3dm");
            Host.Run("Save " + file);
            Host.Run("Open " + file);
            OctaneRenderMaterial reopened = Material("Red");
            Assert.Same(reopened, Object("box").RenderMaterial);
            // Reopening rebuilds the material from the saved tree, and it must serialize back to
            // the identical text.
            Assert.Equal(Saved(red), Saved(reopened));

            // The display colour is the engine's diffuse colour, as the host's display asks for it.
            Rhino.DocObjects.Material shown = new Rhino.DocObjects.Material();
            // Value converts the engine's linear diffuse to RGB; a value of 0.5 in x should give a
            // red channel that rounds to 127.5 within precision 0.
            Host.Ui(() => reopened.SimulateMaterial(ref shown, false));
            Float4 diffuse = Node.ConvertLinearToRgb(Value(reopened.OctaneApiNode, "diffuse"));
            Assert.Equal(diffuse.x * 255, shown.DiffuseColor.R, 0);
            Assert.Equal(16, Type(reopened.OctaneApiNode));

            node = Host.Ui(() => reopened.OctaneApiNode);
            Assert.True(Host.Run("DeleteMaterial Red"));
            // The pointer taken before the delete now reads type 0, which shows the engine node
            // was removed together with the material.
            Assert.Equal(0, Type(node));
            Assert.Null(Object("box").RenderMaterial);
        }

        [Fact]
        public void EditorChangesAValueAndANodeTypeWithATextureFile()
        {
            Start();
            Host.Run("Material Red");
            OctaneRenderMaterial red = Material("Red");
            OctaneMaterialTreeControl editor = Editor();

            Node roughness = Select(editor, "roughness");
            // Setting the text box alone pushes 0.5 to the engine, the tree text and the saved
            // tree, as the three asserts below check.
            Host.Ui(() => Host.Field<TextBox>(roughness, "m_NodeEditCtrl_TextBox1").Text = "0.5");
            Assert.Equal(0.5f, Value(red.OctaneApiNode, "roughness").x);
            Assert.Contains("Roughness : 0.5", TreeTexts(editor));
            // Finds the saved serializer entry whose PinName is roughness and reads the x
            // component of its float4 value.
            Assert.Equal("0.5", Host.Ui(() => XElement.Parse(Saved(red)).Descendants("NodeSerializer")
                .First(n => (string)n.Element("PinName") == "roughness").Element("NodeValueFloat4").Element("x").Value));

            string png = Path.Combine(Host.TempDir, "bricks.png");
            using (Bitmap bitmap = new Bitmap(4, 4))
                bitmap.Save(png);
            Node diffuse = Select(editor, "diffuse");
            // Supplies png as the answer to the file dialog that choosing Image texture opens.
            Host.Answer(png);
            Host.Ui(() => Host.Field<ComboBox>(diffuse, "m_NodeEditCtrl_NodeTypeComboBox").SelectedItem = "Image texture");
            IntPtr image = Host.Ui(() => OctaneWrapper.GetPinNodeByName(red.OctaneApiNode, "diffuse"));
            // The diffuse pin now holds a type 34 node whose filename attribute is the chosen
            // path, and exactly one tree item shows it.
            Assert.Equal(34, Type(image));
            Assert.Equal(png, Host.Ui(() => OctaneWrapper.GetStringAttribute(image, "filename")));
            Assert.Equal(new[] { "Diffuse : " + png }, TreeTexts(editor).Where(t => t.StartsWith("Diffuse")));
            Assert.Contains("<NodeValueString>" + png + "</NodeValueString>", Saved(red));
        }

        [Fact]
        public void ImportReplacesTheMaterialFromAFileAndRefusesAFileWithTwoMaterials()
        {
            Start();
            Host.Run("Material Red");
            OctaneRenderMaterial red = Material("Red");
            OctaneMaterialTreeControl editor = Editor();
            // A single diffuse root with diffuse colour 0.1 0.2 0.3 and roughness 0.4; import
            // replaces Red's root node but keeps the material object on the box.
            string blue = Host.WriteFile("blue.orbx", "<scene><node type=\"diffuse\"><node type=\"rgbspectrum\" name=\"diffuse\" value=\"0.1 0.2 0.3\"/>" +
                "<node type=\"floattexture\" name=\"roughness\" value=\"0.4\"/></node></scene>");
            Host.Answer(blue);
            Host.Click(() => editor, "importMaterialButton");
            IntPtr node = Host.Ui(() => red.OctaneApiNode);
            Assert.Equal(17, Type(node));
            // z is the third component of the imported colour, so 0.3 checks the value arrived
            // without linear-to-RGB conversion.
            Assert.Equal(0.3f, Value(node, "diffuse").z);
            Assert.Equal(0.4f, Value(node, "roughness").x);
            Assert.Contains("Roughness : 0.4", TreeTexts(editor));
            Assert.Contains("<NodeType>diffuse</NodeType>", Saved(red));
            Assert.Same(red, Object("box").RenderMaterial);

            // Cancelling the file dialog changes nothing; a file with two materials gets the code's message.
            Host.Click(() => editor, "importMaterialButton");
            Host.Answer(Host.WriteFile("two.orbx", "<scene><node type=\"diffuse\"/><node type=\"glossy\"/></scene>"));
            Host.Click(() => editor, "importMaterialButton");
            // The exact text is compared, including the double space after the first sentence.
            Assert.Equal(new[] { "Error loading OCS/ORBX.  Either zero, or multiple disconnected material nodes were found." }, Host.Messages);
            // After both refused imports the material still points at the node from the first
            // import.
            Assert.Equal(node, Host.Ui(() => red.OctaneApiNode));
        }

        [Fact]
        public void AnImportedColourAboveOneIsShownClampedOnTheColourButton()
        {
            Start();
            Host.Run("Material Red");
            OctaneMaterialTreeControl editor = Editor();
            // The colour 1.5 0.2 -0.1 lies outside 0..1; the button must show red 255 and blue 0
            // without raising any message.
            Host.Answer(Host.WriteFile("bright.orbx", "<scene><node type=\"diffuse\"><node type=\"rgbspectrum\" name=\"diffuse\" value=\"1.5 0.2 -0.1\"/></node></scene>"));
            Host.Click(() => editor, "importMaterialButton");
            Node diffuse = Select(editor, "diffuse");
            Color shown = Host.Ui(() => Host.Field<Button>(diffuse, "m_NodeEditCtrl_ColorButton").BackColor);
            Assert.Equal(new[] { 255, 0 }, new[] { (int)shown.R, (int)shown.B });
            Assert.Empty(Host.Messages);
        }

        [Fact]
        public void FindMapFindsTheBumpMapBehindTheDiffusePin()
        {
            Start();
            Host.Run("Material Bumpy");
            OctaneMaterialTreeControl editor = Editor();
            string png = Path.Combine(Host.TempDir, "bumps.png");
            using (Bitmap bitmap = new Bitmap(4, 4))
                bitmap.Save(png);
            // The bump image is named relative to the ORBX file; FindMap must return the full path
            // in the temp folder.
            Host.Answer(Host.WriteFile("bumpy.orbx", "<scene><node type=\"diffuse\"><node type=\"image\" name=\"bump\" filename=\"bumps.png\"/></node></scene>"));
            Host.Click(() => editor, "importMaterialButton");
            Node root = Select(editor, null);
            // FindMap searches the tree under the root for the named map; the diffuse pin here
            // holds no map, so null is expected.
            Assert.Equal(png, Host.Ui(() => Node.FindMap(root, "bump")?.m_NodeValueString));
            Assert.Null(Host.Ui(() => Node.FindMap(root, "diffuse")));
        }

        [Fact]
        public void LiveDbAndExportGiveTheDemoMessages()
        {
            Start();
            Host.Run("Material Red");
            OctaneMaterialTreeControl editor = Editor();
            Host.Click(() => editor, "loadFromLiveDbButton");
            Host.Click(() => editor, "exportMaterialToOrbxButton");
            // Both buttons only post their message, in click order, and neither raises an error.
            Assert.Equal(new[] { "The LiveDb is not available in the demo version of the plugin", "Export to ORBX is not available in the demo version of the plugin" },
                Host.Messages);
        }

        [Fact]
        public void ConvertAllMaterialsMakesPlugInMaterialsAndLeavesThePlugInsOwnAlone()
        {
            Start();
            Host.Run("ImportObj " + Host.BoxObj("ball"));
            Host.Run("Select ball");
            Host.Run("Material Red");
            // The box gets a plain host material of its own: brick red, not shiny.
            string file = Path.Combine(Host.TempDir, "plain.3dm");
            Host.Run("Save " + file);
            XElement doc = XElement.Load(file);
            // The saved document is edited as XML: the new material goes first, and the box then
            // points at material index 0 through MaterialFromObject.
            doc.AddFirst(new XElement("material", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", "Brick"),
                new XAttribute("diffuse", Color.FromArgb(200, 60, 40).ToArgb()), new XAttribute("emission", Color.Black.ToArgb()),
                new XAttribute("transparency", 0), new XAttribute("reflectivity", 0), new XAttribute("shine", 0)));
            XElement box = doc.Elements("object").First(o => (string)o.Attribute("name") == "box");
            box.SetAttributeValue("materialsource", "MaterialFromObject");
            box.SetAttributeValue("materialindex", 0);
            doc.Save(file);
            Host.Run("Open " + file);
            OctaneRenderMaterial red = Material("Red");
            string redSaved = Saved(red);

            bool statusShown = false;
            // Records whether a StatusForm was visible while the conversion changed object
            // attributes, which shows progress was displayed during the work.
            EventHandler<RhinoModifyObjectAttributesEventArgs> watch = (s, e) => statusShown |= Application.OpenForms.OfType<StatusForm>().Any(f => f.Visible);
            RhinoDoc.ModifyObjectAttributes += watch;
            Host.Click(() => UiManager.GetSetupForm(), "convertAllRhinoMaterialsToOctaneMaterialsToolStripMenuItem");
            RhinoDoc.ModifyObjectAttributes -= watch;
            Assert.True(statusShown);
            // The status form must close once the conversion ends; WaitUntil returns false if it
            // never does.
            Assert.True(Host.WaitUntil(() => !Application.OpenForms.OfType<StatusForm>().Any()));
            Assert.Equal(new[] { "All used Rhino materials and layers have been converted to Octane materials." }, Host.Messages);

            OctaneRenderMaterial brick = Material("Brick (Octane)");
            Assert.Same(brick, Object("box").RenderMaterial);
            Assert.Equal(17, Type(brick.OctaneApiNode));
            // Compares only the green channel after RGB-to-linear conversion, to 4 decimal places:
            // 60/255 is about 0.235 before conversion.
            Assert.Equal(Node.ConvertRgbToLinear(new Float4(200 / 255f, 60 / 255f, 40 / 255f, 0)).y, Value(brick.OctaneApiNode, "diffuse").y, 4);
            Assert.Contains("<NodeType>diffuse</NodeType>", Saved(brick));

            Assert.Same(red, Object("ball").RenderMaterial);
            Assert.Equal(redSaved, Saved(red));
            // Only two render materials remain: Red was already a plug-in material, so it is
            // neither copied nor changed.
            Assert.Equal(new[] { "Red", "Brick (Octane)" }, Host.Ui(() => RhinoDoc.ActiveDoc.RenderMaterials.Select(m => m.Name).ToArray()));
        }

        [Fact]
        public void AHostMaterialsTextureOffsetReachesTheEngine()
        {
            Start();
            string png = Path.Combine(Host.TempDir, "offset.png");
            using (Bitmap bitmap = new Bitmap(4, 4))
                bitmap.Save(png);
            object offset = Rhino.Geometry.Transform.Identity;
            // Transform is a struct, so it is boxed in an object; reflection then sets M03 and M13
            // on that boxed copy, and the cast below takes the changed value.
            typeof(Rhino.Geometry.Transform).GetProperty("M03").SetValue(offset, 0.25);
            typeof(Rhino.Geometry.Transform).GetProperty("M13").SetValue(offset, 0.5);
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.SetBitmapTexture(new Texture { FileName = png, UvwTransform = (Rhino.Geometry.Transform)offset });
            IntPtr texture = Host.Ui(() => OctaneWrapper.GetPinNodeByName(HostManager.ConvertMaterial(material).m_OctaneApiNode, "diffuse"));
            Float4 translation = Value(Host.Ui(() => OctaneWrapper.GetPinNodeByName(texture, "transform")), "translation");
            // The matrix's translation column, 0.25 and 0.5, must arrive as the engine texture
            // transform's translation, with z at 0.
            Assert.Equal(new[] { 0.25f, 0.5f, 0f }, new[] { translation.x, translation.y, translation.z });
        }

        [Fact]
        public void PastingAWholeMaterialMovesItsObjectToThePastedEngineNode()
        {
            Start();
            Host.Run("ImportObj " + Host.BoxObj("ball"));
            Host.Run("Material MatA");
            // MatA lands on the box selected by Start, and its roughness is set to 0.5 so the
            // paste can be recognized later.
            Host.Ui(() => Host.Field<TextBox>(Select(Editor(), "roughness"), "m_NodeEditCtrl_TextBox1").Text = "0.5");
            Host.Run("Select ball");
            Host.Run("Material MatB");
            OctaneRenderMaterial matA = Material("MatA"), matB = Material("MatB");
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                IntPtr old = Host.Ui(() => matB.OctaneApiNode);
                // With the viewport open, each mesh's material pin holds the material's own engine
                // node.
                Assert.Equal(old, MeshPin(matB));
                // Connecting puts the material's engine node back on its meshes and deletes the
                // one there; a second connect keeps it.
                IntPtr other = Host.Ui(() => OctaneWrapper.CreateNode(17));
                MeshPin(matB, other);
                Host.Ui(() => matB.ConnectThisMaterialToAllMeshes());
                Assert.Equal(old, MeshPin(matB));
                // Connecting deleted the stranger node on the pin, so its type reads 0; the next
                // connect must leave the material's own node alive.
                Assert.Equal(0, Type(other));
                Host.Ui(() => matB.ConnectThisMaterialToAllMeshes());
                Assert.Equal(16, Type(old));
                Assert.Equal(old, MeshPin(matB));
                Host.Ui(() => matA.OpenInEditor());
                RootMenu("Copy");
                Host.Ui(() => matB.OpenInEditor());
                // Pasting a whole material gives MatB a new root node carrying MatA's roughness,
                // and that new node must also replace the one on MatB's meshes.
                RootMenu("Paste");
                IntPtr pasted = Host.Ui(() => matB.OctaneApiNode);
                Assert.NotEqual(old, pasted);
                Assert.Equal(0.5f, Value(pasted, "roughness").x);
                Assert.Equal(pasted, MeshPin(matB));
                // A changed host material's node replaces the one on its meshes by its id.
                IntPtr converted = Host.Ui(() => OctaneWrapper.CreateNode(17));
                // Replacement is looked up by the material's Id, the same suffix MeshPin matches
                // on.
                Host.Ui(() => MaterialManager.ReplaceOctaneApiNode(matB.Id, converted));
                Assert.Equal(converted, MeshPin(matB));
                Assert.Empty(Host.Messages);
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }

        [Fact]
        public void ReloadAllTexturemapsReloadsTheMaterialsImageTexture()
        {
            Start();
            Host.Run("Material Textured");
            string png = Path.Combine(Host.TempDir, "green.png");
            // Rewrites the same file in place, so a reload must re-read the file's pixels rather
            // than keep a cached image.
            Action<Color> paint = colour =>
            {
                using (Bitmap bitmap = new Bitmap(4, 4))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        g.Clear(colour);
                    bitmap.Save(png);
                }
            };
            paint(Color.Lime);
            Node diffuse = Select(Editor(), "diffuse");
            Host.Answer(png);
            Host.Ui(() => Host.Field<ComboBox>(diffuse, "m_NodeEditCtrl_NodeTypeComboBox").SelectedItem = "Image texture");
            Host.Run("OctaneRenderOpenViewport");
            try
            {
                Assert.True(Host.WaitUntil(() => UiManager.GetViewportForm().pictureBox1.Image != null));
                // Lime makes green win over red; each retry samples the centre again, and on
                // failure the pixel is reported.
                Assert.True(Host.WaitUntil(() => ViewportCentre().G > ViewportCentre().R), ViewportCentre().ToString());
                paint(Color.Orange);
                PanelTests.Select("");
                PanelTests.Menu("reloadAllTexturemapsToolStripMenuItem1");
                // Orange has more red than green, so red winning shows that the reloaded texture
                // reached the render.
                Assert.True(Host.WaitUntil(() => ViewportCentre().R > ViewportCentre().G), ViewportCentre().ToString());
                Assert.Empty(Host.Messages);
            }
            finally
            {
                Host.Run("OctaneRenderCloseViewport");
            }
        }
    }
}
