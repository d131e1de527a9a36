/*
 * Keeps a SCPI node's children in insertion order, readable by index or enumeration, while only
 * this assembly can add or remove them, so ScpiNode keeps parent links and mnemonic checks in
 * step.
 */
using System.Collections;
using System.Collections.Generic;

namespace Agilent.Scpi.DynamicCommunication
{
    /// <summary>
    /// The children of a SCPI node, in the order they were added.
    /// </summary>
    public class ScpiNodeCollection : IEnumerable<ScpiNode>
    {
        private readonly List<ScpiNode> m_nodes = new List<ScpiNode>();

        public int Count
        {
            get { return m_nodes.Count; }
        }

        public ScpiNode this[int index]
        {
            get { return m_nodes[index]; }
        }

        /// <summary>
        /// No checks here; ScpiNode.AddChild refuses shared mnemonics and detaches the old parent
        /// first.
        /// </summary>
        internal void Add(ScpiNode node)
        {
            m_nodes.Add(node);
        }

        /// <summary>
        /// False when the node is not a direct child; DeleteGrandchild then searches deeper.
        /// </summary>
        internal bool Remove(ScpiNode node)
        {
            return m_nodes.Remove(node);
        }

        public IEnumerator<ScpiNode> GetEnumerator()
        {
            return m_nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_nodes.GetEnumerator();
        }
    }
}
