using System.Collections.Generic;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.SA.Data.CdfExtensions
{
    /// <summary>
    /// The SCPI command of an SA parameter: after the arguments are stored and the command
    /// action has run, its immediate action runs.
    /// </summary>
    public class SAScpiCommand : ScpiCommand
    {
        private readonly ImmediateAction m_immediateAction;

        public SAScpiCommand(ImmediateAction immediateAction, ScpiParameter[] parameters, CommandUIAction action)
            : base(parameters, action)
        {
            m_immediateAction = immediateAction;
        }

        public ImmediateAction ImmediateAction
        {
            get { return m_immediateAction; }
        }

        public override void Execute(IList<string> arguments)
        {
            base.Execute(arguments);
            if (m_immediateAction != null)
            {
                m_immediateAction.Invoke();
            }
        }
    }
}
