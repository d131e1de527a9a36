namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// A service of the instrument, known by name.
	/// </summary>
	public interface IInstrumentService
	{
		string Name { get; }
	}
}
