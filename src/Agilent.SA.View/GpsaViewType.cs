namespace Agilent.SA.View
{
	/// <summary>
	/// View types of the GPSA measurements that show a zoomed trace of their own (WLAN 802.11ac).
	/// </summary>
	public enum GpsaViewType
	{
		Normal,
		Wlan80211Ac,
	}
}
