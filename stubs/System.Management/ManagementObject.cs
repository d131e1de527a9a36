// Replaces WMI (System.Management): an instance of a WMI class, made from a query result or bound by its object path
// (for example win32_logicaldisk.deviceid="/") and read from the machine's own files on Get().
namespace System.Management
{
	public class ManagementObject : IDisposable
	{
		private readonly string _path;
		private PropertyDataCollection _properties;

		internal ManagementObject(PropertyDataCollection properties)
		{
			_properties = properties;
		}

		public ManagementObject(string path)
		{
			_path = path;
		}

		public void Get()
		{
			if (_properties == null)
				_properties = MachineClasses.GetObject(_path);
		}

		public PropertyDataCollection Properties
		{
			get
			{
				Get();
				return _properties;
			}
		}

		public object this[string propertyName]
		{
			get { return Properties[propertyName].Value; }
		}

		public object GetPropertyValue(string propertyName)
		{
			return this[propertyName];
		}

		public void Dispose()
		{
			// nothing is held open: the values were read from the machine when the object was made
		}
	}
}
