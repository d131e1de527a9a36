// Replaces WMI (System.Management): one property of a management object, as read from the machine.
namespace System.Management
{
	public class PropertyData
	{
		internal PropertyData(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; private set; }
	}
}
