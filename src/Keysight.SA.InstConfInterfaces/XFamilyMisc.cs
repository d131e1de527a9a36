using System;

namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// Miscellaneous attributes that a product family may have.
	/// </summary>
	[Flags]
	public enum XFamilyMisc
	{
		/// <summary>The family's hardware defines the MCG (source) IF, so it has an internal source.</summary>
		McgIfDefined = 1
	}
}
