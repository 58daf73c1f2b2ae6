/*
 * Keeps an editable tree of render-setting nodes that mirrors a graph of native Octane API nodes.
 * Each Node holds the pin name it fills on its parent, a local copy of its value, and child links
 * kept as a first-child pointer plus a doubly linked sibling list. Trees are built either by
 * walking the live API graph or by replaying a flat, pre-order list of records from XML, a Rhino
 * archive or the clipboard; each record names its parent by reference number and is created,
 * connected and given its value in turn. In the editor, FillTreeView mirrors the tree into a
 * WinForms TreeView, and CreateNodeEditControls builds value editors. Their handlers store the
 * value, push it with SetOctaneApiNodeValue, ask RenderManager for an update, and let
 * SetChangedFlag save the owning material. Static state shared by every node covers the clipboard,
 * the reference-number counter, remembered ISO and f-stop values, and the missing-texture search
 * flag.
 */
using Rhino;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Nodes are linked through m_Parent, m_FirstChild and m_PreviousSibling/m_NextSibling.
    /// Constructing a node with a non-null parent appends it to the end of that parent's child
    /// list, so child order is creation order, and the pre-order walks used for saving and
    /// numbering depend on that order.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Extra entry appended to the node-type combo box when CanBeDisconnected returns true; the
        /// combo's change handler lives on the setup form.
        /// </summary>
        public static string DELETE_NODE_STRING = "Disconnect";
        /// <summary>
        /// Text shown in the tree and in the node-type combo for null nodes, i.e. pins with no API
        /// node behind them.
        /// </summary>
        public static string NOT_CONNECTED_STRING = "Not Connected";
        /// <summary>
        /// Marker that joins a texture file name and its package name into one stored string. For
        /// example, file "tex.png" in package "bundle" is stored as "tex.pngpkg:bundle" and split
        /// back at the marker; its length of four characters is the +4 used when splitting.
        /// </summary>
        public static string PKG_STRING = "pkg:";

        /// <summary>
        /// Remembered ISO value from a camera-imager record whose pin no longer exists; kept static
        /// so it survives between the per-record load calls.
        /// </summary>
        private static float m_LastIso = 0;
        /// <summary>
        /// Remembered f-stop from the same kind of record; a later ISO record divides exposure by
        /// its square, so it only takes effect if the f-stop record was read first.
        /// </summary>
        private static float m_LastFstop = 0;

        /// <summary>
        /// Node types that CreateOctaneApiNode and ChangeNodeType create as standalone API nodes
        /// with CreateNode; every other type is created in place on the parent's pin with
        /// CreateInternalNode.
        /// </summary>
        static List<OctaneNodeType> externalNodes = new List<OctaneNodeType>()
        {
            OctaneNodeType.NODETYPE_MATERIAL_DIFFUSE,
            OctaneNodeType.NODETYPE_MATERIAL_GLOSSY,
            OctaneNodeType.NODETYPE_MATERIAL_PORTAL,
            OctaneNodeType.NODETYPE_MATERIAL_MIX,
            OctaneNodeType.NODETYPE_MATERIAL_SPECULAR,
            OctaneNodeType.NODETYPE_RENDER_TARGET,
            OctaneNodeType.NODETYPE_CAMERAIMAGER,
            OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT,
            OctaneNodeType.NODETYPE_TEXTUREENVIRONMENT,
            OctaneNodeType.NODETYPE_THINLENSCAMERA,
            OctaneNodeType.NODETYPE_PANORAMIC_CAMERA,
            OctaneNodeType.NODETYPE_MESH,
            OctaneNodeType.NODETYPE_GEOMETRY_SCATTER,
            OctaneNodeType.NT_OBJECTLAYER_MAP,
            OctaneNodeType.NODETYPE_PATHTRACINGKERNEL,
            OctaneNodeType.NODETYPE_PMCKERNEL,
            OctaneNodeType.NODETYPE_INFOCHANNELKERNEL,
            OctaneNodeType.NODETYPE_DIRECTLIGHTINGKERNEL
        };

        /// <summary>
        /// Display names for a LISTINT pin whose stored value is a zero-based index. ParamToString
        /// and the edit combo index this array with m_NodeValueInt3.x, so a stored 2 shows "Sample
        /// Environment"; reordering entries changes which stored value each name stands for.
        /// </summary>
        public static string[] GiModes =
        {
            "None",
            "Ambient",
            "Sample Environment",
            "Ambient Occlusion",
            "Diffuse"
        };

        /// <summary>
        /// Names for the "model" LISTINT pin, indexed by the stored value: 0 shows "Old", 1 shows
        /// "New".
        /// </summary>
        public static string[] DaylightModels =
        {
            "Old",
            "New"
        };

        /// <summary>
        /// Names for the "cameramode" LISTINT pin, indexed by the stored value.
        /// </summary>
        public static string[] CameraModes =
        {
            "Spherical Camera",
            "Cylindrical Camera"
        };

        /// <summary>
        /// Names for the "type" LISTINT pin, indexed directly by the stored value; "Not Used" keeps
        /// its slot so that the entries after it keep their indices (for example, 7 still shows
        /// "Wireframe").
        /// </summary>
        public static string[] DeepChannelKernelTypes =
        {
            "Geometric Normals", "Shading Normals", "Position", "Z depth", "Material ID", "Texture Coordinates", "Not Used",
            "Wireframe", "Interpolated Vertex Normals", "Object Layer Id", "Ambient Occlusion", "Motion Vector"
        };

        /// <summary>
        /// Names for the "rotationOrder" LISTINT pin; stored 0 is "XYZ" and stored 5 is "ZYX".
        /// </summary>
        public static string[] RotationOrders =
        {
            "XYZ", "XZY", "YXZ", "YZX", "ZXY", "ZYX"
        };

        /// <summary>
        /// Stored values for "positionType" are not contiguous, so a dictionary maps value to name
        /// (3 shows "Object Space"). The edit combo selects by name, and
        /// ListIntComboBox_SelectedIndexChanged maps the chosen name back to its key instead of
        /// using the combo index.
        /// </summary>
        public static Dictionary<int, string> PositionTypes = new Dictionary<int, string>()
        {
            {1, "World Space"},
            {3, "Object Space"}, 
            {4, "Normal Space"}
        };

        /// <summary>
        /// Names for the "borderMode" LISTINT pin, indexed by the stored value.
        /// </summary>
        public static string[] BorderModes =
        {
            "Wrap Around", "Black Color", "White Color", "Clamp Value", "Mirror"
        };

        /// <summary>
        /// Pin names that FindMap treats as texture-map slots; a child on one of these pins is
        /// searched only when it matches the requested slot.
        /// </summary>
        static List<string> texturemapPins = new List<string>()
        {
            "diffuse", "bump", "opacity", "normal", "specular"
        };

        /// <summary>
        /// Level-of-detail values start at 8, so they cannot index an array; a stored 10, for
        /// example, shows "1024x1024". As with PositionTypes, the combo maps names back to keys.
        /// </summary>
        public static Dictionary<int, string> LevelOfDetails = new Dictionary<int, string>()
        {
            {8, "256x256"},
            {9, "512x512"},
            {10, "1024x1024"},
            {11, "2048x2048"},
            {12, "4096x4096"},
            {13, "8192x8192"}
        };

        /// <summary>
        /// Names for the "stereoMode" LISTINT pin, indexed by the stored value.
        /// </summary>
        public static string[] StereoModes =
        {
            "No Stereo", "Off-Axis", "Parallel"
        };

        /// <summary>
        /// Stereo output values start at 1, so they are kept in a dictionary (2 shows "Right") and
        /// mapped back by name when chosen.
        /// </summary>
        public static Dictionary<int, string> StereoOutputs = new Dictionary<int, string>()
        {
            {1, "Left"},
            {2, "Right"}, 
            {3, "Side-by-Side"}, 
            {4, "Anaglyphic"}
        };

        /// <summary>
        /// Names for the "noiseType" LISTINT pin, indexed by the stored value.
        /// </summary>
        public static string[] NoiseTypes =
        {
            "Perlin", "Turbulence", "Circular", "Chips"
        };

        /// <summary>
        /// Category (column 1 of ApiNodeTypesStr) of the last copied node; an empty string means
        /// nothing has been copied, which CanPasteFromClipboard and PasteFromClipboard test.
        /// </summary>
        static string m_ClipboardNodeCategory = "";
        /// <summary>
        /// Pre-order records of the copied subtree; entry 0 is the copied node itself and later
        /// entries name their parents by reference number.
        /// </summary>
        static NodeSerializerArrayContainer m_ClipboardNodes = null;

        /// <summary>
        /// Once the user cancels the folder prompt in CheckTexturemapExists, this stays true, and
        /// while it is true later calls skip both the automatic search and the prompt.
        /// </summary>
        public static bool m_SearchMissingTexturemapCancelled = false;

        /// <summary>
        /// XML shape for a saved tree: one NodeSerializerList element holding a NodeSerializer
        /// element per saved node, in pre-order.
        /// </summary>
        public class NodeSerializerArrayContainer
        {
            /// <summary>
            /// These attributes fix the element names that XmlSerializer writes and expects back,
            /// so renaming them breaks reading of existing XML.
            /// </summary>
            [XmlArray("NodeSerializerList")] 
            [XmlArrayItem(typeof(NodeSerializer), ElementName = "NodeSerializer")]
            public List<NodeSerializer> NodeSerializerList { get; set; }
        }

        /// <summary>
        /// Base folder, folder suffix and extension that together give the per-material defaults
        /// file path checked by DefaultFileExists.
        /// </summary>
        public const Environment.SpecialFolder defaultsPath = Environment.SpecialFolder.LocalApplicationData;
        public const string defaultsFolder = "\\OctaneRender for Rhinoceros \\Defaults";
        public const string defaultsFileExtension = ".xml";

        /// <summary>
        /// Format used for every float shown or parsed in the editor; input has commas turned into
        /// points before parsing with it, so "0,5" and "0.5" give the same value.
        /// </summary>
        public static System.Globalization.NumberFormatInfo m_FloatFormat = new System.Globalization.NumberFormatInfo
            {NumberGroupSeparator ="."};

        /// <summary>
        /// Pin description (type, component count, min/max, log-scale flag, full name) of the pin
        /// on the parent that this node fills; filled by StorePinInfo and zeroed when there is no
        /// parent API node.
        /// </summary>
        public PinInfo m_PinInfo;
            
        /// <summary>
        /// Handle of the native API node this object mirrors; IntPtr.Zero means no native node
        /// exists yet or it has been cleared.
        /// </summary>
        public IntPtr m_OctaneApiNode;
        /// <summary>
        /// Null for the root of a tree; otherwise the node on whose pin m_PinName this node is
        /// plugged in.
        /// </summary>
        public Node m_Parent;
        /// <summary>
        /// Pin name on the parent that this node fills; for a root node it holds the material or
        /// view name instead.
        /// </summary>
        public string m_PinName;
        /// <summary>
        /// Chooses how the value fields are read, written, shown, saved and edited, and indexes the
        /// rows of OctaneWrapper.ApiNodeTypesStr.
        /// </summary>
        public OctaneNodeType m_OctaneApiNodeType;
        public int m_NumPins;

        /// <summary>
        /// Doubly linked list of siblings; the parent points only at the first of them.
        /// </summary>
        public Node m_NextSibling;
        public Node m_PreviousSibling;
        public Node m_FirstChild;

        /// <summary>
        /// Only one of these value fields is meaningful for a given node type: Float4 for float,
        /// float-texture and RGB types, Int3 for int, bool, resolution and list types, and the
        /// string for image textures.
        /// </summary>
        public Float4 m_NodeValueFloat4;
        public Int3 m_NodeValueInt3;
        public string m_NodeValueString;

        public TreeNode m_TreeNode;         // only used by GUI editor code, NOT by RSON-reader
        /// <summary>
        /// Wraps m_Guid, which starts as Guid.Empty.
        /// </summary>
        public Guid RenderMaterialGuid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }

        /// <summary>
        /// Number of steps in every slider; slider positions 0..10000 map linearly or
        /// logarithmically onto the pin's min..max range.
        /// </summary>
        const int m_SliderMaxValue = 10000;

        /// <summary>
        /// Position in a pre-order numbering of the tree, set by AssignNodeReferences and written
        /// as Ref/Parent numbers when saving; -1 after ClearNodeReferences.
        /// </summary>
        public int m_NodeReferenceNumber;
        /// <summary>
        /// Set from the pin name when a node is read from a Rhino archive, and carried over when
        /// LoadNodeTreeFromArchivableDictionary rebuilds the root from the API graph.
        /// </summary>
        public ElementIndex m_ElementIndex;
        public TreeView m_TreeView;                         // only used by GUI editor code, NOT by RSON-reader

        public GroupBox m_NodeEditGroupBox;                 // only used by GUI editor code, NOT by RSON-reader
        /// <summary>
        /// Node-type chooser rebuilt by CreateNodeEditControls; the other m_NodeEditCtrl_ fields
        /// hold the controls of the editor currently shown for this node and are replaced on each
        /// rebuild.
        /// </summary>
        public ComboBox m_NodeEditCtrl_NodeTypeComboBox;
        TextBox m_NodeEditCtrl_TextBox1;
        TextBox m_NodeEditCtrl_TextBox2;
        TextBox m_NodeEditCtrl_TextBox3;
        CheckBox m_NodeEditCtrl_CheckBox;
        Button m_NodeEditCtrl_ImageButton;
        Button m_NodeEditCtrl_ColorButton;
        ComboBox m_NodeEditCtrl_ListIntComboBox;
        ComboBox m_NodeEditCtrl_ResponseComboBox;
        CheckBox m_NodeEditCtrl_LockAspectRatioCheckBox;
        ComboBox m_NodeEditCtrl_ResolutionsComboBox;
        Button m_NodeEditCtrl_ScaleSliderLockButton;

        /// <summary>
        /// Set while SetSliderValue moves a slider, so Trackbar_ValueChanged does not write the
        /// slider position back into the text box.
        /// </summary>
        bool m_IgnoreSliderEvent = false;

        public bool m_NullNode = false;   // if it is a pin with a null octane node object 
        /// <summary>
        /// Shared counter used by AssignNodeReferences; after numbering from a root it equals the
        /// number of nodes numbered, which SaveNodeTreeToArchivableDictionary writes as the node
        /// count.
        /// </summary>
        public static int m_TempNodeReferenceNumber;

        public bool IsOctaneRenderMaterial       // used internally during RSON reading, not saved against node  
        {
            get { return m_IsOctaneRenderMaterial; }
            set { m_IsOctaneRenderMaterial = value; }
        }

        public bool m_IsCameraLocked = false;
        /// <summary>
        /// Width divided by height captured by StoreCurrentAspectRatio; IntField_TextChanged uses
        /// it to derive the other resolution component when the aspect ratio is locked.
        /// </summary>
        double m_ResolutionLockAspectRatio = 1.0;

        /// <summary>
        /// Set while a text handler writes other text boxes itself, so their TextChanged events
        /// return at once instead of re-running the lock logic.
        /// </summary>
        bool m_IgnoreTextChangedEvent;

        /// <summary>
        /// Scale-lock ratios y/x and z/x; for a scale of (2, 1, 3) they are 0.5 and 1.5, so typing
        /// x = 4 gives y = 2 and z = 6.
        /// </summary>
        float m_Slider21Ratio;
        float m_Slider31Ratio;

        /// <summary>
        /// Resets the value fields and links, then appends this node to its parent's child list;
        /// callers must assign m_Parent before calling, as both constructors do.
        /// </summary>
        void InitVariables()
        {
            m_NodeValueFloat4.x = 0;
            m_NodeValueFloat4.y = 0;
            m_NodeValueFloat4.z = 0;
            m_NodeValueFloat4.w = 0;
            m_NodeValueInt3.x = 0;
            m_NodeValueInt3.y = 0;
            m_NodeValueInt3.x = 0;
            m_NodeValueString = "";
            m_Package = "";
            m_FirstChild = null;
            m_NextSibling = null;
            m_PreviousSibling = null;

            // The new node goes at the end of the sibling chain: with children A and B already
            // present, the walk stops at B and links B <-> this, so the order becomes A, B, this.
            if (m_Parent != null)
            {
                if (m_Parent.m_FirstChild == null)
                {
                    m_Parent.m_FirstChild = this;
                }
                else
                {
                    Node current = m_Parent.m_FirstChild;
                    while (current.m_NextSibling != null)
                    {
                        current = current.m_NextSibling;
                    }
                    current.m_NextSibling = this;
                    m_PreviousSibling = current;
                }
            }
        }
        /// <summary>
        /// Names of the API string attributes that hold an image texture's package and file name.
        /// </summary>
        readonly string A_FILENAME = "filename";
        readonly string A_PACKAGE = "package";

        /// <summary>
        /// Package that an image texture is loaded from; empty for a file-system texture.
        /// </summary>
        public string m_Package = "";

        private Guid m_Guid = Guid.Empty;
        private bool m_IsOctaneRenderMaterial;

        /// <summary>
        /// Builds an unattached node of a given type with no native node yet; the native node is
        /// made later by CreateOctaneApiNode, and the default value is supplied later by the
        /// caller.
        /// </summary>
        public Node(OctaneNodeType octaneApiNodeType, string pinName, Node parent)
        {
            m_Parent = parent;
            InitVariables();

            m_OctaneApiNode = IntPtr.Zero;
            m_OctaneApiNodeType = octaneApiNodeType;
            // A daylight-system float3 is stored as a plain float node with y preset to 1.
            if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOAT3DAYLIGHTSYSTEM)
            {
                m_OctaneApiNodeType = OctaneNodeType.NODETYPE_FLOAT;
                m_NodeValueFloat4.y = 1;
            }

            m_PinName = pinName;
            // A free float has no pin to connect to, so it is marked as a null node and skipped by
            // CreateOctaneApiNodesForAllPins.
            if (m_OctaneApiNodeType == OctaneNodeType.NT_FREE_FLOAT)
            {
                m_NullNode = true;
            }
        }

        /// <summary>
        /// Wraps an existing native node, reading its type, pin count and current value. A zero
        /// handle gives an unconnected placeholder that still carries the parent's pin info, so the
        /// editor can offer types that fit the pin.
        /// </summary>
        public Node(IntPtr octaneApiNode, string pinName, Node parent)
        {
            m_Parent = parent;
            InitVariables();
            m_OctaneApiNode = octaneApiNode;
            m_PinName = pinName;

            // Only pin info is loaded for a placeholder; GetOctaneApiNodeValue would return early
            // anyway because m_NullNode is set.
            if (octaneApiNode == IntPtr.Zero)
            {
                m_OctaneApiNodeType = OctaneNodeType.NODETYPE_UNKNOWN;
                m_NullNode = true;
                StorePinInfo();
                return; // this means that the general result is an unconnected node in this position, i.e. it's not an error, just an unconnected node
            }

            // The native type id is cast straight to OctaneNodeType, so the enum values must match
            // the API's ids.
            m_OctaneApiNodeType = (OctaneNodeType)OctaneWrapper.GetNodeType(m_OctaneApiNode);
            // we cant have a float3 daylight system as this is attached via pin - changed when attached
            if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOAT3DAYLIGHTSYSTEM)
            {
                m_OctaneApiNodeType = OctaneNodeType.NODETYPE_FLOAT;
            }
            // m_NumPins is read once here; later pin changes on the native node are not reflected
            // unless CreateOctaneApiNode runs again.
            m_NumPins = OctaneWrapper.GetPinCount(m_OctaneApiNode);

            // Load pin info only after it is fully set up
            StorePinInfo();
            GetOctaneApiNodeValue();
        }

        ~Node()
        {

        }

        /// <summary>
        /// Recursively mirrors a native node graph: creates the Node for this handle, then one
        /// child per pin in pin order, including zero handles as unconnected placeholders. The Node
        /// constructor links each child to newNode, so the returned root carries the whole subtree.
        /// </summary>
        public static Node CreateNodesFromOctaneApiNodes(IntPtr octaneApiNode, string pinName, Node parent)
        {
            Node newNode = new Node(octaneApiNode, pinName, parent);

            if (octaneApiNode != IntPtr.Zero)
            {
                for (int i = 0; i < OctaneWrapper.GetPinCount(octaneApiNode); i++)
                {
                    string name = OctaneWrapper.GetPinName(octaneApiNode, i);
                    IntPtr childNode = OctaneWrapper.GetPinNode(octaneApiNode, i);

                    // The render target's "mesh" pin is not mirrored; IsSaveablePin excludes the
                    // same pin when saving, loading and filling the tree.
                    if (!(newNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_RENDER_TARGET && name == "mesh"))
                    {
                        CreateNodesFromOctaneApiNodes(childNode, name, newNode);
                    }
                }
            }
            return newNode;
        }

        /// <summary>
        /// Reads pin info for m_PinName from the parent's native node; nothing is read for a root
        /// node or when the parent has no native node yet, which is why callers repeat this after
        /// connecting or replacing nodes.
        /// </summary>
        void StorePinInfo()
        {
            if (m_Parent != null)
            {
                if (m_Parent.m_OctaneApiNode != IntPtr.Zero)
                {
                    OctaneWrapper.GetPinInfo(m_Parent.m_OctaneApiNode, m_PinName, ref m_PinInfo);
                }
            }
        }

        // find the child node coresponding to the pinName.  Match case.  This path is used
        // rather than using the treeView control because it may be in use when the plugin is not running
        // as a GUI plugin.
        public Node GetChildNode(string pinName)
        {
            Node childNode = m_FirstChild;

            // Linear scan of the sibling list; only the first child with an exact, case-sensitive
            // name match is returned, and null is returned when none matches.
            while (childNode != null && childNode.m_PinName != pinName)
            {
                childNode = childNode.m_NextSibling;
            }

            if (childNode != null && childNode.m_PinName == pinName)
            {
                return childNode;
            }
            else
            {
                return null;
            }
        }

        // ============ Methods that won't be available to RSON-reader =============

        public void GetOctaneApiNodeValue()
        {
            // Copies the native node's current value into the local field chosen by type; null
            // nodes are skipped silently, while a missing handle on a non-null node is reported.
            if (m_NullNode) return;

            if (m_OctaneApiNode == IntPtr.Zero)
            {
                Rhino.UI.Dialogs.ShowMessageBox("Error in SetOctaneApiNodeValue - null Octane node for pin node " + m_PinName, "Error");
                return;
            }

            // Float-like types read parameter 0 as a Float4 and int-like types read parameter 0 as
            // an Int3; image textures read two string attributes; the remaining listed types keep
            // whatever value they already had.
            switch (m_OctaneApiNodeType)
            {
                case OctaneNodeType.NODETYPE_FLOAT:
                case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                    OctaneWrapper.GetFloat4Param(m_OctaneApiNode, 0, ref m_NodeValueFloat4);
                    break;
                case OctaneNodeType.NODETYPE_INT:
                case OctaneNodeType.NODETYPE_BOOL:
                case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                case OctaneNodeType.NODETYPE_LISTINT:
                    OctaneWrapper.GetInt3Param(m_OctaneApiNode, 0, ref m_NodeValueInt3);
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                    m_Package = OctaneWrapper.GetStringAttribute(m_OctaneApiNode, A_PACKAGE);
                    m_NodeValueString = OctaneWrapper.GetStringAttribute(m_OctaneApiNode, A_FILENAME);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT2:
                    break;
                case OctaneNodeType.NODETYPE_FLOAT3:
                    break;
                case OctaneNodeType.NODETYPE_INT2:
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                    break;
            }
        }

        /// <summary>
        /// Applies the sRGB transfer curve to x, y and z, using the linear segment below 0.0031308
        /// and the power curve above it; w is returned as 0. For example, 0.5 becomes 1.055 *
        /// 0.5^(1/2.4) - 0.055, which is about 0.735, shown as 187 out of 255.
        /// </summary>
        public static Float4 ConvertLinearToRgb(Float4 color)
        {
            float red, green, blue;
            const float a = 0.055f;

            float r = color.x;
            float g = color.y;
            float b = color.z;

            // The three channels use identical formulas; a value of 0.002, for example, takes the
            // linear branch and becomes 0.02584.
            if (r <= 0.0031308f)
                red = r * 12.92f;
            else
                red = (1.0f + a) * (float)Math.Pow(r, (1.0 / 2.4f)) - a;

            if (g <= 0.0031308f)
                green = g * 12.92f;
            else
                green = (1.0f + a) * (float)Math.Pow(g, (1.0 / 2.4f)) - a;

            if (b <= 0.0031308f)
                blue = b * 12.92f;
            else
                blue = (1.0f + a) * (float)Math.Pow(b, (1.0 / 2.4f)) - a;

            return new Float4(red, green, blue, 0);

        }

        /// <summary>
        /// Inverse of ConvertLinearToRgb: input up to 0.04045 is divided by 12.92, and above that
        /// ((v + 0.055) / 1.055)^2.4 is used, so 0.735 maps back to about 0.5. w is returned as 0.
        /// </summary>
        public static Float4 ConvertRgbToLinear(Float4 rgb)
        {
            float red, green, blue;
            const float a = 0.055f;

            float r = rgb.x;
            float g = rgb.y;
            float b = rgb.z;

            if (r <= 0.04045f)
                red = r * (1.0f / 12.92f);
            else
                red = (float)Math.Pow((r + a) * (1.0f / (1.0f + a)), 2.4f);

            if (g <= 0.04045f)
                green = g * (1.0f / 12.92f);
            else
                green = (float)Math.Pow((g + a) * (1.0f / (1.0f + a)), 2.4f);

            if (b <= 0.04045f)
                blue = b * (1.0f / 12.92f);
            else
                blue = (float)Math.Pow((b + a) * (1.0f / (1.0f + a)), 2.4f);

            return new Float4(red, green, blue, 0);
        }

        /// <summary>
        /// Pushes the local value into the native node using the same type split as
        /// GetOctaneApiNodeValue; exceptions are shown to the user rather than passed up, so
        /// callers continue after a failed write.
        /// </summary>
        public void SetOctaneApiNodeValue()
        {
            try
            {
                if (m_NullNode) return;

                if (m_OctaneApiNode == IntPtr.Zero)
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error in SetOctaneApiNodeValue - null Octane node for pin node " + m_PinName, "Error");
                    return;
                }

                // For image textures, the package attribute is written before the file name, both
                // taken from the local fields.
                switch (m_OctaneApiNodeType)
                {
                    case OctaneNodeType.NODETYPE_FLOAT:
                    case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                    case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                        OctaneWrapper.SetFloat4Param(m_OctaneApiNode, 0, m_NodeValueFloat4);
                        break;
                    case OctaneNodeType.NODETYPE_INT:
                    case OctaneNodeType.NODETYPE_BOOL:
                    case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    case OctaneNodeType.NODETYPE_LISTINT:
                        OctaneWrapper.SetInt3Param(m_OctaneApiNode, 0, m_NodeValueInt3);
                        break;
                    case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                    case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                    case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                        OctaneWrapper.SetStringAttribute(m_OctaneApiNode, A_PACKAGE, m_Package);
                        OctaneWrapper.SetStringAttribute(m_OctaneApiNode, A_FILENAME, m_NodeValueString);
                        break;
                    case OctaneNodeType.NODETYPE_FLOAT2:
                        break;
                    case OctaneNodeType.NODETYPE_FLOAT3:
                        break;
                    case OctaneNodeType.NODETYPE_INT2:
                        break;
                    case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                        break;
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("SetOctaneApiNodeValue", ex);
            }
        }

        /// <summary>
        /// Produces the value part of a tree item's text for value-carrying types; other types get
        /// "N/A", and LISTINT pins not named in the chain below get an empty string.
        /// </summary>
        string ParamToString()
        {
            string result = "";
            switch (m_OctaneApiNodeType)
            {
                case OctaneNodeType.NODETYPE_BOOL:
                    if (m_NodeValueInt3.x != 0)
                    {
                        result = "Enabled";
                    }
                    else
                    {
                        result = "Disabled";
                    }
                    break;
                case OctaneNodeType.NODETYPE_LISTINT:
                    // The pin name selects the lookup table; array-backed names index by the
                    // stored value, so a stored 3 on "GI_mode" shows "Ambient Occlusion".
                    if (m_PinName == "GI_mode")
                    {
                        result = GiModes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "type")
                    {
                        result = DeepChannelKernelTypes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "model")
                    {
                        result = DaylightModels[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "cameramode")
                    {
                        result = CameraModes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "rotationOrder")
                    {
                        result = RotationOrders[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "positionType")
                    {
                        // Dictionary-backed pins look up by key, so a stored 3 on "positionType"
                        // gives "Object Space".
                        result = PositionTypes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "levelOfDetail")
                    {
                        result = LevelOfDetails[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "stereoMode")
                    {
                        result = StereoModes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "stereoOutput")
                    {
                        result = StereoOutputs[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "noiseType")
                    {
                        result = NoiseTypes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "borderMode")
                    {
                        result = BorderModes[m_NodeValueInt3.x];
                    }
                    else if (m_PinName == "response")
                    {
                        // Response codes are looked up in OctaneWrapper.ResponseCodes, and an
                        // unknown code shows "Not Set" instead of failing.
                        if (OctaneWrapper.ResponseCodes.ContainsKey(m_NodeValueInt3.x))
                        {
                            result = OctaneWrapper.ResponseCodes[m_NodeValueInt3.x];
                        }
                        else
                        {
                            result = "Not Set";
                        }
                    }
                    break;
                case OctaneNodeType.NODETYPE_INT:
                    // The component count from the pin info decides the format: 1 gives "5", and
                    // anything else gives "5 x 7" from x and y.
                    if (m_PinInfo.mComponentCount == 1)
                    {
                        result = m_NodeValueInt3.x.ToString();
                    }
                    else
                    {
                        result = m_NodeValueInt3.x + " x " + m_NodeValueInt3.y;
                    }
                    break;
                // A camera-response node shows its code's name from the same ResponseCodes table.
                case OctaneNodeType.NODETYPE_CAMERARESPONSEDIST:
                    result = OctaneWrapper.ResponseCodes[m_NodeValueInt3.x];
                    break;
                case OctaneNodeType.NODETYPE_INT2:
                case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    result = m_NodeValueInt3.x + " x " + m_NodeValueInt3.y;
                    break;
                case OctaneNodeType.NODETYPE_FLOAT:
                    // One component shows "x", two show "x, y", and three or more show "x, y, z",
                    // each formatted with m_FloatFormat.
                    if (m_PinInfo.mComponentCount == 1)
                    {
                        result = m_NodeValueFloat4.x.ToString(m_FloatFormat);
                    }
                    else if (m_PinInfo.mComponentCount == 2)
                    {
                        result = m_NodeValueFloat4.x.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.y.ToString(m_FloatFormat);
                    }
                    else
                    {
                        result = m_NodeValueFloat4.x.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.y.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.z.ToString(m_FloatFormat);
                    }
                    break;
                case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                    result = m_NodeValueFloat4.x.ToString(m_FloatFormat);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT2:
                    result = m_NodeValueFloat4.x.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.y.ToString(m_FloatFormat);
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                    {
                        // Colours are shown in sRGB 0..255 form, truncated; a linear (0.5, 0.5,
                        // 0.5) is shown as "187/187/187".
                        Float4 rgbCol = ConvertLinearToRgb(m_NodeValueFloat4);
                        result = ((int)(rgbCol.x * 255.0)) + "/" + ((int)(rgbCol.y * 255)) + "/" + ((int)(rgbCol.z * 255));
                        break;
                    }
                case OctaneNodeType.NODETYPE_FLOAT3:
                    result = m_NodeValueFloat4.x.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.y.ToString(m_FloatFormat) + ", " + m_NodeValueFloat4.z.ToString(m_FloatFormat);
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                    // Only the file name is shown: each pass drops everything up to the first
                    // backslash, so "a\b\wood.png" becomes "b\wood.png" and then "wood.png".
                    result = m_NodeValueString;
                    while (result.Contains("\\"))
                    {
                        result = result.Substring(result.IndexOf("\\") + 1);
                    }
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                    // not yet supported
                default:
                    result = "N/A";
                    break;
            }
            return result;
        }

        public void SetTreeItemText()
        {
            // if we don't have a pointer to a TreeNode structure, we just have no
            // representation in the tree view (no need to do anything)
            if (m_TreeNode == null)
            {
                return;
            }

            // main item
            string itemText = "";

            // Grab the pin-name to display, but...
            itemText = m_PinName;

            // ...tweak it to be nice and pretty for display purposes
            if (itemText.Length > 1)
            {
                // "GI_mode" becomes "GI mode", and "maxsamples" becomes "Maxsamples". A
                // one-character name is left as it is.
                itemText = itemText.Replace("_", " ");
                itemText = itemText.ToUpper()[0] + itemText.Substring(1);
            }

            // we override the pin name with a more useful signature in this case
            if ((m_PinInfo.mFullPinName != null) && (m_PinInfo.mFullPinName != ""))
            {
                // A non-empty full pin name from the pin info replaces the prettified name
                // completely.
                itemText = m_PinInfo.mFullPinName;
            }

            // Value types listed here show "Name : value" from ParamToString; every other type,
            // and null nodes, show "Name  [type or Not Connected] " using column 2 of
            // ApiNodeTypesStr.
            if (!(m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOAT ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_FLOATTEXTURE ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_BOOL ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_INT ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_LISTINT ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_INT2RESOLUTION ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE ||
                  m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_IMAGE))
            {
                itemText += "  [";
                if (m_NullNode)
                {
                    itemText += NOT_CONNECTED_STRING;
                }
                else
                {
                    itemText += OctaneWrapper.ApiNodeTypesStr[(int)m_OctaneApiNodeType, 2];
                }
                itemText += "] ";
            }
            else
            {
                itemText += " : ";
                itemText += ParamToString();
            }

            m_TreeNode.Text = itemText;
        }

        /// <summary>
        /// Zeroes the native handle on this node and, recursively, on every descendant; the Node
        /// tree itself is kept.
        /// </summary>
        public void ClearAllOctaneApiNodeReferences()
        {
            m_OctaneApiNode = IntPtr.Zero;
            Node currNode = m_FirstChild;
            while (currNode != null)
            {
                currNode.ClearAllOctaneApiNodeReferences();
                currNode = currNode.m_NextSibling;
            }
        }

        /// <summary>
        /// Records the view and empties it; used only when the root node fills the view.
        /// </summary>
        void ClearTreeView(TreeView treeView)
        {
            m_TreeView = treeView;
            m_TreeView.Nodes.Clear();
        }

        /// <summary>
        /// Applies the rule in the static overload to this node's own pin name and parent.
        /// </summary>
        bool IsSaveablePin()
        {
            return IsSaveablePin(m_PinName, m_Parent);
        }

        /// <summary>
        /// Decides which pins are saved, mirrored into the tree and rebuilt; the static form is
        /// used while loading, before the Node itself exists.
        /// </summary>
        static bool IsSaveablePin(string pinName, Node parent)
        {
            // Mesh pin requires special handling, ignored altogether as per spec.
            if ((parent != null) && (pinName == "mesh") && (parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_RENDER_TARGET))
            {
                return false;
            }

            // All other pins are output
            return true;
        }

        /// <summary>
        /// Adds this node as a TreeView item under its parent's item, then recurses into children
        /// in list order. Parents are added before their children, so m_Parent.m_TreeNode is set by
        /// the time a child uses it.
        /// </summary>
        public void FillTreeView(TreeView treeView)
        {
            // This function fills the Octane Editor node tree view.

            m_TreeView = treeView;

            // Add this node
            m_TreeNode = new TreeNode(m_PinName);
            // The icon is set only for types present in OctaneWrapper.m_NodeIcon; other types keep
            // the view's default image.
            if (OctaneWrapper.m_NodeIcon.ContainsKey(m_OctaneApiNodeType))
            {
                m_TreeNode.ImageIndex = OctaneWrapper.m_NodeIcon[m_OctaneApiNodeType];
                m_TreeNode.SelectedImageIndex = OctaneWrapper.m_NodeIcon[m_OctaneApiNodeType];
            }

            if (m_Parent == null)
            {
                // its the root node
                ClearTreeView(treeView);
                treeView.Nodes.Add(m_TreeNode);
            }
            else
            {
                // Children rely on the parent having been filled first; calling this on a child
                // whose parent has no TreeNode fails here.
                m_Parent.m_TreeNode.Nodes.Add(m_TreeNode);
            }

            SetTreeItemText();

            m_TreeNode.Tag = this; // this is needed to access this instance in Selected tree event - to display properties

            // Recursively add the child nodes
            Node child = m_FirstChild;
            while (child != null)
            {
                // Unsaveable pins (the render target's mesh) and everything under them are left
                // out of the view.
                if (child.IsSaveablePin())
                {
                    child.FillTreeView(treeView);
                }
                child = child.m_NextSibling;
            }
            // Only the root expands the whole view and scrolls it to the top, after every item has
            // been added.
            if (m_Parent == null)
            {
                // this is the root node
                treeView.ExpandAll();
                treeView.TopNode = treeView.Nodes[0];
            }
        }

        /// <summary>
        /// Lists the pins whose node may be replaced by nothing: selected material pins (emission,
        /// transmission, bump, normal, filmwidth, filmindex, medium, displacement), a
        /// displacement's or environment's "texture", and a medium's "emission". The parent's
        /// category is taken from column 1 of ApiNodeTypesStr.
        /// </summary>
        bool CanBeDisconnected()
        {
            if (m_Parent != null)
            {
                if (OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1] == "Material")
                {
                    if ((m_PinName == "emission" ||
                        m_PinName == "transmission" ||
                        m_PinName == "bump" ||
                        m_PinName == "normal" ||
                        m_PinName == "filmwidth" ||
                        m_PinName == "filmindex" ||
                        m_PinName == "medium")
                        )
                    {
                        return true;
                    }
                }

                if ((OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1] == "Material")
                    && (m_PinName == "displacement"))
                {
                    return true;
                }
                if ((OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1] == "Displacement")
                    && (m_PinName == "texture"))
                {
                    return true;
                }
                if ((OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1] == "Environment")
                    && (m_PinName == "texture"))
                {
                    return true;
                }
                if ((OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1] == "Medium")
                    && (m_PinName == "emission"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Fills the node-type combo with the types that may replace this node, selects the current
        /// one, and disables the combo when there is no real choice. The combo is sorted, so items
        /// are matched by text rather than by insertion order.
        /// </summary>
        void PopulateNodeTypeComboBox()
        {
            // Go through the table of well know node types - 
            // work out which values are the same as the type we have here then populate the combo box
            short i;
            int count;

            // A null node has no type of its own, so the candidate list comes from the pin type:
            // the pin type is mapped to a category name, and every table row in that category is
            // offered after a "Not Connected" entry, which is selected.
            if (m_NullNode)
            {
                i = 0;
                count = 0;
                string pinType = "";

                if (m_PinInfo.mType == PinType.PINTYPE_EMISSION)
                {
                    pinType = "Emission";
                }
                else if (m_PinInfo.mType == PinType.PINTYPE_TEXTURE)
                {
                    pinType = "Texture";
                }
                else if (m_PinInfo.mType == PinType.PINTYPE_FLOAT)
                {
                    pinType = "Float";
                }
                else if (m_PinInfo.mType == PinType.PINTYPE_MEDIUM)
                {
                    pinType = "Medium";
                }
                else if (m_PinInfo.mType == PinType.PINTYPE_DISPLACEMENT)
                {
                    pinType = "Displacement";
                }
                else
                {
                    // A free float with no recognised pin type gets a single disabled "Not
                    // Connected" entry instead of an error.
                    if (m_OctaneApiNodeType == OctaneNodeType.NT_FREE_FLOAT)
                    {
                        m_NodeEditCtrl_NodeTypeComboBox.Items.Add(NOT_CONNECTED_STRING);
                        m_NodeEditCtrl_NodeTypeComboBox.SelectedItem = NOT_CONNECTED_STRING;
                        m_NodeEditCtrl_NodeTypeComboBox.Enabled = false;
                        return;
                    }
                    Rhino.UI.Dialogs.ShowMessageBox("Error in PopulateNodeTypeComboBox : Cannot determining node category", "Error");
                    return;
                }

                m_NodeEditCtrl_NodeTypeComboBox.Items.Add(NOT_CONNECTED_STRING);

                // The type table is scanned row by row until the row whose column 0 is "end"; row
                // index i equals the enum value of that type.
                while (OctaneWrapper.ApiNodeTypesStr[i, 0] != "end")
                {
                    if (OctaneWrapper.ApiNodeTypesStr[i, 1] == pinType)
                    {
                        m_NodeEditCtrl_NodeTypeComboBox.Items.Add(OctaneWrapper.ApiNodeTypesStr
                                                                    [
                                                                        i,
                                                                        2
                                                                    ]);
                        count++;
                    }
                    i++;
                }
                m_NodeEditCtrl_NodeTypeComboBox.SelectedItem = NOT_CONNECTED_STRING;
                return;
            }

            i = 0;
            int j = 0;

            // For a connected node, candidates are the rows in the same category as the current
            // type, minus the exclusions below.
            while (OctaneWrapper.ApiNodeTypesStr[i, 0] != "end")
            {
                if
                    (OctaneWrapper.ApiNodeTypesStr[i, 1] ==
                     OctaneWrapper.ApiNodeTypesStr[(int)m_OctaneApiNodeType, 1])
                {
                    // Resolution, list-int and render-target types stand alone: each offers only
                    // itself, and is never offered as a replacement for another type in its
                    // category.
                    if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_INT2RESOLUTION && i != (int)OctaneNodeType.NODETYPE_INT2RESOLUTION)
                    {
                        i++;
                        continue;
                    }

                    if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_LISTINT && i != (int)OctaneNodeType.NODETYPE_LISTINT)
                    {
                        i++;
                        continue;
                    }
                    if (m_OctaneApiNodeType != OctaneNodeType.NODETYPE_LISTINT && i == (int)OctaneNodeType.NODETYPE_LISTINT)
                    {
                        i++;
                        continue;
                    }

                    if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_RENDER_TARGET && i != (int)OctaneNodeType.NODETYPE_RENDER_TARGET)
                    {
                        i++;
                        continue;
                    }
                    if (m_OctaneApiNodeType != OctaneNodeType.NODETYPE_RENDER_TARGET && i == (int)OctaneNodeType.NODETYPE_RENDER_TARGET)
                    {
                        i++;
                        continue;
                    }

                    // Restrict choices for some pin types based on the pin data itself
                    // e.g. we know the use of the pin must be a float value, not a float2, float3, or float 4
                    // but some nodes types both types, e.g. specular which can be a texture.
                    if (m_PinInfo.mType == PinType.PINTYPE_FLOAT && m_PinInfo.mComponentCount < 2 && i == (int)OctaneNodeType.NODETYPE_FLOAT2)
                    {
                        i++;
                        continue;
                    }
                    // A pin with fewer than three components cannot take a float3, whatever its
                    // pin type.
                    if (m_PinInfo.mComponentCount < 3 && i == (int)OctaneNodeType.NODETYPE_FLOAT3)
                    {
                        i++;
                        continue;
                    }

                    // An int pin with a single component cannot take an int2 or a resolution node.
                    if (m_PinInfo.mType == PinType.PINTYPE_INT && m_PinInfo.mComponentCount < 2)
                    {
                        if (i == (int)OctaneNodeType.NODETYPE_INT2 || i == (int)OctaneNodeType.NODETYPE_INT2RESOLUTION)
                        {
                            i++;
                            continue;
                        }
                    }
                    m_NodeEditCtrl_NodeTypeComboBox.Items.Add(OctaneWrapper.ApiNodeTypesStr
                                                           [i, 2]);
                    j++;
                }
                i++;
            }

            // add a disconnect option
            if (CanBeDisconnected())
            {
                m_NodeEditCtrl_NodeTypeComboBox.Items.Add(DELETE_NODE_STRING);
            }

            // The current type's display name is matched exactly; if it was filtered out,
            // FindStringExact returns -1 and nothing is selected.
            var index =
              m_NodeEditCtrl_NodeTypeComboBox.FindStringExact(
              OctaneWrapper.ApiNodeTypesStr[(int)m_OctaneApiNodeType, 2]);
            m_NodeEditCtrl_NodeTypeComboBox.SelectedIndex = index;

            if (m_NodeEditCtrl_NodeTypeComboBox.Items.Count < 2)
            {
                // no other choices available for this node (i.e. if there are only two items in the combox box,
                // its because it must be a value connected to a special purpose node, e.g. like in the
                // daylight sky node.
                m_NodeEditCtrl_NodeTypeComboBox.Enabled = false;
            }
        }

        /// <summary>
        /// Tells RenderManager a value changed, asking for a restart when the parent is a camera
        /// imager or post-processing node, or when this is the "maxsamples" pin of a
        /// kernel-category node; all other edits ask for an update without a restart.
        /// </summary>
        public void UpdateWithoutRestarting()
        {
            bool restartNeeded = false;
            if (m_Parent != null)
            {
                if (m_Parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_CAMERAIMAGER || m_Parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_POSTPROCESSING)
                {
                    restartNeeded = true;
                }
                string typeString = OctaneWrapper.ApiNodeTypesStr[(int)m_Parent.m_OctaneApiNodeType, 1];
                if (typeString == "Kernel")
                {
                    if (m_PinName == "maxsamples")
                        restartNeeded = true;
                }
            }
            RenderManager.UpdateChangeManager(restartNeeded);
        }
        
        /// <summary>
        /// Handles typing in one of the float boxes. It parses the text, stores it in x, y or z
        /// when it lies within the pin's min..max, keeps locked scale components in ratio, pushes a
        /// changed value to the native node, and then syncs the slider and tree text.
        /// </summary>
        void FloatField_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Set while this handler or another writes a text box programmatically, so those
                // writes do not re-enter here.
                if (m_IgnoreTextChangedEvent) return;

                TextBox textBox = sender as TextBox;
                if (textBox == null)
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error Validating Float Field - no textbox found", "Error");
                }
                else
                {
                    try
                    {
                        Float4 origValue = m_NodeValueFloat4;
                        // Commas become points before parsing, so text in a comma-decimal culture
                        // (including text written by FormatFloatText) reads back correctly.
                        string s = textBox.Text.Replace(',', '.');
                        float val = float.Parse(s, m_FloatFormat);

                        // Out-of-range input is not stored, but the code after this check still
                        // runs: the slider is moved to the typed value and the material is
                        // re-saved with the old value.
                        if (val >= m_PinInfo.mMinValue && val <= m_PinInfo.mMaxValue)
                        {
                            if (textBox.Equals(m_NodeEditCtrl_TextBox1))
                            {
                                m_NodeValueFloat4.x = val;
                                if (m_NodeEditCtrl_ScaleSliderLockButton != null)  // indicates that this is a scale property, allowing us to LOCK aspect ratio
                                {
                                    if (UiManager.Configuration.ScaleSlidersLocked)
                                    {
                                        // The other two boxes are rewritten here; the flag stops
                                        // their TextChanged events from running this lock logic
                                        // again.
                                        m_IgnoreTextChangedEvent = true;
                                        m_NodeValueFloat4.y = (m_NodeValueFloat4.x) * m_Slider21Ratio;
                                        m_NodeEditCtrl_TextBox2.Text = FormatFloatText(m_NodeValueFloat4.y);
                                        TrackBar slider2 = m_NodeEditCtrl_TextBox2.Tag as TrackBar;
                                        SetSliderValue(slider2);

                                        m_NodeValueFloat4.z = (m_NodeValueFloat4.x) * m_Slider31Ratio;
                                        m_NodeEditCtrl_TextBox3.Text = FormatFloatText(m_NodeValueFloat4.z);
                                        TrackBar slider3 = m_NodeEditCtrl_TextBox3.Tag as TrackBar;
                                        SetSliderValue(slider3);
                                        m_IgnoreTextChangedEvent = false;
                                    }
                                }
                            }
                            else if (textBox.Equals(m_NodeEditCtrl_TextBox2))
                            {
                                m_NodeValueFloat4.y = val;
                                if (m_NodeEditCtrl_ScaleSliderLockButton != null)  // indicates that this is a scale property, allowing us to LOCK aspect ratio
                                {
                                    if (UiManager.Configuration.ScaleSlidersLocked)
                                    {
                                        m_IgnoreTextChangedEvent = true;
                                        // Editing y derives x back through the y/x ratio and then
                                        // z from the new x; with ratios 0.5 and 1.5, typing y = 2
                                        // gives x = 4 and z = 6.
                                        m_NodeValueFloat4.x = (m_NodeValueFloat4.y) / m_Slider21Ratio;
                                        m_NodeEditCtrl_TextBox1.Text = FormatFloatText(m_NodeValueFloat4.x);
                                        TrackBar slider1 = m_NodeEditCtrl_TextBox1.Tag as TrackBar;
                                        SetSliderValue(slider1);

                                        m_NodeValueFloat4.z = (m_NodeValueFloat4.x) * m_Slider31Ratio;
                                        m_NodeEditCtrl_TextBox3.Text = FormatFloatText(m_NodeValueFloat4.z);
                                        TrackBar slider3 = m_NodeEditCtrl_TextBox3.Tag as TrackBar;
                                        SetSliderValue(slider3);
                                        m_IgnoreTextChangedEvent = false;
                                    }
                                }
                            }
                            else if (textBox.Equals(m_NodeEditCtrl_TextBox3))
                            {
                                m_NodeValueFloat4.z = val;
                                if (m_NodeEditCtrl_ScaleSliderLockButton != null)  // indicates that this is a scale property, allowing us to LOCK aspect ratio
                                {
                                    if (UiManager.Configuration.ScaleSlidersLocked)
                                    {
                                        m_IgnoreTextChangedEvent = true;
                                        m_NodeValueFloat4.x = (m_NodeValueFloat4.z) / m_Slider31Ratio;
                                        m_NodeEditCtrl_TextBox1.Text = FormatFloatText(m_NodeValueFloat4.x);
                                        TrackBar slider1 = m_NodeEditCtrl_TextBox1.Tag as TrackBar;
                                        SetSliderValue(slider1);

                                        m_NodeValueFloat4.y = (m_NodeValueFloat4.x) * m_Slider21Ratio;
                                        m_NodeEditCtrl_TextBox2.Text = FormatFloatText(m_NodeValueFloat4.y);
                                        TrackBar slider2 = m_NodeEditCtrl_TextBox2.Tag as TrackBar;
                                        SetSliderValue(slider2);
                                        m_IgnoreTextChangedEvent = false;
                                    }
                                }
                            }
                        }
                        // The native node is written, and an update requested, only when some
                        // component actually changed and a native node exists.
                        if (m_OctaneApiNode != IntPtr.Zero)
                        {
                            if (origValue.x != m_NodeValueFloat4.x || origValue.y != m_NodeValueFloat4.y || origValue.z != m_NodeValueFloat4.z)
                            {
                                SetOctaneApiNodeValue();
                                UpdateWithoutRestarting();
                            }
                        }
                        // Parse failures (text such as "" or "-" while typing) throw inside this
                        // try, skip everything up to the empty catch, and leave the value and
                        // slider unchanged.
                        SetChangedFlag();
                        var slider = textBox.Tag as TrackBar;
                        SetSliderValue(slider);
                    }
                    catch
                    {
                    }
                }
                SetTreeItemText();
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("FloatField_TextChanged", ex);
            }
        }

        /// <summary>
        /// Integer counterpart of FloatField_TextChanged, with aspect-ratio locking for resolution
        /// nodes instead of scale locking.
        /// </summary>
        void IntField_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_IgnoreTextChangedEvent) return;

                TextBox textBox = sender as TextBox;
                if (textBox == null)
                {
                    MessageBox.Show("Error Validating Int Field - no textbox found");
                }
                else
                {
                    try
                    {
                        Int3 origValue = m_NodeValueInt3;
                        // int.Parse uses the current culture and throws on partial input; the
                        // throw is swallowed by the empty catch below.
                        int val = int.Parse(textBox.Text);

                        if (val >= (int)m_PinInfo.mMinValue && val <= (int)m_PinInfo.mMaxValue)
                        {
                            if (textBox.Equals(m_NodeEditCtrl_TextBox1))
                            {
                                m_NodeValueInt3.x = val;
                                // The lock applies only when the node is a resolution, UiManager
                                // reports the resolution as locked, and the checkbox (created only
                                // for resolution nodes) is ticked; the type test comes first, so
                                // other types never touch the checkbox.
                                if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_INT2RESOLUTION && UiManager.IsResolutionLocked() && m_NodeEditCtrl_LockAspectRatioCheckBox.Checked)
                                {
                                    // The other side is derived from the stored ratio and
                                    // truncated; with a ratio of 2.0, typing x = 800 gives y =
                                    // 400.
                                    m_NodeValueInt3.y = (int)(val / m_ResolutionLockAspectRatio);
                                    m_IgnoreTextChangedEvent = true;
                                    m_NodeEditCtrl_TextBox2.Text = m_NodeValueInt3.y.ToString();
                                    TrackBar slider = m_NodeEditCtrl_TextBox2.Tag as TrackBar;
                                    SetSliderValue(slider);
                                    m_IgnoreTextChangedEvent = false;
                                }

                            }
                            else if (textBox.Equals(m_NodeEditCtrl_TextBox2))
                            {
                                m_NodeValueInt3.y = val;
                                if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_INT2RESOLUTION && UiManager.IsResolutionLocked() && m_NodeEditCtrl_LockAspectRatioCheckBox.Checked)
                                {
                                    // Editing y multiplies by the ratio instead; with a ratio of
                                    // 2.0, y = 300 gives x = 600.
                                    m_NodeValueInt3.x = (int)(val * m_ResolutionLockAspectRatio);
                                    m_IgnoreTextChangedEvent = true;
                                    m_NodeEditCtrl_TextBox1.Text = m_NodeValueInt3.x.ToString();
                                    TrackBar slider = m_NodeEditCtrl_TextBox1.Tag as TrackBar;
                                    SetSliderValue(slider);

                                    m_IgnoreTextChangedEvent = false;
                                }
                            }
                            else if (textBox.Equals(m_NodeEditCtrl_TextBox3))
                            {
                                // The third box has no locking rule.
                                m_NodeValueInt3.z = val;
                            }
                        }
                        if (m_OctaneApiNode != IntPtr.Zero)
                        {
                            if (origValue.x != m_NodeValueInt3.x || origValue.y != m_NodeValueInt3.y || origValue.z != m_NodeValueInt3.z)
                            {
                                SetOctaneApiNodeValue();
                                UpdateWithoutRestarting();
                            }
                        }
                        SetChangedFlag();
                        var slider2 = textBox.Tag as TrackBar;
                        SetSliderValue(slider2);
                    }
                    catch
                    {
                    }
                }
                SetTreeItemText();
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("IntField_TextChanged", ex);
            }
        }

        /// <summary>
        /// Stores the checkbox as 1 or 0, pushes it when a native node exists, and triggers
        /// follow-up refreshes for camera and render-pass switches.
        /// </summary>
        void BoolField_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                m_NodeValueInt3.x = m_NodeEditCtrl_CheckBox.Checked ? 1 : 0;
                if (m_OctaneApiNode != IntPtr.Zero)
                {
                    SetOctaneApiNodeValue();
                    if (m_Parent != null)
                    {
                        // An "orthographic" switch under a pin named "camera" also refreshes
                        // RenderManager's camera monitor.
                        if (m_PinName == "orthographic")
                        {
                            if (m_Parent.m_PinName == "camera")
                            {
                                RenderManager.UpdateCameraMonitor();
                            }
                        }
                    }
                    // The render-pass check below reads m_Parent without a null check; it is
                    // reached only after the native write, once per change.
                    UpdateWithoutRestarting();

                    // Update the aov dropdown infront of the viewport
                    if (m_Parent.m_OctaneApiNodeType == OctaneNodeType.NT_RENDER_PASSES && UiManager.IsViewportOpen())
                    {
                        UiManager.GetViewportForm().SetupRenderPassCombobox();
                    }
                }
                SetChangedFlag();
                SetTreeItemText();
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("BoolField_CheckedChanged", ex);
            }
        }

        /// <summary>
        /// Lets the user pick an image file, stores its full path, and clears any package so that
        /// the file is read from disk. When the path changed and a native node exists, it pushes
        /// the new value and requests an update without a restart.
        /// </summary>
        public void LoadImageFileWithDialog()
        {
            try
            {
                string origValue = m_NodeValueString;
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Image Files|*.png;*.jpg;*.bmp;*.ies;*.tif;*.hdr;*.bmp;*.exr";
                dlg.Title = "Select an Image File";

                // The dialog opens in the folder of the current file when one is set.
                if (m_NodeValueString != "")
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(m_NodeValueString);
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    m_NodeValueString = dlg.FileName;
                    // A file picked from disk replaces a packaged texture, so the package name
                    // must be cleared or SetOctaneApiNodeValue would still send it.
                    m_Package = "";
                    if (m_OctaneApiNode != IntPtr.Zero)
                    {
                        if (m_NodeValueString != origValue)
                        {
                            SetOctaneApiNodeValue();
                            RenderManager.UpdateChangeManager(false);
                        }
                    }
                    SetChangedFlag();
                    SetTreeItemText();

                    // Rebuilding the editor is needed to show the new file name on the button; it
                    // is skipped for nodes that are not shown in a tree view.
                    if (m_TreeView != null)
                    {
                        // refresh the file name on the button
                        CreateNodeEditControls(m_NodeEditGroupBox);
                    }
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("LoadImageFileWithDialog", ex);
            }
        }

        /// <summary>
        /// A packaged texture asks for confirmation before it is replaced by a file from disk; a
        /// file-system texture goes straight to the file dialog.
        /// </summary>
        void ImageButton_Click(object sender, EventArgs e)
        {
            if (m_Package != "")
            {
                if (MessageBox.Show("This texture is in an ORBX package.  Do you want to replace it with a texture from your file system?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    LoadImageFileWithDialog();
                }
            }
            else
            {
                LoadImageFileWithDialog();
            }
        }

        /// <summary>
        /// Colours the lock button red when scale locking is on and grey when it is off; the state
        /// is a global configuration setting shared by every scale node.
        /// </summary>
        private void SetScaleSliderLockButton()
        {
            if (UiManager.Configuration.ScaleSlidersLocked)
            {
                m_NodeEditCtrl_ScaleSliderLockButton.BackColor = Color.FromArgb(255, 0, 0);
            }
            else
            {
                m_NodeEditCtrl_ScaleSliderLockButton.BackColor = Color.FromArgb(170, 170, 170);
            }
        }

        /// <summary>
        /// Toggles the global scale lock and saves it in the configuration at once.
        /// </summary>
        private void ScaleSliderLockButtonButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (UiManager.Configuration.ScaleSlidersLocked)
                {
                    UiManager.Configuration.ScaleSlidersLocked = false;
                }
                else
                {
                    UiManager.Configuration.ScaleSlidersLocked = true;
                    // Turning the lock on captures the current y/x and z/x ratios, so the next
                    // edit keeps this shape; turning it off leaves the old ratios in place.
                    m_Slider21Ratio = m_NodeValueFloat4.y / m_NodeValueFloat4.x;
                    m_Slider31Ratio = m_NodeValueFloat4.z / m_NodeValueFloat4.x;
                }

                SetScaleSliderLockButton();
                UiManager.GetConfiguration().SaveSettings();
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("ScaleSliderLockButtonButton_Click", ex);
            }
        }

        /// <summary>
        /// Edits an RGB-spectrum value through a colour dialog. The stored linear value is shown in
        /// sRGB 0..255 form, and the chosen colour is converted back to linear before it is stored
        /// and pushed.
        /// </summary>
        void ColorButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Convert to RGB space
                Float4 rgb = ConvertLinearToRgb(m_NodeValueFloat4);
                Float4 origValue = rgb;

                ColorChooser2 colorChooser = new ColorChooser2(this);

                // Linear values outside 0..1 would give channel values outside 0..255, which
                // Color.FromArgb rejects, so each channel is clamped first.
                if (rgb.x < 0)
                    rgb.x = 0;
                if (rgb.x > 1)
                    rgb.x = 1;
                if (rgb.y < 0)
                    rgb.y = 0;
                if (rgb.y > 1)
                    rgb.y = 1;
                if (rgb.z < 0)
                    rgb.z = 0;
                if (rgb.z > 1)
                    rgb.z = 1;

                // Channels are truncated, not rounded, when turned into bytes; sRGB 0.735 becomes
                // 187.
                colorChooser.Color = Color.FromArgb((int)(rgb.x * 255), (int)(rgb.y * 255), (int)(rgb.z * 255));

                if (colorChooser.ShowDialog() == DialogResult.OK)
                {
                    rgb.x = (float)colorChooser.Color.R / 255;
                    rgb.y = (float)colorChooser.Color.G / 255;
                    rgb.z = (float)colorChooser.Color.B / 255;
                    // Picking (255, 128, 0) gives sRGB (1, 0.502, 0) and a stored linear value of
                    // about (1, 0.216, 0); w becomes 0.
                    m_NodeValueFloat4 = ConvertRgbToLinear(rgb);

                    if (m_OctaneApiNode != IntPtr.Zero)
                    {
                        // The change test compares sRGB values against the unclamped starting
                        // sRGB, so a value clamped on display counts as changed even if the user
                        // keeps the shown colour.
                        if (rgb.x != origValue.x || rgb.y != origValue.y || rgb.z != origValue.z)
                        {
                            SetOctaneApiNodeValue();
                            UpdateWithoutRestarting();
                        }
                    }
                    SetChangedFlag();
                    SetTreeItemText();

                    // refresh the color on the button
                    CreateNodeEditControls(m_NodeEditGroupBox);
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("ColorButton_Click", ex);
            }

        }

        /// <summary>
        /// Stores the choice of a LISTINT combo: dictionary-backed pins map the chosen text back to
        /// its key, and array-backed pins use the combo index directly, which matches because those
        /// combos are filled from the arrays in order and are not sorted.
        /// </summary>
        void ListIntComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int index = -1;
                // Picking "Object Space" stores 3, not the combo index 1.
                if (m_PinName == "positionType")
                {
                    foreach (KeyValuePair<int, string> entry in PositionTypes)
                    {
                        if (entry.Value == (string)m_NodeEditCtrl_ListIntComboBox.SelectedItem)
                        {
                            index = entry.Key;
                        }
                    }
                    if (index == -1)
                    {
                        Rhino.UI.Dialogs.ShowMessageBox("Error in m_NodeEditCtrl_ListIntComboBox - string not found.", "Error");
                        return;
                    }
                }
                else if (m_PinName == "levelOfDetail")
                {
                    foreach (KeyValuePair<int, string> entry in LevelOfDetails)
                    {
                        if (entry.Value == (string)m_NodeEditCtrl_ListIntComboBox.SelectedItem)
                        {
                            index = entry.Key;
                        }
                    }
                    if (index == -1)
                    {
                        Rhino.UI.Dialogs.ShowMessageBox("Error in m_NodeEditCtrl_ListIntComboBox - string not found.", "Error");
                        return;
                    }
                }
                else if (m_PinName == "stereoOutput")
                {
                    foreach (KeyValuePair<int, string> entry in StereoOutputs)
                    {
                        if (entry.Value == (string) m_NodeEditCtrl_ListIntComboBox.SelectedItem)
                        {
                            index = entry.Key;
                        }
                    }
                    if (index == -1)
                    {
                        MessageBox.Show("Error in m_NodeEditCtrl_ListIntComboBox - string not found.", "Error");
                        return;
                    }
                }
                else
                {
                    // For array-backed pins, the combo index is the stored value; picking the
                    // third GiModes entry stores 2.
                    index = m_NodeEditCtrl_ListIntComboBox.SelectedIndex;
                }

                // Only a real change is stored, pushed, saved and shown; an unchanged choice does
                // nothing.
                if (m_NodeValueInt3.x != index)
                {
                    m_NodeValueInt3.x = index;

                    if (m_OctaneApiNode != IntPtr.Zero)
                    {
                        SetOctaneApiNodeValue();
                        RenderManager.UpdateChangeManager(false);
                    }
                    SetChangedFlag();
                    SetTreeItemText();
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("ListIntComboBox_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Maps the chosen response text back to its code by scanning OctaneWrapper.ResponseCodes;
        /// if more than one code had the same text, the last match would be used.
        /// </summary>
        void ResponseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int index = -1;
                foreach (KeyValuePair<int, string> entry in OctaneWrapper.ResponseCodes)
                {
                    if (entry.Value == (string)m_NodeEditCtrl_ResponseComboBox.SelectedItem)
                    {
                        index = entry.Key;
                    }
                }
                if (index == -1)
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error in ReponseComboBox_SelectedIndexChanged - response not found.", "Error");
                    return;
                }

                if (m_NodeValueInt3.x != index)
                {
                    m_NodeValueInt3.x = index;

                    if (m_OctaneApiNode != IntPtr.Zero)
                    {
                        SetOctaneApiNodeValue();
                        UpdateWithoutRestarting();
                    }
                    SetChangedFlag();
                    SetTreeItemText();
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("ResponseComboBox_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Climbs to the root of the tree and, when the root belongs to a render material, has
        /// OctaneRenderMaterial save the whole tree back to the material; trees that are not
        /// materials are left alone.
        /// </summary>
        public void SetChangedFlag()
        {
            Node rootNode = this;

            while (rootNode.m_Parent != null)
            {
                rootNode = rootNode.m_Parent;
            }

            if (rootNode.IsOctaneRenderMaterial)
            {
                OctaneRenderMaterial.SaveNodesToField(rootNode, false);
            }
        }

        /// <summary>
        /// Adds one labelled float editor row: a text box and a 0..10000 slider that reference each
        /// other through their Tag properties, plus min and max labels for bounded pins.
        /// </summary>
        void SetupFloatField(int fieldNum, string title, int yCoord)
        {
            Label floatFieldLabel = new Label();
            floatFieldLabel.AutoSize = true;
            floatFieldLabel.Location = new Point(20, yCoord);
            floatFieldLabel.Size = new Size(60, 13);
            floatFieldLabel.Text = title;
            m_NodeEditGroupBox.Controls.Add(floatFieldLabel);

            TextBox floatInputBox = new TextBox();
            floatInputBox.AutoSize = true;
            floatInputBox.Location = new Point(40, yCoord - 5);
            floatInputBox.Size = new Size(50, 20);
            // The text is set before TextChanged is hooked up, so filling the box does not run
            // FloatField_TextChanged.
            switch (fieldNum)
            {
                case 1:
                    floatInputBox.Text = FormatFloatText(m_NodeValueFloat4.x);
                    m_NodeEditCtrl_TextBox1 = floatInputBox;
                    m_NodeEditCtrl_TextBox1.TextChanged += FloatField_TextChanged;
                    break;
                case 2:
                    floatInputBox.Text = FormatFloatText(m_NodeValueFloat4.y);
                    m_NodeEditCtrl_TextBox2 = floatInputBox;
                    m_NodeEditCtrl_TextBox2.TextChanged += FloatField_TextChanged;
                    break;
                case 3:
                    floatInputBox.Text = FormatFloatText(m_NodeValueFloat4.z);
                    m_NodeEditCtrl_TextBox3 = floatInputBox;
                    m_NodeEditCtrl_TextBox3.TextChanged += FloatField_TextChanged;
                    break;
            }

            m_NodeEditGroupBox.Controls.Add(floatInputBox);
            TrackBar floatTrackBar = new TrackBar();
            floatTrackBar.AutoSize = false;
            floatTrackBar.Location = new Point(136, yCoord - 3);
            floatTrackBar.Size = new Size(120, 20);
            floatTrackBar.Maximum = m_SliderMaxValue;
            floatTrackBar.TickStyle = TickStyle.None;
            floatTrackBar.ValueChanged += Trackbar_ValueChanged;

            // Cross-links are needed by SetSliderValue and Trackbar_ValueChanged, which find the
            // partner control only through Tag.
            switch (fieldNum)
            {
                case 1:
                    floatTrackBar.Tag = m_NodeEditCtrl_TextBox1;
                    m_NodeEditCtrl_TextBox1.Tag = floatTrackBar;
                    break;
                case 2:
                    floatTrackBar.Tag = m_NodeEditCtrl_TextBox2;
                    m_NodeEditCtrl_TextBox2.Tag = floatTrackBar;
                    break;
                case 3:
                    floatTrackBar.Tag = m_NodeEditCtrl_TextBox3;
                    m_NodeEditCtrl_TextBox3.Tag = floatTrackBar;
                    break;
            }

            // The slider is positioned only after Tag is set, because SetSliderValue reads the
            // text box from it.
            SetSliderValue(floatTrackBar);
            m_NodeEditGroupBox.Controls.Add(floatTrackBar);

            // arbitrarily say value above 999,999 are too big to be bounded (not infinitely bounded, but big enough to be unbounded in reality)
            if (m_PinInfo.mMaxValue > 999999)
            {
                floatTrackBar.Visible = false;
                return;
            }

            Label floatMinLabel = new Label();
            floatMinLabel.AutoSize = false;
            floatMinLabel.Location = new Point(80, yCoord);
            floatMinLabel.Size = new Size(50, 15);
            floatMinLabel.Text = m_PinInfo.mMinValue.ToString(m_FloatFormat);  // not point in formatting limits based on float setting
            floatMinLabel.TextAlign = ContentAlignment.TopRight;
            m_NodeEditGroupBox.Controls.Add(floatMinLabel);

            Label floatMaxLabel = new Label();
            floatMaxLabel.AutoSize = true;
            floatMaxLabel.Location = new Point(255, yCoord);               // not point in formatting limits based on float setting
            floatMaxLabel.Text = m_PinInfo.mMaxValue.ToString(m_FloatFormat);
            floatMaxLabel.TextAlign = ContentAlignment.TopLeft;
            m_NodeEditGroupBox.Controls.Add(floatMaxLabel);
        }

        /// <summary>
        /// Integer version of SetupFloatField; this one keeps the slider and limit labels however
        /// large the pin's maximum is.
        /// </summary>
        void SetupIntField(int fieldNum, string title, int yCoord)
        {
            Label intFieldLabel = new Label();
            intFieldLabel.AutoSize = true;
            intFieldLabel.Location = new Point(15, yCoord);
            intFieldLabel.Size = new Size(60, 13);
            intFieldLabel.Text = title;
            m_NodeEditGroupBox.Controls.Add(intFieldLabel);

            TextBox intInputBox = new TextBox();
            intInputBox.AutoSize = true;
            intInputBox.Location = new Point(40, yCoord - 5);
            intInputBox.Size = new Size(50, 20);
            switch (fieldNum)
            {
                case 1:
                    intInputBox.Text = m_NodeValueInt3.x.ToString();
                    m_NodeEditCtrl_TextBox1 = intInputBox;
                    m_NodeEditCtrl_TextBox1.TextChanged += IntField_TextChanged;
                    m_NodeEditCtrl_TextBox1.TabStop = true;
                    m_NodeEditCtrl_TextBox1.TabIndex = 0;
                    break;
                case 2:
                    intInputBox.Text = m_NodeValueInt3.y.ToString();
                    m_NodeEditCtrl_TextBox2 = intInputBox;
                    m_NodeEditCtrl_TextBox2.TextChanged += IntField_TextChanged;
                    m_NodeEditCtrl_TextBox2.TabStop = true;
                    m_NodeEditCtrl_TextBox2.TabIndex = 1;
                    break;
                case 3:
                    intInputBox.Text = m_NodeValueInt3.z.ToString();
                    m_NodeEditCtrl_TextBox3 = intInputBox;
                    m_NodeEditCtrl_TextBox3.TextChanged += IntField_TextChanged;
                    m_NodeEditCtrl_TextBox3.TabStop = true;
                    m_NodeEditCtrl_TextBox3.TabIndex = 0;
                    // Boxes 1 and 3 both use TabIndex 0, while box 2 uses 1.
                    break;
            }

            m_NodeEditGroupBox.Controls.Add(intInputBox);
            TrackBar intTrackBar = new TrackBar();
            intTrackBar.AutoSize = false;
            intTrackBar.Location = new Point(136, yCoord - 3);
            intTrackBar.Size = new Size(120, 20);
            intTrackBar.Maximum = m_SliderMaxValue;
            intTrackBar.TickStyle = TickStyle.None;
            intTrackBar.ValueChanged += Trackbar_ValueChanged;

            switch (fieldNum)
            {
                case 1:
                    intTrackBar.Tag = m_NodeEditCtrl_TextBox1;
                    m_NodeEditCtrl_TextBox1.Tag = intTrackBar;
                    break;
                case 2:
                    intTrackBar.Tag = m_NodeEditCtrl_TextBox2;
                    m_NodeEditCtrl_TextBox2.Tag = intTrackBar;
                    break;
                case 3:
                    intTrackBar.Tag = m_NodeEditCtrl_TextBox3;
                    m_NodeEditCtrl_TextBox3.Tag = intTrackBar;
                    break;
            }
            SetSliderValue(intTrackBar);
            m_NodeEditGroupBox.Controls.Add(intTrackBar);

            Label intMinLabel = new Label();
            intMinLabel.AutoSize = false;
            intMinLabel.Location = new Point(80, yCoord);
            intMinLabel.Size = new Size(50, 15);
            intMinLabel.Text = m_PinInfo.mMinValue.ToString();
            intMinLabel.TextAlign = ContentAlignment.TopRight;
            m_NodeEditGroupBox.Controls.Add(intMinLabel);

            Label intMaxLabel = new Label();
            intMaxLabel.AutoSize = true;
            intMaxLabel.Location = new Point(255, yCoord);
            intMaxLabel.Text = m_PinInfo.mMaxValue.ToString();
            intMaxLabel.TextAlign = ContentAlignment.TopLeft;
            m_NodeEditGroupBox.Controls.Add(intMaxLabel);
        }

        /// <summary>
        /// Puts newNode where oldNode sits among its siblings, connects it to the parent's native
        /// pin when the parent has a native node, and then removes oldNode and its subtree. A root
        /// node is handed to OctaneRenderMaterial.ReplaceNode instead.
        /// </summary>
        public static void ReplaceNode(Node oldNode, Node newNode)
        {
            Node parentNode = oldNode.m_Parent;
            if (parentNode == null)
            {
                OctaneRenderMaterial.ReplaceNode(oldNode, newNode);
                return;
            }

            newNode.m_Parent = oldNode.m_Parent;
            // Pin info is re-read against the new parent, because newNode may have been built
            // without one.
            newNode.StorePinInfo();

            // parentNode is reused as a cursor over the siblings, looking for oldNode by
            // reference.
            parentNode = parentNode.m_FirstChild;
            while (parentNode != null && parentNode != oldNode)
            {
                parentNode = parentNode.m_NextSibling;
            }

            // newNode is linked in right after oldNode: siblings A, Old, C become A, Old, New, C;
            // deleting Old afterwards leaves A, New, C. If Old was the first child, the delete
            // also moves the parent's first-child pointer to New.
            if (parentNode != null)
            {
                Node next = parentNode.m_NextSibling;
                parentNode.m_NextSibling = newNode;
                newNode.m_NextSibling = next;
                newNode.m_PreviousSibling = parentNode;
                if (next != null)
                {
                    next.m_PreviousSibling = newNode;
                }
                // The native pin is switched to the new node before a render update is requested.
                if (newNode.m_Parent.m_OctaneApiNode != IntPtr.Zero)
                {
                    OctaneWrapper.SetPinNodeByPinName(newNode.m_Parent.m_OctaneApiNode, newNode.m_PinName, newNode.m_OctaneApiNode);
                    RenderManager.UpdateChangeManager(false);
                }
            }
            // This also runs when oldNode was not found among the siblings, in which case newNode
            // is not linked in.
            oldNode.DeleteThisAndAllChildNodes();
        }

        /// <summary>
        /// Adds the children of an existing tree item beneath it, each with its whole subtree, and
        /// expands the item; used after a node's item has been replaced in place.
        /// </summary>
        void FillTreeViewBranch()
        {
            if (m_TreeNode == null)
            {
                Rhino.UI.Dialogs.ShowMessageBox("FillTreeViewBranch had null TreeNode.", "Internal Error");
                return;
            }

            Node child = m_FirstChild;
            while (child != null)
            {
                child.FillTreeView(m_TreeView);
                child = child.m_NextSibling;
            }
            m_TreeNode.Expand();
        }

        /// <summary>
        /// Replaces a node with a new node of another type. It creates the native node, copies
        /// same-named pin connections for standalone types, mirrors the result into a new subtree,
        /// swaps it into the tree and TreeView, and returns the new node (or null when the old
        /// native node is missing).
        /// </summary>
        public static Node ChangeNodeType(Node oldNode, int newNodeType)
        {
            // first create node
            var newOctaneNode = System.IntPtr.Zero;

            // Standalone types get a fresh native node of their own; other types are created on
            // the parent's pin, which needs oldNode to have a parent.
            if (externalNodes.Contains((OctaneNodeType)newNodeType))
            {
                newOctaneNode = OctaneWrapper.CreateNode(newNodeType);
            }
            else
            {
                newOctaneNode = OctaneWrapper.CreateInternalNode
                                (
                                    oldNode.m_Parent.m_OctaneApiNode,
                                    oldNode.m_PinName,
                                    newNodeType
                                );
            }

            // then copy over any common pins
            if (!oldNode.m_NullNode)
            {
                if (oldNode.m_OctaneApiNode == IntPtr.Zero)
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error changing node type - no Octane node found.  Pls restart the plugin.", "Error");
                    UiManager.CloseSetupWindow();
                    return null;
                }
                // Pin copying is done only for standalone types: for each pin name the old and new
                // nodes share, except "projection", a connected old pin is copied onto the new
                // node.
                if (externalNodes.Contains((OctaneNodeType)newNodeType))
                {
                    int newOctaneNodePinCount = OctaneWrapper.GetPinCount(newOctaneNode);
                    int oldOctaneNodePinCount = OctaneWrapper.GetPinCount(oldNode.m_OctaneApiNode);

                    for (int i = 0; i < newOctaneNodePinCount; i++)
                    {
                        string newPinName = OctaneWrapper.GetPinName(newOctaneNode, i);

                        for (int j = 0; j < oldOctaneNodePinCount; j++)
                        {
                            string oldPinName = OctaneWrapper.GetPinName(oldNode.m_OctaneApiNode, j);

                            // don't copy over the projection method as its fundemantally different for each node
                            if (oldPinName == newPinName && oldPinName != "projection")
                            {
                                IntPtr pin = OctaneWrapper.GetPinNode(oldNode.m_OctaneApiNode, j);
                                if (pin != IntPtr.Zero)
                                {
                                    OctaneWrapper.CopyInternalNode(newOctaneNode, oldPinName, oldNode.m_OctaneApiNode);
                                }
                            }
                        }
                    }
                }
            }

            // The new subtree is built with no parent, so none of its nodes has pin info yet;
            // ReplaceNode adds the parent and re-reads pin info for the new root only.
            Node newNode = CreateNodesFromOctaneApiNodes(newOctaneNode, oldNode.m_PinName, null);
            if (newNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE ||
                newNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_IMAGE ||
                 newNode.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE)
            {
                newNode.m_NodeValueString = oldNode.m_NodeValueString;
                // An image texture inherits the old file name; when there is none (empty or
                // "unknown"), the user is asked to pick a file at once.
                if (newNode.m_NodeValueString == "" || newNode.m_NodeValueString == "unknown")
                {
                    newNode.m_NodeValueString = "";
                    newNode.LoadImageFileWithDialog();
                    // no need to update tree here as we tree is updated by by the dialog callback
                }
                else
                {
                    newNode.SetOctaneApiNodeValue();
                    RenderManager.UpdateChangeManager(false);
                    newNode.SetChangedFlag();
                    newNode.SetTreeItemText();
                }
            }

            // The TreeView is taken from the old node before ReplaceNode deletes it.
            TreeView treeView = oldNode.m_TreeView;
            if (oldNode.m_Parent == null)
            {
                // its the root node - we are changing the material type
                ReplaceNode(oldNode, newNode);
                newNode.FillTreeView(treeView);
                newNode.m_TreeView.SelectedNode = newNode.m_TreeNode;
            }
            else
            {
                // not the root node
                UiManager.GetSetupForm().m_IgnoreTreeSelectionEvents = true;
                TreeNode oldTreeNode = oldNode.m_TreeNode;
                TreeNode oldParentTreeNode = oldNode.m_Parent.m_TreeNode;

                // The new item is inserted at the old item's index, so the branch keeps its
                // position among its siblings.
                int index = oldTreeNode.Index;
                TreeNode newTreeNode = new TreeNode(oldNode.m_PinName);
                newTreeNode.Tag = newNode;

                oldTreeNode.Remove();
                oldParentTreeNode.Nodes.Insert(index, newTreeNode);

                ReplaceNode(oldNode, newNode);
                newNode.m_TreeView = treeView;
                newNode.m_TreeNode = newTreeNode;
                newNode.SetTreeItemText();
                if (OctaneWrapper.m_NodeIcon.ContainsKey(newNode.m_OctaneApiNodeType))
                {
                    newNode.m_TreeNode.ImageIndex = OctaneWrapper.m_NodeIcon[newNode.m_OctaneApiNodeType];
                    newNode.m_TreeNode.SelectedImageIndex = OctaneWrapper.m_NodeIcon[newNode.m_OctaneApiNodeType];
                }
                // FillTreeViewBranch needs m_TreeView and m_TreeNode, so both are assigned first.
                newNode.FillTreeViewBranch();

                newNode.m_TreeView.SelectedNode = newNode.m_TreeNode;

                UiManager.GetSetupForm().m_IgnoreTreeSelectionEvents = false;

                // Swapping the camera or environment node also refreshes the camera monitor.
                if (newNode.m_PinName == "camera" || newNode.m_PinName == "environment")
                {
                    RenderManager.UpdateCameraMonitor();
                }
            }

            RenderManager.UpdateChangeManager(false);
            newNode.SetChangedFlag();
            return newNode;
        }

        /// <summary>
        /// Removes every control from the group box before a node's editor is rebuilt.
        /// </summary>
        public static void ClearNodeEditControls(GroupBox groupBox)
        {
            groupBox.Controls.Clear();
        }

        /// <summary>
        /// Rebuilds the property editor for this node: it clears the box, shows a notice for pins
        /// that Rhino drives, and otherwise adds a node-type combo plus a value editor chosen by
        /// type. Handlers are hooked up after initial values are set, so building the editor does
        /// not fire them.
        /// </summary>
        public void CreateNodeEditControls(GroupBox groupBox)
        {
            m_NodeEditGroupBox = groupBox;
            m_NodeEditCtrl_ScaleSliderLockButton = null;

            if (m_TreeView == null)
            {
                Rhino.UI.Dialogs.ShowMessageBox("Internal Error - null tree control whilst creating node edit controls.", "Error");
                return;
            }

            ClearNodeEditControls(m_NodeEditGroupBox);

            // some pins are not edited in Octane, they are driven from Rhino
            if (m_Parent != null)
            {
                // A camera's position, target, fov and scale follow the Rhino view unless the
                // camera is locked, and its orthographic switch always does; these pins get a
                // notice instead of an editor.
                if (m_Parent.m_PinName == "camera")
                {
                    if (m_PinName == "pos" || m_PinName == "target")
                    {
                        if (!UiManager.IsCameraLocked())
                        {
                            Label lockedPinLabel = new Label();
                            lockedPinLabel.AutoSize = true;
                            lockedPinLabel.Location = new Point(6, 21);
                            lockedPinLabel.Size = new Size(280, 13);
                            lockedPinLabel.Text = "Adjust the Rhinoceros Camera to change this node setting.";
                            groupBox.Controls.Add(lockedPinLabel);
                            return;
                        }
                    }
                    if (m_PinName == "fov" || m_PinName == "scale")
                    {
                        if (!UiManager.IsCameraLocked())
                        {
                            Label lockedPinLabel = new Label();
                            lockedPinLabel.AutoSize = true;
                            lockedPinLabel.Location = new Point(6, 21);
                            lockedPinLabel.Size = new Size(280, 13);
                            lockedPinLabel.Text = "Adjust the Rhinoceros Camera to change this node setting.";
                            groupBox.Controls.Add(lockedPinLabel);
                            return;
                        }
                    }
                    if (m_PinName == "orthographic")
                    {
                        Label lockedPinLabel = new Label();
                        lockedPinLabel.AutoSize = true;
                        lockedPinLabel.Location = new Point(6, 21);
                        lockedPinLabel.Size = new Size(280, 13);
                        lockedPinLabel.Text = "Adjust the Rhinoceros View mode to change this setting.";
                        groupBox.Controls.Add(lockedPinLabel);
                        return;
                    }
                }
                    
                // "edgesRounding" is never edited here, under any parent.
                if (m_PinName == "edgesRounding")
                {
                    Label lockedPinLabel = new Label();
                    lockedPinLabel.AutoSize = true;
                    lockedPinLabel.Location = new Point(6, 21);
                    lockedPinLabel.Size = new Size(280, 13);
                    lockedPinLabel.Text = "Use Rhinoceros Edge Softening.";
                    groupBox.Controls.Add(lockedPinLabel);
                    return;
                }



                // Sun direction and north offset of the environment are read-only only while the
                // host's sun is on.
                if (m_PinName == "northoffset" && m_Parent.m_PinName == "environment" 
                    || m_PinName == "sundir" && m_Parent.m_PinName == "environment")
                {
                    if (HostManager.HostSunTurnedOn())
                    {
                        Label lockedPinLabel = new Label();
                        lockedPinLabel.Location = new Point(6, 21);
                        lockedPinLabel.Size = new Size(280, 13);
                        lockedPinLabel.Text = "Adjust the Rhinoceros Sun to change this node setting.";
                        groupBox.Controls.Add(lockedPinLabel);
                        return;
                    }
                }

                // A render target's resolution can be edited only while the resolution is locked.
                if (m_PinName == "resolution")
                {
                    if ((m_Parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_RENDER_TARGET))
                    {
                        if (!UiManager.IsResolutionLocked())
                        {
                            Label lockedPinLabel = new Label();
                            lockedPinLabel.AutoSize = false;
                            lockedPinLabel.Location = new Point(6, 21);
                            lockedPinLabel.Size = new Size(280, 40);
                            lockedPinLabel.Text = "Resolution is not locked.  Lock the resolution or resize the Viewport window to change the resolution.";
                            groupBox.Controls.Add(lockedPinLabel);
                            return;
                        }
                    }
                }
            }

            Label nodeTypeLabel = new Label();
            nodeTypeLabel.AutoSize = true;
            nodeTypeLabel.Location = new Point(6, 21);
            nodeTypeLabel.Size = new Size(60, 13);
            nodeTypeLabel.Text = "Node Type:";
            groupBox.Controls.Add(nodeTypeLabel);

            m_NodeEditCtrl_NodeTypeComboBox = new ComboBox();
            m_NodeEditCtrl_NodeTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_NodeEditCtrl_NodeTypeComboBox.Location = new Point(90, 18);
            m_NodeEditCtrl_NodeTypeComboBox.Size = new Size(170, 21);
            // Sorting is switched on before PopulateNodeTypeComboBox adds items, so its entries
            // come out alphabetical and its selection is made by text.
            m_NodeEditCtrl_NodeTypeComboBox.Sorted = true;
            PopulateNodeTypeComboBox();
            groupBox.Controls.Add(m_NodeEditCtrl_NodeTypeComboBox);
            // Type changes are handled by the setup form, which is not part of this class.
            m_NodeEditCtrl_NodeTypeComboBox.SelectedIndexChanged += UiManager.GetSetupForm().comboBoxNodeType_SelectedIndexChanged;

            switch (m_OctaneApiNodeType)
            {
                case OctaneNodeType.NT_TRANSFORM_VALUE:
                    Label texTransLabel = new Label();
                    texTransLabel.AutoSize = false;
                    texTransLabel.Location = new Point(15, 50);
                    texTransLabel.Size = new Size(280, 40);
                    texTransLabel.Text = "Convert to a 3D Transformation to edit.";
                    groupBox.Controls.Add(texTransLabel); 
                    break;
                case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                    SetupFloatField(1, "X:", 50);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT:
                    // The number of float rows follows the pin's component count; a count other
                    // than 1, 2 or 3 gets only the type combo.
                    if (m_PinInfo.mComponentCount == 1)
                    {
                        SetupFloatField(1, "X:", 50);
                    }
                    else if (m_PinInfo.mComponentCount == 2)
                    {
                        SetupFloatField(1, "X:", 50);
                        SetupFloatField(2, "Y:", 75);
                    }
                    else if (m_PinInfo.mComponentCount == 3)
                    {
                        SetupFloatField(1, "X:", 47);
                        SetupFloatField(2, "Y:", 70);
                        SetupFloatField(3, "Z:", 93);
                        // Only a three-component pin named "scale" gets the lock button, which
                        // links the three rows through the ratios captured here.
                        if (m_PinName == "scale") // it could be a scale value - add an option to lock sliders
                        {
                            m_NodeEditCtrl_ScaleSliderLockButton = new Button();
                            m_NodeEditCtrl_ScaleSliderLockButton.Location = new Point(5, 45);
                            m_NodeEditCtrl_ScaleSliderLockButton.Size = new Size(13, 62);
                            m_NodeEditCtrl_ScaleSliderLockButton.TabIndex = 0;
                            m_NodeEditCtrl_ScaleSliderLockButton.Text = "";
                            SetScaleSliderLockButton();
                            // Ratios are recaptured each time the editor is built, so they follow
                            // the current values.
                            m_Slider21Ratio = (m_NodeValueFloat4.y / m_NodeValueFloat4.x);
                            m_Slider31Ratio = (m_NodeValueFloat4.z / m_NodeValueFloat4.x);
                            m_NodeEditCtrl_ScaleSliderLockButton.Click += ScaleSliderLockButtonButton_Click;
                            groupBox.Controls.Add(m_NodeEditCtrl_ScaleSliderLockButton);
                        }
                    }
                    break;
                case OctaneNodeType.NODETYPE_INT:
                    SetupIntField(1, "X:", 50);
                    if (m_PinInfo.mComponentCount > 1)
                    {
                        SetupIntField(2, "Y:", 75);
                    }
                    break;
                case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    SetupIntField(1, "X:", 50);
                    SetupIntField(2, "Y:", 70);

                    Label lockAspectRatioLabel = new Label();
                    lockAspectRatioLabel.AutoSize = true;
                    lockAspectRatioLabel.Location = new Point(6, 90);
                    lockAspectRatioLabel.Text = "Lock Aspect Ratio:";
                    groupBox.Controls.Add(lockAspectRatioLabel);

                    m_NodeEditCtrl_LockAspectRatioCheckBox = new CheckBox();
                    m_NodeEditCtrl_LockAspectRatioCheckBox.AutoSize = true;
                    m_NodeEditCtrl_LockAspectRatioCheckBox.Location = new Point(130, 90);
                    // The checkbox starts from the saved configuration, and the ratio is captured
                    // only when it starts ticked.
                    m_NodeEditCtrl_LockAspectRatioCheckBox.Checked = UiManager.GetConfiguration().m_ConfigurationData.LockAspectRatio;
                    if (m_NodeEditCtrl_LockAspectRatioCheckBox.Checked)
                    {
                        StoreCurrentAspectRatio();
                    }
                    m_NodeEditCtrl_LockAspectRatioCheckBox.CheckedChanged += LockAspectRatioCheckBox_CheckedChanged;
                    groupBox.Controls.Add(m_NodeEditCtrl_LockAspectRatioCheckBox);

                    m_NodeEditCtrl_ResolutionsComboBox = new ComboBox();
                    m_NodeEditCtrl_ResolutionsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    m_NodeEditCtrl_ResolutionsComboBox.Location = new Point(165, 88);
                    m_NodeEditCtrl_ResolutionsComboBox.Size = new Size(135, 21);
                    m_NodeEditCtrl_ResolutionsComboBox.Sorted = false;

                    ResolutionArray resolutionArray = new ResolutionArray();

                    // Presets come from ResolutionArray; when none are loaded, the preset list is
                    // not added at all.
                    if (resolutionArray.m_ResolutionList != null)
                    {
                        m_NodeEditCtrl_ResolutionsComboBox.Items.Add("Select Resolution");
                        foreach (ResolutionArray.Resolution res in resolutionArray.m_ResolutionList.Resolutions)
                        {
                            m_NodeEditCtrl_ResolutionsComboBox.Items.Add(res.Description);
                        }
                        // Index 0 is the "Select Resolution" prompt, set before the handler is
                        // attached so that it does not fire now.
                        m_NodeEditCtrl_ResolutionsComboBox.SelectedIndex = 0;
                        m_NodeEditCtrl_ResolutionsComboBox.SelectedIndexChanged += m_NodeEditCtrl_ResolutionsComboBox_SelectedIndexChanged;
                        groupBox.Controls.Add(m_NodeEditCtrl_ResolutionsComboBox);
                    }
                    break;
                case OctaneNodeType.NODETYPE_BOOL:
                    Label valueLabel = new Label();
                    valueLabel.AutoSize = true;
                    valueLabel.Location = new Point(15, 50);
                    valueLabel.Text = "Enabled:";
                    groupBox.Controls.Add(valueLabel);

                    m_NodeEditCtrl_CheckBox = new CheckBox();
                    m_NodeEditCtrl_CheckBox.AutoSize = true;
                    m_NodeEditCtrl_CheckBox.Location = new Point(90, 50);
                    m_NodeEditCtrl_CheckBox.Checked = m_NodeValueInt3.x != 0;
                    m_NodeEditCtrl_CheckBox.CheckedChanged += BoolField_CheckedChanged;
                    groupBox.Controls.Add(m_NodeEditCtrl_CheckBox);
                    break;

                case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                    Label colorLabel = new Label();
                    colorLabel.AutoSize = true;
                    colorLabel.Location = new Point(15, 50);
                    colorLabel.Text = "Color:";
                    groupBox.Controls.Add(colorLabel);

                    m_NodeEditCtrl_ColorButton = new Button();
                    m_NodeEditCtrl_ColorButton.Location = new Point(90, 50);
                    m_NodeEditCtrl_ColorButton.Size = new Size(180, 50);
                    m_NodeEditCtrl_ColorButton.TabIndex = 0;
                    m_NodeEditCtrl_ColorButton.Text = "Click to Select";
                    Float4 rgbVal = ConvertLinearToRgb(m_NodeValueFloat4);
                    // Clamped to 0-255 as in ColorButton_Click: linear values may lie outside [0, 1].
                    m_NodeEditCtrl_ColorButton.BackColor = Color.FromArgb(Math.Max(0, Math.Min(255, (int)(rgbVal.x * 255))), Math.Max(0, Math.Min(255, (int)(rgbVal.y * 255))), Math.Max(0, Math.Min(255, (int)(rgbVal.z * 255))));
                    m_NodeEditCtrl_ColorButton.Click += ColorButton_Click;
                    m_NodeEditCtrl_ColorButton.HandleCreated += m_NodeEditCtrl_ColorButton_HandleCreated;
                    groupBox.Controls.Add(m_NodeEditCtrl_ColorButton);
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                    Label imageLabel = new Label();
                    imageLabel.AutoSize = true;
                    imageLabel.Location = new Point(15, 50);
                    imageLabel.Text = "Image:";
                    groupBox.Controls.Add(imageLabel);

                    m_NodeEditCtrl_ImageButton = new Button();
                    m_NodeEditCtrl_ImageButton.Location = new Point(90, 50);
                    m_NodeEditCtrl_ImageButton.Size = new Size(180, 23);
                    m_NodeEditCtrl_ImageButton.TabIndex = 0;

                    // The button shows only the file name, with folders stripped as in
                    // ParamToString.
                    if (m_NodeValueString == "")
                    {
                        m_NodeEditCtrl_ImageButton.Text = "Click to Select";
                    }
                    else
                    {
                        string result = m_NodeValueString;
                        while (result.Contains("\\"))
                        {
                            result = result.Substring(result.IndexOf("\\") + 1);
                        }
                        m_NodeEditCtrl_ImageButton.Text = result;
                    }
                    m_NodeEditCtrl_ImageButton.UseVisualStyleBackColor = true;
                    m_NodeEditCtrl_ImageButton.Click += ImageButton_Click;
                    groupBox.Controls.Add(m_NodeEditCtrl_ImageButton);
                    break;
                case OctaneNodeType.NODETYPE_LISTINT:
                    if (m_PinName == "response")
                    {
                        Label responseLabel = new Label();
                        responseLabel.AutoSize = true;
                        responseLabel.Location = new Point(6, 50);
                        responseLabel.Text = "Response:";
                        groupBox.Controls.Add(responseLabel);

                        m_NodeEditCtrl_ResponseComboBox = new ComboBox();
                        m_NodeEditCtrl_ResponseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        m_NodeEditCtrl_ResponseComboBox.Location = new Point(70, 48);
                        m_NodeEditCtrl_ResponseComboBox.Size = new Size(180, 21);
                        m_NodeEditCtrl_ResponseComboBox.Sorted = false;
                        foreach (string text in OctaneWrapper.ResponseCodes.Values)
                        {
                            m_NodeEditCtrl_ResponseComboBox.Items.Add(text);
                        }
                        // The current code must be present in ResponseCodes, otherwise the indexer
                        // throws and the exception propagates.
                        m_NodeEditCtrl_ResponseComboBox.SelectedItem = OctaneWrapper.ResponseCodes[m_NodeValueInt3.x];
                        m_NodeEditCtrl_ResponseComboBox.SelectedIndexChanged += ResponseComboBox_SelectedIndexChanged;
                        groupBox.Controls.Add(m_NodeEditCtrl_ResponseComboBox);
                    }
                    else
                    {
                        Label listIntLabel = new Label();
                        listIntLabel.AutoSize = true;
                        listIntLabel.Location = new Point(6, 50);
                        m_NodeEditCtrl_ListIntComboBox = new ComboBox();
                        m_NodeEditCtrl_ListIntComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        m_NodeEditCtrl_ListIntComboBox.Location = new Point(90, 48);
                        m_NodeEditCtrl_ListIntComboBox.Size = new Size(180, 21);
                        m_NodeEditCtrl_ListIntComboBox.Sorted = false;
                        if (m_PinName == "GI_mode")
                        {
                            listIntLabel.Text = "GI Mode:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(GiModes);

                        }
                        else if (m_PinName == "type")
                        {
                            listIntLabel.Text = "Type:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(DeepChannelKernelTypes);

                        }
                        else if (m_PinName == "model")
                        {
                            listIntLabel.Text = "Model:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(DaylightModels);

                        }
                        else if (m_PinName == "cameramode")
                        {
                            listIntLabel.Text = "Mode:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(CameraModes);

                        }
                        else if (m_PinName == "rotationOrder")
                        {
                            listIntLabel.Text = "Rot Order:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(RotationOrders);

                        }
                        else if (m_PinName == "positionType")
                        {
                            listIntLabel.Text = "Position:";
                            foreach (string entry in PositionTypes.Values)
                            {
                                m_NodeEditCtrl_ListIntComboBox.Items.Add(entry);
                            }
                            // Dictionary-backed lists select by text, since their combo indices do
                            // not equal stored values.
                            m_NodeEditCtrl_ListIntComboBox.SelectedItem = PositionTypes[m_NodeValueInt3.x];

                        }
                        else if (m_PinName == "levelOfDetail")
                        {
                            listIntLabel.Text = "LoD:";
                            foreach (string entry in LevelOfDetails.Values)
                            {
                                m_NodeEditCtrl_ListIntComboBox.Items.Add(entry);
                            }
                            m_NodeEditCtrl_ListIntComboBox.SelectedItem = LevelOfDetails[m_NodeValueInt3.x];
                        }
                        else if (m_PinName == "stereoMode")
                        {
                            listIntLabel.Text = "Mode:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(StereoModes);

                        }
                        else if (m_PinName == "stereoOutput")
                        {
                            listIntLabel.Text = "Output:";
                            foreach (string entry in StereoOutputs.Values)
                            {
                                m_NodeEditCtrl_ListIntComboBox.Items.Add(entry);
                            }
                            m_NodeEditCtrl_ListIntComboBox.SelectedItem = StereoOutputs[m_NodeValueInt3.x];
                        }
                        else if (m_PinName == "noiseType")
                        {
                            listIntLabel.Text = "Noise Type:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(NoiseTypes);
                        }
                        else if (m_PinName == "borderMode")
                        {
                            listIntLabel.Text = "Border:";
                            m_NodeEditCtrl_ListIntComboBox.Items.AddRange(BorderModes);
                        }

                        groupBox.Controls.Add(listIntLabel);
                        groupBox.Controls.Add(m_NodeEditCtrl_ListIntComboBox);

                        // Array-backed lists select by index, which equals the stored value.
                        if (m_PinName != "positionType" && m_PinName != "levelOfDetail" && m_PinName != "stereoOutput")
                        {
                            m_NodeEditCtrl_ListIntComboBox.SelectedIndex = m_NodeValueInt3.x;
                        }

                        m_NodeEditCtrl_ListIntComboBox.SelectedIndexChanged += ListIntComboBox_SelectedIndexChanged;
                    }
                    break;
                case OctaneNodeType.NODETYPE_CAMERARESPONSEDIST:
                    Label responseLabel2 = new Label();
                    responseLabel2.AutoSize = true;
                    responseLabel2.Location = new Point(15, 50);
                    responseLabel2.Text = "Response:";
                    groupBox.Controls.Add(responseLabel2);

                    m_NodeEditCtrl_ResponseComboBox = new ComboBox();
                    m_NodeEditCtrl_ResponseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    m_NodeEditCtrl_ResponseComboBox.Location = new Point(90, 50);
                    m_NodeEditCtrl_ResponseComboBox.Size = new Size(180, 21);
                    m_NodeEditCtrl_ResponseComboBox.Sorted = false;
                    foreach (string text in OctaneWrapper.ResponseCodes.Values)
                    {
                        m_NodeEditCtrl_ResponseComboBox.Items.Add(text);
                    }
                    m_NodeEditCtrl_ResponseComboBox.SelectedItem = OctaneWrapper.ResponseCodes[m_NodeValueInt3.x];
                    m_NodeEditCtrl_ResponseComboBox.SelectedIndexChanged += ResponseComboBox_SelectedIndexChanged;
                    groupBox.Controls.Add(m_NodeEditCtrl_ResponseComboBox);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT2:
                    break;
                case OctaneNodeType.NODETYPE_FLOAT3:
                    break;
                case OctaneNodeType.NODETYPE_INT2:
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                    break;
            }
        }

        /// <summary>
        /// The extended-style change is applied once the native handle exists, which is why it runs
        /// from HandleCreated rather than when the button is made.
        /// </summary>
        void m_NodeEditCtrl_ColorButton_HandleCreated(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c != null)
            {
                if (c.Handle != IntPtr.Zero)
                {
                    NativeWindowAPI.ModifyStyleEx(c.Handle, 0, 0x10000);
                    // 0x10000 is the WS_EX_COMPOSITED flag
                    // setting the composited flag stops the colour being drawing to the button control
                    // when the ColorChooser2 dialog is displayed
                }
            }
        }

        /// <summary>
        /// Applies a chosen preset to the "resolution" child of the current render target, which is
        /// not necessarily this node, pushes it, redraws its editor and requests an update.
        /// </summary>
        void m_NodeEditCtrl_ResolutionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResolutionArray ra = new ResolutionArray();
            if (ra.m_ResolutionList!=null)
            {
                foreach (ResolutionArray.Resolution res in ra.m_ResolutionList.Resolutions)
                {
                    if (res.Description==(string) m_NodeEditCtrl_ResolutionsComboBox.SelectedItem)
                    {
                        Node resNode = RenderManager.GetCurrentRenderTargetNode().GetChildNode("resolution");

                        if (resNode!=null)
                        {
                            // A preset with -1 as width or height takes the size of the active
                            // Rhino viewport instead.
                            if (res.Width == -1 || res.Height == -1) // full screen indication
                            {
                                var av = RhinoDoc.ActiveDoc.Views.ActiveView;
                                resNode.m_NodeValueInt3.x = av.ActiveViewport.Size.Width;
                                resNode.m_NodeValueInt3.y = av.ActiveViewport.Size.Height;

                            }
                            else
                            {
                                resNode.m_NodeValueInt3.x = res.Width;
                                resNode.m_NodeValueInt3.y = res.Height;
                            }
                            resNode.SetOctaneApiNodeValue();
                            resNode.SetTreeItemText();
                            // The editor is rebuilt for the resolution node in the same group box,
                            // replacing the controls of whatever node was shown.
                            resNode.CreateNodeEditControls(m_NodeEditGroupBox);
                            RenderManager.UpdateChangeManager(false);
                        }
                    }
                }
            }
            // The preset list is set back to its prompt entry, and this node's ratio is recaptured
            // from its own values.
            m_NodeEditCtrl_ResolutionsComboBox.SelectedIndex = 0;
            StoreCurrentAspectRatio();
        }

        /// <summary>
        /// Saves the checkbox state in the configuration and recaptures the current ratio, so
        /// locking starts from the values on screen.
        /// </summary>
        void LockAspectRatioCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UiManager.GetConfiguration().m_ConfigurationData.LockAspectRatio = m_NodeEditCtrl_LockAspectRatioCheckBox.Checked;
            UiManager.GetConfiguration().SaveSettings();
            StoreCurrentAspectRatio();
        }

        /// <summary>
        /// Creates the native node for this node: standalone at the root or where the parent has
        /// the pin, or on the parent's pin for other types. If the parent has no such pin, the node
        /// is marked null and left without a native node; pin info is refreshed at the end.
        /// </summary>
        public void CreateOctaneApiNode()
        {
            if (m_OctaneApiNodeType != OctaneNodeType.NT_FREE_FLOAT)
            {
                int nodeType = (int)m_OctaneApiNodeType;

                // CAMERARESPONSEDIST value is mapped onto LISTINT for the purposes of serialisation to RSON
                // otherwise it clashes with bool (due to some anomymous naming in the SDK, which I presume would get resolved in time)
                if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_CAMERARESPONSEDIST)
                {
                    nodeType = (int)OctaneNodeType.NODETYPE_LISTINT;
                    m_OctaneApiNodeType = OctaneNodeType.NODETYPE_LISTINT;
                }

                // A standalone node is only created here; connecting it to the parent's pin is
                // left to the caller (CreateOctaneApiNodesForAllPins,
                // CreateNodeFromNodeSerializerArray and the others).
                if (externalNodes.Contains(m_OctaneApiNodeType))
                {
                    if (m_Parent == null)
                    {
                        m_OctaneApiNode = OctaneWrapper.CreateNode(nodeType);
                        if (m_OctaneApiNode == IntPtr.Zero)
                        {
                            Rhino.UI.Dialogs.ShowMessageBox("Error creating external Octane node of type " + nodeType, "Error");
                            return;
                        }
                    }
                    else
                    {
                        if (OctaneWrapper.NodeHasPin(m_Parent.m_OctaneApiNode, m_PinName))
                        {
                            m_OctaneApiNode = OctaneWrapper.CreateNode(nodeType);
                            if (m_OctaneApiNode == IntPtr.Zero)
                            {
                                Rhino.UI.Dialogs.ShowMessageBox("Error creating external Octane node of type " + nodeType, "Error");
                                return;
                            }
                        }
                        else
                        {
                            // there is not a supported pin for this node in its new state - it must be a null node
                            m_NullNode = true;
                            return;
                        }
                    }
                }
                else
                {
                    // Internal types need a parent, because they are created on the parent's pin.
                    if (OctaneWrapper.NodeHasPin(m_Parent.m_OctaneApiNode, m_PinName))
                    {
                        m_OctaneApiNode = OctaneWrapper.CreateInternalNode(m_Parent.m_OctaneApiNode, m_PinName, nodeType);
                        if (m_OctaneApiNode == IntPtr.Zero)
                        {
                            Rhino.UI.Dialogs.ShowMessageBox("Error creating internal Octane node of type " + nodeType + " for pin " + m_PinName, "Error");
                            return;
                        }
                    }
                    else
                    {
                        // there is not a supported pin for this node in its new state - it must be a null node
                        m_NullNode = true;
                        return;
                    }

                }
                // Pin count is reread from the new native node; an early return above leaves the
                // previous count.
                m_NumPins = OctaneWrapper.GetPinCount(m_OctaneApiNode);
            }

            StorePinInfo();
        }

        /// <summary>
        /// Recreates native nodes for the whole subtree in pre-order: each node is created, given
        /// its stored value and connected to its parent's pin before its children are built, so a
        /// child always finds its parent's native node. Null nodes and unsaveable pins are skipped
        /// along with their subtrees.
        /// </summary>
        public void CreateOctaneApiNodesForAllPins()
        {
            if (m_NullNode)
            {
                return;
            }

            CreateOctaneApiNode();
            SetOctaneApiNodeValue();

            if (m_Parent != null)
            {
                OctaneWrapper.SetPinNodeByPinName(m_Parent.m_OctaneApiNode, m_PinName, m_OctaneApiNode);
                // Pin info is re-read after connecting, because the parent's pin now has a node.
                StorePinInfo();
            }

            Node child = m_FirstChild;

            while (child != null)
            {
                if (child.IsSaveablePin())
                {
                    child.CreateOctaneApiNodesForAllPins();
                }
                child = child.m_NextSibling;
            }
        }

        /// <summary>
        /// Numbers the subtree in pre-order from the shared counter, resetting it to 0 only at a
        /// root: a root with children A (holding A1) and B gets root 0, A 1, A1 2, B 3, leaving the
        /// counter at 4.
        /// </summary>
        public void AssignNodeReferences()
        {
            if (m_Parent == null)
            {
                m_TempNodeReferenceNumber = 0;
            }
            m_NodeReferenceNumber = m_TempNodeReferenceNumber++;

            Node child = m_FirstChild;
            while (child != null)
            {
                child.AssignNodeReferences();
                child = child.m_NextSibling;
            }
        }

        /// <summary>
        /// Marks every node in the subtree as unnumbered (-1).
        /// </summary>
        public void ClearNodeReferences()
        {
            m_NodeReferenceNumber = -1;

            Node child = m_FirstChild;
            while (child != null)
            {
                child.ClearNodeReferences();
                child = child.m_NextSibling;
            }
        }

        /// <summary>
        /// Appends one record per saveable node in pre-order; each record carries its own number,
        /// its parent's number (-1 at the root), the type's name from column 0 of ApiNodeTypesStr,
        /// the pin name, and the one value field that fits the type.
        /// </summary>
        public void CreateNodeSerializerArray(NodeSerializerArrayContainer nsArray)
        {
            if (!IsSaveablePin())
            {
                return;
            }

            NodeSerializer newNs = new NodeSerializer();

            newNs.NodeReferenceNumber = m_NodeReferenceNumber;
            if (m_Parent != null)
            {
                newNs.ParentNodeReferenceNumber = m_Parent.m_NodeReferenceNumber;
            }
            else
            {
                newNs.ParentNodeReferenceNumber = -1; // serialize a NULL parent node reference
            }

            // The type is saved by name, not by enum value, and is mapped back with
            // GetNodeTypeIntFromNodeTypeString on load.
            newNs.NodeType = OctaneWrapper.ApiNodeTypesStr[(int)m_OctaneApiNodeType, 0];
            newNs.PinName = m_PinName;

            switch (m_OctaneApiNodeType)
            {
                case OctaneNodeType.NODETYPE_FLOAT:
                case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                    newNs.NodeValueFloat4 = m_NodeValueFloat4;
                    break;
                case OctaneNodeType.NODETYPE_INT:
                case OctaneNodeType.NODETYPE_BOOL:
                case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                case OctaneNodeType.NODETYPE_LISTINT:
                    newNs.NodeValueInt3 = m_NodeValueInt3;
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                    newNs.NodeValueString = m_NodeValueString;
                    // A packaged texture is saved as file name, marker and package in one string,
                    // for example "tex.pngpkg:bundle".
                    if (m_Package != "")
                    {
                        newNs.NodeValueString += PKG_STRING + m_Package;
                    }
                    break;
                case OctaneNodeType.NODETYPE_FLOAT2:
                    break;
                case OctaneNodeType.NODETYPE_FLOAT3:
                    break;
                case OctaneNodeType.NODETYPE_INT2:
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                    break;
            }
            try
            {
                nsArray.NodeSerializerList.Add(newNs);
                Node child = m_FirstChild;
                while (child != null)
                {
                    child.CreateNodeSerializerArray(nsArray);
                    child = child.m_NextSibling;
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("CreateNodeSerializerArray", ex);
            }
        }

        /// <summary>
        /// Numbers the tree, flattens it into records and writes them as XML, creating or
        /// overwriting the file.
        /// </summary>
        public void SaveNodeTreeToXmlFile(string fileName)
        {
            AssignNodeReferences();

            NodeSerializerArrayContainer nodeDataContainer = new NodeSerializerArrayContainer();
            nodeDataContainer.NodeSerializerList = new List<NodeSerializer>();
            CreateNodeSerializerArray(nodeDataContainer);

            using (Stream saveFile = File.Open(fileName, FileMode.Create))
            {
                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(nodeDataContainer.GetType());
                s.Serialize(saveFile, nodeDataContainer);
            }
        }

        /// <summary>
        /// Same as SaveNodeTreeToXmlFile, but returns the XML as a string.
        /// </summary>
        public string SaveNodeTreeToXmlString()
        {
            AssignNodeReferences();

            NodeSerializerArrayContainer nodeDataContainer = new NodeSerializerArrayContainer();
            nodeDataContainer.NodeSerializerList = new List<NodeSerializer>();
            CreateNodeSerializerArray(nodeDataContainer);

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(nodeDataContainer.GetType());
            s.Serialize(sw, nodeDataContainer);
            return sw.ToString();
        }

        /// <summary>
        /// Rebuilds a tree from XML made by SaveNodeTreeToXmlString. The first record that produces
        /// a node becomes the root, and every later record is attached by searching that root for
        /// its parent's number, so parents must appear before their children.
        /// </summary>
        public static Node LoadNodeTreeFromXmlString(string xmlString)
        {
            System.IO.StringReader sr = new System.IO.StringReader(xmlString);

            NodeSerializerArrayContainer nodeDataContainer = new NodeSerializerArrayContainer();
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(nodeDataContainer.GetType());
            nodeDataContainer = s.Deserialize(sr) as NodeSerializerArrayContainer;

            Node rootNode = null;
            foreach (NodeSerializer ns in nodeDataContainer.NodeSerializerList)
            {
                // If the first record yields no node, rootNode stays null and the next record is
                // tried as the root.
                if (rootNode == null)
                {
                    rootNode = CreateNodeFromNodeSerializerArray(null, ns);
                }
                else
                {
                    CreateNodeFromNodeSerializerArray(rootNode, ns);
                }
            }
            return rootNode;
        }

        /// <summary>
        /// File version of LoadNodeTreeFromXmlString with the same first-record-is-root rule.
        /// </summary>
        public static Node LoadNodeTreeFromXmlFile(string fileName)
        {
            NodeSerializerArrayContainer nodeDataContainer = new NodeSerializerArrayContainer();
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(nodeDataContainer.GetType());
            using (Stream loadFile = File.Open(fileName, FileMode.Open))
            {
                nodeDataContainer = s.Deserialize(loadFile) as NodeSerializerArrayContainer;
            }

            Node rootNode = null;
            foreach (NodeSerializer ns in nodeDataContainer.NodeSerializerList)
            {
                if (rootNode == null)
                {
                    rootNode = CreateNodeFromNodeSerializerArray(null, ns);
                }
                else
                {
                    CreateNodeFromNodeSerializerArray(rootNode, ns);
                }
            }

            return rootNode;
        }

        public void AdjustTextureScale()
        {
        }


        /// <summary>
        /// Builds one node from a saved record under the node with the record's parent number: it
        /// creates and connects the native node, restores the value and pushes it to the native
        /// node. Null is returned for unsaveable pins, unknown types, pins the parent no longer
        /// has, and on errors.
        /// </summary>
        public static Node CreateNodeFromNodeSerializerArray(Node rootNode, NodeSerializer ns)
        {
            try
            {
                Node parent = null;
                if (rootNode != null)
                {
                    parent = rootNode.FindNodeByNodeReferenceNumber(ns.ParentNodeReferenceNumber);
                }

                if (!IsSaveablePin(ns.PinName, parent))
                {
                    return null;
                }

                // An unknown type name gives -1 after a warning, and the record is skipped.
                int nodeType = GetNodeTypeIntFromNodeTypeString(ns.NodeType);

                if (nodeType != -1)
                {
                    // A record for a pin the parent no longer has is dropped, except that
                    // camera-imager ISO and f-stop values are kept to rescale exposure.
                    if (parent != null && !OctaneWrapper.NodeHasPin(parent.m_OctaneApiNode, ns.PinName))
                    {
                        if (parent != null && (parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_CAMERAIMAGER))
                        {
                            if (ns.PinName == "ISO")
                            {
                                m_LastIso = ns.NodeValueFloat4.x;
                                if (OctaneWrapper.GetOctaneVersion() >= 2150000)
                                {
                                    // a LOT of code to adjust exposure just to make a backwards compatible change!
                                    Node exposureNode = parent.GetChildNode("exposure");
                                    // Exposure is divided by the f-stop squared and multiplied by
                                    // ISO * 0.1 * 118 / 255; exposure 1, f-stop 2 and ISO 100 give
                                    // 1 / 4 * 100 * 0.1 * 118 / 255, about 1.157.
                                    exposureNode.m_NodeValueFloat4.x = (exposureNode.m_NodeValueFloat4.x / (m_LastFstop * m_LastFstop)) * m_LastIso * 0.1f * 118.0f / 255.0f;
                                    exposureNode.SetOctaneApiNodeValue();
                                }
                            }
                            else if (ns.PinName == "fstop")
                            {
                                m_LastFstop = ns.NodeValueFloat4.x;
                            }
                        }

                        return null;
                    }

                    // The constructor links the node into the parent's children, so later records
                    // can find it by number once m_NodeReferenceNumber is set below.
                    var node = new Node((OctaneNodeType)nodeType, ns.PinName, parent);
                    if (node == null)
                    {
                        return null;
                    }

                    // first 2 informations we need - the node reference number (so we can build the tree properly) and the actual node object
                    node.CreateOctaneApiNode();

                    node.m_NodeReferenceNumber = ns.NodeReferenceNumber;

                    node.m_Parent = parent;

                    if (node.m_Parent != null)
                    {
                        // The native node is plugged into the parent's pin before the value is
                        // pushed.
                        OctaneWrapper.SetPinNodeByPinName(node.m_Parent.m_OctaneApiNode, node.m_PinName,
                              node.m_OctaneApiNode);
                    }

                    switch (node.m_OctaneApiNodeType)
                    {
                        case OctaneNodeType.NODETYPE_FLOAT:
                        case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                        case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                            node.m_NodeValueFloat4 = ns.NodeValueFloat4;
                            break;
                        case OctaneNodeType.NODETYPE_INT:
                        case OctaneNodeType.NODETYPE_BOOL:
                        case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                        case OctaneNodeType.NODETYPE_LISTINT:
                            node.m_NodeValueInt3 = ns.NodeValueInt3;
                            break;
                        case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                        case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                        case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                            node.m_NodeValueString = ns.NodeValueString;
                            if (node.m_NodeValueString.Contains(PKG_STRING))
                            {
                                // "tex.pngpkg:bundle" splits into package "bundle" and file
                                // "tex.png".
                                node.m_Package = node.m_NodeValueString.Substring(node.m_NodeValueString.IndexOf(PKG_STRING) + 4);
                                node.m_NodeValueString = node.m_NodeValueString.Substring(0,node.m_NodeValueString.IndexOf(PKG_STRING));
                            }
                            else if (node.m_NodeValueString.Length > 0 && !node.m_NodeValueString.Contains("\\") && !Path.IsPathRooted(node.m_NodeValueString))
                            {
                                // it must be a texturemap in the favourites folder - convert to path
                                node.m_NodeValueString = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OctaneRender for Rhinoceros\\Favourites\\" + node.m_NodeValueString;
                            }
                            node.CheckTexturemapExists();
                            break;
                        case OctaneNodeType.NODETYPE_FLOAT2:
                            break;
                        case OctaneNodeType.NODETYPE_FLOAT3:
                            break;
                        case OctaneNodeType.NODETYPE_INT2:
                            break;
                        case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                            break;
                    }

                    // it is a bit of a hack to work around a bug that is to be resolved in 1.5 RC1 of the SDK.
                    bool dontSetValue = false;
                    if (node.m_Parent != null)
                    {
                        // work around bug, version 3 > verion 2 sdk, where an exception is thrown if you try to set the scale pin 
                        // of a camera node
                        if (node.m_Parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_THINLENSCAMERA)
                        {
                            if (node.m_PinName == "scale")
                            {
                                dontSetValue = true;
                            }
                        }
                    }

                    if (!dontSetValue)
                    {
                        node.SetOctaneApiNodeValue();
                    }

                    return node;
                }

                return null;
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("CreateNodeFromNodeSerializerArray", ex);
                return null;
            }
        }

        public static int GetNodeTypeIntFromNodeTypeString(string nodeTypeStr)
        {
            try
            {
                var typeId = 0;

                // Scans the type table until the "end" row; -2 only ends the loop, and the caller
                // then gets -1 with a warning.
                while (typeId >= 0)
                {
                    if (OctaneWrapper.ApiNodeTypesStr[typeId, 0] == "end")
                    {
                        typeId = -2; // break out of while
                    }
                    else if (OctaneWrapper.ApiNodeTypesStr[typeId, 0] == nodeTypeStr)
                    {
                        return typeId;
                    }
                    else
                    {
                        typeId++;
                    }
                }

                Rhino.UI.Dialogs.ShowMessageBox("Warning: Node type not found for node type str : " + nodeTypeStr, "Warning");
                return -1;
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("GetNodeTypeIntFromNodeTypeString", ex);
                return -1;
            }
        }
        /// <summary>
        /// Removes the subtree rooted here from the Node tree: children are deleted first, then
        /// this node is unlinked from its siblings and from the parent's first-child pointer.
        /// Native nodes are not touched, and this node's own link fields keep their old values.
        /// </summary>
        public void DeleteThisAndAllChildNodes()
        {
            try
            {
                Node node = this;

                // Each child deletion moves the first-child pointer to the next sibling, so the
                // loop ends when the list is empty.
                while (node.m_FirstChild != null)
                {
                    node.m_FirstChild.DeleteThisAndAllChildNodes();
                }

                // remove this node from the parent hierarchy
                if (m_PreviousSibling != null)
                {
                    m_PreviousSibling.m_NextSibling = m_NextSibling;
                }
                if (m_NextSibling != null)
                {
                    m_NextSibling.m_PreviousSibling = m_PreviousSibling;
                }
                if (m_Parent != null)
                {
                    if (m_Parent.m_FirstChild == this)
                    {
                        m_Parent.m_FirstChild = m_NextSibling;
                    }
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("DeleteThisAndAllChildNodes", ex);
            }
        }

        /// <summary>
        /// Turns a name into a file name by replacing every character other than A-Z, a-z, the
        /// digits 1 to 9, hyphen and space with an underscore. For example "Glass, Clear/2" becomes
        /// "Glass_ Clear_2", and a "0" also becomes "_".
        /// </summary>
        public static string CleanseFileName(string inFilename)
        {
            char[] sArray = inFilename.ToCharArray();
            for (var i = 0; i < sArray.Length; i++)
            {
                if (sArray[i] == ',')
                {
                    sArray[i] = '_';
                }

                if (sArray[i] == '\\')
                {
                    sArray[i] = '_';
                }

                if (sArray[i] == '/')
                {
                    sArray[i] = '_';
                }

                if (sArray[i] == ':')
                {
                    sArray[i] = '_';
                }

                // This last test covers the four explicit replacements above as well.
                if (!(sArray[i] >= 'A' && sArray[i] <= 'Z') &&
                    !(sArray[i] >= 'a' && sArray[i] <= 'z') &&
                    !(sArray[i] >= '1' && sArray[i] <= '9') &&
                    sArray[i] != '-' && sArray[i] != ' ')
                {
                    sArray[i] = '_';
                }
            }

            return new string(sArray);
        }

        /// <summary>
        /// Pre-order search of the subtree for the first node carrying the given number; null when
        /// none has it.
        /// </summary>
        Node FindNodeByNodeReferenceNumber(int nodeReferenceNum)
        {
            // Simple depth for search
            if (m_NodeReferenceNumber == nodeReferenceNum)
            {
                return this;
            }

            Node child = m_FirstChild;
            while (child != null)
            {
                Node foundNode = child.FindNodeByNodeReferenceNumber(nodeReferenceNum);
                if (foundNode != null)
                {
                    return foundNode;
                }
                child = child.m_NextSibling;
            }
            return null;
        }

        /// <summary>
        /// Checks whether a saved defaults file exists for a material or view name, using the
        /// cleansed name plus ".xml" in the defaults folder under local application data.
        /// </summary>
        public static bool DefaultFileExists(string materialOrViewName)
        {
            try
            {
                string dir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                dir += defaultsFolder;
                string filenameBase = CleanseFileName(materialOrViewName);
                // The exact cleansed name "default rendertarget" is looked up as "rendertarget";
                // the comparison is case-sensitive.
                if (filenameBase == "default rendertarget")
                {
                    filenameBase = "rendertarget";
                }

                string filename = dir + "\\" + filenameBase;
                filename += defaultsFileExtension;

                return File.Exists(filename);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("DefaultFileExists", ex);
            }
            return false;
        }

        /// <summary>
        /// Copies a subtree to the static clipboard as pre-order records and remembers its
        /// category; the nodes themselves are not kept.
        /// </summary>
        public static void SetClipboardNode(Node copyNode)
        {
            m_ClipboardNodeCategory = OctaneWrapper.ApiNodeTypesStr[
                (int)copyNode.m_OctaneApiNodeType,
                1
                ];

            m_ClipboardNodes = new NodeSerializerArrayContainer();
            // Numbering restarts at 0 only when copyNode is a root; otherwise it continues from
            // the shared counter, which paste tolerates because the target takes the first
            // record's number.
            copyNode.AssignNodeReferences();

            m_ClipboardNodes.NodeSerializerList = new List<NodeSerializer>();
            copyNode.CreateNodeSerializerArray(m_ClipboardNodes);
        }

        /// <summary>
        /// Pasting is allowed only onto a node of the same category as the copied one.
        /// </summary>
        public bool CanPasteFromClipboard()
        {
            if (m_ClipboardNodeCategory == "")
            {
                return false;
            }
            if (m_ClipboardNodeCategory == OctaneWrapper.ApiNodeTypesStr[
                (int)m_OctaneApiNodeType,
                1
                ])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes every child subtree; each deletion moves m_FirstChild on, until it is null.
        /// </summary>
        public void DeleteAllChildNodes()
        {
            while (m_FirstChild != null)
            {
                m_FirstChild.DeleteThisAndAllChildNodes();
            }
        }

        /// <summary>
        /// Turns this node into a copy of the clipboard subtree: it drops the current children,
        /// takes the type and values of the first record, creates a new native node and rebuilds
        /// the remaining records under this node. It then updates the material or proxy owner for a
        /// root, or the parent's pin and tree item otherwise.
        /// </summary>
        public void PasteFromClipboard()
        {
            try
            {
                if (m_ClipboardNodeCategory == "")
                {
                    Rhino.UI.Dialogs.ShowMessageBox("Error - no node in the clipboard", "Error");
                    return;
                }

                DeleteAllChildNodes();

                // Clearing the numbers first keeps stale numbers in this subtree from matching the
                // parent numbers in the clipboard records.
                ClearNodeReferences();

                // Record 0 is the copied node itself, because CreateNodeSerializerArray writes the
                // copied node before its children.
                int nodeType = GetNodeTypeIntFromNodeTypeString(m_ClipboardNodes.NodeSerializerList[0].NodeType);

                m_OctaneApiNodeType = (OctaneNodeType)nodeType;
                m_NodeValueFloat4 = m_ClipboardNodes.NodeSerializerList[0].NodeValueFloat4;
                m_NodeValueInt3 = m_ClipboardNodes.NodeSerializerList[0].NodeValueInt3;
                m_NodeValueString = m_ClipboardNodes.NodeSerializerList[0].NodeValueString;
                // A packaged texture is split at "pkg:" into file name and package, as on load.
                m_Package = m_NodeValueString.Contains(PKG_STRING) ? m_NodeValueString.Substring(m_NodeValueString.IndexOf(PKG_STRING) + 4) : "";
                m_NodeValueString = m_NodeValueString.Contains(PKG_STRING) ? m_NodeValueString.Substring(0, m_NodeValueString.IndexOf(PKG_STRING)) : m_NodeValueString;
                // Taking the first record's number makes this node the parent that the clipboard
                // records look for.
                m_NodeReferenceNumber = m_ClipboardNodes.NodeSerializerList[0].NodeReferenceNumber;

                // The old native handle is kept so that the material manager can swap it for the
                // new one.
                IntPtr origNode = m_OctaneApiNode;

                CreateOctaneApiNode();
                SetOctaneApiNodeValue();

                // Later records find their parent within this node's subtree by number, so parents
                // must precede children, as pre-order guarantees.
                for (int i = 1; i < m_ClipboardNodes.NodeSerializerList.Count; i++)
                {
                    NodeSerializer ns = m_ClipboardNodes.NodeSerializerList[i];
                    CreateNodeFromNodeSerializerArray(this, ns);
                }

                // A root node is refilled in the view and its new native node is handed to
                // whichever manager owns it as a material.
                if (m_Parent == null)
                {
                    FillTreeView(m_TreeView);
                    if (MaterialManager.NodeIsAMaterial(this))
                    {
                        MaterialManager.ReplaceOctaneApiNode(origNode, m_OctaneApiNode);
                    }
                    else if (ProxyManager.NodeIsAMaterial(this))
                    {
                        ProxyManager.ReplaceOctaneApiNode(m_PinName, this);
                    }
                }
                else
                {
                    // A non-root node is plugged into the parent's pin before pin info is re-read.
                    if (m_Parent.m_OctaneApiNode != IntPtr.Zero)
                    {
                        OctaneWrapper.SetPinNodeByPinName(m_Parent.m_OctaneApiNode, m_PinName, m_OctaneApiNode);
                        StorePinInfo();
                    }

                    TreeNode parentTreeNode = m_Parent.m_TreeNode;
                    TreeNode thisTreeNode = m_TreeNode;

                    m_TreeNode = new TreeNode(m_PinName);
                    m_TreeNode.Tag = this;
                    SetTreeItemText();
                    // The new item goes right after the old one, and the old one is removed only
                    // after the new branch is filled, so the parent's child order is kept.
                    parentTreeNode.Nodes.Insert( thisTreeNode.Index + 1, m_TreeNode);
                    FillTreeViewBranch();
                    thisTreeNode.Remove();
                    m_TreeView.SelectedNode = m_TreeNode;
                }
                RenderManager.UpdateChangeManager(false);
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("PasteFromClipboard", ex);
            }
        }

        /// <summary>
        /// Moves a slider to match its partner text box, mapping the pin's min..max range onto
        /// 0..10000 linearly or, for pins marked log-scale, on a log scale. Out-of-range positions
        /// are clamped to the slider's ends, and the ignore flag stops the move from writing back
        /// into the text box.
        /// </summary>
        void SetSliderValue(TrackBar trackBar)
        {
            try
            {
                var textBox = trackBar.Tag as TextBox;

                // -999999 marks types with no slider value (bool and unlisted types); for these
                // the slider is left alone.
                float value = -999999;
                switch (m_OctaneApiNodeType)
                {
                    case OctaneNodeType.NODETYPE_FLOAT:
                    case OctaneNodeType.NODETYPE_FLOAT2:
                    case OctaneNodeType.NODETYPE_FLOAT3:
                    case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                        string s = textBox.Text.Replace(',', '.');
                        value = float.Parse(s, m_FloatFormat);
                        break;
                    case OctaneNodeType.NODETYPE_INT:
                    case OctaneNodeType.NODETYPE_INT2:
                    case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    case OctaneNodeType.NODETYPE_LISTINT:
                        value = int.Parse(textBox.Text);
                        break;
                    case OctaneNodeType.NODETYPE_BOOL:
                        break;
                }

                // Done if it was incompatable type (shouldn't occur)
                if (value == -999999)
                {
                    return;
                }

                double dx1 = 0;
                double dx2 = m_SliderMaxValue;
                double dMin = 0;
                double dMax = 0;
                double dStep = 0;
                long ret;

                // On a log scale with min 0 and max 100, the scale runs from ln(0.000001) to
                // ln(100) in 10000 steps of 0.00184; a value of 0.01 gives (ln 0.01 + 13.8155) /
                // 0.00184, which is position 5000. A value of exactly 0 maps to position 0.
                if (m_PinInfo.mUseLogByDefault)
                {
                    if (value == 0)
                    {
                        ret = 0;
                    }
                    else
                    {
                        if (m_PinInfo.mMinValue == 0)
                        {
                            dMin = Math.Log(0.000001);
                        }
                        else
                        {
                            dMin = Math.Log(m_PinInfo.mMinValue);
                        }
                        dMax = Math.Log(m_PinInfo.mMaxValue);
                        dStep = (dMax - dMin) / (dx2 - dx1);
                        ret = (long)((Math.Log(value) - dMin) / dStep + dx1);
                    }
                }
                else
                {
                    // On a linear scale with min 0 and max 100, each step is 0.01, so a value of
                    // 25 gives position 2500.
                    dMin = m_PinInfo.mMinValue;
                    dMax = m_PinInfo.mMaxValue;
                    dStep = (dMax - dMin) / (dx2 - dx1);
                    ret = (long)((value - dMin) / dStep);
                }

                // While the flag is set, Trackbar_ValueChanged returns at once, so the move does
                // not rewrite the text being typed.
                m_IgnoreSliderEvent = true;
                if (ret < trackBar.Minimum)
                {
                    trackBar.Value = trackBar.Minimum;
                }
                else if (ret > trackBar.Maximum)
                {
                    trackBar.Value = trackBar.Maximum;
                }
                else
                {
                    trackBar.Value = (int)ret;
                }
                m_IgnoreSliderEvent = false;
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("SetSliderValue", ex);
            }
        }

        /// <summary>
        /// Always five decimals, for example 2.5 becomes "2.50000"; it uses the current culture, so
        /// the text may contain a comma, which the parsers turn back into a point.
        /// </summary>
        string FormatFloatText(double val)
        {
            return val.ToString("0.00000");
        }

        /// <summary>
        /// Turns a slider position back into a value and writes it into the partner text box; that
        /// write fires the text box's TextChanged handler, which stores and pushes the value and
        /// resets the slider through SetSliderValue.
        /// </summary>
        void Trackbar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_IgnoreSliderEvent) return;

                var slider = sender as TrackBar;
                var textBox = slider.Tag as TextBox;
                double sliderValue = slider.Value;

                double dx1 = 0;
                double dx2 = m_SliderMaxValue;
                double dMin = 0;
                double dMax = 0;
                double dStep = 0;

                switch (m_OctaneApiNodeType)
                {
                    case OctaneNodeType.NODETYPE_FLOAT:
                    case OctaneNodeType.NODETYPE_FLOAT2:
                    case OctaneNodeType.NODETYPE_FLOAT3:
                    case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                        // This is the inverse of SetSliderValue: with min 0 and max 100 on a log
                        // scale, position 5000 gives exp(-13.8155 + 5000 * 0.00184), about 0.01.
                        if (m_PinInfo.mUseLogByDefault)
                        {
                            if (m_PinInfo.mMinValue == 0)
                            {
                                dMin = Math.Log(0.000001);
                            }
                            else
                            {
                                dMin = Math.Log(m_PinInfo.mMinValue);
                            }
                            dMax = Math.Log(m_PinInfo.mMaxValue);
                            dStep = (dMax - dMin) / (dx2 - dx1);

                            sliderValue = Math.Exp(dMin + dStep * (sliderValue - dx1));
                        }
                        else
                        {
                            // With min 0 and max 100 on a linear scale, position 2500 gives 25.
                            dMin = m_PinInfo.mMinValue;
                            dMax = m_PinInfo.mMaxValue;
                            dStep = (dMax - dMin) / (dx2 - dx1);

                            sliderValue = dMin + sliderValue * dStep;
                        }
                        // The float goes through FormatFloatText, so the value that is stored is
                        // rounded to five decimals.
                        textBox.Text = FormatFloatText(sliderValue);
                        break;
                    case OctaneNodeType.NODETYPE_INT:
                    case OctaneNodeType.NODETYPE_INT2:
                    case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    case OctaneNodeType.NODETYPE_LISTINT:
                        // Integer pins use the same mapping, but a zero minimum starts the log
                        // scale at -50, so position 0 gives exp(-50), which truncates to 0.
                        if (m_PinInfo.mUseLogByDefault)
                        {
                            if (m_PinInfo.mMinValue == 0)
                            {
                                dMin = -50;
                            }
                            else
                            {
                                dMin = Math.Log(m_PinInfo.mMinValue);
                            }
                            dMax = Math.Log(m_PinInfo.mMaxValue);
                            dStep = (dMax - dMin) / (dx2 - dx1);

                            sliderValue = Math.Exp(dMin + dStep * (sliderValue - dx1));
                        }
                        else
                        {
                            dMin = m_PinInfo.mMinValue;
                            dMax = m_PinInfo.mMaxValue;
                            dStep = (dMax - dMin) / (dx2 - dx1);

                            sliderValue = dMin + sliderValue * dStep;
                        }
                        // Truncation toward zero turns 24.9 into 24.
                        textBox.Text = ((int)sliderValue).ToString();
                        break;
                    case OctaneNodeType.NODETYPE_BOOL:
                        break;
                }
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("Trackbar_ValueChanged", ex);
            }
        }

        /// <summary>
        /// Writes the tree to a Rhino archive as a node count followed by one dictionary; every
        /// value is stored under a key ending in the node's number.
        /// </summary>
        public void SaveNodeTreeToArchivableDictionary(Rhino.FileIO.BinaryArchiveWriter archive)
        {
            AssignNodeReferences();
            // After AssignNodeReferences the counter equals the number of nodes numbered, and the
            // loader reads entries 0 up to count - 1 from the dictionary.
            archive.WriteInt(m_TempNodeReferenceNumber);
            var dict = new Rhino.Collections.ArchivableDictionary();
            
            SaveToArchivableDictionary(dict);
            archive.WriteDictionary(dict);
        }

        /// <summary>
        /// Reads a tree written by SaveNodeTreeToArchivableDictionary, replays entry 0 as the root
        /// and the rest under it, and then, when the root has a native node, rebuilds the whole
        /// tree from the live native graph.
        /// </summary>
        public static Node LoadNodeTreeFromArchivableDictionary(Rhino.FileIO.BinaryArchiveReader archive)
        {
            Node rootNode = null;
            int nodeCount = archive.ReadInt();
            var dict = archive.ReadDictionary();
            // Entries are read by their index, which matches the saved numbers because the
            // numbering runs 0, 1, 2, ... in pre-order.
            for (var i = 0; i < nodeCount; i++)
            {
                if (rootNode == null)
                {
                    rootNode = CreateNodeFromArchivableDictionary(null, dict, i);
                    if (rootNode == null)
                    {
                        Rhino.UI.Dialogs.ShowMessageBox("A fatal error occurred loading an Octane node from the Rhino file", "Error");
                        return null;
                    }

                    // special fixup to get around the fact that the rootnode of the rendertarget is normally called
                    // rendertarget, but we want it called "Default rendertarget"
                    if (rootNode.m_PinName == "rendertarget")
                    {
                        rootNode.m_PinName = "Default rendertarget";
                    }
                        
                }
                else
                {
                    CreateNodeFromArchivableDictionary(rootNode, dict, i);
                }
            }

            if (rootNode == null)
            {
                return null;
            }

            // re-load the octane nodes from the plugin - this will make all the pins live on the object
            IntPtr rootOctaneNode = rootNode.m_OctaneApiNode;
            string name = rootNode.m_PinName;
            ElementIndex ei = rootNode.m_ElementIndex;

            // The replayed tree is thrown away and mirrored again from the native nodes it
            // configured, keeping the root's pin name and element index.
            if (rootOctaneNode != IntPtr.Zero)
            {
                rootNode.DeleteThisAndAllChildNodes();

                rootNode = CreateNodesFromOctaneApiNodes(rootOctaneNode, name, null);
                rootNode.m_PinName = name;
                rootNode.m_ElementIndex = ei;
            }

            return rootNode;
        }

        /// <summary>
        /// Stores this node and, recursively, its children in pre-order under number-suffixed keys.
        /// For node 3, holding a two-component float, the keys are Ref_3, Parent_3, Type_3, Name_3,
        /// F1_3 and F2_3. Unlike the XML writer, it stores unsaveable pins as well.
        /// </summary>
        public void SaveToArchivableDictionary(Rhino.Collections.ArchivableDictionary dict)
        {
            string nodeNumberStr = m_NodeReferenceNumber.ToString();

            dict.Set("Ref_" + nodeNumberStr, m_NodeReferenceNumber);
            // A root has no Parent_ key; the loader does not read one for the first entry.
            if (m_Parent != null)
            {
                dict.Set("Parent_" + nodeNumberStr, m_Parent.m_NodeReferenceNumber);
            }
            // The type is stored as its enum value, unlike the XML, which stores it by name.
            dict.Set("Type_" + nodeNumberStr, (int)m_OctaneApiNodeType);
            dict.Set("Name_" + nodeNumberStr, m_PinName);

            switch (m_OctaneApiNodeType)
            {
                case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                    dict.Set("F1_" + nodeNumberStr, m_NodeValueFloat4.x);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT:
                    // How many F keys are written follows the pin's component count; the loader
                    // reads them back using the count of the newly built node.
                    if (m_PinInfo.mComponentCount == 1)
                    {
                        dict.Set("F1_" + nodeNumberStr, m_NodeValueFloat4.x);
                    }
                    else if (m_PinInfo.mComponentCount == 2)
                    {
                        dict.Set("F1_" + nodeNumberStr, m_NodeValueFloat4.x);
                        dict.Set("F2_" + nodeNumberStr, m_NodeValueFloat4.y);
                    }
                    else
                    {
                        dict.Set("F1_" + nodeNumberStr, m_NodeValueFloat4.x);
                        dict.Set("F2_" + nodeNumberStr, m_NodeValueFloat4.y);
                        dict.Set("F3_" + nodeNumberStr, m_NodeValueFloat4.z);
                    }
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                    dict.Set("F1_" + nodeNumberStr, m_NodeValueFloat4.x);
                    dict.Set("F2_" + nodeNumberStr, m_NodeValueFloat4.y);
                    dict.Set("F3_" + nodeNumberStr, m_NodeValueFloat4.z);
                    break;
                case OctaneNodeType.NODETYPE_BOOL:
                case OctaneNodeType.NODETYPE_LISTINT:
                    dict.Set("I1_" + nodeNumberStr, m_NodeValueInt3.x);
                    break;
                case OctaneNodeType.NODETYPE_INT:
                    if (m_PinInfo.mComponentCount == 1)
                    {
                        dict.Set("I1_" + nodeNumberStr, m_NodeValueInt3.x);
                    }
                    else
                    {
                        dict.Set("I1_" + nodeNumberStr, m_NodeValueInt3.x);
                        dict.Set("I2_" + nodeNumberStr, m_NodeValueInt3.y);

                    }
                    break;
                case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                    dict.Set("I1_" + nodeNumberStr, m_NodeValueInt3.x);
                    dict.Set("I2_" + nodeNumberStr, m_NodeValueInt3.y);
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                    // A packaged texture keeps its package after the "pkg:" marker, as in the XML.
                    dict.Set("S_" + nodeNumberStr, m_Package != "" ? m_NodeValueString + PKG_STRING + m_Package : m_NodeValueString);
                    break;
                case OctaneNodeType.NODETYPE_FLOAT2:
                    break;
                case OctaneNodeType.NODETYPE_FLOAT3:
                    break;
                case OctaneNodeType.NODETYPE_INT2:
                    break;
                case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                    break;
            }

            Node child = m_FirstChild;
            while (child != null)
            {
                child.SaveToArchivableDictionary(dict);
                child = child.m_NextSibling;
            }
        }

        /// <summary>
        /// Builds one node from the archive entries numbered nodeNumber, following the same steps
        /// and skip rules as CreateNodeFromNodeSerializerArray, but reading typed dictionary keys.
        /// </summary>
        public static Node CreateNodeFromArchivableDictionary(Node rootNode, Rhino.Collections.ArchivableDictionary dict, int nodeNumber)
        {
            try
            {
                string nodeNumberStr = nodeNumber.ToString();
                
                var nodeReferenceNumber = dict.GetInteger("Ref_" + nodeNumberStr);
                var parentNodeReferenceNumber = -1;
                // The parent number is read only once a root exists, so the root entry needs no
                // Parent_ key.
                if (rootNode != null)
                {
                    parentNodeReferenceNumber = dict.GetInteger("Parent_" + nodeNumberStr);
                }
                var nodeType = dict.GetInteger("Type_" + nodeNumberStr);
                var nodeName = dict.GetString("Name_" + nodeNumberStr);

                Node parent = null;
                if (rootNode != null)
                {
                    parent = rootNode.FindNodeByNodeReferenceNumber(parentNodeReferenceNumber);
                }

                if (!IsSaveablePin(nodeName, parent))
                {
                    return null;
                }

                if (nodeType != -1)
                {
                    // As in the XML loader, entries for pins the parent lacks are dropped, with
                    // ISO and f-stop kept to rescale exposure.
                    if (parent != null && !OctaneWrapper.NodeHasPin(parent.m_OctaneApiNode, nodeName))
                    {
                        if (parent != null && parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_CAMERAIMAGER)
                        {
                            if (nodeName == "ISO")
                            {
                                m_LastIso = dict.GetFloat("F1_" + nodeNumberStr);
                                 
                                if (OctaneWrapper.GetOctaneVersion() >= 2150000)
                                {
                                    // a LOT of code to adjust exposure just to make a backwards compatible change!
                                    Node exposureNode = parent.GetChildNode("exposure");
                                    exposureNode.m_NodeValueFloat4.x = (exposureNode.m_NodeValueFloat4.x / (m_LastFstop * m_LastFstop)) * m_LastIso * 0.1f * 118.0f / 255.0f;
                                    exposureNode.SetOctaneApiNodeValue();
                                }
                            }
                            else if (nodeName == "fstop")
                            {
                                m_LastFstop = dict.GetFloat("F1_" + nodeNumberStr);
                            }
                        }

                        return null;
                    }

                    var node = new Node((OctaneNodeType)nodeType, nodeName, parent);
                    if (node == null)
                    {
                        return null;
                    }

                    // first 2 informations we need - the node reference number (so we can build the tree properly) and the actual node object
                    node.CreateOctaneApiNode();
                    node.m_NodeReferenceNumber = nodeReferenceNumber;
                    node.m_Parent = parent;
                    // The element index is derived from the pin name; for the root it is kept
                    // through the rebuild in LoadNodeTreeFromArchivableDictionary.
                    node.m_ElementIndex = new ElementIndex(node.m_PinName);

                    if (node.m_Parent != null)
                    {
                        OctaneWrapper.SetPinNodeByPinName(node.m_Parent.m_OctaneApiNode, node.m_PinName,
                              node.m_OctaneApiNode);
                    }

                    switch (node.m_OctaneApiNodeType)
                    {
                        case OctaneNodeType.NODETYPE_FLOATTEXTURE:
                            node.m_NodeValueFloat4.x = dict.GetFloat("F1_" + nodeNumberStr);
                            break;
                        case OctaneNodeType.NODETYPE_FLOAT:
                            // Component count comes from pin info stored when the native node was
                            // created, so it matches what SaveToArchivableDictionary used only if
                            // the pin is unchanged.
                            if (node.m_PinInfo.mComponentCount == 1)
                            {
                                node.m_NodeValueFloat4.x = dict.GetFloat("F1_" + nodeNumberStr);
                            }
                            else if (node.m_PinInfo.mComponentCount == 2)
                            {
                                node.m_NodeValueFloat4.x = dict.GetFloat("F1_" + nodeNumberStr);
                                node.m_NodeValueFloat4.y = dict.GetFloat("F2_" + nodeNumberStr);
                            }
                            else
                            {
                                node.m_NodeValueFloat4.x = dict.GetFloat("F1_" + nodeNumberStr);
                                node.m_NodeValueFloat4.y = dict.GetFloat("F2_" + nodeNumberStr);
                                node.m_NodeValueFloat4.z = dict.GetFloat("F3_" + nodeNumberStr);
                            }
                            break;
                        case OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM:
                            node.m_NodeValueFloat4.x = dict.GetFloat("F1_" + nodeNumberStr);
                            node.m_NodeValueFloat4.y = dict.GetFloat("F2_" + nodeNumberStr);
                            node.m_NodeValueFloat4.z = dict.GetFloat("F3_" + nodeNumberStr);
                            break;
                        case OctaneNodeType.NODETYPE_BOOL:
                        case OctaneNodeType.NODETYPE_LISTINT:
                            node.m_NodeValueInt3.x = dict.GetInteger("I1_" + nodeNumberStr);
                            break;
                        case OctaneNodeType.NODETYPE_INT:
                            if (node.m_PinInfo.mComponentCount == 1)
                            {
                                node.m_NodeValueInt3.x = dict.GetInteger("I1_" + nodeNumberStr);
                            }
                            else
                            {
                                node.m_NodeValueInt3.x = dict.GetInteger("I1_" + nodeNumberStr);
                                node.m_NodeValueInt3.y = dict.GetInteger("I2_" + nodeNumberStr);
                            }
                            break;
                        case OctaneNodeType.NODETYPE_INT2RESOLUTION:
                            node.m_NodeValueInt3.x = dict.GetInteger("I1_" + nodeNumberStr);
                            node.m_NodeValueInt3.y = dict.GetInteger("I2_" + nodeNumberStr);
                            break;
                        case OctaneNodeType.NODETYPE_TEXTURE_IMAGE:
                        case OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE:
                        case OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE:
                            // Texture paths are taken as stored, with no missing-file search;
                            // a packaged texture is split at "pkg:" as in the XML loader.
                            node.m_NodeValueString = dict.GetString("S_" + nodeNumberStr);
                            if (node.m_NodeValueString.Contains(PKG_STRING))
                            {
                                node.m_Package = node.m_NodeValueString.Substring(node.m_NodeValueString.IndexOf(PKG_STRING) + 4);
                                node.m_NodeValueString = node.m_NodeValueString.Substring(0, node.m_NodeValueString.IndexOf(PKG_STRING));
                            }
                            break;
                        case OctaneNodeType.NODETYPE_FLOAT2:
                            break;
                        case OctaneNodeType.NODETYPE_FLOAT3:
                            break;
                        case OctaneNodeType.NODETYPE_INT2:
                            break;
                        case OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM:
                            break;
                    }


                    // it is a bit of a hack to work around a bug that is to be resolved in 1.5 RC1 of the SDK.
                    bool dontSetValue = false;
                    if (node.m_Parent != null)
                    {
                        // work around bug, version 3 > verion 2 sdk, where an exception is thrown if you try to set the scale pin 
                        // of a camera node
                        if (node.m_Parent.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_THINLENSCAMERA)
                        {
                            if (node.m_PinName == "scale")
                            {
                                dontSetValue = true;
                            }
                        }
                    }

                    if (!dontSetValue)
                    {
                        node.SetOctaneApiNodeValue();
                    }

                    return node;
                }

                return null;
            }
            catch (Exception ex)
            {
                UiManager.DisplayException("CreateNodeFromAttributeSet", ex);
                return null;
            }
        }

        /// <summary>
        /// Asks the native side to reload textures on every node of the subtree that has a native
        /// handle.
        /// </summary>
        public void ReloadAllTexturemaps()
        {
            if (m_OctaneApiNode != IntPtr.Zero)
            {
                OctaneWrapper.ReloadTexturemap(m_OctaneApiNode);
            }
            Node node = m_FirstChild;
            while (node != null)
            {
                node.ReloadAllTexturemaps();
                node = node.m_NextSibling;
            }
        }

        /// <summary>
        /// Captures width / height from the current values; 1920 x 1080 gives about 1.778.
        /// </summary>
        void StoreCurrentAspectRatio()
        {
            m_ResolutionLockAspectRatio = ((double)m_NodeValueInt3.x) / ((double)m_NodeValueInt3.y);
        }

        /// <summary>
        /// For an image texture whose file is missing, it searches the configured folder tree for
        /// the same file name, asks for another folder until a match is found or the user cancels,
        /// and re-links to the first match. Packaged textures, empty names and configurations with
        /// warnings turned off are left alone.
        /// </summary>
        void CheckTexturemapExists()
        {
            if (m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE ||
                m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE ||
                m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_IMAGE)
            {
                if (m_NodeValueString=="")
                {
                    return;
                }

                // ignore textures in packages
                if (m_Package != "")
                {
                    return;
                }
                
                string filePath = m_NodeValueString;

                // The search runs only when the file is absent and the configuration asks for
                // missing-texture warnings.
                if (m_NodeValueString != "" && !File.Exists(filePath) && UiManager.Configuration.WarnIfTexturemapsNotFound)
                {
                    string filename = Path.GetFileName(filePath); 
                    string searchPath = UiManager.Configuration.MissingTexturemapsSearchFolder;
                    string foundFilePath="";

                    string[] foundFiles = new string[0];

                    // After a cancel, this initial search and the prompt below are both skipped.
                    if(!m_SearchMissingTexturemapCancelled)
                    {
                        // Ignore it if cancelled this search
                        try
                        {
                            foundFiles = Directory.GetFiles(searchPath, filename, SearchOption.AllDirectories);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            Rhino.UI.Dialogs.ShowMessageBox(
                                "You do not have read access to a folder within the missing texturemaps search path.  Unable to complete search.", "Error searching for missing texturemap " + filename);
                        }
                        catch (Exception ex)
                        {
                            UiManager.DisplayException("GetFiles", ex);
                        }
                    }

                    // Ask user to search for it if not already found
                    while (foundFiles.Length == 0 &&
                           !m_SearchMissingTexturemapCancelled)
                    {
                        // Each OK saves the chosen folder to the configuration and searches it;
                        // each cancel sets the shared flag and ends the loop.
                        FolderBrowserDialog dlg = new FolderBrowserDialog();
                        dlg.Description = filename + " not found.  Select a seach folder or cancel searching";
                        dlg.SelectedPath = UiManager.Configuration.MissingTexturemapsSearchFolder;

                        DialogResult res = dlg.ShowDialog(Rhino.RhinoApp.MainWindow());
                        if (res == DialogResult.OK)
                        {
                            UiManager.Configuration.MissingTexturemapsSearchFolder = dlg.SelectedPath;
                            UiManager.GetConfiguration().SaveSettings();
                            searchPath = UiManager.Configuration.MissingTexturemapsSearchFolder;
                            try
                            {
                                foundFiles = Directory.GetFiles(searchPath, filename, SearchOption.AllDirectories);
                            }
                            catch (UnauthorizedAccessException)
                            {
                                Rhino.UI.Dialogs.ShowMessageBox(
                                    "You do not have read access to a folder within the missing texturemaps search path.  Unable to complete search.", "Error searching for missing texturemap " + filename);
                            }
                            catch (Exception ex)
                            {
                                UiManager.DisplayException("GetFiles", ex);
                            }
                        }
                        else
                        {
                            // The flag is static, so the cancel also stops searches for every
                            // later texture while it stays set.
                            m_SearchMissingTexturemapCancelled = true;
                            // Look no more in this render
                        }
                    }

                    // With several matches, the first one returned by Directory.GetFiles is used.
                    if (foundFiles.Length > 0)
                    {
                        foundFilePath = foundFiles[0];
                        Rhino.UI.Dialogs.ShowMessageBox("Re-linked " + filename + " to " + foundFilePath, "Success");
                    }

                    if (foundFilePath != "")
                    {
                        m_NodeValueString = foundFilePath;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search for the first image texture that has a file name. A child on a
        /// texture-map pin other than textureType is skipped, so another slot's map is not
        /// returned, and the search goes on with its later siblings.
        /// </summary>
        public static Node FindMap(Node node, string textureType)
        {
            // An image texture with a non-empty file name is returned at once, before its children
            // are looked at.
            if (node.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_IMAGE ||
                 node.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE ||
                 node.m_OctaneApiNodeType == OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE)
            {
                if (node.m_NodeValueString != "")
                {
                    return node;
                }
            }

            Node child = node.m_FirstChild;
            while (child != null)
            {
                // For textureType "bump", a child on the "diffuse" pin is skipped, while a child
                // on a pin not in texturemapPins, such as "roughness", is searched.
                if (texturemapPins.Contains(child.m_PinName))
                {
                    if (child.m_PinName != textureType)
                    {
                        child = child.m_NextSibling;
                        continue;
                    }
                }
                Node ret = FindMap(child, textureType);
                if (ret != null)
                {
                    return ret;
                }
                child = child.m_NextSibling;
            }

            return null;
        }
    }   
}
