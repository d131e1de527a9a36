using System;
using System.Collections.Generic;
using Keysight.Ccl.Api.UI.Scpi;

namespace Agilent.Scpi.DynamicCommunication
{
    /// <summary>
    /// The SCPI command tree of the instrument. It resolves headers node by node (short or long
    /// forms, optional nodes, numeric suffixes) and runs program messages: commands separated by
    /// ';', a header without a leading ':' being relative to the previous command's level.
    /// </summary>
    public class ScpiTree
    {
        private readonly ScpiNode m_root = new ScpiNode();

        public ScpiNode Root
        {
            get { return m_root; }
        }

        /// <summary>
        /// Finds the node of a header path (":SENS:FREQ:CENT", "[:SENSe]:FREQuency:CENTer"); an empty
        /// path is the root. Returns null when no node matches.
        /// </summary>
        public ScpiNode FindNode(string path)
        {
            if (path == null || path.Trim().Length == 0)
            {
                return m_root;
            }
            List<string> levels = SplitHeader(path.Replace("[", "").Replace("]", "").Replace("?", ""));
            return Resolve(m_root, levels, 0, delegate(ScpiNode n) { return true; });
        }

        /// <summary>
        /// Resolves header levels below a node. A node is accepted when the accept test holds;
        /// optional nodes may be skipped at any level. The numeric suffixes of the nodes on the
        /// path found are stored in their suffix elements.
        /// </summary>
        public ScpiNode Resolve(ScpiNode start, IList<string> levels, int index, Predicate<ScpiNode> accept)
        {
            if (index == levels.Count)
            {
                if (start != m_root && accept(start))
                {
                    return start;
                }
                foreach (ScpiNode child in start.Children)
                {
                    if (child.IsOptional)
                    {
                        ScpiNode found = Resolve(child, levels, index, accept);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                return null;
            }

            foreach (ScpiNode child in start.Children)
            {
                int suffix = child.Match(levels[index]);
                if (suffix >= 0)
                {
                    ScpiNode found = Resolve(child, levels, index + 1, accept);
                    if (found != null)
                    {
                        if (child.NumericSuffix != null)
                        {
                            if (!child.NumericSuffix.IsValid(suffix))
                            {
                                throw new ScpiException(ScpiException.HeaderSuffixOutOfRange, "Header suffix out of range;" + levels[index]);
                            }
                            child.NumericSuffix.Value = suffix;
                        }
                        return found;
                    }
                }
                if (child.IsOptional)
                {
                    ScpiNode found = Resolve(child, levels, index, accept);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits a header into its levels.
        /// </summary>
        public static List<string> SplitHeader(string header)
        {
            return new List<string>(header.Trim().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
