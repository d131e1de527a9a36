// Stands in for the physics library's MixerSetup request (Agilent.SAPhysics.ExternalMixing): previews the
// frequency bands an external mixer gives on the simulated instrument, from the packaged mixers' bands in
// SimulatedInstrument.xml, or for a custom mixer from its harmonics and the instrument's LO range.
using System;
using System.Linq;
using System.Xml.Linq;
using Agilent.Physics;

namespace Agilent.SAPhysics.ExternalMixing
{
	public enum MixerSelection
	{
		MixerUnknown,
		MixerCustom,
		Mixer_V_8p75_to_11,
		Mixer_W_10_to_17p1,
		Mixer_D_13p75_to_21,
		Mixer_Q_16p5_to_24p6litedoubler,
		Mixer_Q_33_to_50,
		Mixer_W_60_to_87,
		Mixer_W_75_to_110,
		Mixer_F_90_to_140,
		Mixer_D_110_to_170,
		Mixer_D_140_to_220,
		Mixer_G_170_to_260,
		Mixer_Y_220_to_325,
		Mixer_M_325_to_500,
		Mixer_Z_500_to_750,
		Mixer_CartWG_75_to_110,
		Mixer_CartWG_110_to_170,
		Mixer_CartWG_140_to_220,
		Mixer_CartWG_90_to_140,
		Mixer_E_60_to_90,
		Mixer_G_21p7_to_34p1litedoubler,
		Mixer_F_26p44_to_39,
		Mixer_H_32_to_48p9,
		Mixer_A_30p8_to_50,
		Mixer_J_37p6_to_52,
		Mixer_U_39p6_to_50p2doubler,
		Mixer_U_48_to_65,
		Mixer_V_50_to_75,
		Mixer_R_19_to_32p9,
		Mixer_MixerPath_D_110_to_170,
		Mixer_MixerPath_D_140_to_220,
		Mixer_MixerPath_G_170_to_260,
		USB_V_2p9_to_4p7GHz,
		USB_MMS_2_8V_750p0_2p2GHz,
		USB_V_2p9_to_4p7CoaxialGHz,
		USB_W_10_to_17_1GHz,
		USB_E_60_to_90_GHz,
		USB_E_60_to_90_DualGHz,
		USB_V_2p9_to_4p7_DualGHz,
		USB_W_10_to_17_1_DualGHz,
		USB_C_3p4_to_4p2GHz,
		Mixer42,
		Mixer43,
		Mixer44,
	}

	public enum ExternalMixerIFPath
	{
		MIXER_SINGLE_IF,
		MIXER_DUAL_IF_IF1,
		MIXER_DUAL_IF_IF2,
	}

	public class MixerSetup
	{
		/// <summary>Bands a custom mixer's harmonic table holds.</summary>
		public const int MaxBands = 2;

		public MixerSetup()
		{
			Harmonic = new int[MaxBands];
			LODoubler = new bool[MaxBands];
			MinFreq = new double[MaxBands];
			MaxFreq = new double[MaxBands];
		}

		public MixerSelection MixerID { get; set; }
		public int[] Harmonic { get; set; }
		public bool[] LODoubler { get; set; }
		public double MixerBias { get; set; }
		public double CableIFLoss { get; set; }
		public ExternalMixerIFPath IFPath { get; set; }
		public double AuxIFFrequency { get; set; }
		public double ClipMaxFreq { get; set; }
		public double ClipMinFreq { get; set; }
		public double[] MinFreq { get; set; }
		public double[] MaxFreq { get; set; }
		public int NumBands { get; set; }

		public void DeepCopy(MixerSetup from)
		{
			MixerID = from.MixerID;
			Harmonic = (int[])from.Harmonic.Clone();
			LODoubler = (bool[])from.LODoubler.Clone();
			MixerBias = from.MixerBias;
			CableIFLoss = from.CableIFLoss;
			IFPath = from.IFPath;
			AuxIFFrequency = from.AuxIFFrequency;
			ClipMaxFreq = from.ClipMaxFreq;
			ClipMinFreq = from.ClipMinFreq;
			MinFreq = (double[])from.MinFreq.Clone();
			MaxFreq = (double[])from.MaxFreq.Clone();
			NumBands = from.NumBands;
		}
	}

