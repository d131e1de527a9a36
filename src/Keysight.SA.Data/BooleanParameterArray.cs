/*
 * Builds BooleanParameter elements on demand, each given the array's current default and key.
 */
namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// An array of on/off parameters; a new element takes the array's default value.
    /// </summary>
    [DesignerCategory("")]
    public class BooleanParameterArray : ParameterArray, IBooleanParameterArray
    {
        public BooleanParameterArray()
        {
            base.DefaultValue = false;
        }

        public new IBooleanParameter this[int index]
        {
            get { return (IBooleanParameter)m_Data[index]; }
        }

        public new bool DefaultValue
        {
            get { return (bool)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// The default is copied into the element when it is created, and the value is set after it
        /// so the element starts at that default.
        /// </summary>
        protected override IParameter CreateParameter()
        {
            BooleanParameter parameter = new BooleanParameter();
            parameter.DefaultValue = DefaultValue;
            parameter.Value = parameter.DefaultValue;
            parameter.Key = Key;
            return parameter;
        }
    }
}
