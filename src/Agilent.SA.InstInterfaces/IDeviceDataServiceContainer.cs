using Agilent.SA.Types;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// the application's service that saves and recalls one kind of device data as a file
    /// </summary>
    public interface IDeviceDataServiceContainer
    {
        bool SaveDeviceData(string path, DeviceDataType deviceDataType);
        bool RecallData(string path, DeviceDataType deviceDataType);
    }
}
