using System;
using System.Resources;
using Keysight.Ccl.Api;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Posts messages to the instrument's error queue and message line.
	/// </summary>
	public interface IMessageService
	{
		/// <summary>Posts an error with its SCPI status number and text.</summary>
		void PostErrorMsg(ScpiStatusNumber status, string message);

		/// <summary>Posts an error whose text is the resource under key, formatted with args.</summary>
		void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, string key, params object[] args);

		/// <summary>Posts an error whose text is the resource named by id in the common catalog.</summary>
		void PostErrorMsg(ScpiStatusNumber status, Enum id);

		/// <summary>Posts an error whose text is the resource named by id, formatted with args.</summary>
		void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, Enum id, params object[] args);

		/// <summary>Posts an advisory message (no error queue entry).</summary>
		void PostAdvisoryMsg(string message);
	}
}
