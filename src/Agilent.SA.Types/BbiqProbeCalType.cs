namespace Agilent.SA.Types
{
	/// <summary>
	/// The baseband IQ probe a probe calibration is for.
	/// </summary>
	public enum BbiqProbeCalType
	{
		IProbe,
		QProbe,
	}
}
