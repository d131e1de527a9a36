namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The application's save/recall state.
	/// </summary>
	public interface ISystemState
	{
		/// <summary>The path that the last state was saved to.</summary>
		string SavedPath { get; set; }
	}
}
