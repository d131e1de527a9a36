namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// An array of time parameters (seconds); a new element takes the array's default value.
    /// </summary>
    [DesignerCategory("")]
    public class TimeParameterArray : DoubleParameterArray
    {
        public new ITimeParameter this[int index]
        {
            get { return (ITimeParameter)m_Data[index]; }
        }

        protected override IParameter CreateParameter()
        {
            TimeParameter parameter = new TimeParameter();
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
