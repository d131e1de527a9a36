/*
 * Adapts three kinds of numeric storage to IArrayAdapter, so callers read and write every element
 * as a double through one indexer and Length. The storage is a plain double array, a float
 * segment, or a double segment. Each adapter keeps a reference to the storage it wraps, and both
 * reads and writes go straight to it.
 */
using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;

#pragma warning disable 1591
namespace Agilent.SA.Instrument.Shared
{
    #region Array Adapters

    /// <summary>
    /// Writes through the indexer change the caller's array, because only the array reference is
    /// stored and no copy is made.
    /// </summary>
    public class DoubleArrayAdapter : IArrayAdapter
    {
        private readonly double[] _array;


        public DoubleArrayAdapter(double[] array)
        {
            _array = array;
        }

        public double this[int index] { get { return _array[index]; } set { _array[index] = value; } }

        /// <summary>
        /// Length is implemented explicitly, so it can only be reached through an IArrayAdapter
        /// reference.
        /// </summary>
        int IArrayAdapter.Length { get { return _array.Length; } }
    }

    /// <summary>
    /// The float segment is exposed as doubles: reads widen each float and writes narrow each
    /// double back to float. For example, writing 0.1 and reading it back gives the nearest float
    /// value, not exactly 0.1.
    /// </summary>
    public class ArraySegmentFloatAdapter : IArrayAdapter
    {
        private readonly IArraySegmentEx<float> _array;


        public ArraySegmentFloatAdapter(IArraySegmentEx<float> array)
        {
            _array = array;
        }

        /// <summary>
        /// Both accessors cast the segment to IList&lt;float&gt;, so the wrapped object must also
        /// implement that interface or every access throws InvalidCastException.
        /// </summary>
        public double this[int index] { get { return ((IList<float>)_array)[index]; } set { ((IList<float>)_array)[index] = (float) value; } }

        int IArrayAdapter.Length { get { return _array.Length; } }
    }

    public class ArraySegmentDoubleAdapter : IArrayAdapter
    {
        private readonly IArraySegmentEx<double> _array;


        public ArraySegmentDoubleAdapter(IArraySegmentEx<double> array)
        {
            _array = array;
        }

        /// <summary>
        /// Same IList&lt;T&gt; cast as the float adapter, but no conversion is needed, so values
        /// pass through unchanged.
        /// </summary>
        public double this[int index] { get { return ((IList<double>)_array)[index]; } set { ((IList<double>)_array)[index] = value; } }

        int IArrayAdapter.Length { get { return _array.Length; } }
    }

    #endregion
}
#pragma warning restore 1591
