namespace Agilent.SA.View
{
	/// <summary>
	/// View menu entries of the GPSA measurements that show a zoomed trace of their own (WLAN 802.11ac).
	/// </summary>
	public enum GpsaViewMenu
	{
		Normal,
		Wlan80211Ac,
	}
}
