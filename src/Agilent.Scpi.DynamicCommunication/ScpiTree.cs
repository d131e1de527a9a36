using System;
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api;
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

        /// <summary>
        /// Posts a SCPI error (number and text, its lines joined onto one) to the instrument's error queue.
        /// </summary>
        private static void PostError(int number, string text)
        {
            IMessageService messageService = InstrumentServiceProvider.GetService<IMessageService>();
            if (messageService != null)
            {
                messageService.PostErrorMsg((ScpiStatusNumber)number, string.Join(" ", text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));
            }
        }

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
        /// Runs one program message: its commands and queries, separated by ';', in order. Returns the
        /// answers of its queries. An unknown header, a bad argument or a value that the parameter
        /// refuses posts its SCPI error and ends the message.
        /// </summary>
        public List<string> Execute(string programMessage)
        {
            List<string> answers = new List<string>();
            ScpiNode level = m_root;
            foreach (string unit in ScpiText.Split(programMessage, ';'))
            {
                if (unit.Length == 0)
                {
                    continue;
                }
                try
                {
                    string answer;
                    level = ExecuteUnit(unit, level, out answer);
                    if (answer != null)
                    {
                        answers.Add(answer);
                    }
                }
                catch (ScpiException e)
                {
                    PostError(e.Number, e.Message);
                    break;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    PostError(ScpiException.DataOutOfRange, "Data out of range;" + e.Message);
                    break;
                }
                catch (Exception e)
                {
                    if (e is ArgumentException || e.GetType().Name == "InvalidParameterValueException")
                    {
                        PostError(ScpiException.IllegalParameterValue, "Illegal parameter value;" + e.Message);
                    }
                    else
                    {
                        PostError(ScpiException.ExecutionError, "Execution error;" + e.Message);
                    }
                    break;
                }
            }
            return answers;
        }

        /// <summary>
        /// Runs one command or query from the given level; returns the level for the next relative header.
        /// </summary>
        private ScpiNode ExecuteUnit(string unit, ScpiNode level, out string answer)
        {
            answer = null;
            int space = 0;
            while (space < unit.Length && !char.IsWhiteSpace(unit[space]))
            {
                space++;
            }
            string header = unit.Substring(0, space);
            List<string> arguments = ScpiText.SplitArguments(unit.Substring(space));

            bool isQuery = header.EndsWith("?");
            if (isQuery)
            {
                header = header.Substring(0, header.Length - 1);
            }

            bool common = header.StartsWith("*");
            ScpiNode start = (common || header.StartsWith(":")) ? m_root : level;
            List<string> levels = SplitHeader(header);
            if (levels.Count == 0)
            {
                throw new ScpiException(ScpiException.UndefinedHeader, "Undefined header;" + unit);
            }

            ScpiNode node = Resolve(start, levels, 0,
                delegate(ScpiNode n) { return isQuery ? n.Query != null : n.Command != null; });
            if (node == null)
            {
                throw new ScpiException(ScpiException.UndefinedHeader, "Undefined header;" + header + (isQuery ? "?" : ""));
            }

            if (isQuery)
            {
                answer = node.Query.Execute(arguments);
            }
            else
            {
                node.Command.Execute(arguments);
            }
            return common ? level : (node.Parent ?? m_root);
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
