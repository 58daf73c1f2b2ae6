/*
 * Rhino command that closes the OctaneRender viewport through UiManager. If the viewport is not
 * open, it shows a message box and returns Nothing. Any exception goes to
 * UiManager.DisplayException, and the command still returns Success afterwards.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using System.Windows.Forms;
using Rhino.UI;
using Rhino.PlugIns;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    [System.Runtime.InteropServices.Guid("D25B8495-CD47-4DD1-9D28-1B64ED38153E")]
    public class CloseViewportCommand : Rhino.Commands.Command
    {
        public CloseViewportCommand()
        {
            // Each construction overwrites Instance, so it always points to the most recently
            // created command object.
            Instance = this;
        }

        ///<summary>The only instance of the CloseViewportCommand command.</summary>
        public static CloseViewportCommand Instance
        {
            get;
            private set;
        }

        public override string EnglishName
        {
            // This is the name typed at the Rhino command line to run the command.
            get { return "OctaneRenderCloseViewport"; }
        }

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try
            {
                // Checking first lets the user see why nothing happened, instead of calling
                // CloseViewport with no viewport open.
                if (!UiManager.IsViewportOpen())
                {
                    MessageBox.Show("The OctaneRender Viewport is not open.");
                    return Rhino.Commands.Result.Nothing;
                }
                UiManager.CloseViewport();
            }
            catch (System.Exception ex)
            {
                UiManager.DisplayException("RunCommand", ex);
            }

            return Rhino.Commands.Result.Success;
        }
    }
}
