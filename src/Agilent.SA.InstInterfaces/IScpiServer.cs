namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The instrument's SCPI server.
	/// </summary>
	public interface IScpiServer
	{
		/// <summary>Stops accepting SCPI commands.</summary>
		void BlockSCPI();
	}
}
