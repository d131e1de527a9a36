namespace Agilent.SA.Types
{
	/// <summary>
	/// The baseband I/Q input's gain range, named by its voltage gain (G1_0 ...) or by its
	/// dB gain (Plus0dB ...); names of the same range share a value.
	/// </summary>
	public enum BbiqGainRange
	{
		G1_0 = 0,
		Plus0dB = G1_0,
		G0_5 = 1,
		Minus6dB = G0_5,
		G0_25 = 2,
		Minus12dB = G0_25,
		G0_125 = 3,
		Minus18dB = G0_125
	}
}
