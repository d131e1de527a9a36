namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The system's data: its parameters by name ("Input Port" ...) and its data dictionary
	/// (the platform database and the other system objects).
	/// </summary>
	public interface ISystemDataService
	{
		/// <summary>The system parameter with the given name, or null.</summary>
		object this[string name] { get; }

		/// <summary>The system data dictionary.</summary>
		IDataDictionary DataDictionary { get; }
	}
}
