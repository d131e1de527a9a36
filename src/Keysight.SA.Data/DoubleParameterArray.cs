/*
 * Builds DoubleParameter elements on demand from the array's default value and key.
 */
namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// An array of double parameters; a new element takes the array's default value.
    /// </summary>
    [DesignerCategory("")]
    public class DoubleParameterArray : ParameterArray, IDoubleParameterArray
    {
        public DoubleParameterArray()
        {
            base.DefaultValue = 0.0;
        }

        public new IDoubleParameter this[int index]
        {
            get { return (IDoubleParameter)m_Data[index]; }
        }

        public new double DefaultValue
        {
            get { return Convert.ToDouble(base.DefaultValue, CultureInfo.InvariantCulture); }
            set { base.DefaultValue = value; }
        }

        protected override IParameter CreateParameter()
        {
            // Each element is a plain DoubleParameter with the "G" format. The default is copied
            // in when the element is created and is also its starting value.
            DoubleParameter parameter = new DoubleParameter();
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
