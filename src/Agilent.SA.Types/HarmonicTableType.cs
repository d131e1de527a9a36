namespace Agilent.SA.Types
{
	/// <summary>
	/// The harmonic table of a custom external mixer: one harmonic, a block of two, or a diplexed pair.
	/// </summary>
	public enum HarmonicTableType
	{
		SingleHarm,
		BlockHarm,
		DiplexHarm,
	}
}
