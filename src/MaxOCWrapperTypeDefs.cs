/*
 * Declares plain structs for passing data across the wrapper DLL boundary. C# structs default to
 * sequential layout, so their field order sets their native layout.
 */
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    // types to support DLL binding
    public struct HBITMAP__
    {
        public int unused;
    }

    public struct NetRenderSettings
    {
        public int mMasterPort;
        public int mDaemonPort;
        public int mDaemonScanIfaceIx;
        public int mScanRange1;
        public int mScanRange2;
    }

    public struct OctaneDbCategory
    {
        public int mID;
        public int mParentID;
        public int mTypeID;
        /// <summary>
        /// ByValTStr with SizeConst 256 marshals the name as an inline fixed buffer of 256
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string mName;
    }
}
