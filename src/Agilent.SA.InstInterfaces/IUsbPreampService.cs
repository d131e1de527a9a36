namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The USB preamplifier accessory.
	/// </summary>
	public interface IUsbPreampService
	{
		/// <summary>True while a USB preamplifier is connected.</summary>
		bool UsbPreampConnected { get; }
	}
}
