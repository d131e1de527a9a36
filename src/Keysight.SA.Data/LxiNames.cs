namespace Keysight.SA.Data
{
    /// <summary>
    /// Names of the keyed LXI parameters: the suffix that makes a user key an exact key
    /// (BW becomes BW_KEY) and the keys of the LXI alarm's date and epoch time arrays.
    /// </summary>
    public static class LxiNames
    {
        public const string lxiKey = "_KEY";
        public const string alarmYearKey = "LxiAlarmYearMonthDay";
        public const string alarmSecondsKey = "LxiAlarmEpochSeconds";
        public const string alarmFractionKey = "LxiAlarmEpochFraction";
    }
}
