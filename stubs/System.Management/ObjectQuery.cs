// Replaces WMI (System.Management): a query in WQL, the only language WMI takes.
namespace System.Management
{
	public class ObjectQuery
	{
		public ObjectQuery(string query)
		{
			QueryString = query;
		}

		public string QueryString { get; set; }
	}
}
