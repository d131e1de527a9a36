// Replaces WMI (System.Management): the WMI namespace a query runs in (\\machine\root\CIMV2); this replacement
// answers for this machine's root\CIMV2 classes.
namespace System.Management
{
	public class ManagementScope
	{
		public ManagementScope(string path, ConnectionOptions options)
		{
			Path = path;
			Options = options;
		}

		public string Path { get; private set; }
		public ConnectionOptions Options { get; private set; }
	}
}
