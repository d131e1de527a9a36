using System;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.Ccl.Api.UI.UIAdapters
{
    /// <summary>
    /// The action of a SCPI command: calls a setter with the values that the command's
    /// arguments were parsed into. A result setting, when given, receives what the setter returns.
    /// </summary>
    public class CommandUIAction : UIAction
    {
        public CommandUIAction(Delegate method, IScpiSetting result, params IScpiSetting[] arguments)
            : base(method, result, arguments)
        {
        }
    }
}
