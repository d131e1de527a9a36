namespace Agilent.SA.Types
{
	/// <summary>
	/// Trigger sources, in the order of the functional spec (RF, then the H1G and baseband IQ sources).
	/// TRG_SEL_RF is the older name of the RF burst trigger selection.
	/// </summary>
	public enum TriggerSource
	{
		Immediate = 0,
		RFBurst = 1,
		TRG_SEL_RF = RFBurst,
		Video = 2,
		External1 = 3,
		External2 = 4,
		Periodic = 5,
		BBIQ = 6,
		ProtocolFrameAligned = 7,
		ProtocolChannelDetection = 8,
		Protocol = 9,
		PXIBackplane = 10,
		Internal = 11,
		RFSwitched = 12,
		IQMag = 13,
		InputI = 14,
		InputQ = 15,
		DemodI = 16,
		DemodQ = 17,
		AuxIQMag = 18,
	}
}
