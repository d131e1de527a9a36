/*
 * Keeps elements of T in one block from Marshal.AllocHGlobal, tracked by m_Handle and m_Length.
 * Resize allocates, reallocates or frees that block and zero-fills any newly added tail. The
 * indexer reads and writes at the handle plus index times the element size, after CheckIndex has
 * checked disposal and range. Free releases the block and zeroes the length; Resize(0), Dispose
 * and the finalizer all call it. The search, copy and enumeration members go through the indexer,
 * and every add, insert, remove or clear throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// An array of T held in unmanaged memory, so that the trace data and the list values that refer to it
    /// share one buffer outside the managed heap. The memory is freed by Dispose (or the finalizer).
    /// </summary>
    public class NativeArray<T> : IList<T>, IList, IDisposable
    {
        /// <summary>
        /// Computed once per element type, and every byte offset is index times this value: for
        /// double it is 8, so element 3 starts 24 bytes past the handle.
        /// </summary>
        private static readonly int s_ElementSize = Unsafe.SizeOf<T>();

        /// <summary>
        /// Zero means no block is held; Free keeps m_Length at 0 whenever this is zero.
        /// </summary>
        private IntPtr m_Handle = IntPtr.Zero;
        private int m_Length;
        private bool m_IsDisposed;
        private readonly object m_SyncRoot = new object();

        public NativeArray(int length)
        {
            // A length of 0 returns early and allocates nothing, and a negative length throws.
            Resize(length);
        }

        ~NativeArray()
        {
            // Runs only when Dispose was not called, because Dispose suppresses finalization.
            Free();
        }

        /// <summary>
        /// Address of the first element; IntPtr.Zero when nothing is allocated or the array is disposed.
        /// </summary>
        public IntPtr Handle
        {
            get { return m_Handle; }
        }

        public int Length
        {
            get { return m_Length; }
        }

        public int Count
        {
            get { return m_Length; }
        }

        public object SyncRoot
        {
            get { return m_SyncRoot; }
        }

        public bool IsDisposed
        {
            get { return m_IsDisposed; }
        }

        public unsafe T this[int index]
        {
            get
            {
                CheckIndex(index);
                // The index is widened to long before multiplying so that large offsets do not
                // overflow int: 300,000,000 doubles need 2.4e9 bytes.
                return Unsafe.Read<T>((byte*)m_Handle + (long)index * s_ElementSize);
            }
            set
            {
                CheckIndex(index);
                Unsafe.Write((byte*)m_Handle + (long)index * s_ElementSize, value);
            }
        }

        /// <summary>
        /// Changes the number of elements; the elements that both sizes hold keep their values, new ones are zero.
        /// </summary>
        public unsafe void Resize(int length)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", length, "length < 0");
            }
            if (length == m_Length)
            {
                return;
            }
            if (length == 0)
            {
                Free();
                return;
            }

            // The byte count is also computed in long: one billion floats take 4e9 bytes.
            IntPtr bytes = new IntPtr((long)length * s_ElementSize);
            // ReAllocHGlobal keeps the bytes of the elements that both sizes share. If allocation
            // throws OutOfMemoryException, m_Handle and m_Length are left unchanged.
            m_Handle = (m_Handle == IntPtr.Zero) ? Marshal.AllocHGlobal(bytes) : Marshal.ReAllocHGlobal(m_Handle, bytes);
            if (length > m_Length)
            {
                // Only the grown tail is zeroed: going from 4 to 6 doubles clears bytes 32 through
                // 47.
                Unsafe.InitBlockUnaligned((byte*)m_Handle + (long)m_Length * s_ElementSize, 0, (uint)((length - m_Length) * s_ElementSize));
            }
            // The length is updated only after allocation has succeeded, so a failed Resize leaves
            // the old size.
            m_Length = length;
        }

        public void Dispose()
        {
            Free();
            // After this flag is set, Resize and the indexer throw ObjectDisposedException.
            // Calling Dispose twice does nothing more, because Free checks the handle first.
            m_IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            if (m_Handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_Handle);
                m_Handle = IntPtr.Zero;
            }
            // The length is reset even when no block is held, so Length stays 0 whenever Handle is
            // zero.
            m_Length = 0;
        }

        private void CheckIndex(int index)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            // Casting to uint turns a negative index into a huge value, so one comparison rejects
            // both ends of the range: -1 becomes 4294967295.
            if ((uint)index >= (uint)m_Length)
            {
                throw new IndexOutOfRangeException("index(" + index + ") outside the native array's length(" + m_Length + ")");
            }
        }

        #region IList<T>, IList

        public int IndexOf(T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < m_Length; i++)
            {
                if (comparer.Equals(this[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < m_Length; i++)
            {
                // The destination's size is not checked first, so a destination that is too short
                // throws partway through, after the earlier elements are written.
                array[arrayIndex + i] = this[i];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++)
            {
                // m_Length is read again on each step, so shrinking the array during enumeration
                // ends the enumeration early.
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            // The size changes only through Resize, since every add, insert and remove member
            // throws.
            get { return true; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // The cast throws InvalidCastException for a value of another type, or for null when T
            // is a value type.
            set { this[index] = (T)value; }
        }

        int IList.IndexOf(object value)
        {
            // The type test gives -1 for null or a value of another type instead of throwing.
            return (value is T) ? IndexOf((T)value) : -1;
        }

        bool IList.Contains(object value)
        {
            return (value is T) && Contains((T)value);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < m_Length; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        void IList.Clear()
        {
            throw new NotSupportedException("A native array has a fixed size; use Resize.");
        }

        #endregion
    }
}
