/*
 * Parses unit strings into numeric multipliers and formats frequencies with an engineering prefix.
 */
using System;
using System.Globalization;

using Agilent.SA.Utils;

namespace Agilent.SA.Instrument.Shared.Utils
{
    public static class UnitString
    {
        /// <summary>
        /// For "2.5 MHz", the text starts with a digit, so the regex splits it into "2.5" and
        /// "MHz", giving 2.5 times 1e6. Only the first letter selects a prefix; an unknown letter
        /// leaves the multiplier as is.
        /// </summary>
        public static double Convert(string unit)
        {
            double theMultiplierToApply = 1;
            if (unit.Length > 0 && !Char.IsLetter(unit, 0))
            {
                System.Text.RegularExpressions.Match m = unitMatch.Match(unit);
                if (m.Groups[0].Length > 0)
                {
                    if (double.TryParse(m.Groups[1].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out theMultiplierToApply) == false)
                    {
                        theMultiplierToApply = 1;
                    }
                }

                unit = m.Groups[2].ToString();
            }

            if (unit.Length == 0) return theMultiplierToApply;

            if (unit[0] == 'G') theMultiplierToApply *= 1e9;
            else if (unit[0] == 'M') theMultiplierToApply *= 1e6;
            else if (unit[0] == 'K' || unit[0] == 'k') theMultiplierToApply *= 1e3;
            else if (unit[0] == 'm') theMultiplierToApply *= 1e-3;
            else if (unit[0] == 'u') theMultiplierToApply *= 1e-6;
            else if (unit[0] == 'n') theMultiplierToApply *= 1e-9;
            else if (unit[0] == 'p') theMultiplierToApply *= 1e-12;

            return theMultiplierToApply;
        }

        /// <summary>
        /// For 1500: 1500 exceeds 1000, so newAccuracy becomes 3 and units 1e6. Then it divides by
        /// 1e3, giving "1.500". Exactly 1000 divides by units itself, giving "1.000". The sign is
        /// dropped.
        /// </summary>
        public static string DoubleToFrequencyString(double d, bool returnHzAccuracy, int accuracy)
        {
            int newAccuracy = 0;
            long units = 1000;

            while (true)
            {
                if (Math.Abs(d) <= units)
                {
                    if (Math.Abs(d) == units) newAccuracy += 3;

                    if (returnHzAccuracy)
                        return String.Format("{0:F" + newAccuracy + "}", Math.Abs(d) / (Math.Abs(d) < units ? units / 1e3 : units));
                    else
                        return String.Format("{0:F" + accuracy + "}", Math.Abs(d) / (Math.Abs(d) < units ? units / 1e3 : units));
                }
                else
                {
                    newAccuracy += 3;
                    units *= (long)1e3;
                }
            }
        }

        public static string FreqUnitString(double f)
        {
            // decides whether freq is in Hz, kHz, MHz or GHz
            int unit = (int)Math.Floor(Math.Log10(Math.Abs(f)) / 3);
            if (unit == 0) return "Hz";
            if (unit == 1) return "kHz";
            if (unit == 2) return "MHz";
            if (unit == 3) return "GHz";
            return "Hz";
        }

        /// <summary>
        /// Group 1 greedily takes everything up to the last digit; group 2 takes the next run of
        /// non-space characters.
        /// </summary>
        static System.Text.RegularExpressions.Regex unitMatch = new System.Text.RegularExpressions.Regex(@"(.*\d)\s*(\S*)");
    }
}
