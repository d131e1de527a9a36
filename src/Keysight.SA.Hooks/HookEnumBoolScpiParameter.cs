using System;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.SA.Hooks
{
    /// <summary>
    /// A SCPI boolean argument (ON|OFF|1|0) kept in an enum data element as one of two enum values;
    /// answered as 1 or 0.
    /// </summary>
    public class HookEnumBoolScpiParameter : EnumParameter
    {
        private readonly Enum m_on;
        private readonly Enum m_off;

        public HookEnumBoolScpiParameter(EnumDataElement dataElement, Enum on, Enum off)
            : base(dataElement)
        {
            m_on = on;
            m_off = off;
        }

        public override object ParseValue(string text)
        {
            return BoolParameter.ParseBoolean(text) ? m_on : m_off;
        }

        public override string Format()
        {
            return Equals(Setting.Value, m_on) ? "1" : "0";
        }
    }
}
