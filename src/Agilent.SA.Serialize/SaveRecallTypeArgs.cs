namespace Agilent.SA.Serialize
{
    using System;

    /// <summary>
    /// Event data of a save or a preset: which kind of settings it covers.
    /// </summary>
    public class SaveRecallTypeArgs : EventArgs
    {
        public SaveRecallTypeArgs(SaveRecallType type)
        {
            SaveRecallType = type;
        }

        public SaveRecallType SaveRecallType { get; private set; }
    }
}
