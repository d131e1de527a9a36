namespace Agilent.SA.Types
{
	/// <summary>
	/// The loop bandwidth used to lock to the external frequency reference (the value of the
	/// platform's lock bandwidth parameter).
	/// </summary>
	public enum ExtRefLockBwType
	{
	}
}
