namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// A native array of doubles (trace amplitudes).
    /// </summary>
    public class DoubleArray : NativeArray<double>
    {
        public DoubleArray(int length)
            : base(length)
        {
        }
    }
}
