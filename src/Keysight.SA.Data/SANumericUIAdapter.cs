namespace Keysight.SA.Data
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Formats a numeric parameter's value by its format string and reads numbers typed by the user.
    /// A format "A&lt;n&gt;" (accuracy) shows n digits after the point; other formats are .NET numeric formats.
    /// </summary>
    public class SANumericUIAdapter
    {
        public string FormatString { get; set; }

        public IFormatProvider FormatProvider { get; set; }

        public string Format(object value)
        {
            IFormattable formattable = value as IFormattable;
            IFormatProvider provider = FormatProvider ?? CultureInfo.InvariantCulture;
            if (formattable != null && !string.IsNullOrEmpty(FormatString))
            {
                int digits;
                if (FormatString[0] == 'A' && int.TryParse(FormatString.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out digits))
                {
                    return formattable.ToString("F" + digits, provider);
                }
                return formattable.ToString(FormatString, provider);
            }
            return Convert.ToString(value, provider);
        }

        public object Parse(string text, Type valueType)
        {
            double number = double.Parse(text.Trim(), NumberStyles.Float, FormatProvider ?? CultureInfo.InvariantCulture);
            return Convert.ChangeType(number, valueType, CultureInfo.InvariantCulture);
        }
    }
}
