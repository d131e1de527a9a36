// Stands in for the instrument application's device data service (Agilent.SA.xSA.exe): it saves and
// recalls the measurement's trace as a file of its own through SerializeService, for the library's
// device data serializers.
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class DeviceDataService : IDeviceDataServiceContainer
	{
		/// <summary>The measurement's parameter that holds its trace.</summary>
		public const string TraceKey = "Trace Data";

		private readonly DataDictionary _measurement;

		public DeviceDataService(DataDictionary measurement)
		{
			_measurement = measurement;
		}

		public bool SaveDeviceData(string path, DeviceDataType deviceDataType)
		{
			Hashtable data = DataDictionary.GetDataCollection(_measurement, new[] { TraceKey }, null);
			return SerializeService.Save(data, path, FileType.Binary);
		}

		/// <summary>An unreadable file has posted its error and recalls nothing.</summary>
		public bool RecallData(string path, DeviceDataType deviceDataType)
		{
			Hashtable data = SerializeService.Recall(path);
			if (data == null)
				return false;
			_measurement.SetDataCollection(data);
			return true;
		}
	}

	/// <summary>The trace saved and recalled as device data, in a .trace file of the data folder.</summary>
	public class TraceSerializer : DeviceDataSerializerBase
	{
		public TraceSerializer()
			: base(DeviceDataType.Trace)
		{
			FileExtension = "trace";
			FileNameFilter = "*.trace";
			InitialDirectory = Agilent.SA.Utils.SaveRecallHelper.GetDataDefaultDirectory("SA");
		}
	}
}
