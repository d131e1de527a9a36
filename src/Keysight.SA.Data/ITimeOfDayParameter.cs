using System;
using Agilent.SA.InstInterfaces;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter for converting a time of day value in seconds to hours, minutes and seconds. 
    /// Scpi set and query strings are in hours, minutes and seconds. The GUI unit string is also in hours, minutes and seconds.
    /// </summary>
    public interface ITimeOfDayParameter : IDoubleParameter, IFormattedString
    {
        /// <summary>
        /// Hour portion of the stored time of day.
        /// </summary>
        int Hour { get; }
        
        /// <summary>
        /// Minute portion of the stored time of day.
        /// </summary>
        int Minute { get; }

        /// <summary>
        /// Second portion adjusted for the updated Hour and Minute portions.
        /// </summary>
        double Second { get; }
        
        /// <summary>
        /// TimeSpan equivalent of the stored time of day.
        /// </summary>
        TimeSpan Timespan { get; }
    }
}
