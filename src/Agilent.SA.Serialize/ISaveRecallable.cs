namespace Agilent.SA.Serialize
{
    using System.Collections;

    /// <summary>
    /// Something that saves its values, under its <see cref="Name"/>, as a table filtered by save/recall flags.
    /// </summary>
    public interface ISaveRecallable
    {
        string Name { get; }

        Hashtable GetDataCollection(int type);
    }
}
