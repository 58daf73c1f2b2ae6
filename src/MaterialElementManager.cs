/*
 * Keeps one static, process-wide map from string keys to Node objects. CreateMaterialDictionay
 * resets it to empty.
 */
using System.Collections.Generic;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class MaterialElementManager
    {

        public static System.Collections.Generic.Dictionary<string, Node> m_Materials = new System.Collections.Generic.Dictionary<string, Node>();

        public static void CreateMaterialDictionay()
        {
            // Replaces the dictionary instead of clearing it, so code still holding the old one
            // keeps the old entries.
            m_Materials = new Dictionary<string, Node>();
        }
    }
}
