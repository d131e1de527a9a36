namespace Keysight.Ccl.Api.UI
{
    using System;

    /// <summary>
    /// A list of values of one element type, as a list parameter holds it.
    /// </summary>
    public class ListValue
    {
        private readonly Array m_Array;

        public ListValue(Array array)
        {
            m_Array = array;
        }

        protected ListValue()
        {
        }

        public virtual Type ElementType
        {
            get { return m_Array.GetType().GetElementType(); }
        }

        public virtual int Length
        {
            get { return m_Array.Length; }
        }

        public virtual object this[int index]
        {
            get { return m_Array.GetValue(index); }
        }

        public virtual Array ToArray()
        {
            return (Array)m_Array.Clone();
        }
    }
}
