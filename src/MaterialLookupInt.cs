using System;
using System.Collections.Generic;

namespace MelveRo.OctaneRender.RhinoPlugin.OctaneMaterials
{
    /// <summary>
    /// Gives each material Guid of a mesh a 0-based index, in the order the materials are first
    /// added. Keys enumerate in index order, so key n is the material with index n.
    /// </summary>
    class MaterialLookupInt
    {
        private List<Guid> m_Keys = new List<Guid>();
        private Dictionary<Guid, int> m_Indices = new Dictionary<Guid, int>();

        public int Count
        {
            get { return m_Keys.Count; }
        }

        public IEnumerable<Guid> Keys
        {
            get { return m_Keys; }
        }

        /// <summary>
        /// Returns the index of the material, adding it at the end if it is not yet known.
        /// </summary>
        public int AddMaterial(Guid materialId)
        {
            int index;
            if (!m_Indices.TryGetValue(materialId, out index))
            {
                index = m_Keys.Count;
                m_Keys.Add(materialId);
                m_Indices.Add(materialId, index);
            }
            return index;
        }
    }
}
