namespace Keysight.SA.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Keysight.Ccl.Api.UI.Scpi;
    using Keysight.SA.Data.CdfExtensions;

    /// <summary>
    /// An array of parameters of one kind saved under one key. Growing it adds parameters made by
    /// <see cref="CreateParameter"/>; unless <see cref="MaintainValuesOnResize"/>, a resize presets every element.
    /// </summary>
    [DesignerCategory("")]
    public abstract class ParameterArray : IParameterArray, Keysight.SA.AppCommon.IScpiProvider, IEnumerable
    {
        protected ArrayList m_Data = new ArrayList();

        private int m_Size;

        public string Key { get; set; }

        public int SaveRecallType { get; set; }

        public bool Enabled { get; set; } = true;

        public bool CustomerVisible { get; set; }

        public object DefaultValue { get; set; }

        public ArrayList Value
        {
            get { return m_Data; }
        }

        /// <summary>
        /// The number of elements. A derived array that adds an element to <c>m_Data</c> itself then
        /// raises the size by one: elements are made only for the ones still missing.
        /// </summary>
        public int Size
        {
            get { return m_Size; }
            set
            {
                m_Size = value;
                while (m_Data.Count > value)
                {
                    m_Data.RemoveAt(m_Data.Count - 1);
                }
                while (m_Data.Count < value)
                {
                    IParameter parameter = CreateParameter();
                    parameter.ParameterArray = this;
                    m_Data.Add(parameter);
                }
                if (!MaintainValuesOnResize)
                {
                    Preset();
                }
            }
        }

        public IParameter this[int index]
        {
            get { return (IParameter)m_Data[index]; }
        }

        protected virtual bool MaintainValuesOnResize
        {
            get { return false; }
        }

        public void Preset()
        {
            foreach (IParameter parameter in m_Data)
            {
                parameter.Preset();
            }
        }

        /// <summary>
        /// The index of the first element holding the value; -1 when none does.
        /// </summary>
        public int FindIndex(object val)
        {
            for (int i = 0; i < m_Data.Count; i++)
            {
                if (Equals(((IParameter)m_Data[i]).Value, val))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool IsValid(object value)
        {
            return CreateParameter().IsValid(value);
        }

        public object Validate(object value)
        {
            return CreateParameter().Validate(value);
        }

        protected virtual IParameterArray CreateSimilar()
        {
            return (IParameterArray)Activator.CreateInstance(GetType());
        }

        protected abstract IParameter CreateParameter();

        public IEnumerator GetEnumerator()
        {
            return m_Data.GetEnumerator();
        }

        #region SCPI

        /// <summary>
        /// The numeric suffix of the array's SCPI node selects an element: suffixes run from 1 to <see cref="Size"/>.
        /// </summary>
        protected virtual void OnCreatingScpiNode(SANumericSuffixDataElement numericSuffix)
        {
            numericSuffix.MaxValue = Math.Max(1, Size);
        }

        /// <summary>
        /// The query and the command of the selected element; none where the elements have no SCPI form.
        /// </summary>
        protected virtual ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement)
        {
            return parameterArray == null ? null : new ScpiQuery(null, null, parameterArray);
        }

        protected virtual SAScpiCommand OnCreateScpiCommand(ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement)
        {
            return parameterArray == null ? null : new SAScpiCommand(null, new ScpiParameter[] { parameterArray }, null);
        }

        /// <summary>
        /// The value of the element that the node's numeric suffix selects, as the array's SCPI form reads
        /// and writes it: a list of one value.
        /// </summary>
        private class ElementValues : IScpiSetting
        {
            private readonly ParameterArray m_array;
            private readonly SANumericSuffixDataElement m_suffix;

            public ElementValues(ParameterArray array, SANumericSuffixDataElement suffix)
            {
                m_array = array;
                m_suffix = suffix;
            }

            public object Value
            {
                get { return new object[] { m_array[m_suffix.Index].Value }; }
                set
                {
                    object[] values = (object[])value;
                    if (values.Length != 1)
                    {
                        throw new ScpiException(ScpiException.ParameterNotAllowed, "Parameter not allowed");
                    }
                    m_array[m_suffix.Index].Value = values[0];
                }
            }
        }

        private ScpiParameterArray m_ScpiParameterArray;

        private ScpiParameterArray ScpiParameterArrayOnce(SANumericSuffixDataElement numericSuffix)
        {
            if (m_ScpiParameterArray == null)
            {
                OnCreatingScpiNode(numericSuffix);
                ScpiParameter element = Keysight.SA.AppCommon.ScpiExtender.CreateScpiParameter(CreateParameter());
                m_ScpiParameterArray = element == null ? null : new ScpiParameterArray(element, new ElementValues(this, numericSuffix));
            }
            return m_ScpiParameterArray;
        }

        ScpiQuery Keysight.SA.AppCommon.IScpiProvider.CreateScpiQuery(SANumericSuffixDataElement numericSuffix)
        {
            return OnCreateScpiQuery(ScpiParameterArrayOnce(numericSuffix), numericSuffix);
        }

        ScpiCommand Keysight.SA.AppCommon.IScpiProvider.CreateScpiCommand(SANumericSuffixDataElement numericSuffix)
        {
            return OnCreateScpiCommand(ScpiParameterArrayOnce(numericSuffix), numericSuffix);
        }

        #endregion
    }
}
