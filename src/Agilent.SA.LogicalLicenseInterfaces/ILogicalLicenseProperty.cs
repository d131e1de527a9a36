using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// A value that a licence carries (a bandwidth limit, a level ...).
	/// </summary>
	public interface ILogicalLicenseProperty
	{
		/// <summary>The value, untyped.</summary>
		object ValueAsObject { get; }

		/// <summary>The type of the value.</summary>
		Type ValueType { get; }
	}
}
