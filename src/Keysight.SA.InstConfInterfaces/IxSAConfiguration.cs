namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// The instrument software's configuration: its process configurations, the one the current
	/// process runs, the instrument identity and the settings.
	/// </summary>
	public interface IxSAConfiguration
	{
		/// <summary>True when the current process configuration is one that is shown to the user.</summary>
		bool IsCurrentProcessConfigDisplayable { get; }

		/// <summary>The configuration the current process runs.</summary>
		IxSAProcessConfiguration CurrentProcessConfig { get; }

		/// <summary>The name of the configuration the current process runs.</summary>
		string CurrentProcessConfigName { get; }

		string ModelNumber { get; }

		string SerialNumber { get; }

		/// <summary>True when the physics layer is simulated (no hardware).</summary>
		bool IsSimulatedPhysics { get; }

		PhysicsImplementationEnum PhysicsImplementation { get; }

		/// <summary>True when more than one instance of the application may run.</summary>
		bool AllowMultiInstance { get; }

		/// <summary>True when the application runs on its own, not as a plug-in process.</summary>
		bool IsStandaloneApp { get; }

		IxSASettings Settings { get; }

		/// <summary>The names of the enabled process configurations.</summary>
		string[] GetEnabledConfigurationNames();
	}
}
