using Agilent.SA.Types;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The user interface the application presents.
	/// </summary>
	public interface IPresentation
	{
		UiType CurrentPresentation { get; }
	}
}
