namespace Common.DR
{
	/// <summary>
	/// One entry (a class or a named item) whose dependents an IDependencyResolver resolves.
	/// </summary>
	public class DependencyInfo
	{
	}
}
