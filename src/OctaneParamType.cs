/*
 * Names the kinds of parameter value: bool, int, float and string scalars, int and float vectors,
 * and an array form of each.
 */
namespace MelveRo.OctaneRender.RhinoPlugin
{
    public enum OctaneParamType
    {
        /// <summary>
        /// Being first, it is 0, the default of any unset field.
        /// </summary>
        PARAMTYPE_UNKNOWN,
        PARAMTYPE_BOOL,
        PARAMTYPE_INT,
        PARAMTYPE_INT2,
        PARAMTYPE_INT3,
        PARAMTYPE_FLOAT,
        PARAMTYPE_FLOAT2,
        PARAMTYPE_FLOAT3,
        PARAMTYPE_FLOAT4,
        PARAMTYPE_STRING,
        /// <summary>
        /// Array kinds keep the scalar order, nine values on, e.g. INT2 is 3 and ARRAY_INT2 is 12.
        /// </summary>
        PARAMTYPE_ARRAY_BOOL,
        PARAMTYPE_ARRAY_INT,
        PARAMTYPE_ARRAY_INT2,
        PARAMTYPE_ARRAY_INT3,
        PARAMTYPE_ARRAY_FLOAT,
        PARAMTYPE_ARRAY_FLOAT2,
        PARAMTYPE_ARRAY_FLOAT3,
        PARAMTYPE_ARRAY_FLOAT4,
        PARAMTYPE_ARRAY_STRING,
    }
}
