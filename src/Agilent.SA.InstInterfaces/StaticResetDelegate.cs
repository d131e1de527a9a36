namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Resets the static state of a class to the state it had before first use.
	/// </summary>
	public delegate void StaticResetDelegate();
}
