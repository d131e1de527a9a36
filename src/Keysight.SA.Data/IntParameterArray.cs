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

        /// <summary>
        /// The lower limit of the elements the array makes.
        /// </summary>
        public int MinimumValue { get; set; } = int.MinValue;

        /// <summary>
        /// The upper limit of the elements the array makes.
        /// </summary>
        public int MaximumValue { get; set; } = int.MaxValue;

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
            parameter.MinValue = MinimumValue;
            parameter.MaxValue = MaximumValue;
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
