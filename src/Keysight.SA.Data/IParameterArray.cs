namespace Keysight.SA.Data
{
    using System.Collections;

    /// <summary>
    /// An array of parameters of one kind, saved under one key; <see cref="Size"/> grows or shrinks it.
    /// </summary>
    public interface IParameterArray : ISetting
    {
        int Size { get; set; }

        ArrayList Value { get; }

        object DefaultValue { get; set; }

        /// <summary>True when the array is shown to customers (its metadata is published without an API attribute).</summary>
        bool CustomerVisible { get; set; }

        IParameter this[int index] { get; }
    }
}
