// Stand-in for the render engine's node-type catalogue: the type table, tree icons, camera responses and each
// type's pins (kind, default node and value, range), as the plug-in reads them through OctaneWrapper.
using System.Collections.Generic;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public static partial class OctaneWrapper
    {
        public static class NodesEnum
        {
            public const int NT_SCATTER = (int)OctaneNodeType.NODETYPE_GEOMETRY_SCATTER;
        }

        // Row = type id. Column 0 is the name saved in files, column 1 the category (what a pin of that kind accepts),
        // column 2 the display name. The row whose name is "end" closes the table.
        public static string[,] ApiNodeTypesStr =
        {
            { "unknown", "", "Unknown" },
            { "mesh", "Geometry", "Mesh" },
            { "objectlayermap", "Geometry", "Object layer map" },
            { "meshlist", "Geometry", "Mesh list" },
            { "placement", "Geometry", "Placement" },
            { "scatter", "Geometry", "Scatter" },
            { "float", "Float", "Float value" },
            { "float2", "Float", "Float2 value" },
            { "float3", "Float", "Float3 value" },
            { "int", "Int", "Int value" },
            { "int2", "Int", "Int2 value" },
            { "bool", "Bool", "Bool value" },
            { "resolution", "Int", "Resolution" },
            { "daylightsystem", "Daylight", "Daylight system" },
            { "transform", "Transform", "Transform value" },
            { "freefloat", "FreeFloat", "Free float" },
            { "glossy", "Material", "Glossy material" },
            { "diffuse", "Material", "Diffuse material" },
            { "specular", "Material", "Specular material" },
            { "mix", "Material", "Mix material" },
            { "portal", "Material", "Portal material" },
            { "floattexture", "Texture", "Float texture" },
            { "gaussianspectrum", "Texture", "Gaussian spectrum" },
            { "checks", "Texture", "Checks texture" },
            { "marble", "Texture", "Marble texture" },
            { "noise", "Texture", "Noise texture" },
            { "turbulence", "Texture", "Turbulence texture" },
            { "mixtexture", "Texture", "Mix texture" },
            { "multiply", "Texture", "Multiply texture" },
            { "invert", "Texture", "Invert texture" },
            { "falloff", "Texture", "Falloff texture" },
            { "clamp", "Texture", "Clamp texture" },
            { "gradient", "Texture", "Gradient texture" },
            { "rgbspectrum", "Texture", "RGB spectrum" },
            { "image", "Texture", "Image texture" },
            { "alphaimage", "Texture", "Alpha image texture" },
            { "floatimage", "Texture", "Float image texture" },
            { "absorption", "Medium", "Absorption medium" },
            { "scattering", "Medium", "Scattering medium" },
            { "displacement", "Displacement", "Displacement" },
            { "thinlens", "Camera", "Thin lens camera" },
            { "panoramic", "Camera", "Panoramic camera" },
            { "daylight", "Environment", "Daylight environment" },
            { "textureenvironment", "Environment", "Texture environment" },
            { "imager", "Imager", "Camera imager" },
            { "response", "Response", "Camera response" },
            { "postprocessing", "PostProcessing", "Post processing" },
            { "directlighting", "Kernel", "Direct lighting kernel" },
            { "pathtracing", "Kernel", "Path tracing kernel" },
            { "pmc", "Kernel", "PMC kernel" },
            { "infochannel", "Kernel", "Info channel kernel" },
            { "renderpasses", "RenderPasses", "Render passes" },
            { "xyztouvw", "Projection", "XYZ to UVW projection" },
            { "meshuv", "Projection", "Mesh UV projection" },
            { "blackbody", "Emission", "Blackbody emission" },
            { "textureemission", "Emission", "Texture emission" },
            { "rendertarget", "RenderTarget", "Render target" },
            { "listint", "Int", "Enumeration" },
            { "end", "", "" }
        };

        const int T_MESH = 1, T_MESHLIST = 3, T_PLACEMENT = 4, T_SCATTER = 5, T_FLOAT = 6, T_INT = 9, T_BOOL = 11, T_RES = 12,
            T_DAYLIGHTSYS = 13, T_TRANSFORM = 14, T_GLOSSY = 16, T_DIFFUSE = 17, T_SPECULAR = 18, T_MIX = 19, T_PORTAL = 20,
            T_FLOATTEX = 21, T_RGB = 33, T_IMAGE = 34, T_ALPHAIMAGE = 35, T_FLOATIMAGE = 36, T_SCATTERING = 38, T_THINLENS = 40,
            T_PANORAMIC = 41, T_DAYLIGHT = 42, T_TEXENV = 43, T_IMAGER = 44, T_RESPONSE = 45, T_POSTPROC = 46, T_DIRECT = 47,
            T_PATH = 48, T_PMC = 49, T_INFO = 50, T_PASSES = 51, T_MESHUV = 53, T_BLACKBODY = 54, T_TEXEMISSION = 55,
            T_RENDERTARGET = 56, T_LISTINT = 57;

        /// <summary>Index into the plug-in's 31-image tree icon list.</summary>
        public static Dictionary<OctaneNodeType, int> m_NodeIcon = new Dictionary<OctaneNodeType, int>()
        {
            { OctaneNodeType.NODETYPE_RENDER_TARGET, 0 }, { OctaneNodeType.NODETYPE_THINLENSCAMERA, 1 },
            { OctaneNodeType.NODETYPE_PANORAMIC_CAMERA, 1 }, { OctaneNodeType.NODETYPE_POSTPROCESSING, 2 },
            { (OctaneNodeType)37, 3 }, { (OctaneNodeType)T_BLACKBODY, 4 }, { (OctaneNodeType)T_TEXEMISSION, 5 },
            { OctaneNodeType.NODETYPE_DAYLIGHTENVIRONMENT, 6 }, { OctaneNodeType.NODETYPE_TEXTUREENVIRONMENT, 6 },
            { OctaneNodeType.NODETYPE_CAMERAIMAGER, 7 }, { OctaneNodeType.NODETYPE_MATERIAL_DIFFUSE, 8 },
            { OctaneNodeType.NODETYPE_MATERIAL_GLOSSY, 9 }, { OctaneNodeType.NODETYPE_MATERIAL_MIX, 10 },
            { OctaneNodeType.NODETYPE_INT, 11 }, { OctaneNodeType.NODETYPE_INT2, 11 }, { OctaneNodeType.NODETYPE_INT2RESOLUTION, 11 },
            { OctaneNodeType.NODETYPE_LISTINT, 11 }, { OctaneNodeType.NODETYPE_BOOL, 12 }, { OctaneNodeType.NODETYPE_FLOAT, 13 },
            { OctaneNodeType.NODETYPE_FLOAT2, 13 }, { OctaneNodeType.NODETYPE_FLOAT3, 13 }, { (OctaneNodeType)T_SCATTERING, 14 },
            { OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM, 15 }, { OctaneNodeType.NODETYPE_TEXTURE_GAUSSIANSPECTRUM, 15 },
            { OctaneNodeType.NODETYPE_TEXTURE_ALPHAIMAGE, 16 }, { OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE, 16 },
            { OctaneNodeType.NODETYPE_TEXTURE_IMAGE, 17 }, { (OctaneNodeType)23, 18 }, { (OctaneNodeType)24, 18 },
            { (OctaneNodeType)25, 21 }, { (OctaneNodeType)26, 21 }, { OctaneNodeType.NODETYPE_INFOCHANNELKERNEL, 19 },
            { OctaneNodeType.NODETYPE_DIRECTLIGHTINGKERNEL, 20 }, { OctaneNodeType.NODETYPE_PATHTRACINGKERNEL, 20 },
            { OctaneNodeType.NODETYPE_PMCKERNEL, 20 }, { OctaneNodeType.NODETYPE_MATERIAL_SPECULAR, 22 },
            { OctaneNodeType.NODETYPE_MATERIAL_PORTAL, 23 }, { OctaneNodeType.NT_TRANSFORM_VALUE, 24 }, { (OctaneNodeType)32, 26 },
            { OctaneNodeType.NODETYPE_FLOATTEXTURE, 27 }, { (OctaneNodeType)27, 28 }, { (OctaneNodeType)28, 28 },
            { (OctaneNodeType)52, 29 }, { (OctaneNodeType)T_MESHUV, 29 }, { OctaneNodeType.NT_RENDER_PASSES, 30 }
        };

        /// <summary>Camera response curves (imager "response" value → name); the renderer raises the tone-mapped value
        /// to the power given in ResponseExponents.</summary>
        public static Dictionary<int, string> ResponseCodes = new Dictionary<int, string>()
        {
            { 0, "Linear" }, { 1, "Soft film" }, { 2, "Contrast film" }, { 3, "High contrast film" }
        };
        static readonly float[] ResponseExponents = { 1f, 0.85f, 1.15f, 1.35f };

        static readonly string[] RenderPassNames =
        {
            "Environment", "Emitters", "Diffuse direct", "Diffuse indirect", "Reflection direct", "Reflection indirect",
            "Refraction", "Transmission", "Subsurface scattering", "Post processing", "Geometric normals", "Shading normals",
            "Position", "Z-depth", "Material id", "Texture coordinates", "Tangents", "Wireframe", "Vertex normals", "Object id",
            "Ambient occlusion", "Motion vector"
        };

        class PinDef
        {
            public string Name, Full = "";
            public PinType Kind;
            public int Type, Comps = 1;
            public Float4 F;
            public Int3 I;
            public float Min, Max;
            public bool Log;
        }

        static PinDef Nd(string n, PinType kind, int type) { return new PinDef { Name = n, Kind = kind, Type = type }; }
        static PinDef Fl(string n, float min, float max, float v, bool log = false)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_FLOAT, Type = T_FLOAT, F = new Float4(v, 0, 0, 0), Min = min, Max = max, Log = log }; }
        static PinDef Fl3(string n, float min, float max, float x, float y, float z)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_FLOAT, Type = T_FLOAT, F = new Float4(x, y, z, 0), Min = min, Max = max, Comps = 3 }; }
        static PinDef Tx(string n, float v, float min = 0, float max = 1)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_TEXTURE, Type = T_FLOATTEX, F = new Float4(v, 0, 0, 0), Min = min, Max = max }; }
        static PinDef Rgb(string n, float r, float g, float b)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_TEXTURE, Type = T_RGB, F = new Float4(r, g, b, 0), Max = 1, Comps = 3 }; }
        static PinDef Bo(string n, int v, string full = "")
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_BOOL, Type = T_BOOL, I = new Int3(v, 0, 0), Max = 1, Full = full }; }
        static PinDef In(string n, int min, int max, int v)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_INT, Type = T_INT, I = new Int3(v, 0, 0), Min = min, Max = max }; }
        static PinDef Li(string n, int min, int max, int v)
        { return new PinDef { Name = n, Kind = PinType.PINTYPE_INT, Type = T_LISTINT, I = new Int3(v, 0, 0), Min = min, Max = max }; }

        static PinDef[] Pins(params PinDef[] p) { return p; }

        static PinDef[] MappedTexturePins()
        {
            return Pins(Tx("power", 1, 0, 100), Fl("gamma", 0.1f, 8, 2.2f), Bo("invert", 0), Li("borderMode", 0, 4, 0),
                Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM), Nd("projection", PinType.PINTYPE_PROJECTION, T_MESHUV));
        }

        static PinDef[] KernelPins(params PinDef[] extra)
        {
            var list = new List<PinDef> { In("maxsamples", 1, 64000, 500), Fl("rayepsilon", 0.000001f, 0.1f, 0.0001f, true),
                Fl("filtersize", 1, 8, 1.2f) };
            list.AddRange(extra);
            return list.ToArray();
        }

        static PinDef[] RenderPassPins()
        {
            var list = new List<PinDef>();
            foreach (string pass in RenderPassNames)
            {
                list.Add(Bo("pass" + pass.Replace(" ", "").Replace("-", ""), 0, pass));
            }
            return list.ToArray();
        }

        static PinDef[] CameraPins(params PinDef[] extra)
        {
            var list = new List<PinDef> { Fl3("pos", -1e7f, 1e7f, 0, 0.5f, 5), Fl3("target", -1e7f, 1e7f, 0, 0, 0),
                Fl3("up", -1, 1, 0, 1, 0), Fl("nearClipDepth", 0, 1e6f, 0), Li("stereoMode", 0, 2, 0), Li("stereoOutput", 1, 4, 1) };
            list.AddRange(extra);
            return list.ToArray();
        }

        static readonly PinType Mat = PinType.PINTYPE_MATERIAL, TexPin = PinType.PINTYPE_TEXTURE;

        // The pins of every type with a fixed pin list (meshes, mesh lists, scatter and placement nodes have their own).
        static readonly Dictionary<int, PinDef[]> PinTable = new Dictionary<int, PinDef[]>()
        {
            { T_RENDERTARGET, Pins(Nd("camera", PinType.PINTYPE_CAMERA, T_THINLENS), Nd("environment", PinType.PINTYPE_ENVIRONMENT, T_DAYLIGHT),
                Nd("imager", PinType.PINTYPE_IMAGER, T_IMAGER), Nd("kernel", PinType.PINTYPE_KERNEL, T_DIRECT),
                new PinDef { Name = "resolution", Kind = PinType.PINTYPE_INT, Type = T_RES, I = new Int3(1024, 576, 0), Min = 4, Max = 16384, Comps = 2 },
                Nd("postproc", PinType.PINTYPE_POSTPROCESSING, T_POSTPROC), Nd("renderPasses", PinType.PINTYPE_RENDERPASSES, T_PASSES),
                Nd("mesh", PinType.PINTYPE_GEOMETRY, 0)) },
            { T_THINLENS, CameraPins(Bo("orthographic", 0), Fl("fov", 1, 180, 50), Fl("scale", 0.001f, 1e6f, 1, true),
                Fl("aperture", 0, 100, 0, true), Fl("focalDepth", 0.0001f, 1e7f, 5, true), Bo("autofocus", 1), Bo("perspectiveCorrection", 0)) },
            { T_PANORAMIC, CameraPins(Li("cameramode", 0, 1, 0), Fl("fovx", 1, 360, 360), Fl("fovy", 1, 180, 180)) },
            { T_DAYLIGHT, Pins(Nd("sundir", PinType.PINTYPE_DAYLIGHT, T_DAYLIGHTSYS), Fl("power", 0, 1000, 1, true), Fl("turbidity", 2, 15, 2.2f),
                Fl("northoffset", -1, 1, 0), Li("model", 0, 1, 0)) },
            { T_DAYLIGHTSYS, Pins(Fl("longitude", -180, 180, 4.9f), Fl("latitude", -90, 90, 52.4f), Fl("hour", 0, 24, 14)) },
            { T_TEXENV, Pins(Rgb("texture", 1, 1, 1), Fl("power", 0, 1000, 1, true)) },
            { T_IMAGER, Pins(Fl("exposure", 0.001f, 4096, 1, true), Fl("gamma", 0.1f, 32, 1), Fl3("white_balance", 0, 1, 1, 1, 1),
                Li("response", 0, 3, 0), Fl("saturation", 0, 4, 1), Fl("hotpixel_removal", 0, 1, 1)) },
            { T_POSTPROC, Pins(Fl("bloom", 0, 10000, 0, true), Fl("glare", 0, 10000, 0, true), Fl("cutoff", 0, 1000, 0)) },
            { T_DIRECT, KernelPins(Li("GI_mode", 0, 4, 3), In("specdepth", 1, 1024, 5), In("glossydepth", 1, 1024, 2)) },
            { T_PATH, KernelPins(In("maxdepth", 1, 2048, 16), Fl("caustic_blur", 0, 1, 0)) },
            { T_PMC, KernelPins(In("maxdepth", 1, 2048, 16)) },
            { T_INFO, KernelPins(Li("type", 0, 11, 0)) },
            { T_PASSES, RenderPassPins() },
            { T_GLOSSY, Pins(Rgb("diffuse", 0.7f, 0.7f, 0.7f), Tx("specular", 1), Tx("roughness", 0.063f), Tx("filmwidth", 0),
                Fl("filmindex", 1, 8, 1.45f), Nd("bump", TexPin, 0), Nd("normal", TexPin, 0), Tx("opacity", 1), Bo("smooth", 1),
                Fl("index", 1, 8, 1.3f), Nd("displacement", PinType.PINTYPE_DISPLACEMENT, 0)) },
            { T_DIFFUSE, Pins(Rgb("diffuse", 0.7f, 0.7f, 0.7f), Nd("transmission", TexPin, 0), Nd("bump", TexPin, 0), Nd("normal", TexPin, 0),
                Tx("opacity", 1), Bo("smooth", 1), Nd("emission", PinType.PINTYPE_EMISSION, 0), Nd("medium", PinType.PINTYPE_MEDIUM, 0),
                Nd("displacement", PinType.PINTYPE_DISPLACEMENT, 0), Tx("roughness", 0)) },
            { T_SPECULAR, Pins(Rgb("reflection", 0.1f, 0.1f, 0.1f), Rgb("transmission", 1, 1, 1), Fl("index", 1, 8, 1.5f),
                Tx("filmwidth", 0), Fl("filmindex", 1, 8, 1.45f), Nd("bump", TexPin, 0), Nd("normal", TexPin, 0), Tx("opacity", 1),
                Bo("smooth", 1), Tx("roughness", 0), Bo("fake_shadows", 0), Nd("medium", PinType.PINTYPE_MEDIUM, 0),
                Nd("displacement", PinType.PINTYPE_DISPLACEMENT, 0)) },
            { T_MIX, Pins(Tx("amount", 0.5f), Nd("material1", Mat, T_DIFFUSE), Nd("material2", Mat, T_GLOSSY),
                Nd("displacement", PinType.PINTYPE_DISPLACEMENT, 0)) },
            { T_PORTAL, Pins(Bo("enabled", 1)) },
            { T_PLACEMENT, Pins(Nd("transform", PinType.PINTYPE_TRANSFORM, 0), Nd("geometry", PinType.PINTYPE_GEOMETRY, 0)) },
            { T_SCATTER, Pins(Nd("geometry", PinType.PINTYPE_GEOMETRY, 0)) },
            { 22, Pins(Fl("wavelength", 0, 1, 0.5f), Fl("width", 0, 1, 0.5f), Fl("power", 0, 1, 1)) },
            { 23, Pins(Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM), Nd("projection", PinType.PINTYPE_PROJECTION, T_MESHUV)) },
            { 24, Pins(Fl("power", 0, 1, 1), Fl("offset", -1, 1, 0), In("octaves", 1, 16, 8), Fl("omega", 0, 1, 0.5f),
                Fl("variance", 0, 1, 0.5f), Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM)) },
            { 25, Pins(Li("noiseType", 0, 3, 0), In("octaves", 1, 16, 8), Fl("omega", 0, 1, 0.5f), Fl("gamma", 0.1f, 8, 1),
                Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM)) },
            { 26, Pins(Fl("power", 0, 1, 1), Fl("offset", -1, 1, 0), In("octaves", 1, 16, 8), Fl("omega", 0, 1, 0.5f),
                Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM)) },
            { 27, Pins(Tx("amount", 0.5f), Tx("texture1", 0), Tx("texture2", 1)) },
            { 28, Pins(Tx("texture1", 1), Tx("texture2", 1)) },
            { 29, Pins(Tx("texture", 0)) },
            { 30, Pins(Fl("normal", 0, 1, 0), Fl("grazing", 0, 1, 1), Fl("index", 1, 8, 1)) },
            { 31, Pins(Tx("input", 0.5f), Fl("min", 0, 1, 0), Fl("max", 0, 1, 1)) },
            { 32, Pins(Tx("input", 0.5f), Rgb("start", 0, 0, 0), Rgb("end", 1, 1, 1)) },
            { T_IMAGE, MappedTexturePins() },
            { T_ALPHAIMAGE, MappedTexturePins() },
            { T_FLOATIMAGE, MappedTexturePins() },
            { 37, Pins(Tx("absorption", 0), Fl("scale", 0, 1000, 100, true)) },
            { T_SCATTERING, Pins(Tx("absorption", 0), Tx("scattering", 0), Fl("scale", 0, 1000, 100, true),
                Nd("emission", PinType.PINTYPE_EMISSION, 0)) },
            { 39, Pins(Nd("texture", TexPin, 0), Fl("amount", 0, 1000, 0.01f, true), Li("levelOfDetail", 8, 13, 10)) },
            { T_TRANSFORM, Pins(Fl3("rotation", -360, 360, 0, 0, 0), Fl3("scale", 0.0001f, 10000, 1, 1, 1),
                Fl3("translation", -1e7f, 1e7f, 0, 0, 0), Li("rotationOrder", 0, 5, 0)) },
            { 52, Pins(Nd("transform", PinType.PINTYPE_TRANSFORM, T_TRANSFORM), Li("positionType", 1, 4, 1)) },
            { T_BLACKBODY, Pins(Fl("temperature", 500, 12000, 6500), Fl("power", 0, 10000, 1, true), Tx("efficiency or texture", 0.025f)) },
            { T_TEXEMISSION, Pins(Fl("power", 0, 10000, 1, true), Tx("efficiency or texture", 0.025f)) },
        };
    }
}
