/*
 * Holds a date as an integer in YYYYMMDD form and validates it on every change. The ValueChanged
 * handler splits the number into year, month and day. A value that is not a real calendar date, or
 * falls before year 2000, posts an advisory message and is replaced by PreviousValue. A valid
 * value updates the stored parts and rebuilds the "yyyy/MM/dd" string. The Year, Month, Day and
 * FormattedString setters change only their own field and leave Value and the other fields as they
 * are.
 */
using System.ComponentModel;
using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;

namespace Keysight.SA.Data
{
    [DesignerCategory("")]
    public class DateFormatParameter : IntParameter, IFormattedString
    {
        /// <summary>
        /// This floor is used both by the validation and by the clamp in Datetime.
        /// </summary>
        const int MinimumYear = 2000;

        int m_year = 0;
        int m_month = 0;
        int m_day = 0;

        string m_dateString;

        /// <summary>
        /// Calendar Year
        /// </summary>
        public int Year
        {
            get { return m_year; }
            set
            {
                m_year = value;
            }
        }

        /// <summary>
        /// Calendar Month
        /// </summary>
        public int Month
        {
            get { return m_month; }
            set
            {
                m_month = value;
            }

        }
        /// <summary>
        /// Calendar Day of Month
        /// </summary>
        public int Day
        {
            get { return m_day; }
            set
            {
                m_day = value;
            }
        }
        public string FormattedString
        {
            get { return m_dateString; }
            set
            {
                m_dateString = value;
            }
        }

        /// <summary>
        /// Calendar Datetime
        /// </summary>
        public DateTime Datetime
        {
            // Built from the stored parts, not from Value. An impossible combination such as the
            // initial 0/0/0 falls back to MinValue, and any year below 2000 becomes 2000-01-01.
            get
            {
                DateTime retVal = DateTime.MinValue;
                try
                {
                    retVal = new DateTime(m_year, m_month, m_day);
                }
                catch
                {
                    retVal = DateTime.MinValue;
                }
                if (retVal.Year < MinimumYear)
                    retVal = new DateTime(MinimumYear, 1, 1);
                return retVal;
            }
        }

        public DateFormatParameter()
            : base()
        {
            ValueChanged += OnValueChanged;
        }

        /// <summary>
        /// Minimum parameter Value check
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        bool CheckValidDate(int year, int month, int day)
        {
            bool isValid = true;
            try
            {
                // A year below 2000 fails before any DateTime is built. A bad month or day, such
                // as 13 or February 30, makes the constructor throw, and the catch turns that into
                // false.
                if (year < MinimumYear)
                    isValid = false;
                else
                {
                    DateTime newTheDate = new DateTime(year, month, day);
                    isValid = newTheDate.Year >= MinimumYear;
                }
            }
            catch
            {
                isValid = false;
            }
            if (!isValid)
            {
                // Without a message service the rejection is silent, but the value is still
                // reverted.
                IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                if (msgService != null)
                    msgService.PostAdvisoryMsg(String.Format("Invalid Format. Please enter the Date with YYYYMMDD format."));
            }
            return isValid;
        }
        void OnValueChanged(object sender, EventArgs e)
        {

            // For example, 20240315 gives year 2024, month (20240315 - 20240000) / 100 = 3, and
            // day 15.
            int year = Value / 10000;
            int month = (Value - year * 10000) / 100;
            int day = Value - year * 10000 - month * 100;

            bool isValid = CheckValidDate(year, month, day);
            if (!isValid)
            {
                // The stored parts and the date string keep what the last accepted value set.
                Value = PreviousValue;
                return;
            }

            m_year = year;
            m_month = month;
            m_day = day;

            string yr = m_year.ToString();
            string mo = m_month.ToString();
            string da = m_day.ToString();

            // Month and day are padded to two digits. The year needs no padding because validation
            // keeps it at 2000 or later.
            if (m_month < 10)
                mo = "0" + mo;

            if (m_day < 10)
                da = "0" + da;

            m_dateString = yr + "/" + mo + "/" + da;
        }
    }
}
