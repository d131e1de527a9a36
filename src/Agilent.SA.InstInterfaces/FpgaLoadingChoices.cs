namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The FPGA images the instrument can load; baseline is the one it starts with.
	/// </summary>
	public enum FpgaLoadingChoices
	{
		baseline,
	}
}
