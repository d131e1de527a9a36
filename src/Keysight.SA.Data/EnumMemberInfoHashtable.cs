namespace Keysight.SA.Data
{
    using System;
    using System.Collections;
    using System.Reflection;
    using Agilent.SA.Utils;

    /// <summary>
    /// The members of an enum parameter, keyed by their enum value. Made for an enum type, it holds
    /// every member of that type under the first name declared for its value, named by the display name
    /// method, with the SCPI name that EnumUtils gives it (its ScpiName attribute, else that name).
    /// </summary>
    public class EnumMemberInfoHashtable : Hashtable
    {
        public EnumMemberInfoHashtable()
        {
        }

        public EnumMemberInfoHashtable(Type enumType, EnumDisplayNameDelegate displayNameGetMethod)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                Enum value = (Enum)field.GetValue(null);
                if (!ContainsKey(value))
                {
                    Add(new EnumMemberInfo(value, field.Name, displayNameGetMethod, EnumUtils.GetScpiName(value, field.Name)));
                }
            }
        }

        public void Add(EnumMemberInfo info)
        {
            base[info.EnumValue] = info;
        }
    }
}