	public class CompleteEventArgs : PhysicsResultEventArgs
	{
		public CompleteEventArgs(PhysicsInformation[] resultInformation, MixerSetup mixerSetup)
			: base(resultInformation)
		{
			MixerSetup = mixerSetup;
		}

		public MixerSetup MixerSetup { get; private set; }
	}

	public class MixerSetupRequest : PhysicsRequest
	{
		public MixerSetupRequest(SimulatedInstrument instrument)
			: base(instrument)
		{
		}

		public event EventHandler<CompleteEventArgs> Complete;

		public IFTypes IFType { get; set; }
		public MixerSetup MixerSetup { get; set; }

		public CompleteEventArgs PreviewSettings()
		{
			var setup = new MixerSetup();
			setup.DeepCopy(MixerSetup);

			if (setup.MixerID == MixerSelection.MixerCustom)
				return PreviewCustom(setup);

			XElement band = Instrument.MixerBands.FirstOrDefault(b => (string)b.Attribute("id") == setup.MixerID.ToString());
			if (band == null)
				return Error(setup, "Mixer not available");

			setup.NumBands = 1;
			setup.Harmonic[0] = (int)SimulatedInstrument.Number(band.Attribute("harmonic").Value);
			setup.LODoubler[0] = bool.Parse(band.Attribute("loDoubler").Value);
			setup.MinFreq[0] = setup.ClipMinFreq = SimulatedInstrument.Number(band.Attribute("min").Value);
			setup.MaxFreq[0] = setup.ClipMaxFreq = SimulatedInstrument.Number(band.Attribute("max").Value);
			return new CompleteEventArgs(null, setup);
		}

		// A custom mixer covers, in each band, its harmonic of the (doubled) LO range, offset by the IF.
		private CompleteEventArgs PreviewCustom(MixerSetup setup)
		{
			double ifFreq = (setup.IFPath == ExternalMixerIFPath.MIXER_DUAL_IF_IF2 && setup.AuxIFFrequency > 0)
				? setup.AuxIFFrequency : Instrument.MixerIFFreq;
			int bands = Math.Max(1, Math.Min(setup.NumBands, MixerSetup.MaxBands));
			for (int i = 0; i < bands; i++)
			{
				int harmonic = setup.Harmonic[i];
				if (harmonic == 0)
					return Error(setup, "Invalid Min & Max Frequencies");
				double lo = setup.LODoubler[i] ? 2 : 1;
				double offset = harmonic > 0 ? ifFreq : -ifFreq;
				setup.MinFreq[i] = Math.Abs(harmonic) * lo * Instrument.MixerLoMinFreq + offset;
				setup.MaxFreq[i] = Math.Abs(harmonic) * lo * Instrument.MixerLoMaxFreq + offset;
				if (setup.MinFreq[i] >= setup.MaxFreq[i])
					return Error(setup, "Min Frequency >= Max Frequency");
			}
			if (bands > 1 && setup.MinFreq[1] > setup.MaxFreq[0])
				return Error(setup, "Frequency Bands Not Contiguous");

			setup.NumBands = bands;
			setup.ClipMinFreq = setup.MinFreq[0];
			setup.ClipMaxFreq = setup.MaxFreq[bands - 1];
			return new CompleteEventArgs(null, setup);
		}

		private static CompleteEventArgs Error(MixerSetup setup, string text)
		{
			return new CompleteEventArgs(new[] { new PhysicsInformation(40, InformationType.Warning, "MixerSetup", "Mixer setup not valid", text) }, null);
		}

		protected override Action Execute()
		{
			CompleteEventArgs args = PreviewSettings();
			return () => { var handler = Complete; if (handler != null) handler(this, args); };
		}
	}
}
