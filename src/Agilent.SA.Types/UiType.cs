namespace Agilent.SA.Types
{
	/// <summary>
	/// The user interface the application presents: the Windows Forms panel view or the WPF touch
	/// interface; names of the same interface share a value.
	/// </summary>
	public enum UiType
	{
		UnDefined = 0,
		Winforms = 1,
		PanelView = Winforms,
		Wpf = 2,
		Touch = Wpf
	}
}
