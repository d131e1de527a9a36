namespace Agilent.SA.Types
{
	/// <summary>
	/// How a baseband IQ input is connected: single-ended or differential (the I/Ibar or Q/Qbar pair).
	/// </summary>
	public enum BbiqInputConfig
	{
		SingleEnded,
		Differential,
	}
}
