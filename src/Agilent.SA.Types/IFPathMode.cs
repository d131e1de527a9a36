namespace Agilent.SA.Types
{
	/// <summary>
	/// The IF path an IQ measurement runs on, as the IF types of the physics layer map to it.
	/// </summary>
	public enum IFPathMode
	{
		B10M,
		B25M,
		B40M,
		AUXWB,
		EXTERNAL,
		WBDIF,
		WBDIF_MMWave,
		WBDIF_40M,
		WBDIF_80M,
		WBDIF_160M,
	}
}
