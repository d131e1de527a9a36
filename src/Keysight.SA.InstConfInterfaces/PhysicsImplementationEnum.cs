namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// The physics (hardware layer) implementation that a process configuration runs on.
	/// </summary>
	public enum PhysicsImplementationEnum
	{
		/// <summary>Signal analyzer physics.</summary>
		SA = 0,
		/// <summary>Vector signal analyzer with signal generator physics.</summary>
		VSASigGen
	}
}
