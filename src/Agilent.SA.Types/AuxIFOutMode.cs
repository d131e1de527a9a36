namespace Agilent.SA.Types
{
	/// <summary>
	/// What the auxiliary IF output carries.
	/// </summary>
	public enum AuxIFOutMode
	{
		DcOut = 0,
		SecondIfOut,
		ArbitraryIfOut,
		FastLogVideoOut,
		YFactor,
		CookedYFactor
	}
}
