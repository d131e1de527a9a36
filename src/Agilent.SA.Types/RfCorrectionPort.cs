namespace Agilent.SA.Types
{
	/// <summary>
	/// The port an amplitude correction applies to.
	/// </summary>
	public enum RfCorrectionPort
	{
		RF_INPUT2 = 1,
		RF_INPUT3,
		RF_INPUT4,
		RF_OUTPUT3,
		RF_OUTPUT4,
		RF_INPUT_OUTPUT1,
		RF_INPUT_OUTPUT2,
		RF_INPUT_OUTPUT3,
		RF_INPUT_OUTPUT4
	}
}
