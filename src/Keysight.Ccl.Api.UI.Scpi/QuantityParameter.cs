using System;
using System.Globalization;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI numeric argument with an optional unit suffix (1 GHz, 10MS, -20 dBm, 5e-3 V): the
    /// suffix's multiplier scales the number to the unit the data element keeps. A suffix of another unit
    /// than the data element's (a time's is S) is refused. Answered as a plain number.
    /// </summary>
    public class QuantityParameter : ScpiParameter
    {
        /// <summary>
        /// Units are tried in this order with EndsWith, so each compound unit must come before a
        /// shorter unit it ends with: DBMV, DBUV and DBV before V, and DBUA and DBA before A.
        /// Otherwise "10 DBMV" would match V with the prefix "DBM" and be refused.
        /// </summary>
        private static readonly string[] Units = { "HZ", "SEC", "S", "DBMV", "DBUV", "DBUA", "DBM", "DBV", "DBA", "DB", "V", "A", "W", "OHM", "PCT", "DEG", "RAD" };

        public QuantityParameter(DataElement dataElement)
            : base(dataElement)
        {
        }

        public DataElement DataElement
        {
            get { return (DataElement)Setting; }
        }

        public override object ParseValue(string text)
        {
            TimeDataElement time = Setting as TimeDataElement;
            DoubleDataElement number = Setting as DoubleDataElement;
            // A time element expects S. A double element expects its own Unit. Any other element
            // passes null, which accepts any unit.
            return ParseQuantity(text, time != null ? "S" : number != null ? number.Unit : null);
        }

        public override string Format()
        {
            double value = Convert.ToDouble(Setting.Value, CultureInfo.InvariantCulture);
            TimeDataElement time = Setting as TimeDataElement;
            if (time != null && time.Accuracy != null)
            {
                // A time with an Accuracy is answered with that many fixed decimals. Everything
                // else uses "R", so the text parses back to the same double.
                return value.ToString("F" + time.Accuracy.Digits, CultureInfo.InvariantCulture);
            }
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a decimal number followed by an optional suffix: an SI prefix (G, MA or M for mega before
        /// HZ and OHM, K, M for milli, U, N, P) and a unit: the given one, any when null (another posts -131).
        /// </summary>
        public static double ParseQuantity(string text, string unit = null)
        {
            // Scans the longest run that can be a number. An 'e' or 'E' counts only after the
            // first character and before a sign or digit, so "5e-3V" splits into "5e-3" and "V".
            // In "1 EV" the E is left in the suffix.
            int end = 0;
            while (end < text.Length && ("+-.0123456789".IndexOf(text[end]) >= 0 ||
                ((text[end] == 'e' || text[end] == 'E') && end > 0 && end + 1 < text.Length && "+-0123456789".IndexOf(text[end + 1]) >= 0)))
            {
                end++;
            }
            double number;
            // No leading digits (for example "GHZ", or empty text), or a run TryParse rejects (for
            // example "1.2.3"), is a data type error.
            if (end == 0 || !double.TryParse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new ScpiException(ScpiException.DataTypeError, "Data type error;number expected: " + text);
            }
            // The suffix is trimmed and upper-cased, so "1 ghz" and "1GHz" both give the suffix
            // "GHZ".
            string suffix = text.Substring(end).Trim().ToUpperInvariant();
            if (suffix.Length == 0)
            {
                return number;
            }
            return number * Multiplier(suffix, text, unit);
        }

        private static double Multiplier(string suffix, string text, string expected)
        {
            foreach (string unit in Units)
            {
                if (suffix.EndsWith(unit))
                {
                    // SEC is treated as S when compared with the expected unit. A suffix in a
                    // different unit stops the search and ends in the invalid-suffix error.
                    if (expected != null && expected != (unit == "SEC" ? "S" : unit))
                    {
                        break;
                    }
                    string prefix = suffix.Substring(0, suffix.Length - unit.Length);
                    // Before HZ and OHM, M means mega ("1MHZ" gives 1e6). Before any other unit it
                    // means milli.
                    if (prefix == "M" && (unit == "HZ" || unit == "OHM"))
                    {
                        return 1e6;
                    }
                    // dB units and PCT take no prefix, so "3 KDB" is refused.
                    if (unit.StartsWith("DB") || unit == "PCT")
                    {
                        if (prefix.Length == 0)
                        {
                            return 1;
                        }
                        break;
                    }
                    switch (prefix)
                    {
                        case "": return 1;
                        case "G": return 1e9;
                        // MA is mega for every unit, so "10MS" gives 0.01 s but "10MAS" gives 1e7
                        // s.
                        case "MA": return 1e6;
                        case "K": return 1e3;
                        case "M": return 1e-3;
                        case "U": return 1e-6;
                        case "N": return 1e-9;
                        case "P": return 1e-12;
                    }
                    // A prefix not listed above, for example "X" in "XV", is an invalid suffix.
                    break;
                }
            }
            throw new ScpiException(ScpiException.InvalidSuffix, "Invalid suffix;" + text);
        }
    }
}
