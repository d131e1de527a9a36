namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The container form's front-panel input: a key code (Keys with modifiers) handed in as if pressed.
	/// </summary>
	public interface IFrontPanelInputXA
	{
		void KeyInput(int keyCode);
	}
}
