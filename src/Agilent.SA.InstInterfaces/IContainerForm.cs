namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The application's main window (a Form): dialogs open beside it.
	/// </summary>
	public interface IContainerForm
	{
	}
}
