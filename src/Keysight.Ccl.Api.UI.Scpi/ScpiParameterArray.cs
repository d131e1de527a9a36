using System;
using System.Collections.Generic;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI argument that is a comma separated list of values of one kind: the form of a
    /// parameter array. Each value is parsed and formatted by the element parameter.
    /// </summary>
    public class ScpiParameterArray : ScpiParameter
    {
        private readonly ScpiParameter m_element;

        public ScpiParameterArray(ScpiParameter element, IScpiSetting values)
            : base(values)
        {
            m_element = element;
        }

        /// <summary>
        /// The parameter that parses and formats one value of the list.
        /// </summary>
        public ScpiParameter Element
        {
            get { return m_element; }
        }

        public override object ParseValue(string text)
        {
            List<object> values = new List<object>();
            foreach (string item in ScpiText.SplitArguments(text))
            {
                values.Add(m_element.ParseValue(item));
            }
            return values.ToArray();
        }

        public override string Format()
        {
            object value = Setting.Value;
            System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
            if (items == null || value is string)
            {
                return base.Format();
            }

            List<string> texts = new List<string>();
            object saved = m_element.Setting.Value;
            foreach (object item in items)
            {
                m_element.Setting.Value = item;
                texts.Add(m_element.Format());
            }
            m_element.Setting.Value = saved;
            return string.Join(",", texts.ToArray());
        }
    }
}
