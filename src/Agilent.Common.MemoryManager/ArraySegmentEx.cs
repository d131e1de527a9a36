/*
 * Presents a window of a caller's array, starting at a fixed offset, whose visible length can
 * shrink and grow again but never beyond the length validated at construction. Every read, write,
 * search and copy turns a segment-relative index into an inner-array index by adding m_Offset and
 * stops at m_Length. Copies into the segment can first resize it, then check the range, then hand
 * the work to CopyElements, which converts elements when the source's element type differs from T.
 * SpannedArray reuses CopyElements for its own copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// A segment of a managed array (its inner array, from InnerLowerBound) whose length can change up to
    /// MaxLength, the room the segment was given. List values refer to the inner array without copying it.
    /// </summary>
    public class ArraySegmentEx<T> : IArraySegmentEx<T>, IList<T>
    {
        private readonly T[] m_Array;
        private readonly int m_Offset;
        private readonly int m_MaxLength;
        private int m_Length;

        public ArraySegmentEx(T[] array, int offset, int length)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (offset < 0 || length < 0 || offset + length > array.Length)
            {
                throw new ArgumentOutOfRangeException("offset(" + offset + ") + length(" + length + ") outside the array's length(" + array.Length + ")");
            }
            m_Array = array;
            m_Offset = offset;
            // MaxLength is fixed here; since Resize never goes past it, offset + length always
            // stays inside the array. For example, an array of 10 with offset 4 and length 6
            // covers inner indices 4 to 9.
            m_MaxLength = length;
            m_Length = length;
        }

        public T[] InnerArray()
        {
            return m_Array;
        }

        public int InnerLowerBound
        {
            get { return m_Offset; }
        }

        public int Length
        {
            get { return m_Length; }
        }

        public int MaxLength
        {
            get { return m_MaxLength; }
        }

        public object SyncRoot
        {
            get { return m_Array.SyncRoot; }
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Array[m_Offset + index];
            }
            set
            {
                CheckIndex(index);
                m_Array[m_Offset + index] = value;
            }
        }

        public void Resize(int length)
        {
            if (length < 0 || length > m_MaxLength)
            {
                throw new ArgumentOutOfRangeException("length", length, "length outside 0 .. MaxLength(" + m_MaxLength + ")");
            }
            // Only the count changes and no element is cleared, so after Resize(2) and then
            // Resize(6) elements 2 to 5 still hold their earlier values.
            m_Length = length;
        }

        public void CopyTo<DEST>(IArraySegmentEx<DEST> destination)
        {
            // Passes the whole inner array with this segment's offset and resize set, so a
            // destination ArraySegmentEx takes this segment's length, or throws from Resize when
            // its MaxLength is smaller.
            destination.CopyFrom(m_Array, m_Offset, 0, m_Length, true);
        }

        public void CopyFrom(Array source)
        {
            CopyFrom(source, 0, 0, source.Length, true);
        }

        public void CopyFrom(Array source, int srcOffset, int dstOffset, int length, bool resize = false)
        {
            if (resize)
            {
                // Resize runs before the range check, so the check compares against the new
                // length, and a dstOffset + length above MaxLength throws from Resize.
                Resize(dstOffset + length);
            }
            if (dstOffset < 0 || length < 0 || dstOffset + length > m_Length)
            {
                throw new ArgumentOutOfRangeException("dstOffset(" + dstOffset + ") + length(" + length + ") > segment's length(" + m_Length + ")");
            }
            CopyElements(source, srcOffset, m_Array, m_Offset + dstOffset, length);
        }

        /// <summary>
        /// Array.Copy where the element types match, an element-wise conversion where they do not.
        /// </summary>
        internal static void CopyElements(Array source, int srcOffset, T[] destination, int dstIndex, int length)
        {
            // The element types must match exactly to take the plain copy; an int[] source copied
            // into a double segment goes through the loop below.
            if (source.GetType().GetElementType() == typeof(T))
            {
                Array.Copy(source, srcOffset, destination, dstIndex, length);
                return;
            }
            for (int i = 0; i < length; i++)
            {
                // Each element is boxed and converted on its own, so a double 2.7 copied into an
                // int segment becomes 3, and a value that cannot convert throws part-way, leaving
                // earlier elements already written.
                destination[dstIndex + i] = (T)Convert.ChangeType(source.GetValue(srcOffset + i), typeof(T));
            }
        }

        private void CheckIndex(int index)
        {
            // The unsigned cast also rejects negative indices: -1 becomes 4294967295, which is
            // never below a valid length.
            if ((uint)index >= (uint)m_Length)
            {
                throw new IndexOutOfRangeException("index(" + index + ") outside the segment's length(" + m_Length + ")");
            }
        }

        #region IList<T>

        public int Count
        {
            get { return m_Length; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(T item)
        {
            // Array.IndexOf searches only the inner range and returns an inner index, which is
            // made segment-relative: with offset 4, a match at inner index 6 gives 2.
            int index = Array.IndexOf(m_Array, item, m_Offset, m_Length);
            return (index < 0) ? -1 : index - m_Offset;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Only the current Length is copied, not MaxLength.
            Array.Copy(m_Array, m_Offset, array, arrayIndex, m_Length);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++)
            {
                yield return m_Array[m_Offset + i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// These members are implemented explicitly, so they are reachable only through an
        /// IList&lt;T&gt; or ICollection&lt;T&gt; reference.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException("A segment's length changes by Resize.");
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException("A segment's length changes by Resize.");
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException("A segment's length changes by Resize.");
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException("A segment's length changes by Resize.");
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException("A segment's length changes by Resize.");
        }

        #endregion
    }
}
