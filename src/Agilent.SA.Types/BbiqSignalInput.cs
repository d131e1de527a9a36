namespace Agilent.SA.Types
{
	/// <summary>
	/// The baseband I/Q input path: IQ uses both I and Q; the other values are real-only inputs.
	/// </summary>
	public enum BbiqSignalInput
	{
		/// <summary>
		/// Zero is the enum default, so an unset value reads as IQ.
		/// </summary>
		IQ = 0
	}
}
