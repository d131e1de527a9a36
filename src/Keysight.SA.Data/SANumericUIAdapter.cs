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

        /// <summary>
        /// Shows a quantity in its unit with the SI prefix that suits its size (1.5 GHz, 20 ms), the number
        /// scaled by the prefix formatted as <see cref="Format(object)"/> does; prefixes run from
        /// <paramref name="smallestFactor"/> to <paramref name="largestFactor"/>.
        /// </summary>
        public string Format(double value, string unit, double smallestFactor, double largestFactor)
        {
            int chosen = -1;
            for (int i = 0; i < s_PrefixFactors.Length; i++)
            {
                double factor = s_PrefixFactors[i];
                if (factor > largestFactor || factor < smallestFactor || s_Prefixes[i] == "u")
                {
                    continue;
                }
                chosen = i;
                if (value == 0 || double.IsNaN(value) || double.IsInfinity(value) ? factor <= 1 : Math.Abs(value) >= factor)
                {
                    break;
                }
            }
            return Format(value / s_PrefixFactors[chosen]) + " " + s_Prefixes[chosen] + unit;
        }

        /// <summary>
        /// Reads a number that may be followed by the unit, with or without an SI prefix (1.5 GHz, 1.5e9, 20ms, 3 us).
        /// </summary>
        public object Parse(string text, Type valueType, string unit)
        {
            string number = text.Trim();
            double factor = 1;
            if (number.EndsWith(unit, StringComparison.OrdinalIgnoreCase))
            {
                number = number.Substring(0, number.Length - unit.Length).TrimEnd();
                for (int i = 0; i < s_Prefixes.Length; i++)
                {
                    if (s_Prefixes[i].Length > 0 && number.EndsWith(s_Prefixes[i], StringComparison.Ordinal))
                    {
                        number = number.Substring(0, number.Length - 1).TrimEnd();
                        factor = s_PrefixFactors[i];
                        break;
                    }
                }
            }
            double value = (double)Parse(number, typeof(double)) * factor;
            return Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
        }

        private static readonly string[] s_Prefixes = { "T", "G", "M", "k", "", "m", "\u00b5", "u", "n", "p" };

        private static readonly double[] s_PrefixFactors = { 1e12, 1e9, 1e6, 1e3, 1, 1e-3, 1e-6, 1e-6, 1e-9, 1e-12 };
    }
}
