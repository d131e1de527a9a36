namespace Keysight.SA.Data
{
    using System;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The data element of an enum parameter.
    /// </summary>
    public class SAEnumDataElement : EnumDataElement
    {
        public SAEnumDataElement(Enum value)
            : base(value)
        {
        }
    }
}
