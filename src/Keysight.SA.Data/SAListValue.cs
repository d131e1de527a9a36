namespace Keysight.SA.Data
{
    using System;
    using System.Collections;

    /// <summary>
    /// The SA list value: a view of a whole array, of part of one, or of a list over native memory
    /// (a one-element array for a scalar).
    /// </summary>
    public class SAListValue : Keysight.SA.ListValue
    {
        public SAListValue(Array array)
            : this(array, 0, array.Length, null)
        {
        }

        public SAListValue(ValueType value)
            : this(ToArray(value))
        {
        }

        public SAListValue(Array array, int offset, int length)
            : this(array, offset, length, null)
        {
        }

        public SAListValue(Array array, int offset, int length, object syncObject)
            : base(array, array.GetType().GetElementType(), offset, length, syncObject)
        {
        }

        /// <summary>
        /// A view of the first <paramref name="length"/> elements of a list (a native array) of <paramref name="elementType"/>.
        /// </summary>
        public SAListValue(IList nativeArray, Type elementType, int length, object syncRoot)
            : base(nativeArray, elementType, 0, length, syncRoot)
        {
        }

        private static Array ToArray(ValueType value)
        {
            Array array = Array.CreateInstance(value.GetType(), 1);
            array.SetValue(value, 0);
            return array;
        }
    }
}
