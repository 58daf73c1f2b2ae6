/*
 * A tree view that switches on the native double-buffered extended style once its window handle
 * exists.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class BufferedTreeView : System.Windows.Forms.TreeView
    {
        const Int32 TVM_SETEXTENDEDSTYLE = 0x112C;
        const Int32 TVM_GETEXTENDEDSTYLE = 0x112D;
        const Int32 TVS_EX_DOUBLEBUFFER = 0x0004;
        
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        protected override void OnHandleCreated(EventArgs e)
        {
            // Passing the flag as both mask and value sets only that style bit, leaving other
            // extended styles untouched.
            SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER); 
            base.OnHandleCreated(e);
        }
    }
}
