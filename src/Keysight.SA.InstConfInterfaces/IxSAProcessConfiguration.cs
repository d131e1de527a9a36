namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// One process configuration of the instrument software.
	/// </summary>
	public interface IxSAProcessConfiguration
	{
		string ConfigurationName { get; }

		string DisplayName { get; }
	}
}
