namespace Agilent.SA.Types
{
	using Keysight.Ccl.Api.UI;

	/// <summary>
	/// Trigger sources, in the order of the functional spec (RF, then the H1G and baseband IQ sources).
	/// TRG_SEL_RF is the older name of the RF burst trigger selection. The sources with a SCPI mnemonic
	/// (:TRIGger:SOURce IMMediate|VIDeo|EXTernal1|EXTernal2|RFBurst) carry it; the others answer their whole name.
	/// </summary>
	public enum TriggerSource
	{
		[ScpiName("IMMediate")]
		Immediate = 0,
		[ScpiName("RFBurst")]
		RFBurst = 1,
		TRG_SEL_RF = RFBurst,
		[ScpiName("VIDeo")]
		Video = 2,
		[ScpiName("EXTernal1")]
		External1 = 3,
		[ScpiName("EXTernal2")]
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
