namespace Agilent.SA.View
{
	/// <summary>
	/// Service: the virtual views of the display and the one active now (null when none).
	/// </summary>
	public interface IVirtualViewManager
	{
		IVirtualView ActiveView { get; }
	}
}
