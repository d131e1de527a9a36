// Stands in for the instrument application's message service (Agilent.SA.xSA.exe): the SCPI error
// queue, each entry also printed on the standard error stream, and advisory messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api;

namespace Agilent.SA.xSA
{
	public class MessageService : IMessageService
	{
		/// <summary>The queue holds at most this many errors; further ones are dropped.</summary>
		public const int QueueLength = 100;

		private readonly object _lock = new object();
		private readonly Queue<KeyValuePair<int, string>> _errors = new Queue<KeyValuePair<int, string>>();

		public void PostErrorMsg(ScpiStatusNumber status, string message)
		{
			Console.Error.WriteLine("{0},\"{1}\"", (int)status, message);
			lock (_lock)
			{
				if (_errors.Count < QueueLength)
					_errors.Enqueue(new KeyValuePair<int, string>((int)status, message));
			}
		}

		public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, string key, params object[] args)
		{
			string text = resourceManager != null ? resourceManager.GetString(key) : null;
			PostErrorMsg(status, text != null && args != null && args.Length > 0 ? string.Format(CultureInfo.CurrentCulture, text, args) : text ?? key);
		}

		/// <summary>The text is the id's resource in the common catalog.</summary>
		public void PostErrorMsg(ScpiStatusNumber status, Enum id)
		{
			PostErrorMsg(status, null, id);
		}

		public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, Enum id, params object[] args)
		{
			PostErrorMsg(status, resourceManager ?? Agilent.SA.Application.ApplicationResourceHelper.GetResourceManager(id), id.ToString(), args);
		}

		public void PostAdvisoryMsg(string message)
		{
			Console.Error.WriteLine(message);
		}

		/// <summary>Takes the oldest error from the queue: 0, "No error" when it is empty.</summary>
		public KeyValuePair<int, string> NextError()
		{
			lock (_lock)
			{
				return _errors.Count == 0 ? new KeyValuePair<int, string>(0, "No error") : _errors.Dequeue();
			}
		}

		/// <summary>Empties the error queue.</summary>
		public void Clear()
		{
			lock (_lock)
			{
				_errors.Clear();
			}
		}
	}
}
