namespace Agilent.SA.Serialize
{
    using System;
    using System.Collections;

    /// <summary>
    /// Event data of a recall: the table of values being recalled.
    /// </summary>
    public class SaveRecallValuesTableArgs : EventArgs
    {
        public SaveRecallValuesTableArgs(Hashtable table)
        {
            Table = table;
        }

        public Hashtable Table { get; private set; }
    }
}
