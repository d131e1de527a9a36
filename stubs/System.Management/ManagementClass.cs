// Replaces WMI (System.Management): a WMI class by name, whose instances are read from the machine's own files.
namespace System.Management
{
	public class ManagementClass : IDisposable
	{
		private readonly string _className;

		/// <summary>
		/// The whole path is used as the class name, whereas WMI parses a namespace and class from
		/// it.
		/// </summary>
		public ManagementClass(string path)
		{
			_className = path;
		}

		public ManagementObjectCollection GetInstances()
		{
			return new ManagementObjectCollection(MachineClasses.GetInstances(_className));
		}

		public void Dispose()
		{
			// nothing is held open
		}
	}
}
