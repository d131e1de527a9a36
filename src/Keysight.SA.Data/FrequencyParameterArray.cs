/*
 * Builds FrequencyParameter elements on demand from the array's default value in Hz and its key.
 */
namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// An array of frequency parameters (Hz); a new element takes the array's default value.
    /// </summary>
    [DesignerCategory("")]
    public class FrequencyParameterArray : ParameterArray, IFrequencyParameterArray
    {
        public FrequencyParameterArray()
        {
            base.DefaultValue = 0.0;
        }

        public new IFrequencyParameter this[int index]
        {
            get { return (IFrequencyParameter)m_Data[index]; }
        }

        public new double DefaultValue
        {
            // The default is converted rather than unboxed, so a default stored as another numeric
            // type still reads as a double.
            get { return Convert.ToDouble(base.DefaultValue, CultureInfo.InvariantCulture); }
            set { base.DefaultValue = value; }
        }

        protected override IParameter CreateParameter()
        {
            // Each element has its own Hz quantity data element and the "G" format. The array's
            // default is copied in when the element is created and is also its starting value.
            FrequencyParameter parameter = new FrequencyParameter();
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
