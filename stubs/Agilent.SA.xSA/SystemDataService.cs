// Stands in for the instrument application's system data service (Agilent.SA.xSA.exe): the system
// data dictionary, holding the platform database of the hardware and the system parameters that the
// library reads by name (input ports, BBIQ inputs and probes, external reference and digitizer).
using System;
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class SystemDataService : ISystemDataService
	{
		private readonly DataDictionary _data = new DataDictionary("System");

		/// <param name="platformDatabase">The platform database of the hardware (the physics layer's instrument).</param>
		public SystemDataService(Hashtable platformDatabase)
		{
			_data.Add("PlatformDatabase", platformDatabase);

			// the signal inputs: RF input 1 (the port the RF input port enum does not name)
			Add("Input Port", new EnumParameter<SignalInput>(true), SignalInput.RF);
			Add("RF Input Port", new EnumParameter<RfInputPort>(false), default(RfInputPort));
			Add("BBIQ SignalInput", new EnumParameter<BbiqSignalInput>(true), BbiqSignalInput.IQ);
			Add("BBIQ RefImpedance", new ImpedanceParameter(), 50.0);
			Add("ExtFreqRefLockBW", new EnumParameter<ExtRefLockBwType>(false), default(ExtRefLockBwType));

			// the external digitizer is ready when the hardware has one; ActiveIFDatabase says whether it is available
			Add("ExternalDifReady", new BooleanParameter(), platformDatabase.SafeGet<bool>("ExternalWBDIFAvailable", false));
			Add("ExternalDifAvailable", new BooleanParameter(), false);

			// no BBIQ probes are attached
			foreach (string side in new[] { "I", "Q" })
			{
				Add("BBIQ Probe Offset " + side, new BooleanParameter(), false);
				Add("BBIQ Probe Offset " + side + " Supported", new BooleanParameter(), false);
				Add("BBIQ Probe Model " + side, new StringParameter(), string.Empty);
				Add("BBIQ Probe Model " + side + "Bar", new StringParameter(), string.Empty);
				Add("BBIQ InputConfig " + side, new EnumParameter<BbiqInputConfig>(true), BbiqInputConfig.SingleEnded);
			}

			// :SYSTem:ERRor:VERBose: errors name the file they concern
			Add("Error Verbosity", new BooleanParameter(), false);
			// amplitude correction groups need a licence, which the licence server refuses
			Add("AmpcorGroupState", new BooleanParameter(), false).Enabled = false;
		}

		/// <summary>The system parameter with the given name, or null.</summary>
		public object this[string name]
		{
			get { return _data[name]; }
		}

		/// <summary>The system data dictionary: the parent of the measurements' dictionaries.</summary>
		public IDataDictionary DataDictionary
		{
			get { return _data; }
		}

		private Parameter Add(string name, Parameter parameter, object value)
		{
			parameter.Key = name;
			parameter.DefaultValue = value;
			parameter.Value = value;
			_data.Add(name, parameter);
			return parameter;
		}
	}
}
