namespace Keysight.Ccl.Api
{
	/// <summary>
	/// SCPI error queue numbers (IEEE 488.2 / SCPI 1999 error codes).
	/// </summary>
	public enum ScpiStatusNumber
	{
		ExecutionError = -200,
		SettingsConflict = -221,
		IllegalParameterValue = -224,
		DataCorruptOrStale = -230,
		InvalidFormat = -232,
		MassStorageError = -250,
		InablityGainingAccessToMassStorage = -251,
		MassStorageReadError = -253,
		FileNameNotFound = -256,
		FileNotFound = -256,
		FileNameError = -257,
		FileProtected = -258
	}
}
