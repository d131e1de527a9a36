// Replaces WMI (System.Management): the credentials of a WMI connection; a null user name means the current user,
// the only one this replacement serves.
namespace System.Management
{
	public class ConnectionOptions
	{
		public string Username { get; set; }
	}
}
