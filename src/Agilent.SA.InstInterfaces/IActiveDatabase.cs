namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The active (current-configuration) platform values, by key.
	/// </summary>
	public interface IActiveDatabase
	{
		object this[string key] { get; }
	}
}
