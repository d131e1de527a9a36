// Replaces WMI (System.Management): the error WMI raises for an unknown class, a missing object or a query it cannot read.
using System;

namespace System.Management
{
	[Serializable]
	public class ManagementException : Exception
	{
		public ManagementException(string message)
			: base(message)
		{
		}
	}
}
