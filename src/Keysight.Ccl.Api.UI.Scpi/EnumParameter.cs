using System;
using System.Collections;
using System.Reflection;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI enumerated argument: one of the SCPI names of the enum's members in its short or long form;
    /// answered with the short form. The names come from the ScpiNames table (enum value to name) when it
    /// is given, else from the enum members (their ScpiName attribute, else their own name).
    /// </summary>
    public class EnumParameter : ScpiParameter
    {
        private IDictionary m_scpiNames;

        public EnumParameter(DataElement dataElement)
            : base(dataElement)
        {
        }

        public EnumDataElement DataElement
        {
            get { return Setting as EnumDataElement; }
        }

        /// <summary>
        /// The SCPI name of each selectable enum value; null to take every member of the enum under its own name.
        /// </summary>
        public IDictionary ScpiNames
        {
            get { return m_scpiNames; }
            set { m_scpiNames = value; }
        }

        public override object ParseValue(string text)
        {
            foreach (DictionaryEntry choice in Choices())
            {
                if (ScpiText.MatchesMnemonic(text, (string)choice.Value))
                {
                    return choice.Key;
                }
            }
            throw new ScpiException(ScpiException.IllegalParameterValue, "Illegal parameter value;" + text);
        }

        public override string Format()
        {
            object value = Setting.Value;
            foreach (DictionaryEntry choice in Choices())
            {
                if (Equals(choice.Key, value))
                {
                    return ScpiText.ShortForm((string)choice.Value).ToUpperInvariant();
                }
            }
            return Convert.ToString(value);
        }

        private IDictionary Choices()
        {
            if (m_scpiNames != null)
            {
                return m_scpiNames;
            }
            Hashtable choices = new Hashtable();
            object value = Setting.Value;
            if (value is Enum)
            {
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    ScpiNameAttribute name = (ScpiNameAttribute)Attribute.GetCustomAttribute(field, typeof(ScpiNameAttribute));
                    choices[field.GetValue(null)] = name == null ? field.Name : name.Name;
                }
            }
            return choices;
        }
    }
}
