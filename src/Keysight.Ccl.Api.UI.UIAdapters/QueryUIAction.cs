using System;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.Ccl.Api.UI.UIAdapters
{
    /// <summary>
    /// The action of a SCPI query: calls a getter with the query's arguments and stores its
    /// answer in the data element that the query's response parameter formats.
    /// </summary>
    public class QueryUIAction : UIAction
    {
        public QueryUIAction(Delegate method, IScpiSetting result, params IScpiSetting[] arguments)
            : base(method, result, arguments)
        {
        }
    }
}
