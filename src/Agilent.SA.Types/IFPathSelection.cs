namespace Agilent.SA.Types
{
	/// <summary>
	/// The IF path a measurement selects: a digital IF path or its "MaxBw" variant (the same path with the
	/// widest bandwidth limits), the swept path, the N5296A external paths; and the older IF path names that
	/// select the second IF (Half, Normal30, Combined, Combine10).
	/// </summary>
	public enum IFPathSelection
	{
		B10M,
		B10MMaxBw,
		B25M,
		B25MMaxBw,
		B40M,
		B40MMaxBw,
		WB,
		WBMaxBw,
		WB_Extended,
		AuxWB,
		AuxWBMaxBw,
		SWEPT,
		N5296A_Ext_NB,
		N5296A_Ext_WB,
		Half,
		Normal30,
		Combined,
		Combine10,
	}
}
