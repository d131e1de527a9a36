namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter holding a list of values; <see cref="ElementType"/> is a parameter of the kind of one
    /// element, which reads and checks each element parsed from text. A list longer than
    /// <see cref="MaxLength"/> is refused.
    /// </summary>
    [DesignerCategory("")]
    public class ListParameter : Parameter, IListParameter
    {
        private IParameter m_ElementType;

        public ListParameter()
            : base(new DataElement(), typeof(ListValue), null)
        {
            MaxLength = int.MaxValue;
        }

        public new ListValue Value
        {
            get { return (ListValue)base.Value; }
            set { base.Value = value; }
        }

        public new ListValue DefaultValue
        {
            get { return (ListValue)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        public new ListValue PreviousValue
        {
            get { return (ListValue)base.PreviousValue; }
        }

        public IParameter ElementType
        {
            get { return m_ElementType; }
            set { m_ElementType = value; }
        }

        public int MaxLength { get; set; }

        /// <summary>
        /// Takes a list value; one of another kind than the parameter holds (a plain list for a typed
        /// one) is copied into a list of the kind held, its elements converted to that kind's element type.
        /// </summary>
        public override object Validate(object value)
        {
            ListValue list = (ListValue)base.Validate(value);
            if (list != null && list.Length > MaxLength)
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.InvariantCulture, "{0}: {1} elements, at most {2} allowed", Key, list.Length, MaxLength), value);
            }
            ListValue held = (ListValue)(InternalCachedValue ?? base.DefaultValue);
            if (list == null || held == null || held.GetType().IsInstanceOfType(list))
            {
                return list;
            }
            Array elements = list.ToArray();
            Array array = Array.CreateInstance(held.ElementType, elements.Length);
            for (int i = 0; i < elements.Length; i++)
            {
                array.SetValue(ToElementType(elements.GetValue(i), held.ElementType, value), i);
            }
            return Activator.CreateInstance(held.GetType(), array);
        }

        /// <summary>
        /// Reads a comma-separated list: each element through <see cref="ElementType"/> (converted and
        /// limited as that parameter does).
        /// </summary>
        public override void Parse(string parseString)
        {
            string[] texts = parseString.Trim().Length == 0 ? new string[0] : parseString.Split(',');
            Type elementType = Value != null ? Value.ElementType : ((Parameter)m_ElementType).ValueType;
            Array array = Array.CreateInstance(elementType, texts.Length);
            for (int i = 0; i < texts.Length; i++)
            {
                array.SetValue(ToElementType(m_ElementType.Validate(texts[i].Trim()), elementType, parseString), i);
            }
            Value = new ListValue(array);
        }

        private static object ToElementType(object element, Type elementType, object value)
        {
            if (element == null || elementType.IsInstanceOfType(element))
            {
                return element;
            }
            try
            {
                if (elementType.IsEnum)
                {
                    return Enum.ToObject(elementType, element);
                }
                return Convert.ChangeType(element, elementType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new InvalidParameterValueException(e.Message, value);
            }
        }

        /// <summary>
        /// The elements, each in the element parameter's format, separated by commas.
        /// </summary>
        protected override string FormatValue(object value)
        {
            ListValue list = value as ListValue;
            if (list == null)
            {
                return string.Empty;
            }
            string format = m_ElementType != null ? m_ElementType.FormatString : null;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < list.Length; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }
                IFormattable element = list[i] as IFormattable;
                text.Append(element != null && !string.IsNullOrEmpty(format) && !(list[i] is Enum)
                    ? element.ToString(format, FormatProvider ?? CultureInfo.InvariantCulture)
                    : Convert.ToString(list[i], FormatProvider ?? CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }
    }
}
