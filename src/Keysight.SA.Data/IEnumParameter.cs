namespace Keysight.SA.Data
{
    using System;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter whose value is one member of an enum; <see cref="Members"/> holds the
    /// <see cref="EnumMemberInfo"/> of each selectable member, keyed by its enum value.
    /// </summary>
    public interface IEnumParameter : IParameter
    {
        new Enum Value { get; set; }

        new Enum DefaultValue { get; set; }

        new EnumDataElement DataElement { get; }

        EnumMemberInfoHashtable Members { get; }

        EnumMemberInfo GetEnumMemberInfo(Enum value);

        IEnumParameter CreateSimilarEnumParameter(bool cloneValues = true, bool autoGenerateMembers = false, EnumDisplayNameDelegate displayNameGetMethod = null);
    }
}
