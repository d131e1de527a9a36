using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Keysight.SA.InstConfInterfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// Base parser for "/key:value" or "-key=value" command lines. Parsing runs entirely inside the
	/// constructor.
	/// </summary>
	public abstract class UtilityExeCmdLineArgs
	{
		#region Public API
		/// <summary>
		/// Gets the trace switch that controls the local debug trace messages
		/// </summary>
		public static TraceSwitch DebugSwitch
		{
			// The default level "2" is TraceLevel.Warning, so the TraceInfo dump in ParseOptions
			// stays off unless configuration raises the level.
			get { return _debugSwitch; }
		}

		/// <summary>
		/// Get the argument values after parsing.
		/// </summary>
		public string[] Args
		{
			get { return _rawArgs; }
		}

		/// <summary>
		/// Boolean indicating if the command line was parsed correctly to populate 
		/// fields of this class.
		/// </summary>
		public bool ParsedOK
		{
			get { return _parsedOK; }
		}

		/// <summary>
		/// Returns a new array of errors encountered while parsing command line arguments.
		/// </summary>
		public ArgumentParseError[] ParseErrors
		{
			get
			{
				// returning a new array so that the caller can't manipulate the 
				// contents of the error list
				lock (_parseErrors)
				{
					return _parseErrors.ToArray();
				}
			}
		}

		/// <summary>
		/// Returns a new array of arguments that were not recognized and ignored during parsing.
		/// </summary>
		public ArgumentData[] UnknownArgs
		{
			get
			{
				// returning a new array so that the caller can't manipulate the 
				// contents of the user arg list
				return _unknownArgs.ToArray();
			}
		}

		/// <summary>
		/// Suppresses message boxes or anything else that would require UI input.
		/// </summary>
		public bool Quiet
		{
			get { return _quiet.Value; }
		}

		/// <summary>
		/// true to show a one-line usage syntax and exit.
		/// </summary>
		public bool ShowUsage
		{
			get { return _showUsage.Value; }
		}

		/// <summary>
		/// true to Simulate instrument services
		/// </summary>
		public bool Simulate
		{
			get { return _simulate.Value; }
		}
		#endregion Public API

		#region Subclass API
		/// <summary>
		/// This adds General Switches in the application's Parse Table.
		/// </summary>
		protected virtual void CreateParseTable()
		{
			// Subclasses that override this must call the base to keep /q, /h and /Simulate
			// recognized.
			AddToParseTable(_quiet);
			AddToParseTable(_showUsage);
			AddToParseTable(_simulate);
		}

		/// <summary>
		/// This adds the argument definition under its main key and all alternate keys.
		/// </summary>
		protected void AddToParseTable(ArgumentDefinitionBase argDef)
		{
			// add the main key to the dictionary of arguments to search for during parsing
			if (!_parseTable.ContainsKey(argDef.Key))
				_parseTable.Add(argDef.Key, argDef);

			// add any alternate keys to the dictionary of arguments to search for during parsing
			foreach (string altKey in argDef.AlternateKeys)
			{
				// Alternate keys are lowercased because lookups in ParseOptions use lowercased
				// keys. When a key is already present, the earlier definition keeps it.
				string keyToLower = altKey.ToLowerInvariant();
				if (!_parseTable.ContainsKey(keyToLower))
					_parseTable.Add(keyToLower, argDef);
			}
		}

		/// <summary>
		/// Takes the "/" and ":" delimited arguments and populates fields on this 
		/// that represent the values passed.
		/// </summary>
		/// <param name="arguments">The arguments keyed by their lower-case names</param>
		/// <returns>True if all recognized arguments were parsed without error</returns>
		private bool ParseOptions(Dictionary<string, ArgumentData> arguments)
		{
			bool retVal = true;
			lock (_parseErrors)
			{
				foreach (KeyValuePair<string, ArgumentData> arg in arguments)
				{
					// Keys were already lowercased in the constructor. Args with an unrecognized
					// key were marked used there, so they are reported only as unknown, never as
					// orphans.
					string argKey = arg.Key.ToLowerInvariant();
					if (_parseTable.ContainsKey(argKey))
					{
						ArgumentDefinitionBase argDef = _parseTable[argKey];
						bool argParsedOK = argDef.Parse(arg.Value, _parseErrors);
						if (!argParsedOK)
						{
							// Only failures of recognized arguments fail the parse. Unknown or
							// orphaned args do not.
							retVal = false;
						}
					}
					else
					{
						_unknownArgs.Add(arg.Value);
					}
				}

				// any remaining unused args ... look for the known orphans or add to the rest of the unknown args
				for (int i = 0; i < _rawArgs.Length; i++)
				{
					if (!_rawArgsUsed[i])
					{
						// These are args without a '-' or '/' prefix. An arg stays an orphan
						// unless the subclass claims it by returning true.
						_rawArgsUsed[i] = HandleUnidentifiedArgument(_rawArgs[i]);
					}
				}
			}

			// internal only debugging output
			if (DebugSwitch.TraceInfo)
			{
				bool[] argUsed = new bool[_rawArgs.Length];

				// set of unique args in dictionary
				SortedSet<ArgumentDefinitionBase> optionsSet = new SortedSet<ArgumentDefinitionBase>();
				// One definition can sit under several keys. The set reduces them to one entry
				// each, sorted by the definition's own ordering.
				foreach (ArgumentDefinitionBase argDef in _parseTable.Values)
				{
					if (!optionsSet.Contains(argDef))
						optionsSet.Add(argDef);
				}

				// display options
				StringBuilder optionsDebug = new StringBuilder();
				optionsDebug.AppendLine("==========");
				optionsDebug.Append("Settings after parsing command line arguments:");
				foreach (ArgumentDefinitionBase argDef in optionsSet)
				{
					optionsDebug.AppendLine();
					optionsDebug.AppendFormat("    /{0}: {1}", argDef.MainKey, argDef.ValueAsString);
				}

				// display unknown args
				if (_unknownArgs.Count > 0)
				{
					optionsDebug.AppendLine();
					optionsDebug.AppendLine();
					optionsDebug.Append("Unknown arguments not parsed:");
					foreach (ArgumentData argData in _unknownArgs)
					{
						optionsDebug.AppendLine();
						optionsDebug.AppendFormat("    {0}", argData.RawData);
					}
				}

				// display orphaned args
				SortedList<int, string> orphans = new SortedList<int, string>();
				for (int i = 0; i < _rawArgsUsed.Length; i++)
				{
					if (!_rawArgsUsed[i])
						orphans.Add(i, _rawArgs[i]);
				}
				if (orphans.Count > 0)
				{
					optionsDebug.AppendLine();
					optionsDebug.AppendLine();
					optionsDebug.Append("Orphaned arguments not explicitly parsed ([#] is index in orignal args):");
					foreach (KeyValuePair<int, string> kvp in orphans)
					{
						optionsDebug.AppendLine();
						optionsDebug.AppendFormat("    [{0}]: {1}", kvp.Key, kvp.Value);
					}
				}
				optionsDebug.AppendLine();
				optionsDebug.AppendLine();
				optionsDebug.AppendFormat("Parse {0}", retVal ? "succeeded." : "failed.");
				optionsDebug.AppendLine();

				// display errors
				if (_parseErrors.Count > 0)
				{
					optionsDebug.AppendLine("Errors/Warnings:");
					foreach (ArgumentParseError error in _parseErrors)
					{
						optionsDebug.AppendLine();
						optionsDebug.AppendFormat("   [{0}]: ", error.Severity);
						optionsDebug.Append(error.ToString().Replace(Environment.NewLine, Environment.NewLine + "         "));
					}
					optionsDebug.AppendLine();
				}

				optionsDebug.AppendLine("==========");
				Trace.WriteLine(optionsDebug.ToString(), GetType().Name);
			}

			return retVal;
		}

		/// <summary>
		/// This will add to the unknown args if the subclass does not know how to consume the typical behavior of either 
		/// adding the next argument is consumed as the value.
		/// 
		/// If the subclass does not handle the argument, it must return false.
		/// </summary>
		/// <param name="unidentifiedArgument"></param>
		/// <returns></returns>
		protected virtual bool HandleUnidentifiedArgument(string unidentifiedArgument)
		{
			return false;
		}

		/// <summary>
		/// Initialize any local fields based on command line args.
		/// </summary>
		protected virtual void InitializeFields()
		{
		}

		/// <summary>
		/// Create the usage help text listing the allowed options.
		/// </summary>
		/// <returns>The usage help text.</returns>
		public virtual string CreateShowUsageText(string exeName, string exeDescription, string defaultBehavior, int maxLineLength = 70)
		{
			IxSAConfiguration sConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>();
			// Without a configuration service, arguments flagged MultiInstanceArgument are hidden
			// and the configuration list is skipped.
			bool allowMultiInstance = sConfig != null && sConfig.AllowMultiInstance;
			bool userDebuggableArgsShown = false;

			// set of unique args in dictionary
			SortedSet<ArgumentDefinitionBase> optionsSet = new SortedSet<ArgumentDefinitionBase>();
			foreach (ArgumentDefinitionBase argDef in _parseTable.Values)
			{
				if (!optionsSet.Contains(argDef))
					optionsSet.Add(argDef);
			}

			// create the usage syntax
			StringBuilder syntaxOptions = new StringBuilder();
			foreach (ArgumentDefinitionBase argDef in optionsSet)
			{
				// only show customer-visible arguments
				if (argDef.CustomerVisible || userDebuggableArgsShown)
				{
					if (!argDef.MultiInstanceArgument || allowMultiInstance)
					{
						syntaxOptions.Append(' ');
						syntaxOptions.Append(argDef.SyntaxDescription);
					}
				}
			}

			StringBuilder argsText = new StringBuilder();
			argsText.AppendLine(exeDescription);
			// Wrapped usage lines are indented by nine spaces, which aligns them past "Usage: "
			// plus two.
			argsText.Append(SplitLineAtMax(String.Format("Usage: {0}{1}", exeName, syntaxOptions.ToString()), maxLineLength, "         "));
			argsText.AppendLine();
			argsText.AppendLine();
			argsText.AppendLine(SplitLineAtMax(IndentAndPad("no argument", 2, ": ", 0, 1) + defaultBehavior, maxLineLength, "              "));
			argsText.AppendLine();

			foreach (ArgumentDefinitionBase argDef in optionsSet)
			{
				// only show customer-visible arguments
				if (argDef.CustomerVisible || userDebuggableArgsShown)
				{
					if (!argDef.MultiInstanceArgument || allowMultiInstance)
					{
						string line = String.Format("{0}{1}", IndentAndPad(AllKeys(argDef, " or "), 2, ": ", 0, 1), argDef.Description);
						argsText.Append(SplitLineAtMax(line, maxLineLength, "          "));
						argsText.AppendLine();
					}
				}
			}

			if (allowMultiInstance)
			{
				StringBuilder processChoices = new StringBuilder();
				string[] cfgs = sConfig.GetEnabledConfigurationNames();
				if (cfgs.Length > 1)
				{
					foreach (string choice in cfgs)
					{
						if (processChoices.Length > 0)
							processChoices.Append("|");
						processChoices.Append(choice);
					}
				}
				argsText.AppendLine();
				argsText.Append("Valid process configurations: ");
				argsText.AppendLine(processChoices.ToString());
			}

			return argsText.ToString();
		}

		/// <summary>
		/// Split a line at spaces down to at most maxLineLength.
		/// </summary>
		/// <param name="line">The line to split.</param>
		/// <param name="maxLineLength">The max length of a line.</param>
		/// <param name="indent">A string of spaces to lead a newline.</param>
		/// <returns></returns>
		private string SplitLineAtMax(string line, int maxLineLength, string indent)
		{
			if (line.Length <= maxLineLength)
				return line;
			// Leading indent spaces are never chosen as split points. Splitting there would feed
			// the same line back into the recursion and never finish.
			int index = line.Length - line.TrimStart(' ').Length; // split after the leading indent
			int curr = int.MaxValue;
			int prev = -1;
			do
			{
				curr = line.IndexOf(' ', index);
				if (curr >= 0)
					index = curr + 1;
				// Keeps the last space that falls before maxLineLength. For example, "ab cd ef"
				// with max 5 splits at index 2, giving "ab" and then indent + "cd ef".
				if (curr > prev && curr < maxLineLength)
					prev = curr;
			} while (curr >= 0 && curr < maxLineLength);
			// A first word longer than maxLineLength has no usable space, so the line is returned
			// whole and may exceed the limit.
			if (prev < 0) // odd, no space
				return line;

			// The remainder is wrapped recursively with the indent prepended. For example, "  cd
			// ef" splits again into "  cd" and "  ef".
			string modLine = line.Substring(0, prev) + Environment.NewLine + SplitLineAtMax(indent + line.Substring(prev + 1), maxLineLength, indent);
			return modLine;
		}

		/// <summary>
		/// This consolidates some lines doing the same thing about formatting tables ...
		/// </summary>
		/// <param name="value"></param>
		/// <param name="indent"></param>
		/// <param name="separator"></param>
		/// <param name="padding"></param>
		/// <param name="minLength"></param>
		/// <returns></returns>
		protected string IndentAndPad(string value, int indent = 2, string separator = ": ", int padding = 0, int minLength = 1)
		{
			StringBuilder sb = new StringBuilder();
			// minLength counts the indent as well. For example, ("no argument", 2) yields "  no
			// argument: ".
			while (sb.Length < indent)
				sb.Append(' ');
			sb.Append(value);
			while (sb.Length < minLength)
				sb.Append(' ');
			sb.Append(separator);
			return sb.ToString();
		}

		/// <summary>
		/// Return the primary key followed by all alternate keys.
		/// </summary>
		/// <param name="argDef">The argument definition to pull the keys from.</param>
		/// <param name="separator">The separator between the keys.</param>
		/// <returns>A string holding the argument definition key and alternate keys as a sentence.</returns>
		protected string AllKeys(ArgumentDefinitionBase argDef, string separator = " or ")
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("/");
			sb.Append(argDef.MainKey);
			if (argDef.AlternateKeys != null)
			{
				foreach (string key in argDef.AlternateKeys)
				{
					sb.Append(separator);
					sb.Append("/");
					sb.Append(key);
				}
			}
			return sb.ToString();
		}
		#endregion Subclass API

		#region Initialize
		/// <summary>
		/// Create the object and parse the command line args.
		/// </summary>
		/// <param name="args">The exe's string array command line args.</param>
		public UtilityExeCmdLineArgs(string[] args)
		{
			// args must not be null. Each raw arg keeps its index so ArgumentData and the orphan
			// report can refer back to it.
			_rawArgs = args;
			_rawArgsUsed = new bool[_rawArgs.Length];
			Dictionary<string, ArgumentData> arguments = new Dictionary<string, ArgumentData>();
			for (int i = 0; i < args.Length; i++)
			{
				_rawArgsUsed[i] = false;
				string arg = args[i];
				// Every separator splits, so "/key:a,b" produces the key "key" with the values "a"
				// and "b". "/q" produces no values.
				string[] splitArg = arg.Split(ArgSeparators);
				if (splitArg.Length > 0 && (splitArg[0].StartsWith("-") || splitArg[0].StartsWith("/")))
				{
					// key is the argument name without the '-' or '/'
					string key = splitArg[0].Substring(1).ToLowerInvariant();

					// value is whatever was placed after ':' and after
					List<string> valueStringList = new List<string>();
					for (int j = 1; j < splitArg.Length; j++)
					{
						valueStringList.Add(splitArg[j]);
					}

					// a repeated argument keeps its first value
					if (!arguments.ContainsKey(key))
						arguments.Add(key, new ArgumentData(i, key, _rawArgs, valueStringList));
					// A repeated key is still marked used, so it appears neither as unknown nor as
					// orphaned.
					_rawArgsUsed[i] = true;
				}
			}

			// These virtual calls run from the base constructor, before any derived constructor
			// body. Overrides may rely on derived field initializers but not on constructor-body
			// assignments. Definitions must be in the table before ParseOptions looks keys up.
			InitializeFields();
			CreateParseTable();

			_parsedOK = ParseOptions(arguments);
		}
		#endregion Initialize

		#region Internal state
		/// <summary>
		/// Controls the verbosity of the debug trace output.
		/// </summary>
		private static TraceSwitch _debugSwitch = new TraceSwitch("UtilityExeCmdLineArgs", "Control debug output verbosity for UtilityExeCmdLineArgs, derived classes, and related argument classes", "2");

		// args to separate a string into consumable args
		private static readonly char[] ArgSeparators = new char[] { ':', '=', '|', ',' };

		// all unique argument definitions in parse table
		private SortedDictionary<string, ArgumentDefinitionBase> _parseTable = new SortedDictionary<string, ArgumentDefinitionBase>();

		// all args/options that couldn't be parsed during parsing
		private List<ArgumentParseError> _parseErrors = new List<ArgumentParseError>();

		// all _rawArgs that were not consumed in some way during parsing
		private List<ArgumentData> _unknownArgs = new List<ArgumentData>();

		// the super-list of all args as passed in by command line
		private string[] _rawArgs = null;

		// flags marking which of the raw args have been consumed
		private bool[] _rawArgsUsed = null;

		// true if parsing was completed without error
		private bool _parsedOK = false;

		// "/q" for quiet
		private BoolArgumentDefinition _quiet = new BoolArgumentDefinition("q", "Quiet mode - show minimal status messages", "[/q]", false, null, false, false);

		// "/?" to show help
		private BoolArgumentDefinition _showUsage = new BoolArgumentDefinition("h", "Show usage help", "[/h]", false, new string[] { "?" }, true, false);

		// "/Simulate" for simulation
		private BoolArgumentDefinition _simulate = new BoolArgumentDefinition("Simulate", "Simulate mode - for debugging", "[/Simulate]", false, new string[] { "sim" }, false, false);
		#endregion Internal state
	}
}
