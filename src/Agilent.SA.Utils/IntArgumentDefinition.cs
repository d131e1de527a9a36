/*
 * Defines a command-line argument holding one integer. It starts at the given default, and Parse
 * sets it through ParseArgumentData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// An argument holding one integer: "/key:value".
	/// </summary>
	public class IntArgumentDefinition : ArgumentDefinitionBase
	{
		public IntArgumentDefinition(string key, string description, string syntaxDescription, int defaultValue, string[] alternateKeys, bool customerVisible, bool multiInstanceArgument)
			: base(key, description, syntaxDescription, alternateKeys, customerVisible, multiInstanceArgument)
		{
			_value = defaultValue;
		}

		public int Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override string ValueAsString
		{
			// Invariant culture keeps the debug text the same under any machine culture.
			get { return _value.ToString(CultureInfo.InvariantCulture); }
		}

		protected override bool ParseArgumentData(ArgumentData argData, List<ArgumentParseError> errorList)
		{
			int value;
			// Exactly one value is needed and it is read with the invariant culture, so "/n:12"
			// gives 12 while "1,000" or a number outside Int32 range fails.
			if (argData.Parameters.Count == 1 && Int32.TryParse(argData.Parameters[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				_value = value;
				return true;
			}

			// A bare key, extra values or unreadable text leave the value unchanged and add an
			// error.
			errorList.Add(new ArgumentParseError(argData, EventLogEntryType.Error, "needs one integer value"));
			return false;
		}

		private int _value;
	}
}
