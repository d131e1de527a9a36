namespace Keysight.SA.Data
{
    using System.ComponentModel;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// An array of list parameters; the kind of list each element holds is the derived array's.
    /// </summary>
    [DesignerCategory("")]
    public abstract class ListParameterArray : ParameterArray, IListParameterArray
    {
        public new IListParameter this[int index]
        {
            get { return (IListParameter)m_Data[index]; }
        }

        public new ListValue DefaultValue
        {
            get { return (ListValue)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }
    }
}
