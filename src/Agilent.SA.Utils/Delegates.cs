/*
 * Declares a delegate that maps one Tsrc value to a TRet, and a parameterless void delegate.
 */
namespace Agilent.SA.Utils
{
    public delegate TRet ParamProxyDelegate <TRet, Tsrc>(Tsrc val);

    public delegate void ThreadDelegate();
}
