/*
 * Holds a static map from string keys to Node objects, cleared by replacing it.
 */
using System.Collections.Generic;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class ViewElementManager
    {
        public static Dictionary<string, Node> m_Views = new Dictionary<string, Node>();

        public static void CreateViewDictionay()
        {
            m_Views = new Dictionary<string, Node>();
        }
    }
}
