using System;

namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of an enumerated value; its type is the enum of the value it starts with.
    /// </summary>
    public class EnumDataElement : DataElement
    {
        public EnumDataElement(Enum value)
            : base(value)
        {
        }

        public new Enum Value
        {
            get { return (Enum)base.Value; }
            set { base.Value = value; }
        }
    }
}
