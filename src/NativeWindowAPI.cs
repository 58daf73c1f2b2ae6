using System;
using System.Runtime.InteropServices;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Window style helpers over user32.
    /// </summary>
    public static class NativeWindowAPI
    {
        const int GWL_EXSTYLE = -20;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        /// <summary>
        /// Removes the bits in remove from the window's extended style, then adds the bits in add.
        /// </summary>
        public static void ModifyStyleEx(IntPtr hWnd, int remove, int add)
        {
            try
            {
                int style = GetWindowLong(hWnd, GWL_EXSTYLE);
                SetWindowLong(hWnd, GWL_EXSTYLE, (style & ~remove) | add);
            }
            catch (EntryPointNotFoundException)
            {
                // Mono's user32 emulation has no SetWindowLong; the style stays as it is there.
            }
        }
    }
}
