/*
 * Adds to a per-enum-value attribute entry the LocalizeableGuiNameAttribute found on that value's
 * member, which EnumUtils reads through EnumAttribCache. Initialize runs the base initialization
 * first, then stores the attribute; the property stays null before Initialize runs or when the
 * member has none.
 */
using Agilent.SA.Types;
using Keysight.SA.Data;

namespace Agilent.SA.Utils
{
    public class LocalizableEnumAttributeEntry : EnumValueAttributeEntry
    {
        public LocalizableEnumAttributeEntry()
            : base()
        {
        }
        public LocalizeableGuiNameAttribute LocalizeableGuiNameAttr
        {
            get;
            private set;
        }

        public override void Initialize(System.Enum value)
        {
            base.Initialize(value);

            LocalizeableGuiNameAttr = FindLocalizableGuiNameAttribute(value);
        }

        /// <summary>
        /// Finds the member by the value's ToString name, so a combined flag value or an undefined
        /// number matches no member and yields null; inherited attributes are included.
        /// </summary>
        private LocalizeableGuiNameAttribute FindLocalizableGuiNameAttribute(System.Enum enumValue)
        {
            try
            {
                System.Reflection.MemberInfo[] enumMembers = enumValue.GetType().GetMember(enumValue.ToString());
                foreach (System.Reflection.MemberInfo memberInfo in enumMembers)
                {
                    object attHolder = System.Attribute.GetCustomAttribute(memberInfo, typeof(LocalizeableGuiNameAttribute), true);
                    LocalizeableGuiNameAttribute localizeableGuiNameAttr = attHolder as LocalizeableGuiNameAttribute;
                    if (localizeableGuiNameAttr != null)
                    {
                        return localizeableGuiNameAttr;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return null;
        }

    }
}
