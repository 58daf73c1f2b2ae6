// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Render.Fields: a render content's named values, saved with the document.
using System.Collections.Generic;

namespace Rhino.Render.Fields
{
    public class Field
    {
        internal Field(string name) { m_Name = name; }
        internal string m_Name;
    }

    public class StringField : Field
    {
        internal StringField(string name, string value) : base(name) { Value = value; }
        public string Value { get; internal set; }
    }

    public class FieldDictionary
    {
        RenderContent m_Owner;
        internal Dictionary<string, StringField> m_Fields = new Dictionary<string, StringField>();

        internal FieldDictionary(RenderContent owner) { m_Owner = owner; }

        public StringField Add(string key, string value)
        {
            StringField field = new StringField(key, value);
            m_Fields[key] = field;
            return field;
        }

        /// <summary>The field, or null when there is none with that name.</summary>
        public Field GetField(string fieldName)
        {
            StringField field;
            return m_Fields.TryGetValue(fieldName, out field) ? field : null;
        }

        /// <summary>Changes a field's value; the content reports the change.</summary>
        public bool Set(string key, string value)
        {
            StringField field;
            if (!m_Fields.TryGetValue(key, out field))
                return false;
            if (field.Value == value)
                return true;
            field.Value = value;
            m_Owner.OnFieldChanged();
            return true;
        }
    }
}
