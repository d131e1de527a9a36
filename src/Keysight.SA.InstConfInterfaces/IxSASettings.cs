namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// The instrument software's settings.
	/// </summary>
	public interface IxSASettings
	{
		IxSAAppSettings AppSettings { get; }
	}
}
