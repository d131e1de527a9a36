/*
 * Holds a date as an integer in YYYYMMDD form and normalizes it rather than rejecting it. Each
 * change splits Value into parts, clamps the year to MinYear..MaxYear, rolls an out-of-range month
 * or day into a neighbouring month, and builds a "yyyy/MM/dd" string. Only the read-only parts and
 * the string are normalized; Value keeps what was assigned.
 */
using System.ComponentModel;
using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;

namespace Keysight.SA.Data
{
    [DesignerCategory("")]
    public class DateParameter : IntParameter, IFormattedString
    {
        int m_year = 0;
        int m_month = 0;
        int m_day = 0;
        int m_minYear;
        int m_maxYear;

        string m_dateString;

        public int Year
        {
            get { return m_year; }
        }

        public int Month
        {
            get { return m_month; }
        }

        public int Day
        {
            get { return m_day; }
        }

        public string FormattedString
        {
            get { return m_dateString; }
        }
        public int MinYear
        {
            get { return m_minYear; }
            set { m_minYear = value; }
        }
        public int MaxYear
        {
            get { return m_maxYear; }
            set { m_maxYear = value; }
        }

        public DateParameter()
            : base()
        {
            // By default any year before the current one is clamped up, so callers that show past
            // dates must lower MinYear.
            m_minYear = DateTime.Now.Year;
            m_maxYear = DateTime.MaxValue.Year;       //Extended Year to Max value
            ValueChanged += OnValueChanged;
        }

        void CheckYear()
        {
            if( m_year < m_minYear )
            {
                m_year = m_minYear;
            }

            if( m_year > m_maxYear)
            {
                m_year = m_maxYear;
            }
        }

        /// <summary>
        /// Rolls over by only one step: month 13 or 25 both become January of the next year, so
        /// 20241305 reads as 2025/01/05. For month 0, the previous December is used only when the
        /// year is after the current one; otherwise the month becomes January.
        /// </summary>
        void CheckMonth()
        {
            if( m_month > 12)
            {
                m_year++;
                m_month = 1;
                CheckYear();
                return;
            }
            
            if (m_month <= 0)
            {
                if (m_year > DateTime.Now.Year)
                {
                    m_year--;
                    m_month = 12;
                    CheckYear();
                    return;
                }

                m_month = 1;
            }
        }

        /// <summary>
        /// A day past the month's end becomes the first of the next month, so 20240231 gives
        /// 2024/03/01. Day 0 becomes the last day of the previous month, so 20240300 gives
        /// 2024/02/29.
        /// </summary>
        void CheckDay()
        {
            if (m_day > DateTime.DaysInMonth(m_year, m_month))
            {
                m_day = 1;
                m_month++;
                CheckMonth();
            }

            if (m_day <= 0)
            {
                m_month--;
                CheckMonth();
                m_day = DateTime.DaysInMonth(m_year, m_month);
            }
        }

        void OnValueChanged(object sender, EventArgs e)
        {
            m_year = Value / 10000;
            m_month = (Value - m_year * 10000) / 100;
            m_day = Value - m_year * 10000 - m_month * 100;

            // The year is clamped first so the month rollover works on a bounded year. The month
            // is fixed before the day because DaysInMonth needs a month from 1 to 12.
            CheckYear();
            CheckMonth();
            CheckDay();

            string yr = m_year.ToString();
            string mo = m_month.ToString();
            string da = m_day.ToString();

            if (m_month < 10)
                mo = "0" + mo;

            if (m_day < 10)
                da = "0" + da;

            m_dateString = yr + "/" + mo + "/" + da;
        }
    }
}
