namespace Xsa.InstConfiguration
{
	/// <summary>
	/// The registry keys of the instrument software (RegHelper maps each to its path).
	/// </summary>
	public enum RegistryKeys
	{
		/// <summary>Settings common to the applications.</summary>
		AppCommon,
		/// <summary>Settings kept across sessions.</summary>
		NonVolatile,
		/// <summary>Simulation settings of the instrument.</summary>
		InstSimulate,
		/// <summary>The instrument configuration (product family ...).</summary>
		InstConfiguration,
		/// <summary>The per-family path tree (firmware paths ...).</summary>
		OneKey_PathTree,
		/// <summary>Windows' memory management settings (page file policy).</summary>
		SessionManager_MemoryManagement
	}
}
