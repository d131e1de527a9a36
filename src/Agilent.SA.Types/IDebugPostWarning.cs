using System;

namespace Agilent.SA.Types
{
	/// <summary>
	/// Posts a debug warning under a key.
	/// </summary>
	public interface IDebugPostWarning
	{
		void Post(string key, string message);

		void Post(string key, Exception ex);

		void Post(string key, string message, Exception ex);
	}
}
