namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// An array of int parameters; a new element takes the array's default value.
    /// </summary>
    [DesignerCategory("")]
    public class IntParameterArray : ParameterArray, IIntParameterArray
    {
        public IntParameterArray()
        {
            base.DefaultValue = 0;
        }

        public new IIntParameter this[int index]
        {
            get { return (IIntParameter)m_Data[index]; }
        }

        public new int DefaultValue
        {
            get { return Convert.ToInt32(base.DefaultValue, CultureInfo.InvariantCulture); }
            set { base.DefaultValue = value; }
        }

        protected override IParameter CreateParameter()
        {
            IntParameter parameter = new IntParameter();
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
