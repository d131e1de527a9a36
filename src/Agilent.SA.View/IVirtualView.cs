namespace Agilent.SA.View
{
	/// <summary>
	/// A virtual view and its description.
	/// </summary>
	public interface IVirtualView
	{
		VirtualViewInfo ViewInfo { get; }
	}
}
