namespace Keysight.SA.Data
{
    using System;
    using System.Collections;

    /// <summary>
    /// The members of an enum parameter, keyed by their enum value. Made for an enum type, it holds
    /// every member of that type, named by the display name method.
    /// </summary>
    public class EnumMemberInfoHashtable : Hashtable
    {
        public EnumMemberInfoHashtable()
        {
        }

        public EnumMemberInfoHashtable(Type enumType, EnumDisplayNameDelegate displayNameGetMethod)
        {
            foreach (Enum value in Enum.GetValues(enumType))
            {
                Add(new EnumMemberInfo(value, value.ToString(), displayNameGetMethod, value.ToString()));
            }
        }

        public void Add(EnumMemberInfo info)
        {
            base[info.EnumValue] = info;
        }
    }
}
