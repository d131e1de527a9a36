namespace Keysight.SA.Data
{
    using System;
    using System.Globalization;
    using Keysight.Ccl.Api.UI;
    using Keysight.Ccl.Api.UI.Scpi;
    using Keysight.SA.Data.CdfExtensions;

    /// <summary>
    /// The base of all parameters: a value of one type with its default and previous value, kept in step
    /// with the data element that the user interface and SCPI see. A value is converted and checked by
    /// <see cref="Validate"/> before it is taken; a change raises <see cref="ValueChanged"/>.
    /// </summary>
    public abstract class Parameter : IParameter, Keysight.SA.AppCommon.IScpiProvider
    {
        private readonly DataElement m_DataElement;
        private readonly Type m_ValueType;
        private object m_Value;
        private object m_DefaultValue;
        private object m_PreviousValue;
        private string m_Key;
        private string m_DisplayName;
        private Func<string> m_DisplayNameGetMethod;
        private string m_FormatString;
        private bool m_Enabled = true;
        private bool m_SettingElement;

        protected Parameter(DataElement dataElement, Type valueType, string formatString)
        {
            m_DataElement = dataElement ?? new DataElement();
            m_ValueType = valueType;
            m_FormatString = formatString;
            m_DataElement.ValueChanged += OnDataElementValueChanged;
        }

        public Type ValueType
        {
            get { return m_ValueType; }
        }

        public virtual object Value
        {
            get { return m_Value; }
            set { SetValue(value); }
        }

        public object DefaultValue
        {
            get { return m_DefaultValue; }
            set
            {
                object val = Validate(value);
                if (!Equals(val, m_DefaultValue))
                {
                    m_DefaultValue = val;
                    DefaultValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public object PreviousValue
        {
            get { return m_PreviousValue; }
        }

        /// <summary>
        /// The value read under the lock that save and recall take.
        /// </summary>
        public object ValueLocked
        {
            get
            {
                lock (DataObject.SyncRoot)
                {
                    return m_Value;
                }
            }
        }

        protected object InternalCachedValue
        {
            get { return m_Value; }
        }

        public string Key
        {
            get { return m_Key; }
            set
            {
                if (m_Key != value)
                {
                    m_Key = value;
                    KeyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public int SaveRecallType { get; set; }

        public virtual bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public string DisplayName
        {
            get { return m_DisplayNameGetMethod != null ? m_DisplayNameGetMethod() : m_DisplayName; }
            set
            {
                if (m_DisplayName != value)
                {
                    m_DisplayName = value;
                    DisplayNameChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Func<string> DisplayNameGetMethod
        {
            get { return m_DisplayNameGetMethod; }
            set
            {
                if (m_DisplayNameGetMethod != value)
                {
                    m_DisplayNameGetMethod = value;
                    DisplayNameGetMethodChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual string FormatString
        {
            get { return m_FormatString; }
            set { m_FormatString = value; }
        }

        public IFormatProvider FormatProvider { get; set; }

        /// <summary>
        /// The value as the user sees it, formatted by <see cref="FormatString"/>.
        /// </summary>
        public virtual string FormattedValue
        {
            get { return FormatValue(m_Value); }
        }

        public DataElement DataElement
        {
            get { return m_DataElement; }
        }

        public IParameterArray ParameterArray { get; set; }

        public bool CustomerVisible { get; set; }

        public event EventHandler ValueChanged;

        public event EventHandler DefaultValueChanged;

        public event EventHandler DisplayNameChanged;

        public event EventHandler DisplayNameGetMethodChanged;

        public event EventHandler KeyChanged;

        /// <summary>
        /// Converts a value to the parameter's type; throws <see cref="InvalidParameterValueException"/>
        /// when it cannot be.
        /// </summary>
        public virtual object Validate(object value)
        {
            if (value == null || m_ValueType == null || m_ValueType.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                return Convert.ChangeType(value, m_ValueType, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", Key, e.Message), value);
            }
        }

        /// <summary>
        /// True when the value can be taken.
        /// </summary>
        public virtual bool IsValid(object value)
        {
            try
            {
                Validate(value);
                return true;
            }
            catch (InvalidParameterValueException)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes a value from its text (the form <see cref="FormattedValue"/> gives, without units).
        /// </summary>
        public virtual void Parse(string parseString)
        {
            Value = Validate(parseString.Trim());
        }

        public virtual void Preset()
        {
            Value = DefaultValue;
        }

        public override string ToString()
        {
            return FormattedValue;
        }

        protected virtual string FormatValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(FormatString))
            {
                return formattable.ToString(FormatString, FormatProvider ?? CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, FormatProvider ?? CultureInfo.InvariantCulture);
        }

        protected void SetValue(object value)
        {
            object val;
            lock (DataObject.SyncRoot)
            {
                val = Validate(value);
                if (Equals(val, m_Value))
                {
                    return;
                }
                m_PreviousValue = m_Value;
                m_Value = val;
                m_SettingElement = true;
                try
                {
                    m_DataElement.Value = val;
                }
                finally
                {
                    m_SettingElement = false;
                }
            }
            OnValueChanged();
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the value that a dynamic query (SCPI or UI reading the data element) brought in.
        /// </summary>
        protected virtual void SyncOnDynamicQuery(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Checks that the data element shows the value the parameter holds.
        /// </summary>
        protected virtual void AssertValueIsConsistent()
        {
            System.Diagnostics.Debug.Assert(Equals(m_DataElement.Value, m_Value), "Data element out of step with parameter " + Key);
        }

        private void OnDataElementValueChanged(object sender, EventArgs e)
        {
            if (!m_SettingElement)
            {
                try
                {
                    SyncOnDynamicQuery(m_DataElement.Value);
                }
                finally
                {
                    // the element shows what the parameter took (clamped), or kept when it refused the value
                    if (!Equals(m_DataElement.Value, m_Value))
                    {
                        m_SettingElement = true;
                        try
                        {
                            m_DataElement.Value = m_Value;
                        }
                        finally
                        {
                            m_SettingElement = false;
                        }
                    }
                }
            }
        }

        #region SCPI

        /// <summary>
        /// The SCPI parameter that carries this parameter's value; null when it has no SCPI form.
        /// </summary>
        protected virtual ScpiParameter OnCreateScpiParameter()
        {
            return Keysight.SA.AppCommon.ScpiExtender.CreateScpiParameter(this);
        }

        /// <summary>
        /// The query that answers the parameter's value; none where the value has no SCPI form.
        /// </summary>
        protected virtual ScpiQuery OnCreateScpiQuery(ScpiParameter scpiParameter)
        {
            return scpiParameter == null ? null : new ScpiQuery(null, null, scpiParameter);
        }

        /// <summary>
        /// The command that sets the parameter's value; none where the value has no SCPI form.
        /// </summary>
        protected virtual SAScpiCommand OnCreateScpiCommand(ScpiParameter scpiParameter)
        {
            return scpiParameter == null ? null : new SAScpiCommand(null, new ScpiParameter[] { scpiParameter }, null);
        }

        private ScpiParameter m_ScpiParameter;

        private ScpiParameter ScpiParameterOnce()
        {
            if (m_ScpiParameter == null)
            {
                m_ScpiParameter = OnCreateScpiParameter();
            }
            return m_ScpiParameter;
        }

        ScpiQuery Keysight.SA.AppCommon.IScpiProvider.CreateScpiQuery(SANumericSuffixDataElement numericSuffix)
        {
            return OnCreateScpiQuery(ScpiParameterOnce());
        }

        ScpiCommand Keysight.SA.AppCommon.IScpiProvider.CreateScpiCommand(SANumericSuffixDataElement numericSuffix)
        {
            return OnCreateScpiCommand(ScpiParameterOnce());
        }

        #endregion
    }
}
