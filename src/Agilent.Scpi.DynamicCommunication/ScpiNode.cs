using System;
using System.Collections.Generic;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;

namespace Agilent.Scpi.DynamicCommunication
{
    /// <summary>
    /// A node of the SCPI tree: one header level with one or more mnemonics (aliases), each written
    /// in its long form with the short form in upper case (FREQuency: FREQ or FREQUENCY). A node
    /// written in brackets ([SENSe]) is optional in a header. A node may hold a command, a query,
    /// a numeric suffix (TRACe2) and children.
    /// </summary>
    public class ScpiNode
    {
        private readonly List<string> m_mnemonics = new List<string>();
        private readonly ScpiNodeCollection m_children = new ScpiNodeCollection();
        private ScpiNode m_parent;
        private ScpiCommand m_command;
        private ScpiQuery m_query;
        private NumericSuffixDataElement m_numericSuffix;
        private bool m_optional;

        public ScpiNode(string name)
            : this(name, null, null)
        {
        }

        /// <summary>
        /// The root of a tree: no mnemonic of its own.
        /// </summary>
        internal ScpiNode()
        {
        }

        public ScpiNode(string name, ScpiCommand command, ScpiQuery query)
        {
            string trimmed = name.Trim().TrimStart(':');
            m_optional = trimmed.StartsWith("[");
            AddMnemonic(trimmed);
            m_command = command;
            m_query = query;
        }

        public ScpiNode Parent
        {
            get { return m_parent; }
        }

        public ScpiNodeCollection Children
        {
            get { return m_children; }
        }

        public ScpiCommand Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        public ScpiQuery Query
        {
            get { return m_query; }
            set { m_query = value; }
        }

        /// <summary>
        /// True when the node may be left out of a header ([SENSe]).
        /// </summary>
        public bool IsOptional
        {
            get { return m_optional; }
        }

        /// <summary>
        /// When set, the node's mnemonic may carry a numeric suffix, which is stored here as the header is resolved.
        /// </summary>
        public NumericSuffixDataElement NumericSuffix
        {
            get { return m_numericSuffix; }
            set { m_numericSuffix = value; }
        }

        /// <summary>
        /// The mnemonics of the node as written (without brackets).
        /// </summary>
        public IList<string> Mnemonics
        {
            get { return m_mnemonics.AsReadOnly(); }
        }

        /// <summary>
        /// Adds an alias mnemonic to the node.
        /// </summary>
        public void AddMnemonic(string name)
        {
            string mnemonic = name.Trim().TrimStart(':').Replace("[", "").Replace("]", "").TrimStart(':');
            if (mnemonic.Length == 0)
            {
                throw new ArgumentException("A SCPI mnemonic must not be empty");
            }
            if (!m_mnemonics.Exists(m => string.Equals(m, mnemonic, StringComparison.OrdinalIgnoreCase)))
            {
                m_mnemonics.Add(mnemonic);
            }
        }

        /// <summary>
        /// Adds a child node. A child that shares a mnemonic with an existing child is refused
        /// with an ArgumentException that names the existing node.
        /// </summary>
        public void AddChild(ScpiNode child)
        {
            foreach (ScpiNode existing in m_children)
            {
                foreach (string mnemonic in child.m_mnemonics)
                {
                    if (existing.HasMnemonic(mnemonic))
                    {
                        throw new ArgumentException(string.Format("Cannot add node '{0}': existing node '{1}' has mnemonic {2}",
                            child, existing.Path, mnemonic));
                    }
                }
            }
            if (child.m_parent != null)
            {
                child.m_parent.m_children.Remove(child);
            }
            child.m_parent = this;
            m_children.Add(child);
        }

        /// <summary>
        /// Removes a node from the children of this node or of any node below it.
        /// </summary>
        public bool DeleteGrandchild(ScpiNode node)
        {
            if (m_children.Remove(node))
            {
                node.m_parent = null;
                return true;
            }
            foreach (ScpiNode child in m_children)
            {
                if (child.DeleteGrandchild(node))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds a node below this one by the names its nodes were written with, level by level
        /// (":"-separated); a name matches a node that holds it as a mnemonic, bracketed or not as
        /// the node was written, in any case. Returns null when there is none.
        /// </summary>
        public ScpiNode FindChild(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string normalized = path.Replace(" ", "").Replace("[:", ":[");
            ScpiNode node = this;
            foreach (string name in normalized.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                bool optional = name.StartsWith("[");
                string mnemonic = name.Replace("[", "").Replace("]", "");
                ScpiNode found = null;
                foreach (ScpiNode child in node.m_children)
                {
                    if (child.m_optional == optional && child.HasMnemonic(mnemonic))
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                node = found;
            }
            return node == this ? null : node;
        }

        /// <summary>
        /// True when the node was written with this mnemonic (any case).
        /// </summary>
        public bool HasMnemonic(string mnemonic)
        {
            return m_mnemonics.Exists(m => string.Equals(m, mnemonic, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Matches one header level against the node's mnemonics: the short or the long form, in any case,
        /// followed by a numeric suffix when the node has one. Returns the suffix (1 when none is given),
        /// or -1 when the header does not match.
        /// </summary>
        public int Match(string header)
        {
            foreach (string mnemonic in m_mnemonics)
            {
                if (ScpiText.MatchesMnemonic(header, mnemonic))
                {
                    return 1;
                }
            }

            string text = header;
            int suffix = 1;
            if (m_numericSuffix == null)
            {
                return -1;
            }
            else
            {
                int end = text.Length;
                while (end > 0 && char.IsDigit(text[end - 1]))
                {
                    end--;
                }
                if (end < text.Length && end > 0)
                {
                    if (!int.TryParse(text.Substring(end), out suffix))
                    {
                        return -1;
                    }
                    text = text.Substring(0, end);
                }
            }
            foreach (string mnemonic in m_mnemonics)
            {
                if (ScpiText.MatchesMnemonic(text, mnemonic))
                {
                    return suffix;
                }
            }
            return -1;
        }

        /// <summary>
        /// The node's full path from the root, as written (":[SENSe]:FREQuency:CENTer").
        /// </summary>
        public string Path
        {
            get
            {
                if (m_parent == null)
                {
                    return string.Empty;
                }
                return m_parent.Path + ":" + ToString();
            }
        }

        /// <summary>
        /// The node as written: its mnemonics separated by '|', in brackets when optional.
        /// </summary>
        public override string ToString()
        {
            string names = string.Join("|", m_mnemonics.ToArray());
            return m_optional ? "[" + names + "]" : names;
        }
    }
}
