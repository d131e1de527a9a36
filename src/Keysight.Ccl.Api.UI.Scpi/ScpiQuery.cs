using System.Collections.Generic;
using Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI query: its arguments (a key, say) are parsed into the input parameters, the action
    /// fetches the answer, and the output parameters format the response, separated by commas.
    /// Without an action the outputs answer with the values their settings hold.
    /// </summary>
    public class ScpiQuery
    {
        private readonly ScpiParameter[] m_inputs;
        private readonly QueryUIAction m_action;
        private readonly ScpiParameter[] m_outputs;

        public ScpiQuery(ScpiParameter[] inputs, QueryUIAction action, params ScpiParameter[] outputs)
        {
            m_inputs = inputs ?? new ScpiParameter[0];
            m_action = action;
            m_outputs = outputs ?? new ScpiParameter[0];
        }

        public ScpiParameter[] Inputs
        {
            get { return m_inputs; }
        }

        public QueryUIAction Action
        {
            get { return m_action; }
        }

        public ScpiParameter[] Outputs
        {
            get { return m_outputs; }
        }

        /// <summary>
        /// Runs the query with the SCPI text of its arguments and returns the response text.
        /// </summary>
        public string Execute(IList<string> arguments)
        {
            ScpiCommand.Assign(m_inputs, arguments);
            if (m_action != null)
            {
                m_action.Invoke();
            }

            string[] texts = new string[m_outputs.Length];
            for (int i = 0; i < m_outputs.Length; i++)
            {
                texts[i] = m_outputs[i].Format();
            }
            return string.Join(",", texts);
        }
    }
}
