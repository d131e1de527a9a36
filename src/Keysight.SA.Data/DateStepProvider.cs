/*
 * Steps a date stored as the number YYYYMMDD by whole days through DateTime arithmetic, and
 * returns the result in the same packed form.
 */
using System;
using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Steps a date kept as YYYYMMDD by whole days, carrying into months and years.
    /// </summary>
    public class DateStepProvider : INumericStepProvider, INumericStepProvider<double>
    {
        public double GetNextValue(double currentValue, int stepCount)
        {
            // Any fraction is dropped by the cast. Example: 20240229 splits into year 2024, month
            // 2 and day 29, and one step gives 20240301.
            int ymd = (int)currentValue;
            int year = ymd / 10000;
            int month = (ymd - year * 10000) / 100;
            int day = ymd - year * 10000 - month * 100;

            DateTime date;
            try
            {
                date = new DateTime(year, month, day).AddDays(stepCount);
            }
            catch (ArgumentOutOfRangeException)
            {
                // An invalid date, such as month 13 or day 0, or a step beyond DateTime's range,
                // leaves the value unchanged.
                return currentValue;
            }
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }
    }
}
