// Stands in for the instrument application's results export (Agilent.SA.xSA.exe): the measurement's
// values written as a CSV file with the data file header, through StreamWriterEx, which stages a file
// for a removable drive and posts the file errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class ResultsSerializer : LegacyDataSerializer
	{
		private readonly DataDictionary _measurement;

		public ResultsSerializer(DataDictionary measurement)
			: base(DataFileType.MeasResult)
		{
			_measurement = measurement;
			_importable = false;
			FileExtension = "csv";
			FileNameFilter = "*.csv";
			FilePrefix = "Results";
			InitialDirectory = SaveRecallHelper.GetDataDefaultDirectory("SA");
			Header.Description = measurement.Name;
		}

		/// <summary>Writes the header, then a line of each saved value: its name and its value (an array's elements one a column).</summary>
		protected override bool DoExport(string path, int index)
		{
			LoadData();
			string header;
			using (MemoryStream buffer = new MemoryStream())
			{
				StreamWriter headerWriter = new StreamWriter(buffer);
				WriteHeader(headerWriter, false);
				headerWriter.Flush();
				header = new UTF8Encoding(false).GetString(buffer.ToArray());
			}

			Hashtable values = _measurement.GetDataCollection((int)SaveRecallType.Measurement);
			List<string> keys = new List<string>();
			foreach (object key in values.Keys)
				keys.Add(key.ToString());
			keys.Sort(StringComparer.Ordinal);

			using (StreamWriterEx writer = new StreamWriterEx(path))
			{
				writer.Write(header);
				foreach (string key in keys)
					writer.WriteLine(key + "," + Format(values[key]));
				writer.Close();
				return writer.IsSucceeded;
			}
		}

		protected override bool DoImport(string path, int index, List<IRecallWarning> warnings = null)
		{
			return false;
		}

		private static string Format(object value)
		{
			if (value is IEnumerable && !(value is string))
			{
				List<string> elements = new List<string>();
				foreach (object element in (IEnumerable)value)
					elements.Add(Format(element));
				return string.Join(",", elements.ToArray());
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The file a store names, in the data folder; no name numbers on from the last file stored
		/// (the prefix and a four-digit number).
		/// </summary>
		public string FileName(string file)
		{
			if (!string.IsNullOrEmpty(file))
				return file;
			return Path.Combine(AutoFileDirectory, string.Format("{0}_{1:D4}.{2}", AutoFilePrefix, AutoFileNumber, FileExtension));
		}
	}
}
