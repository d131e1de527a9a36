namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// The application settings of the instrument software.
	/// </summary>
	public interface IxSAAppSettings
	{
	}
}
