using System;
using System.ComponentModel;
using System.Globalization;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;
using Keysight.SA.Data.CdfExtensions;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter for parameters that use data and time.
    /// </summary>
    [DesignerCategory("")]
    public class TimeOfDayParameter : DoubleParameter, Keysight.SA.Data.ITimeOfDayParameter, Agilent.SA.InstInterfaces.IFormattedString
    {
        #region Private member variables

        /// <summary>
        /// These fields hold the decoded Value. Value encodes hours*10000 + minutes*100 + seconds,
        /// so 13:45:30.5 is 134530.5. For negative times, m_hour carries the sign and
        /// m_minute/m_second hold magnitudes.
        /// </summary>
        private int m_hour;
        private int m_minute;
        private double m_second;
        private bool m_displayFraction = true;
        private String m_timeString;
        private bool m_negativeTimesAllowed;

        #endregion

        #region Public member variables
        /// <summary>
        /// Stores internal value of hour.
        /// </summary>
        public int Hour
        {
            get
            {
                return m_hour;
            }
        }

        /// <summary>
        /// Stores internal value of minute.
        /// </summary>
        public int Minute
        {
            get
            {
                // The sign comes from Value, not m_hour, so a time under an hour still reads
                // negative. For example, -3000 (-00:30:00) has m_hour 0 and Minute -30.
                if (this.Value < 0)
                {
                    return -1 * m_minute;
                }
                else
                {
                    return m_minute;
                }
            }
        }

        /// <summary>
        /// Stores internal value of second.
        /// </summary>
        public double Second
        {
            get
            {
                if (this.Value < 0)
                {
                    return -1 * m_second;
                }
                else
                {
                    return m_second;
                }
            }
        }

        /// <summary>
        /// Returns a TimeSpan representing the current time.
        /// </summary>
        public TimeSpan Timespan
        {
            get
            {
                TimeSpan span = TimeSpan.Zero;
                try
                {
                    // Built from magnitudes, then negated. For example, 45.5 s gives sec 45 and ms
                    // 500. Any failure while building returns TimeSpan.Zero.
                    int sec = (int)Math.Floor(m_second);
                    int ms = (int)(Math.Round((m_second - sec) * 1e3));
                    span = new TimeSpan(0, Math.Abs(m_hour), m_minute, sec, ms);
                    if (this.Value < 0)
                    {
                        span = span.Negate();
                    }
                }
                catch
                {
                    span = TimeSpan.Zero;
                }
                return span;
            }
        }

        /// <summary>
        /// Returns the current time formatted as a string.
        /// </summary>
        public string FormattedString
        {
            get
            {
                return m_timeString;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor that allows definition of negative times and the display of ms.
        /// </summary>
        /// <param name="negativeAllowed">
        /// 'True' sets the parameter to display negative time values.
        /// </param>
        /// <param name="displayFractionalSeconds">
        /// 'True' displays the fractional representation of seconds in the formatted
        /// string.
        /// </param>
        public TimeOfDayParameter(bool negativeAllowed, bool displayFractionalSeconds)
            : this()
        {
            m_negativeTimesAllowed = negativeAllowed;
            m_displayFraction = displayFractionalSeconds;
            // this() decoded Value before these flags were set, so the fields and string are
            // rebuilt with them.
            this.OnValueChanged(this.Value, null);
        }

        /// <summary>
        /// Constructor that calculates and sets values associated with the
        /// parameter's current value
        /// </summary>
        public TimeOfDayParameter()
        {
            // The handler is attached before the first decode so that every later change of Value
            // re-decodes.
            this.ValueChanged += new EventHandler(this.OnValueChanged);
            this.OnValueChanged(this.Value, null);
        }
        #endregion

        #region Private and internal methods
        private void CheckHour()
        {
            int maxHour;
            int minHour;
            this.GetMinMaxHour(out maxHour, out minHour);

            if (m_hour > maxHour)
            {
                m_hour = maxHour;
            }
            else
            {
                if (m_hour < minHour)
                {
                    m_hour = minHour;
                }
            }
        }

        private void CheckMinute()
        {
            if (m_minute > 59)
            {
                m_minute = 0;
                m_hour++;
               CheckHour();
            }
            else
            {
                if (m_minute < 0)
                {
                    if (m_hour >=0)
                    {
                        m_minute = (int)(60 - 1);
                        m_hour--;
                        this.CheckHour();
                    }
                    else
                    {
                        m_minute = 0;
                    }
                }
            }
        }

        private void CheckSecond()
        {
            // order is important here so must check rounding before checking maximum
            if ((m_second < 1e-7) || (m_second > 99.9))
            {
                if (m_minute > 0 || m_hour >= 0)
                {
                    m_second = 59.999999;
                    m_minute--;
                }
                else
                {
                    m_second = 0;
                }
            }
            else if (m_second > 59.9999999)
            {
                m_second = 0;
                m_minute++;
                this.CheckMinute();
            }
        }

        /// <summary>
        /// Hours must lie in the inclusive range from GetMinMaxHour, minutes in 0..59, and seconds
        /// in [0, 60).
        /// </summary>
        private bool IsValidTime(int hour, int minute, double second)
        {
            int maxHour;
            int minHour;
            this.GetMinMaxHour(out maxHour, out minHour);
            if ((hour > maxHour)
                || (hour < minHour)
                || (minute >= 60)
                || (minute < 0)
                || (second >= 60)
                || (second < 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The range is 0..23, or -12..12 when negative times are allowed.
        /// </summary>
        private void GetMinMaxHour(out int maxHour, out int minHour)
        {
            maxHour = 23;
            minHour = 0;
            if (m_negativeTimesAllowed)
            {
                maxHour = 12;
                minHour = -12;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // Integer division truncates toward zero, so for a negative Value all three parts come
            // out negative. For example, -13045.5 gives -1, -30 and -45.5. Minutes and seconds are
            // flipped to magnitudes below.
            int hours = (int)this.Value / 10000;
            int minutes = ((int)this.Value - (hours * 10000)) / 100;
            double seconds = this.Value - (hours * 10000) - (minutes * 100);

            if (m_negativeTimesAllowed && this.Value < 0)
            {
                minutes *= -1;
                seconds *= -1;
            }

            // If time is invalid, fall back to old time
            // We must take parameter constraints into consideration since we may be
            // called prior to them being applied to the Value and we want to make sure
            // we check validity against the constraints.
            if (!IsValidTime(hours, minutes, seconds))
            {
                // An invalid Value is replaced by PreviousValue. The fields and string keep the
                // last valid time because of the return.
                this.Value = this.PreviousValue;
                return;
            }

            m_hour = hours;
            m_minute = minutes;
            m_second = seconds;

            // Rounds to six fractional digits using the seventh. For example, .1234567 gives
            // 123456 with rounding digit 7, so the result is 123457.
            int wholeSeconds = (int)m_second;
            int microseconds = (int)((m_second - wholeSeconds) * 1000000);
            int roundingDigit = (int)((m_second - wholeSeconds) * 10000000) - (microseconds * 10);
            if (roundingDigit >= 5)
            {
                microseconds += 1;
            }

            // The clamp keeps rounding from carrying into whole seconds. For example, .9999996
            // stays 999999 and never becomes 1000000.
            if (microseconds > 999999)
            {
                microseconds = 999999;
            }

            string hour = m_hour.ToString();
            string minute = m_minute.ToString();
            string sec = wholeSeconds.ToString();
            string microsec = microseconds.ToString();

            // Hours are zero-padded. Negative hours above -10 are written "-0N", and an hour of 0
            // with a negative Value becomes "-00", so -3000 shows as "-00:30:00.000000".
            if (m_hour < 10 && this.Value >= 0)
            {
                hour = "0" + hour;
            }
            else if (m_hour > -10 && this.Value < 0)
            {
                int minusHour = m_hour * -1;
                hour = "-0" + minusHour.ToString();
            }

            if (m_minute < 10)
            {
                minute = "0" + minute;
            }

            if (m_second < 10)
            {
                sec = "0" + sec;
            }

            for (; microsec.Length < 6; )
            {
                microsec = "0" + microsec;
            }

            // The result is HH:MM:SS, with ".ffffff" added only when m_displayFraction is set.
            m_timeString = hour + ":"
              + minute + ":" + sec;

            if (m_displayFraction)
            {
                m_timeString += "." + microsec;
            }
        }

        /// <summary>
        /// Returns the timepart, a string, of the value which is split into a
        /// date and time portion. The string is formatted to i.e. "00:00:00.000000"
        /// </summary>
        /// <returns>
        /// The timepart.
        /// </returns>
        private string GetTimeValue()
        {
            return this.FormattedString;
        }

        /// <summary>
        /// Called from scpi, takes a string parameter and sets the time from that string.
        /// <para>
        /// Recognized formats are: 00:00:00.000, 0:00:00.
        /// </para>
        /// </summary>
        /// <param name="time">
        /// Input string.
        /// </param>
        private void SetTimeValue(string time)
        {
            // Needs exactly three colon-separated parts. Any rejection reports an invalid-argument
            // error and leaves Value unchanged.
            string[] parts = time.Split(':');
            if (parts.Length != 3)
            {
                LxiErrors.InvalidArgumentError(time);
                return;
            }

            int hour;
            int minute;
            double second;
            // The sign is read from the text because "-0" parses to hour 0.
            bool negative = parts[0].Trim().StartsWith("-");

            if (!int.TryParse(parts[0], out hour) || 
                !int.TryParse(parts[1], out minute) ||
                !double.TryParse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out second) ||
                !IsValidTime(hour, minute, second) ||
                (negative && !m_negativeTimesAllowed) ||
                minute > 59 ||
                minute < 0 ||
                second > 59.999999 ||
                second < 0)
            {
                LxiErrors.InvalidArgumentError(time);
                return;
            }

            if (negative)
            {
                // Minutes and seconds are subtracted so they follow the hour's sign. For example,
                // "-1:30:45" gives -13045, and "-0:30:00" gives -3000.
                this.Value = (hour * 10000) - (minute * 100) - second;
            }
            else
            {
                this.Value = (hour * 10000) + (minute * 100) + second;
            }
        }
        #endregion

        #region Scpi Framework

        /// <summary>
        /// Creates the SCPI query that returns the formatted time.
        /// </summary>
        /// <param name="scpiParameter">
        /// Not used.
        /// </param>
        /// <returns>
        /// The SCPI query.
        /// </returns>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameter scpiParameter)
        {
            // The query returns FormattedString, so it carries the fraction only when
            // m_displayFraction is set.
            Keysight.Ccl.Api.UI.Scpi.StringParameter sp = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));

            QueryUIAction sqa = new QueryUIAction(new GetStringDelegate(GetTimeValue), sp.DataElement, null);
            return new ScpiQuery(null, sqa, sp);
        }

        /// <summary>
        /// Creates the SCPI command that sets the time from a string.
        /// </summary>
        /// <param name="scpiParameter">
        /// Not used.
        /// </param>
        /// <returns>
        /// The SCPI command.
        /// </returns>
        protected override SAScpiCommand OnCreateScpiCommand(ScpiParameter scpiParameter)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter sp = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            ActionDelegate action = new ActionDelegate(this.SetTimeValue);
            CommandUIAction scpiAction = new CommandUIAction(action, null, sp.DataElement);
            ImmediateAction rst = new ImmediateAction();
            return new SAScpiCommand(rst, new ScpiParameter[] { sp }, scpiAction);
        }

        #endregion
    }
}
