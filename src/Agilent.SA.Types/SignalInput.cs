namespace Agilent.SA.Types
{
	/// <summary>
	/// The analyzer's signal input. Callers name the inputs in several vocabularies; names of the
	/// same input share a value.
	/// </summary>
	public enum SignalInput
	{
		/// <summary>The RF input (port 1).</summary>
		RF = 0,
		Rf = RF,
		Port1 = RF,

		/// <summary>The baseband I/Q input (digitizer).</summary>
		IQ = 1,
		Bbiq = IQ,
		Digitizer = IQ,

		/// <summary>The external mixer input.</summary>
		EMIXER = 2,
		ExtMixer = EMIXER,
		External_Mixer = EMIXER,
		EXM_ExternalMixer = EMIXER,

		/// <summary>The baseband input used at audio rates.</summary>
		BBIQ = 3,

		/// <summary>The RF input through the preselector.</summary>
		PRESEL_THEN_RF = 4,

		/// <summary>The external mixer's video (baseband) output taken as input.</summary>
		EMIXER_VIDEO = 5,

		/// <summary>The RF input with the preselector bypassed.</summary>
		PreselectorBypass = 6,

		/// <summary>The second RF input.</summary>
		Rf2 = 7,

		/// <summary>External inputs 1 and 2.</summary>
		Ext1 = 8,
		Ext2 = 9,

		/// <summary>The IF input/output port used as input.</summary>
		Ifio = 10,

		/// <summary>Baseband audio input.</summary>
		BbAudio = 11,

		/// <summary>AM demodulator input.</summary>
		AmDemodInput = 12,

		/// <summary>Audio microphone and line inputs.</summary>
		Mic = 13,
		Line = 14,

		/// <summary>Millimeter-wave input.</summary>
		MW = 15,

		/// <summary>Internal I/Q calibrator on input 1 and input 2.</summary>
		CalIQ1Ip = 16,
		CalIQ2Ip = 17
	}
}
