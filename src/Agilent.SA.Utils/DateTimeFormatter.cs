using System;
using System.Globalization;
using System.Threading;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Provides a set of methods to get a string from a DateTime object for usual usage.
    /// 
    /// The methods of this class use the current culture's setting, unless otherwise requested.
    /// </summary>
    public class DateTimeFormatter
    {
        /// <summary>
        /// Format for DateTime.ToString() to get a full date expression in en-US.
        /// Then it will be converted according the current CultureInfo. 
        /// </summary>
        public const string DATE_PATTERN_FULL_enUS="dddd, MMMM dd, yyyy";
    
        /// <summary>
        /// Format for DateTime.ToString() to get a short time expression with AM/PM in en-US.
        /// Then it will be converted according the current CultureInfo. 
        /// </summary>
        public const string TIME_PATTERN_AMPM_enUS = "h:mm:ss tt";

        /// <summary>
        /// The format for DateTime.ToString() to get a short date expression in en-US.
        /// Then it will be converted according to the current CultureInfo. 
        /// </summary>
        public const string DATE_PATTERN_SHORT1_enUS = "MMM dd, yyyy";

        /// <summary>
        /// The format for DateTime.ToString() to get a Military short time in en-US.
        /// Then it will be converted according to the current CultureInfo. 
        /// </summary>
        public const string TIME_PATTERN_MILITARY = "HH:mm:ss";

        /// <summary>
        /// Gets the string representing "long date"(full date) for the specified DateTime in en-US format. Additinally converted into system local culture.
        /// </summary>
        /// <param name="date">DateTime object to convert any format</param>
        /// <returns>a string representing the long date in en-US format. ex. "Monday, April 16, 2012"</returns>
        public static string GetLongDate(DateTime date)
        {
            // Custom patterns keep the en-US order, but day and month names come from the current
            // culture.
            return date.ToString(DATE_PATTERN_FULL_enUS);
        }

        /// <summary>
        /// Gets the string representing "long time"(time) for the specified DateTime in en-US format. Additinally converted into system local culture.
        /// </summary>
        /// <param name="date">DateTime object to convert any format</param>
        /// <returns>a string representing the long time in en-US format. ex. "12:34:56 PM"</returns>
        public static string GetLongTime(DateTime date)
        {
            // "tt" uses the current culture's AM/PM designator.
            return date.ToString(TIME_PATTERN_AMPM_enUS);
        }

        /// <summary>
        /// Gets the string representing the long date and the long time for the specified DateTime in en-US format. Additinally converted into system local culture
        /// </summary>
        /// <param name="date">DateTime object to convert into any format</param>
        /// <returns>string representing the long date and the long time in en-US format. ex. "Monday, April 16, 2012 12:34:56 PM"</returns>
        public static string GetShortMonthMilitaryTime(DateTime date)
        {
            // Joins the long date and the 12-hour time, e.g. "Monday, April 16, 2012 12:34:56 PM".
            return GetLongDate(date) + " " + GetLongTime(date);
        }

        /// <summary>
        /// Gets the string representing short month date for the specified DateTime in en-US format. Additinally converted into system local culture.
        /// </summary>
        /// <param name="date">DateTime object to convert any format</param>
        /// <returns>a string representing short month date in en-US format. ex. "Apr 16, 2012"</returns>
        public static string GetShortMonthDate(DateTime date)
        {
            return date.ToString(DATE_PATTERN_SHORT1_enUS);
        }

        /// <summary>
        /// Gets the string representing military time for the specified DateTime in en-US format. Additinally converted into system local culture.
        /// </summary>
        /// <param name="date">DateTime object to convert into any format</param>
        /// <returns>string representing military time in en-US format. ex. "14:23:55"</returns>

        public static string GetMilitaryTime(DateTime date)
        {
            // "HH" gives a zero-padded 24-hour time, so 2:05 PM becomes "14:05:00". ':' is the
            // culture's time separator.
            return date.ToString(TIME_PATTERN_MILITARY);
        }

        /// <summary>
        /// Gets the string representing short month, military time for the specified DateTime in en-US format. Additinally converted into system local culture
        /// </summary>
        /// <param name="date">DateTime object to convert into any format</param>
        /// <param name="isValidDate">if false, returns defaultReturn</param> 
        /// <param name="defaultReturn">the String to return if isValidDate is false</param>
        /// <returns>string representing the short month, military time in en-US and current culture format. ex. "Apr 16, 2012; 14:23:55"</returns>

        public static string GetShortMonthMilitaryTime(DateTime date, bool isValidDate, string defaultReturn = "")
        {
            if (isValidDate)
            {
                // The date and time are joined with "; ", e.g. "Apr 16, 2012; 14:23:55".
                return GetShortMonthDate(date) + "; " + GetMilitaryTime(date);
            }
            return defaultReturn;
        }

        /// <summary>
        /// Gets the short date and the short time of the given DateTime
        /// formatted with the en-US culture.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>the short date and the short time separated by a space</returns>        
        public static string GetDateAndTimeStandard(DateTime time)
        {
            // Only the current thread's culture is swapped. The finally block restores it even if
            // formatting throws.
            var originalCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // The en-US short patterns give output such as "4/16/2012 2:23 PM".
                return time.ToShortDateString() + " " + time.ToShortTimeString();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }
        }

        /// Parse a string containing any date/time information with the en-US culture
        public static DateTime? ParseDateAndTimeStandard(string datetime)
        {
            var originalCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // TryParse reads the input with the swapped culture, so "04/05/2012" is read as
                // April 5.
                DateTime result = DateTime.MinValue;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                if (!DateTime.TryParse(datetime, out result))
                {
                    // Null or unparsable input gives null instead of an exception.
                    return null;
                }

                return result;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }
        }
    }
}
