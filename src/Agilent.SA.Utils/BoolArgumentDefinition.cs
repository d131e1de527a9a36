/*
 * Defines a boolean command-line switch. Its value starts at the given default, and Parse sets it
 * through ParseArgumentData from the argument's parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// A switch: present alone it is true; "/key:true" or "/key:false" set it explicitly.
	/// </summary>
	public class BoolArgumentDefinition : ArgumentDefinitionBase
	{
		public BoolArgumentDefinition(string key, string description, string syntaxDescription, bool defaultValue, string[] alternateKeys, bool customerVisible, bool multiInstanceArgument)
			: base(key, description, syntaxDescription, alternateKeys, customerVisible, multiInstanceArgument)
		{
			_value = defaultValue;
		}

		public bool Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override string ValueAsString
		{
			get { return _value.ToString(); }
		}

		protected override bool ParseArgumentData(ArgumentData argData, List<ArgumentParseError> errorList)
		{
			// A bare key such as "/q" has no parameters and turns the switch on.
			if (argData.Parameters.Count == 0)
			{
				_value = true;
				return true;
			}

			bool value;
			// Boolean.TryParse accepts "true" or "false" in any case, so "/q:False" sets false;
			// two or more values fall through to the error.
			if (argData.Parameters.Count == 1 && Boolean.TryParse(argData.Parameters[0], out value))
			{
				_value = value;
				return true;
			}

			// On failure the value keeps what it held before, and the error goes into the caller's
			// list.
			errorList.Add(new ArgumentParseError(argData, EventLogEntryType.Error, "takes no value, or true or false"));
			return false;
		}

		private bool _value;
	}
}
