namespace Keysight.SA.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    /// <summary>
    /// An array of enum parameters of <typeparamref name="T"/>. Given members, each element offers those
    /// (copied, so that enabling one element's member leaves the others alone); else every member of the type.
    /// </summary>
    [DesignerCategory("")]
    public class EnumParameterArray<T> : ParameterArray, IEnumParameterArray
    {
        private readonly EnumMemberInfoHashtable m_Members;

        public EnumParameterArray()
            : this(null, false)
        {
        }

        public EnumParameterArray(EnumMemberInfoHashtable members, bool wrapAround)
        {
            m_Members = members;
            WrapAround = wrapAround;
            Array values = Enum.GetValues(typeof(T));
            base.DefaultValue = values.Length > 0 ? values.GetValue(0) : default(T);
        }

        /// <summary>
        /// Whether stepping an element goes on from the last member to the first.
        /// </summary>
        public bool WrapAround { get; private set; }

        public new IEnumParameter this[int index]
        {
            get { return (IEnumParameter)m_Data[index]; }
        }

        public new T DefaultValue
        {
            get { return (T)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        protected override IParameter CreateParameter()
        {
            EnumParameter<T> parameter = new EnumParameter<T>(m_Members == null);
            if (m_Members != null)
            {
                foreach (DictionaryEntry entry in m_Members)
                {
                    EnumMemberInfo info = (EnumMemberInfo)entry.Value;
                    parameter.Members.Add(new EnumMemberInfo(info.EnumValue, info.GuiName, null, info.SCPIString, info.Enabled, info.DefaultEnableState));
                }
            }
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
