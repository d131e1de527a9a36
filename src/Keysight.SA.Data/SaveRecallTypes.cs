namespace Keysight.SA.Data
{
    using Agilent.SA.Serialize;

    /// <summary>
    /// The save/recall flags as the int that <see cref="ISetting.SaveRecallType"/> holds.
    /// </summary>
    public static class SaveRecallTypes
    {
        public const int None = (int)SaveRecallType.None;

        public const int Measurement = (int)SaveRecallType.Measurement;

        public const int SaveRecallTypeByteArray = (int)SaveRecallType.ByteArray;
    }
}
