using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// Definition of one command line argument: its keys, its help text and how its value is parsed.
	/// Definitions sort by their lower-case key.
	/// </summary>
	public abstract class ArgumentDefinitionBase : IComparable<ArgumentDefinitionBase>, IComparable
	{
		/// <summary>
		/// Create the definition.
		/// </summary>
		/// <param name="key">Main key, as shown in the help text.</param>
		/// <param name="description">Description shown in the help text.</param>
		/// <param name="syntaxDescription">Syntax shown in the usage line, e.g. "[/q]".</param>
		/// <param name="alternateKeys">Other keys for the same argument, or null.</param>
		/// <param name="customerVisible">true to list the argument in the help text.</param>
		/// <param name="multiInstanceArgument">true if the argument only applies when several process configurations may run.</param>
		protected ArgumentDefinitionBase(string key, string description, string syntaxDescription, string[] alternateKeys, bool customerVisible, bool multiInstanceArgument)
		{
			_mainKey = key;
			_key = key.ToLowerInvariant();
			_description = description;
			_syntaxDescription = syntaxDescription;
			_alternateKeys = alternateKeys ?? new string[0];
			_customerVisible = customerVisible;
			_multiInstanceArgument = multiInstanceArgument;
		}

		/// <summary>
		/// The main key in lower case, as looked up while parsing.
		/// </summary>
		public string Key
		{
			get { return _key; }
		}

		/// <summary>
		/// The main key as written in the help text.
		/// </summary>
		public string MainKey
		{
			get { return _mainKey; }
		}

		/// <summary>
		/// Alternate keys; empty when there are none.
		/// </summary>
		public IEnumerable<string> AlternateKeys
		{
			get { return _alternateKeys; }
		}

		public string Description
		{
			get { return _description; }
		}

		public string SyntaxDescription
		{
			get { return _syntaxDescription; }
		}

		public bool CustomerVisible
		{
			get { return _customerVisible; }
		}

		public bool MultiInstanceArgument
		{
			get { return _multiInstanceArgument; }
		}

		/// <summary>
		/// The current value as text, for the debug output.
		/// </summary>
		public abstract string ValueAsString { get; }

		/// <summary>
		/// Parse the argument's values; errors are added to the list.
		/// </summary>
		/// <returns>true if the argument was parsed without error</returns>
		public bool Parse(ArgumentData argData, List<ArgumentParseError> errorList)
		{
			return ParseArgumentData(argData, errorList);
		}

		protected abstract bool ParseArgumentData(ArgumentData argData, List<ArgumentParseError> errorList);

		public int CompareTo(ArgumentDefinitionBase other)
		{
			if (other == null)
				return 1;
			return String.CompareOrdinal(_key, other._key);
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo(obj as ArgumentDefinitionBase);
		}

		private string _key;
		private string _mainKey;
		private string _description;
		private string _syntaxDescription;
		private string[] _alternateKeys;
		private bool _customerVisible;
		private bool _multiInstanceArgument;
	}
}
