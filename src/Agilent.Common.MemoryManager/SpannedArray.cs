using System;

namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// A managed array whose length changes with Resize; it keeps its storage when it shrinks and its values
    /// when it grows.
    /// </summary>
    public class SpannedArray<T>
    {
        private T[] m_Array;
        private int m_Length;
        private readonly object m_SyncRoot = new object();

        public SpannedArray(int length)
        {
            m_Array = new T[length];
            m_Length = length;
        }

        public int Length
        {
            get { return m_Length; }
        }

        public object SyncRoot
        {
            get { return m_SyncRoot; }
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Array[index];
            }
            set
            {
                CheckIndex(index);
                m_Array[index] = value;
            }
        }

        public void Resize(int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", length, "length < 0");
            }
            if (length > m_Array.Length)
            {
                Array.Resize(ref m_Array, length);
            }
            else if (length < m_Length)
            {
                Array.Clear(m_Array, length, m_Length - length);
            }
            m_Length = length;
        }

        /// <summary>
        /// Copies length elements of source from srcOffset from dstOffset on, converting them to T;
        /// with resize, the array's length becomes dstOffset + length.
        /// </summary>
        public void CopyFrom(Array source, int srcOffset, int dstOffset, int length, bool resize = false)
        {
            if (resize)
            {
                Resize(dstOffset + length);
            }
            if (dstOffset < 0 || length < 0 || dstOffset + length > m_Length)
            {
                throw new ArgumentOutOfRangeException("dstOffset(" + dstOffset + ") + length(" + length + ") > array's length(" + m_Length + ")");
            }
            ArraySegmentEx<T>.CopyElements(source, srcOffset, m_Array, dstOffset, length);
        }

        private void CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Length)
            {
                throw new IndexOutOfRangeException("index(" + index + ") outside the array's length(" + m_Length + ")");
            }
        }
    }
}
