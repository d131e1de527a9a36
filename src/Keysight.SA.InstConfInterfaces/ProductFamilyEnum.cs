namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// The instrument's product family, as the instrument configuration stores it.
	/// </summary>
	public enum ProductFamilyEnum
	{
		/// <summary>X-Series signal analyzers.</summary>
		X_Series = 0,
		/// <summary>PXA 1x20 modular (PXIe) analyzers.</summary>
		PXA1x20,
		/// <summary>Vector X-Series (signal analyzer with signal generator).</summary>
		VectorXSeries
	}
}
