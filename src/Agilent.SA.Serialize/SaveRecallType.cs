namespace Agilent.SA.Serialize
{
    using System;

    /// <summary>
    /// Save/recall flags of a setting (kept as int in <c>ISetting.SaveRecallType</c>): a save or a
    /// preset covers the settings whose flags share a bit with the flags it asks for.
    /// </summary>
    [Flags]
    public enum SaveRecallType
    {
        /// <summary>Never saved, recalled or preset.</summary>
        None = 0,
        NoSaveRecall = None,
        NoRecall = None,
        /// <summary>Saved and recalled with the measurement state.</summary>
        Measurement = 0x1,
        SaveRecall = Measurement,
        /// <summary>Kept by itself across states (a window's own theme).</summary>
        OnAllTime = 0x2,
        /// <summary>Large data saved as bytes (traces, native lists).</summary>
        ByteArray = 0x4,
    }
}
