// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Collections: a typed key/value dictionary stored in archives.
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino.Collections
{
    public class ArchivableDictionary
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public ArchivableDictionary() { }

        /// <summary>
        /// This stub stores only int, float and string values, under its own byte-tagged format in
        /// Write and Read, whereas RhinoCommon's dictionary also holds many other types, such as
        /// bool, double and Guid.
        /// </summary>
        public bool Set(string key, int value) { m_Values[key] = value; return true; }
        public bool Set(string key, float value) { m_Values[key] = value; return true; }
        public bool Set(string key, string value) { m_Values[key] = value; return true; }

        /// <summary>Throws KeyNotFoundException for a missing key and InvalidCastException for a value of another type.</summary>
        public int GetInteger(string key) { return (int)m_Values[key]; }
        public float GetFloat(string key) { return (float)m_Values[key]; }
        public string GetString(string key) { return (string)m_Values[key]; }

        // Each entry: key, type tag (0 int, 1 float, 2 string, 3 null string), value.
        internal void Write(BinaryWriter writer)
        {
            writer.Write(m_Values.Count);
            foreach (KeyValuePair<string, object> entry in m_Values)
            {
                writer.Write(entry.Key);
                if (entry.Value is int) { writer.Write((byte)0); writer.Write((int)entry.Value); }
                else if (entry.Value is float) { writer.Write((byte)1); writer.Write((float)entry.Value); }
                else if (entry.Value != null) { writer.Write((byte)2); writer.Write((string)entry.Value); }
                else writer.Write((byte)3);
            }
        }

        internal static ArchivableDictionary Read(BinaryReader reader)
        {
            ArchivableDictionary dictionary = new ArchivableDictionary();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                switch (reader.ReadByte())
                {
                    case 0: dictionary.m_Values[key] = reader.ReadInt32(); break;
                    case 1: dictionary.m_Values[key] = reader.ReadSingle(); break;
                    case 2: dictionary.m_Values[key] = reader.ReadString(); break;
                    case 3: dictionary.m_Values[key] = null; break;
                    default: throw new InvalidDataException("Bad dictionary entry " + key);
                }
            }
            return dictionary;
        }
    }
}
