using System;
using System.Collections.Generic;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// One "/key:value|value" argument of an exe's command line, split into its key and parameters.
	/// </summary>
	public class ArgumentData
	{
		/// <summary>
		/// Create the argument data for the raw argument at the given index.
		/// </summary>
		/// <param name="index">Index of the argument in the raw args.</param>
		/// <param name="key">The lower-case key without the leading '/' or '-'.</param>
		/// <param name="rawArgs">All args as passed on the command line.</param>
		/// <param name="values">The values that followed the key.</param>
		public ArgumentData(int index, string key, string[] rawArgs, List<string> values)
		{
			_index = index;
			_key = key;
			_rawData = rawArgs[index];
			_parameters = values ?? new List<string>();
		}

		/// <summary>
		/// Index of the argument in the exe's command line.
		/// </summary>
		public int Index
		{
			get { return _index; }
		}

		/// <summary>
		/// The lower-case key of the argument.
		/// </summary>
		public string Key
		{
			get { return _key; }
		}

		/// <summary>
		/// The argument as it was passed on the command line.
		/// </summary>
		public string RawData
		{
			get { return _rawData; }
		}

		/// <summary>
		/// The values that followed the key.
		/// </summary>
		public IList<string> Parameters
		{
			get { return _parameters; }
		}

		public override string ToString()
		{
			return _rawData;
		}

		private int _index;
		private string _key;
		private string _rawData;
		private List<string> _parameters;
	}
}
