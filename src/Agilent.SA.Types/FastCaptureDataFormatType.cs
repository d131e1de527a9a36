namespace Agilent.SA.Types
{
	/// <summary>
	/// How fast-capture data is packed in the capture memory.
	/// </summary>
	public enum FastCaptureDataFormatType
	{
		InterleavedTightlyPacked,
	}
}
