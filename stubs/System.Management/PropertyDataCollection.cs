// Replaces WMI (System.Management): the properties of a management object; names match without regard to case, as in WMI.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
	public class PropertyDataCollection : IEnumerable
	{
		private readonly List<PropertyData> _properties = new List<PropertyData>();

		/// <summary>
		/// This is internal here, while WMI's class offers a public Add, so only collections this
		/// stub builds itself get filled.
		/// </summary>
		internal void Add(string name, object value)
		{
			_properties.Add(new PropertyData(name, value));
		}

		internal bool Contains(string name)
		{
			return Find(name) != null;
		}

		public PropertyData this[string propertyName]
		{
			get
			{
				PropertyData data = Find(propertyName);
				if (data == null)
					throw new ManagementException("Not found");
				return data;
			}
		}

		public int Count
		{
			get { return _properties.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _properties.GetEnumerator();
		}

		private PropertyData Find(string name)
		{
			return _properties.Find(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
