// Stand-in for the render engine's value types and type enums (the wrapper DLL's interop types), as the plug-in uses them.
using System;
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public struct Float4
    {
        public float x, y, z, w;
        public Float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Float3
    {
        public float x, y, z;
    }

    public struct Int3
    {
        public int x, y, z;
        public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ApiVector
    {
        public float x, y, z;
        public ApiVector(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    /// <summary>What a pin accepts: its kind (the ApiNodeTypesStr category it takes), component count, range and label.</summary>
    public struct PinInfo
    {
        public PinType mType;
        public int mComponentCount;
        public float mMinValue, mMaxValue;
        public bool mUseLogByDefault;
        public string mFullPinName;
    }

    /// <summary>One kind per node category of ApiNodeTypesStr (column 1).</summary>
    public enum PinType
    {
        PINTYPE_UNKNOWN, PINTYPE_BOOL, PINTYPE_FLOAT, PINTYPE_INT, PINTYPE_TEXTURE, PINTYPE_EMISSION, PINTYPE_MEDIUM,
        PINTYPE_DISPLACEMENT, PINTYPE_MATERIAL, PINTYPE_GEOMETRY, PINTYPE_TRANSFORM, PINTYPE_PROJECTION, PINTYPE_CAMERA,
        PINTYPE_ENVIRONMENT, PINTYPE_IMAGER, PINTYPE_KERNEL, PINTYPE_POSTPROCESSING, PINTYPE_RENDERPASSES, PINTYPE_DAYLIGHT
    }

    public struct OctaneResultStatistics
    {
        public int samplesPerPixel, maxSamplesPerPixel;
    }

    /// <summary>Node type ids: the value is the row of OctaneWrapper.ApiNodeTypesStr (rows without a name here are
    /// further texture, medium, displacement and projection types; see that table).</summary>
    public enum OctaneNodeType
    {
        NODETYPE_UNKNOWN = 0, NODETYPE_MESH = 1, NT_OBJECTLAYER_MAP = 2, NODETYPE_GEOMETRY_SCATTER = 5,
        NODETYPE_FLOAT = 6, NODETYPE_FLOAT2 = 7, NODETYPE_FLOAT3 = 8, NODETYPE_INT = 9, NODETYPE_INT2 = 10, NODETYPE_BOOL = 11,
        NODETYPE_INT2RESOLUTION = 12, NODETYPE_FLOAT3DAYLIGHTSYSTEM = 13, NT_TRANSFORM_VALUE = 14, NT_FREE_FLOAT = 15,
        NODETYPE_MATERIAL_GLOSSY = 16, NODETYPE_MATERIAL_DIFFUSE = 17, NODETYPE_MATERIAL_SPECULAR = 18, NODETYPE_MATERIAL_MIX = 19,
        NODETYPE_MATERIAL_PORTAL = 20, NODETYPE_FLOATTEXTURE = 21, NODETYPE_TEXTURE_GAUSSIANSPECTRUM = 22,
        NODETYPE_TEXTURE_RGBSPECTRUM = 33, NODETYPE_TEXTURE_IMAGE = 34, NODETYPE_TEXTURE_ALPHAIMAGE = 35, NODETYPE_TEXTURE_FLOATIMAGE = 36,
        NODETYPE_THINLENSCAMERA = 40, NODETYPE_PANORAMIC_CAMERA = 41, NODETYPE_DAYLIGHTENVIRONMENT = 42, NODETYPE_TEXTUREENVIRONMENT = 43,
        NODETYPE_CAMERAIMAGER = 44, NODETYPE_CAMERARESPONSEDIST = 45, NODETYPE_POSTPROCESSING = 46,
        NODETYPE_DIRECTLIGHTINGKERNEL = 47, NODETYPE_PATHTRACINGKERNEL = 48, NODETYPE_PMCKERNEL = 49, NODETYPE_INFOCHANNELKERNEL = 50,
        NT_RENDER_PASSES = 51, NODETYPE_RENDER_TARGET = 56, NODETYPE_LISTINT = 57
    }

    public enum NodeType
    {
        NT_GEO_PLACEMENT = 4, NT_FLOAT3_TEX = 6, NT_TRANSFORM_VALUE = 14
    }

    public enum NodeTypeEnum
    {
        NT_GEO_MESH_LIST = 3
    }

    public static class OctaneApiNodeType
    {
        public const int RENDERTARGET_NODE = 56, DIRECTLIGHT_NODE = 42, ENVIRONMENT_NODE = 43, IMAGE_TEXTURE_NODE = 34;
    }
}
