// Replaces WMI (System.Management): the objects a query or GetInstances returned.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly List<ManagementObject> _objects = new List<ManagementObject>();

		/// <summary>
		/// This stub holds every result in a list from the moment it is made, while WMI's
		/// collection reads its results from a WMI enumerator.
		/// </summary>
		internal ManagementObjectCollection(IEnumerable<PropertyDataCollection> instances)
		{
			foreach (PropertyDataCollection properties in instances)
				_objects.Add(new ManagementObject(properties));
		}

		public int Count
		{
			get { return _objects.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _objects.GetEnumerator();
		}

		public void Dispose()
		{
			foreach (ManagementObject obj in _objects)
				obj.Dispose();
		}
	}
}
