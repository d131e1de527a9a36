namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// An application (mode) hosted by the IApplicationContainer; its ToString() names it.
	/// </summary>
	public interface IHostedApplication
	{
	}
}
