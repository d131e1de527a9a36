namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI boolean argument: ON, OFF, or a number (0 is false, any other value true); answered as 1 or 0.
    /// </summary>
    public class BoolParameter : ScpiParameter
    {
        public BoolParameter(DataElement dataElement)
            : base(dataElement)
        {
        }

        public BooleanDataElement DataElement
        {
            get { return Setting as BooleanDataElement; }
        }

        public override object ParseValue(string text)
        {
            return ParseBoolean(text);
        }

        public override string Format()
        {
            return true.Equals(Setting.Value) ? "1" : "0";
        }

        /// <summary>
        /// Parses ON|OFF|1|0 (any number: rounded, non-zero is true).
        /// </summary>
        public static bool ParseBoolean(string text)
        {
            if (string.Equals(text, "ON", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(text, "OFF", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            double number;
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                return System.Math.Round(number) != 0;
            }
            throw new ScpiException(ScpiException.IllegalParameterValue, "Illegal parameter value;ON|OFF|1|0 expected: " + text);
        }
    }
}
