/*
 * Registers a Rhino command named OctaneRenderOpenViewport that opens the viewport form once, and
 * refuses with a message if it is already open.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;


namespace MelveRo.OctaneRender.RhinoPlugin
{
    [Guid("DAA1E4AA-867D-4FF2-A5C7-E98A1394C18D")]
    public class OpenViewportCommand : Command
    {
        public OpenViewportCommand()
        {
            // The constructor stores itself in the static Instance.
            Instance = this;
        }

        public static OpenViewportCommand Instance
        {
            get;
            private set;
        }

        public override string EnglishName
        {
            get
            {
                return "OctaneRenderOpenViewport";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                if (UiManager.IsViewportOpen())
                {
                    MessageBox.Show("The OctaneRender Viewport is already open.");
                    return Result.Cancel;
                }
                UiManager.ShowViewportForm();
            }
            catch (Exception ex)
            {
                // Exceptions are shown through UiManager and not rethrown; execution falls through
                // to return Success.
                UiManager.DisplayException("RunCommand", ex);
            }
            return Result.Success;
        }
    }
}
