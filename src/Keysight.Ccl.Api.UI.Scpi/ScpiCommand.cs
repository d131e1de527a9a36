using System.Collections.Generic;
using Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI command: its arguments are parsed into the parameters' settings, then its
    /// action runs. Without an action, storing the arguments in the settings is the command.
    /// </summary>
    public class ScpiCommand
    {
        private readonly ScpiParameter[] m_parameters;
        private readonly CommandUIAction m_action;

        public ScpiCommand(ScpiParameter[] parameters, CommandUIAction action)
        {
            m_parameters = parameters ?? new ScpiParameter[0];
            m_action = action;
        }

        public ScpiParameter[] Parameters
        {
            get { return m_parameters; }
        }

        public CommandUIAction Action
        {
            get { return m_action; }
        }

        /// <summary>
        /// Runs the command with the SCPI text of its arguments.
        /// </summary>
        public virtual void Execute(IList<string> arguments)
        {
            Assign(m_parameters, arguments);
            if (m_action != null)
            {
                m_action.Invoke();
            }
        }

        /// <summary>
        /// Parses every argument first, then stores the values, so that a bad argument changes nothing.
        /// Too many arguments give "Parameter not allowed", too few "Missing parameter".
        /// </summary>
        public static void Assign(ScpiParameter[] parameters, IList<string> arguments)
        {
            int count = parameters == null ? 0 : parameters.Length;
            if (count > 0 && parameters[count - 1] is ScpiParameterArray && arguments.Count > count)
            {
                // an array takes the rest of the list as its elements
                List<string> joined = new List<string>(arguments).GetRange(0, count - 1);
                joined.Add(string.Join(",", new List<string>(arguments).GetRange(count - 1, arguments.Count - count + 1).ToArray()));
                arguments = joined;
            }
            if (arguments.Count > count)
            {
                throw new ScpiException(ScpiException.ParameterNotAllowed, "Parameter not allowed");
            }
            if (arguments.Count < count)
            {
                throw new ScpiException(ScpiException.MissingParameter, "Missing parameter");
            }

            object[] values = new object[count];
            for (int i = 0; i < count; i++)
            {
                if (arguments[i].Length == 0)
                {
                    throw new ScpiException(ScpiException.MissingParameter, "Missing parameter");
                }
                values[i] = parameters[i].ParseValue(arguments[i]);
            }
            for (int i = 0; i < count; i++)
            {
                parameters[i].Setting.Value = values[i];
            }
        }
    }
}
