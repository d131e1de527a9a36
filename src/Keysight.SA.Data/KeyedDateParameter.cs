/*
 * Sets dates in a keyed integer array from text. SetKeyedValue appends the key suffix and passes
 * on to SetExactKeyedValue. That method parses the text and rejects malformed or impossible dates
 * with an error and an exception. It refuses dates before today with an error message only, and
 * stores accepted dates as YYYYMMDD integers on the parameter with the matching key.
 */
using System.ComponentModel;
using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.SystemInternal;

namespace Keysight.SA.Data
{
    [DesignerCategory("")]
    public class KeyedDateParameter : KeyedIntParameter
    {
        #region ParameterArray Overrides
        protected override IParameterArray CreateSimilar()
        {
            if (GetType() == typeof (KeyedDateParameter))
                return new KeyedDateParameter();
            else
                return Activator.CreateInstance(GetType()) as IParameterArray;
        }
        #endregion

        /// <summary>
        ///     Sets the key value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="date"></param>
        public void SetKeyedValue(string key, string date)
        {
            SetExactKeyedValue(key + LxiNames.lxiKey, date);
        }

        /// <summary>
        ///     Sets the exact key value.
        /// </summary>
        public void SetExactKeyedValue(string key, string date)
        {
            int year, month, day;
            // Parts are read in year, month, day order with any of the three separators, so
            // "2025-06-09" gives 2025, 6, 9 and is stored as 20250609.
            string[] dateArray = date.Split(new char[]{'/', '\\', '-'});
            if (dateArray.Length != 3 || !int.TryParse(dateArray[0], out year) ||
                !int.TryParse(dateArray[1], out month) || !int.TryParse(dateArray[2], out day))
            {
                LxiErrors.InvalidArgumentError(date);
                throw new ArgumentException();
            }
            try
            {
                DateTime time = new DateTime(year, month, day);
                // Today is compared at midnight, so a date equal to today is accepted.
                if (time.CompareTo(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))<0)
                {
                    // The stored value stays unchanged and no exception is thrown, unlike the
                    // other failure paths.
                    LxiErrors.IllegalParameterError("Alarm time occurs in the past.");
                    return;
                }
            }
            catch (Exception)
            {
                LxiErrors.InvalidArgumentError(date);
                // Rethrows the exception from the DateTime constructor, for example for month 13.
                throw;
            }
            int dateInt = year*10000 + month*100 + day;
            // Only the first parameter whose key matches exactly is updated.
            foreach (IntParameter p in m_Data)
            {
                if (p.Key == key)
                {
                    p.DataElement.Value = dateInt;
                    return;
                }
            }

            LxiErrors.InvalidExactKeyError(key);
            throw new ArgumentException();
        }
    }
}
