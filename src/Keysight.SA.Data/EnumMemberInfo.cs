/*
 * Describes one member of an enum parameter: its value, GUI name and SCPI string, whether it is
 * enabled, and the enable state it has by default. The shorter constructors chain to the full one.
 * If enabled is not given it is true, and if the default enable state is not given it copies
 * enabled. The last constructor builds the enum value from an integer, taking the enum type from a
 * sample value. The display name is worked out again on each read from an optional delegate.
 */
namespace Keysight.SA.Data
{
    using System;

    /// <summary>
    /// One selectable member of an enum parameter: its value, its GUI and SCPI names, and whether it is enabled.
    /// </summary>
    public class EnumMemberInfo
    {
        private readonly EnumDisplayNameDelegate m_DisplayNameGetMethod;

        public EnumMemberInfo(Enum enumValue, string guiName, EnumDisplayNameDelegate displayNameGetMethod, string scpiString)
            : this(enumValue, guiName, displayNameGetMethod, scpiString, true)
        {
        }

        public EnumMemberInfo(Enum enumValue, string guiName, EnumDisplayNameDelegate displayNameGetMethod, string scpiString, bool enabled)
            : this(enumValue, guiName, displayNameGetMethod, scpiString, enabled, enabled)
        {
        }

        public EnumMemberInfo(Enum enumValue, string guiName, EnumDisplayNameDelegate displayNameGetMethod, string scpiString, bool enabled, bool defaultEnableState)
        {
            EnumValue = enumValue;
            GuiName = guiName;
            m_DisplayNameGetMethod = displayNameGetMethod;
            SCPIString = scpiString;
            Enabled = enabled;
            DefaultEnableState = defaultEnableState;
        }

        /// <summary>
        /// enumValue gives only the enum type; the member is the one with the given integer.
        /// Example: any member of a type together with value 2 yields that type's value 2, even if
        /// no name is declared for it.
        /// </summary>
        public EnumMemberInfo(object enumValue, string guiName, EnumDisplayNameDelegate displayNameGetMethod, string scpiString, int value, bool enabled, bool defaultEnableState)
            : this((Enum)Enum.ToObject(enumValue.GetType(), value), guiName, displayNameGetMethod, scpiString, enabled, defaultEnableState)
        {
        }

        public Enum EnumValue { get; private set; }

        public string GuiName { get; private set; }

        public string SCPIString { get; private set; }

        /// <summary>
        /// Enabled can change after construction, and EnumParameter.Validate refuses a member that
        /// is not enabled.
        /// </summary>
        public bool Enabled { get; set; }

        public bool DefaultEnableState { get; set; }

        /// <summary>
        /// The text shown for the member: what the display name method gives, else the GUI name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // The delegate runs on every read. If there is no delegate, or it returns null,
                // GuiName is used.
                string name = m_DisplayNameGetMethod != null ? m_DisplayNameGetMethod(EnumValue) : null;
                return name ?? GuiName;
            }
        }
    }
}
