// Replaces WMI (System.Management): a WQL data query (SELECT ... FROM class [WHERE property = value]).
namespace System.Management
{
	public class WqlObjectQuery : ObjectQuery
	{
		/// <summary>
		/// Only passes the query text to the base.
		/// </summary>
		public WqlObjectQuery(string query)
			: base(query)
		{
		}
	}
}
