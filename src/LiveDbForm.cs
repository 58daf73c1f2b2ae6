using System.Windows.Forms;
using OctaneEngineDotNet;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class LiveDbForm : Form
    {
        /// <summary>
        /// Adds no controls, so the form shows empty unless callers populate it.
        /// </summary>
        public LiveDbForm()
        {
        }
    }
}
