using System;

namespace Agilent.SA.Utils
{
    // resolve conflicts by add arg for checking
    public enum MeasEnumSupportLevel
    {
        FullSupport,
        ConflictNoWarning,
        ConflictWithWarning,
        /// <summary>
        /// Was: Grayed
        /// </summary>
        DisabledButVisible,
        DisabledAndInvisible,
    }

    public interface IUpdateTimer
    {
        event EventHandler Tick;
        void Start();
        void Stop();
        int GetInterval();
        /// <summary>
        /// The interval can be set as an int or as a TimeSpan, but GetInterval only returns an int.
        /// </summary>
        void SetInterval(int interval);
        void SetInterval(TimeSpan interval);
    }
}
