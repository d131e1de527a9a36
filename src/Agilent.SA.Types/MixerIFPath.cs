namespace Agilent.SA.Types
{
	/// <summary>
	/// The IF path an external mixer's IF returns on.
	/// </summary>
	public enum MixerIFPath
	{
		Single_IF,
		Dual_IF,
		Diplex_IF,
	}
}
