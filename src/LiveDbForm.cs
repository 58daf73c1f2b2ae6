/*
 * Windows Forms form with no members beyond those inherited from Form.
 */
using System.Windows.Forms;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class LiveDbForm : Form
    {
        public LiveDbForm()
        {
        }
    }
}
