using System;
using System.Collections;
using System.Reflection;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI enumerated argument: one of the SCPI names of the enum's members in its short or long form;
    /// answered with the short form. The names come from the ScpiNames table (enum value to name) when it
    /// is given, else from the enum members (<see cref="ScpiNameOf"/>).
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

        /// <summary>
        /// The SCPI name of an enum member: its ScpiName attribute, else its whole name in capitals (a name
        /// without lower case is its own short form). Of the names that share a value, the first one declared counts.
        /// </summary>
        public static string ScpiNameOf(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Equals(field.GetValue(null), value))
                {
                    ScpiNameAttribute name = (ScpiNameAttribute)Attribute.GetCustomAttribute(field, typeof(ScpiNameAttribute));
                    return name == null ? field.Name.ToUpperInvariant() : name.Name;
                }
            }
            return value.ToString().ToUpperInvariant();
        }

        private IDictionary Choices()
        {
            if (m_scpiNames != null)
            {
                return m_scpiNames;
            }
            Hashtable choices = new Hashtable();
            Enum value = Setting.Value as Enum;
            if (value != null)
            {
                foreach (Enum member in Enum.GetValues(value.GetType()))
                {
                    choices[member] = ScpiNameOf(member);
                }
            }
            return choices;
        }
    }
}
