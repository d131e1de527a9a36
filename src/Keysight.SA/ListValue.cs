namespace Keysight.SA
{
    using System;
    using System.Collections;

    /// <summary>
    /// A list value that views <see cref="Length"/> elements of a buffer from <see cref="Offset"/> on,
    /// without copying them: a managed array or a list over native memory, shared with its owner, who
    /// may swap it (<see cref="AssignBuffer"/>). Reads of the buffer lock <see cref="SyncRoot"/>.
    /// </summary>
    public class ListValue : Keysight.Ccl.Api.UI.ListValue
    {
        private IList m_Buffer;
        private Type m_ElementType;
        private int m_Offset;
        private int m_Length;
        private object m_SyncRoot;

        protected ListValue(IList buffer, Type elementType, int offset, int length, object syncRoot)
        {
            m_ElementType = elementType;
            AssignBuffer(buffer, offset, length, syncRoot);
        }

        public override Type ElementType
        {
            get { return m_ElementType; }
        }

        public override int Length
        {
            get { return m_Length; }
        }

        public override object this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Length)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return m_Buffer[m_Offset + index];
            }
        }

        /// <summary>
        /// The buffer itself (not a copy); the elements start at <see cref="Offset"/>.
        /// </summary>
        public IList Buffer
        {
            get { return m_Buffer; }
        }

        public int Offset
        {
            get { return m_Offset; }
        }

        public object SyncRoot
        {
            get { return m_SyncRoot; }
        }

        /// <summary>
        /// A copy of the viewed elements in an array of <see cref="ElementType"/>.
        /// </summary>
        public override Array ToArray()
        {
            Array array = Array.CreateInstance(m_ElementType, m_Length);
            lock (m_SyncRoot)
            {
                Array source = m_Buffer as Array;
                if (source != null && source.Rank == 1)
                {
                    Array.Copy(source, m_Offset, array, 0, m_Length);
                }
                else
                {
                    for (int i = 0; i < m_Length; i++)
                    {
                        array.SetValue(m_Buffer[m_Offset + i], i);
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Makes the value view another buffer (the owner's buffer attached again, or a stand-in while it is released).
        /// </summary>
        protected void AssignBuffer(IList buffer, int offset, int length, object syncRoot)
        {
            m_Buffer = buffer;
            m_Offset = offset;
            m_Length = length;
            m_SyncRoot = syncRoot ?? buffer.SyncRoot;
        }
    }
}
