namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Category of a runtime diagnostic entry (code marker or timed interval).
	/// </summary>
	public enum DiagRuntimeCategory
	{
		/// <summary>No category: interval timers of this category record nothing.</summary>
		Undefined = 0,
		Timing,
		MainThread,
		Error,
		Resources,
		ResourcesInit,
		RnR,
		PhysicsInterop
	}
}
