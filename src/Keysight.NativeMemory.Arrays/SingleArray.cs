namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// A native array of floats.
    /// </summary>
    public class SingleArray : NativeArray<float>
    {
        public SingleArray(int length)
            : base(length)
        {
        }
    }
}
