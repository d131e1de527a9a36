using System;
using System.Diagnostics;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// An error or warning met while parsing one command line argument.
	/// </summary>
	public class ArgumentParseError
	{
		public ArgumentParseError(ArgumentData argData, EventLogEntryType severity, string message)
		{
			_argData = argData;
			_severity = severity;
			_message = message;
		}

		/// <summary>
		/// The argument that could not be parsed.
		/// </summary>
		public ArgumentData Argument
		{
			get { return _argData; }
		}

		/// <summary>
		/// Error, Warning or Information.
		/// </summary>
		public EventLogEntryType Severity
		{
			get { return _severity; }
		}

		/// <summary>
		/// What is wrong with the argument.
		/// </summary>
		public string Message
		{
			get { return _message; }
		}

		public override string ToString()
		{
			return String.Format("Argument '{0}' {1}", _argData != null ? _argData.RawData : string.Empty, _message);
		}

		private ArgumentData _argData;
		private EventLogEntryType _severity;
		private string _message;
	}
}
