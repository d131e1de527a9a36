namespace Keysight.Ccl.Api.UI
{
    using System;

    /// <summary>
    /// The value a parameter carries to the user interface and to SCPI; raises <see cref="ValueChanged"/> when it changes.
    /// </summary>
    public class DataElement : Keysight.Ccl.Api.UI.Scpi.IScpiSetting
    {
        private object m_Value;

        public DataElement()
        {
        }

        public DataElement(object value)
        {
            m_Value = value;
        }

        public virtual object Value
        {
            get { return m_Value; }
            set
            {
                if (!Equals(m_Value, value))
                {
                    m_Value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ValueChanged;
    }
}
