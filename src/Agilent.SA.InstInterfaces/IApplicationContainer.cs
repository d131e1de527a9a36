namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The container that hosts the instrument's applications (modes).
	/// </summary>
	public interface IApplicationContainer
	{
		/// <summary>The application that is active now.</summary>
		object CurrentApplication { get; }
	}
}
