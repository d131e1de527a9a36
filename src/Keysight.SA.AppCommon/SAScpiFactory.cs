using System;
using Agilent.SA.Utils;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.SA.AppCommon
{
    /// <summary>
    /// Builds the instrument's SCPI tree from the extenders of its measurements: every path an
    /// extender registered becomes a node holding the parameter's command and/or query.
    /// </summary>
    public class SAScpiFactory
    {
        private readonly ScpiTree m_scpiTree;

        public SAScpiFactory()
            : this(new ScpiTree())
        {
        }

        public SAScpiFactory(ScpiTree scpiTree)
        {
            m_scpiTree = scpiTree;
        }

        public ScpiTree ScpiTree
        {
            get { return m_scpiTree; }
        }

        /// <summary>
        /// Adds the commands and queries of an extender to the tree. A path whose node already holds
        /// another command (or query) is refused with an ArgumentException naming the existing node.
        /// </summary>
        public void AddScpiExtender(ScpiExtender extender)
        {
            foreach (ScpiExtender.Entry entry in extender.Entries)
            {
                ScpiNode node = ScpiUtil.FindOrCreateChildNode(m_scpiTree, entry.Path);
                if (node == null)
                {
                    throw new ArgumentException("Cannot create SCPI node '" + entry.Path + "'");
                }
                if (entry.IsCommand)
                {
                    ScpiCommand command = extender.GetCommand(entry.Parameter);
                    if (command != null)
                    {
                        if (node.Command != null && node.Command != command)
                        {
                            throw new ArgumentException("Command " + entry.Path + ": existing node '" + node.Path + "' has a command");
                        }
                        node.Command = command;
                    }
                }
                if (entry.IsQuery)
                {
                    ScpiQuery query = extender.GetQuery(entry.Parameter);
                    if (query != null)
                    {
                        if (node.Query != null && node.Query != query)
                        {
                            throw new ArgumentException("Query " + entry.Path + ": existing node '" + node.Path + "' has a query");
                        }
                        node.Query = query;
                    }
                }
                node.NumericSuffix = extender.GetNumericSuffix(entry.Parameter);
            }
        }
    }
}
