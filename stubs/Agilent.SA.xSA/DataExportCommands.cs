// Stands in for the instrument application's data export commands (Agilent.SA.xSA.exe): each data
// serializer of the library reached through one :MMEMory command named after what it stores, in the
// data folder (~/Keysight/Instrument/SA/data) unless the file names a folder.
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class DataExportCommands
	{
		private readonly DataDictionary _measurement;
		private readonly ResultsSerializer _results;
		private readonly XmlSerializerBase _resultsXml;
		private readonly TraceSerializer _trace = new TraceSerializer();

		/// <summary>Registers the application's device data service, through which the trace is saved and recalled.</summary>
		public DataExportCommands(DataDictionary measurement)
		{
			_measurement = measurement;
			_results = new ResultsSerializer(measurement);
			_resultsXml = new XmlSerializerBase(new string[0], measurement);
			_resultsXml.InitialDirectory = _results.InitialDirectory;
			Directory.CreateDirectory(_results.InitialDirectory);
			InstrumentServiceProvider.AddService<IDeviceDataServiceContainer>(new DeviceDataService(measurement));
		}

		public void AddTo(ScpiTree tree)
		{
			AddCommand(tree, ":MMEMory:STORe:RESults", new Action<string>(StoreResults));
			AddCommand(tree, ":MMEMory:STORe:RESults:XML", new Action<string>(StoreResultsXml));
			AddCommand(tree, ":MMEMory:STORe:TRACe", new Action<string>(delegate(string file) { _trace.Export(file, 0); }));
			AddCommand(tree, ":MMEMory:LOAD:TRACe", new Action<string>(delegate(string file) { _trace.Import(file, 0); }));
		}

		private static void AddCommand(ScpiTree tree, string path, Action<string> action)
		{
			Keysight.Ccl.Api.UI.Scpi.StringParameter file = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new StringDataElement(""));
			ScpiUtil.CreateOrUpdateNode(tree, path, new ScpiCommand(new ScpiParameter[] { file }, new CommandUIAction(action, null, file.Setting)), null);
		}

		/// <summary>The measurement's values as CSV; an empty name numbers on from the last file stored.</summary>
		private void StoreResults(string file)
		{
			string path = _results.FileName(file);
			if (_results.Export(path, 0))
				_results.LastFilePath = _results.GetAbsolutePath(path);
		}

		/// <summary>The measurement's saved parameters as SOAP XML.</summary>
		private void StoreResultsXml(string file)
		{
			List<string> keys = new List<string>();
			foreach (object key in _measurement.GetDataCollection((int)SaveRecallType.Measurement).Keys)
				keys.Add(key.ToString());
			_resultsXml.Keys = keys.ToArray();
			_resultsXml.Export(file, 0);
		}
	}
}
