namespace Agilent.SA.Types
{
	/// <summary>
	/// Which fixed sample rate a platform without fractional sample rates uses.
	/// </summary>
	public enum NonFractionFsIndex
	{
		Default = 0,
		Narrow,
		Wider
	}
}
