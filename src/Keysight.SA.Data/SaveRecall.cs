namespace Keysight.SA.Data
{
    /// <summary>
    /// Save/recall groups a setting belongs to, as the int that <see cref="ISetting.SaveRecallType"/> holds:
    /// a hardware configuration setting is kept with the instrument's configuration, not with a measurement state.
    /// </summary>
    public static class SaveRecall
    {
        /// <summary>Kept with the hardware configuration (the inputs the instrument has).</summary>
        public const int HardwareConfig = 0x8;
    }
}
