using System;

namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// A segment of a managed array that holds a list's data (see ArraySegmentEx&lt;T&gt;).
    /// </summary>
    public interface IArraySegmentEx<T>
    {
        int Length { get; }

        /// <summary>
        /// Makes the destination a copy of this segment, converting the elements to DEST.
        /// </summary>
        void CopyTo<DEST>(IArraySegmentEx<DEST> destination);

        /// <summary>
        /// Makes this segment a copy of the whole source array.
        /// </summary>
        void CopyFrom(Array source);

        /// <summary>
        /// Copies length elements of source from srcOffset into this segment from dstOffset, converting them to T;
        /// with resize, the segment's length becomes dstOffset + length.
        /// </summary>
        void CopyFrom(Array source, int srcOffset, int dstOffset, int length, bool resize = false);
    }
}
