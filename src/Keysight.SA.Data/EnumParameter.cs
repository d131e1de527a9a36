/*
 * Holds one member of an enum type and checks values against a table of members. Validate turns
 * the input into an enum through ToEnum, which accepts an enum of this type, text matched by SCPI
 * string and then by enum name, or an integer. If the table has entries, Validate then requires an
 * enabled entry for that value. FormatValue shows the entry's display name, else the delegate's
 * name, else the enum's own text. CreateSimilarEnumParameter builds a parameter of the same
 * runtime kind through the virtual CreateSimilar, then copies members, values, key and save/recall
 * type into it.
 */
namespace Keysight.SA.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter whose value is a member of an enum. Once <see cref="Members"/> lists the selectable
    /// members, a value that is not one of them, or whose member is disabled, is refused. Text is read
    /// as a member's SCPI string or name.
    /// </summary>
    [DesignerCategory("")]
    public class EnumParameter : Parameter, IEnumParameter
    {
        /// <summary>
        /// Keyed by enum value. While it is empty, any value of the type passes Validate.
        /// </summary>
        private readonly EnumMemberInfoHashtable m_Members;
        private readonly EnumDisplayNameDelegate m_DisplayNameGetMethod;

        public EnumParameter(Type enumType)
            : this(enumType, true, null)
        {
        }

        protected EnumParameter(Type enumType, bool autoGenerateMembers, EnumDisplayNameDelegate displayNameGetMethod)
            : base(new SAEnumDataElement(null), enumType, null)
        {
            m_DisplayNameGetMethod = displayNameGetMethod;
            // With autoGenerateMembers false the table starts empty and the caller fills it, as
            // CreateSimilarEnumParameter and EnumParameterArray do.
            m_Members = autoGenerateMembers ? new EnumMemberInfoHashtable(enumType, displayNameGetMethod) : new EnumMemberInfoHashtable();
            // The first entry that Enum.GetValues returns becomes both the value and the default.
            // An enum with no members leaves both unset.
            Array values = Enum.GetValues(enumType);
            if (values.Length > 0)
            {
                base.Value = values.GetValue(0);
                base.DefaultValue = values.GetValue(0);
            }
        }

        public Type EnumType
        {
            get { return ValueType; }
        }

        public new Enum Value
        {
            get { return (Enum)base.Value; }
            set { base.Value = value; }
        }

        public new Enum DefaultValue
        {
            get { return (Enum)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        public new EnumDataElement DataElement
        {
            get { return (EnumDataElement)base.DataElement; }
        }

        public EnumMemberInfoHashtable Members
        {
            get { return m_Members; }
        }

        protected EnumDisplayNameDelegate EnumDisplayNameGetMethod
        {
            get { return m_DisplayNameGetMethod; }
        }

        /// <summary>
        /// Whether <see cref="CreateSimilarEnumParameter"/> copies the members into the new parameter.
        /// </summary>
        protected virtual bool CanCloneMembers
        {
            // A subclass returns false here to keep CreateSimilarEnumParameter from copying the
            // members.
            get { return true; }
        }

        public EnumMemberInfo GetEnumMemberInfo(Enum value)
        {
            // Returns null for a value that has no entry, as a Hashtable does for a missing key.
            return (EnumMemberInfo)m_Members[value];
        }

        public override object Validate(object value)
        {
            Enum val = ToEnum(value);
            // The membership check applies only once the table has entries. Example: with A
            // enabled and B disabled, "B" parses to B and is refused, and a value C with no entry
            // is refused as well.
            if (m_Members.Count > 0)
            {
                EnumMemberInfo info = GetEnumMemberInfo(val);
                if (info == null || !info.Enabled)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.InvariantCulture, "{0}: {1} is not an enabled member", Key, val), value);
                }
            }
            return val;
        }

        /// <summary>
        /// A parameter of the same kind, with these members (or generated ones) and, if asked, these values.
        /// </summary>
        public virtual IEnumParameter CreateSimilarEnumParameter(bool cloneValues = true, bool autoGenerateMembers = false, EnumDisplayNameDelegate displayNameGetMethod = null)
        {
            // A display name method passed in replaces the current one, both for the new parameter
            // and for every copied member.
            EnumParameter similar = CreateSimilar(autoGenerateMembers, displayNameGetMethod ?? m_DisplayNameGetMethod);
            if (!autoGenerateMembers && CanCloneMembers)
            {
                // Each member is copied as a new EnumMemberInfo, so enabling or disabling a member
                // in one parameter leaves the other unchanged.
                foreach (DictionaryEntry entry in m_Members)
                {
                    EnumMemberInfo info = (EnumMemberInfo)entry.Value;
                    similar.Members.Add(new EnumMemberInfo(info.EnumValue, info.GuiName, displayNameGetMethod ?? m_DisplayNameGetMethod, info.SCPIString, info.Enabled, info.DefaultEnableState));
                }
            }
            // Without cloneValues, the new parameter keeps the value and default its constructor
            // chose.
            if (cloneValues)
            {
                similar.DefaultValue = DefaultValue;
                similar.Value = Value;
            }
            // Key and save/recall type are copied whatever cloneValues is.
            similar.Key = Key;
            similar.SaveRecallType = SaveRecallType;
            return similar;
        }

        protected virtual EnumParameter CreateSimilar(bool autoGenerateMembers, EnumDisplayNameDelegate displayNameGetMethod)
        {
            return new EnumParameter(EnumType, autoGenerateMembers, displayNameGetMethod);
        }

        protected override string FormatValue(object value)
        {
            // A table entry wins, then the delegate's name, then the enum's own ToString.
            EnumMemberInfo info = GetEnumMemberInfo((Enum)value);
            if (info != null)
            {
                return info.DisplayName;
            }
            return m_DisplayNameGetMethod != null ? m_DisplayNameGetMethod((Enum)value) ?? value.ToString() : value.ToString();
        }

        private Enum ToEnum(object value)
        {
            // Only an enum of exactly this type is returned as it is. An enum of another type
            // falls through to the integer conversion below and is mapped by its numeric value.
            if (value is Enum && value.GetType() == EnumType)
            {
                return (Enum)value;
            }
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                // SCPI strings are tried first, ignoring case, so they take precedence over enum
                // names. With an empty table only the name parse is tried.
                foreach (DictionaryEntry entry in m_Members)
                {
                    EnumMemberInfo info = (EnumMemberInfo)entry.Value;
                    if (string.Equals(info.SCPIString, text, StringComparison.OrdinalIgnoreCase))
                    {
                        return info.EnumValue;
                    }
                }
                try
                {
                    // Enum.Parse ignores case and also accepts numeric text. Example: "2" gives
                    // the value 2.
                    return (Enum)Enum.Parse(EnumType, text, true);
                }
                catch (ArgumentException)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.InvariantCulture, "{0}: '{1}' is not a member of {2}", Key, text, EnumType.Name), value);
                }
            }
            // Null reaches this point because "as string" leaves it null, and it is refused with
            // its own message.
            if (value == null)
            {
                throw new InvalidParameterValueException(Key + ": no value", value);
            }
            try
            {
                // Any other value is read as a 64-bit integer with the invariant culture, so 3, 3L
                // and 3.0 all give value 3. An object that Convert cannot turn into an integer
                // ends in InvalidParameterValueException, which carries the conversion's message.
                return (Enum)Enum.ToObject(EnumType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new InvalidParameterValueException(e.Message, value);
            }
        }
    }
}
