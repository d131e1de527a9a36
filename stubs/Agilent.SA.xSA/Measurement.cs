// Stands in for the instrument application's measurement (Agilent.SA.xSA.exe): the one measurement of
// the running application, a data dictionary holding one parameter of each kind that the library
// offers, limited as the platform database limits the hardware, and the measurement's IF paths
// (ActiveIFDatabase). Its parent is the system data dictionary. SCPI, *RST, *SAV and *RCL act on it.
using System;
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class Measurement : IHostedApplication
	{
		private readonly Hashtable _pdb;

		private Measurement(string name, ISystemDataService system)
		{
			DataDictionary = new DataDictionary(name) { Parent = system.DataDictionary };
			_pdb = system.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
		}

		/// <summary>The measurement's parameters by name, and through its parent the system's.</summary>
		public DataDictionary DataDictionary { get; private set; }

		/// <summary>The IF paths of the measurement, in the data dictionary as "ActiveIFDB"; it keeps "IFPathSelection" there.</summary>
		public ActiveIFDatabase ActiveIFDatabase { get; private set; }

		/// <summary>
		/// Builds the measurement named <paramref name="name"/> over the registered system data service:
		/// its IF paths, then its parameters at their defaults.
		/// </summary>
		public static Measurement Build(string name, ISystemDataService system)
		{
			Measurement meas = new Measurement(name, system);
			meas.ActiveIFDatabase = new ActiveIFDatabase(meas.DataDictionary);
			meas.DataDictionary.Add("ActiveIFDB", meas.ActiveIFDatabase);	// the key the library looks it up by
			meas.AddParameters();
			return meas;
		}

		/// <summary>One parameter of each kind in the library; a parameter file added to it adds its line here.</summary>
		private void AddParameters()
		{
			double freqMin = _pdb.SafeGet<double>("FreqMin"), freqMax = _pdb.SafeGet<double>("FreqMax");

			// Keysight.SA.Data
			Add("Span", new FrequencyParameter { MinValue = 0.0, MaxValue = freqMax - freqMin, DefaultValue = freqMax - freqMin });
			Add("Marker Frequency", new FrequencyParameterArray(), (freqMin + freqMax) / 2, 12);
			Add("Reference Level", new AmplitudeParameter { DefaultValue = 0.0 });
			Add("Y Axis Unit", new AmplitudeUnitParameter());
			Add("Reference Level Offset", new RelativeAmplitudeParameter { DefaultValue = 0.0 });
			Add("IF Gain", new DoubleParameter { MinValue = _pdb.SafeGet<double>("MinIfGainInDb"), MaxValue = _pdb.SafeGet<double>("MaxIfGainInDb") });
			Add("Limit Line Offset", new DoubleParameterArray(), 0.0, 6);
			Add("IQ Points", new IntParameter { MinValue = 1, MaxValue = _pdb.SafeGet<int>("MaxIQPoints"), DefaultValue = 1001 });
			Add("Average Count", new IntParameterArray(), 100, 6);
			Add("Sweep Time", new TimeParameter { DefaultValue = 1e-3 });
			Add("Gate Delay", new TimeParameterArray(), 0.0, 4);
			Add("Gate Length", new TimeFreqParameter());
			Add("Input Z Correction", new ImpedanceParameter { DefaultValue = 50.0 });
			Add("Title", new StringParameter { DefaultValue = string.Empty });
			Add("Averaging", new BooleanParameter());
			Add("Trace Update", new BooleanParameterArray(), true, 6);
			Add("Trace Display", new EnumParameterArray<OnOffValue>(), OnOffValue.On, 6);
			Add("Aux IF Out", new EnumParameter(typeof(AuxIFOutMode)));
			Add("Limit Line Data", new ListParameter { ElementType = new DoubleParameter(), DefaultValue = new Keysight.Ccl.Api.UI.ListValue(new double[0]) });

			// parameters of the shared library, through their factories where they have one
			InputFreqSetParameter center = InputFreqSetParameter.CreateInputFreqSetParameter("[:SENSe]:FREQuency", ":CENTer", ActiveIFDatabase, DataDictionary, _pdb, SaveRecallType.Measurement, "Center Frequency");
			((IParameter<double>)center.SelectedFreqParm).DefaultValue = (freqMin + freqMax) / 2;	// the RF input's, mid-range
			Add("Center Frequency", center);
			Add("SupportedInputs", new SupportedInputParameter(SupportedInputParameter.RfAndBbAndEmInputSet, "SupportedInputs"));
			Add("Trigger Source", TriggerSourceSetParameter.CreateTriggerSourceSetParameter(":TRIGger[:SEQuence]", ":SOURce", DataDictionary));
			Add("BBIQ I Range", new BBIQGainRangeParameter(true, "BBIQ I Range"));
			Add("Free Memory", new Int64Parameter());
			Add("Cal Date", new DateParameter { DefaultValue = Today() });
			Add("Print Date", new DateFormatParameter { DefaultValue = Today() });
			Add("Cal Dates", new DateParameterArray(), Today(), 4);
			Add("Start Time", new TimeOfDayParameter());
			Add("Stop Times", new TimeOfDayParameterArray(), null, 4);
			Add("LxiBool", new KeyedBooleanParameter(), "LAN0");
			Add("LxiInt", new KeyedIntParameter(), "LAN0");
			Add("LxiString", new KeyedStringParameter(), "LAN0");
			Add("LxiEnum", new KeyedEnumParameter<TriggerSource>(), "LAN0");
			Add("LxiTime", new KeyedTimeParameter(), "LAN0");
			Add("LxiDate", new KeyedDateParameter(), "LAN0");
			Add("LxiAlarm", new KeyedDateTimeParameter(), "ALARM1");
			Add("Marker Names", new StringParameterArray(), string.Empty, 12);
			Add("Theme", new UiThemeParameter());
			Add("Duty Cycle", new RatioToOneParameter());
			Add("Probe Current", new AmpereParameter());
			Add("Correction Frequencies", new SAListParameter<double>());
			Add("Correction Amplitudes", new SAListParameterArray<double>(), null, 6);
			Add("Trace Data", new NativeDoubleListParameter());
			Add("Trace Data Array", new NativeDoubleListParameterArray(), null, 6);
			Add("IQ Data", new NativeSingleListParameter());
			Add("IQ Data Array", new NativeSingleListParameterArray(), null, 2);
		}

		/// <summary>Adds a parameter at its default value; one that names no save/recall flags of its own is saved with the measurement.</summary>
		private void Add(string name, ISetting parameter)
		{
			parameter.Key = name;
			if (parameter.SaveRecallType == (int)SaveRecallType.None)
				parameter.SaveRecallType = (int)SaveRecallType.Measurement;
			parameter.Preset();
			DataDictionary.Add(name, parameter);
		}

		/// <summary>Adds an array of <paramref name="size"/> elements at the default value (the elements' own default when null).</summary>
		private void Add(string name, IParameterArray array, object defaultValue, int size)
		{
			array.Key = name;
			if (defaultValue != null)
				array.DefaultValue = defaultValue;
			array.Size = size;
			Add(name, (ISetting)array);
		}

		/// <summary>Adds a keyed parameter holding the one key given.</summary>
		private void Add(string name, IKeyedParameter parameter, string key)
		{
			Add(name, (ISetting)parameter);
			parameter.AddKeyedParameter(key);
		}

		private static int Today()
		{
			DateTime today = DateTime.Today;
			return today.Year * 10000 + today.Month * 100 + today.Day;
		}

		/// <summary>The measurement's name, as the application container shows it.</summary>
		public override string ToString()
		{
			return DataDictionary.Name;
		}
	}
}
