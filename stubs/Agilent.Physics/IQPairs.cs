// Stands in for the physics library's IQPairs request (Agilent.SAPhysics.IQPairs): previews the IF bandwidth,
// sample interval and capture size the simulated instrument's DIF path gives for a requested IF bandwidth or
// sample time.
using System;
using System.Collections;
using Agilent.Physics;

namespace Agilent.SAPhysics.IQPairs
{
	public delegate void CompleteEventHandler(object sender, object args);

	public class CompleteEventArgs : PhysicsResultEventArgs
	{
		public CompleteEventArgs(PhysicsInformation[] resultInformation, double actualIFBW, double sampleInterval, ulong actualMaxCaptureSamples)
			: base(resultInformation)
		{
			ActualIFBW = actualIFBW;
			SampleInterval = sampleInterval;
			ActualMaxCaptureSamples = actualMaxCaptureSamples;
		}

		public double ActualIFBW { get; private set; }
		public double SampleInterval { get; private set; }
		public ulong ActualMaxCaptureSamples { get; private set; }
	}

	public class IQPairsRequest : PhysicsRequest
	{
		// The DIF filters pass 1/1.25 of the sample rate.
		private const double OverSampleRatio = 1.25;

		private double _ifBw;
		private double _sampleTime;
		private bool _sampleTimeSet;

		public IQPairsRequest(SimulatedInstrument instrument)
			: base(instrument)
		{
		}

		public event CompleteEventHandler Complete;

		public IFTypes IFType { get; set; }
		public bool ExtendIfFlatness { get; set; }
		public bool ArbitrarySampleRate { get; set; }

		public double IFBW
		{
			get { return _ifBw; }
			set { _ifBw = value; _sampleTimeSet = false; }
		}

		public double SampleTime
		{
			get { return _sampleTime; }
			set { _sampleTime = value; _sampleTimeSet = true; }
		}

		public CompleteEventArgs PreviewSettings()
		{
			Hashtable dif = Instrument.FindDifCapabilities(IFType);
			if (dif == null)
			{
				return new CompleteEventArgs(new[] { new PhysicsInformation(20, InformationType.Error, "IQPairs",
					"IF path not available", IFType.ToString()) }, 0, 0, 0);
			}

			double maxSampleRate = (double)dif["MaxSampleRate"];
			double maxIfBw = (double)dif["MaxIFBw"];
			double minIfBw = dif.ContainsKey("MinIFBw") ? (double)dif["MinIFBw"] : 0;

			double sampleRate = _sampleTimeSet ? 1 / _sampleTime : _ifBw * OverSampleRatio;
			sampleRate = Math.Min(sampleRate, maxSampleRate);
			if (!ArbitrarySampleRate)
			{
				// without the arbitrary resampler only decimations by powers of two of the ADC rate are available
				double decimated = maxSampleRate;
				while (decimated / 2 >= sampleRate)
					decimated /= 2;
				sampleRate = decimated;
			}

			double ifBw = _sampleTimeSet ? sampleRate / OverSampleRatio : _ifBw;
			ifBw = Math.Max(minIfBw, Math.Min(Math.Min(ifBw, maxIfBw), sampleRate / OverSampleRatio));

			ulong maxCaptureSamples = Convert.ToUInt64(dif["MaxCaptureSamples"]);
			return new CompleteEventArgs(null, ifBw, 1 / sampleRate, maxCaptureSamples);
		}

		protected override Action Execute()
		{
			CompleteEventArgs args = PreviewSettings();
			return () => { var handler = Complete; if (handler != null) handler(this, args); };
		}
	}
}
