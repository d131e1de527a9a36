namespace Agilent.SA.Types
{
    /// <summary>
    /// kind of device data the device data service saves and recalls as one file
    /// </summary>
    public enum DeviceDataType
    {
        Trace
    }
}
