// Stands in for ErrorReporter.exe, the crash-report tool that Agilent.SA.Instrument.Shared.Logging.ErrorReporter
// starts from the application's folder when the application crashes. It takes the same arguments
// (-server -appId -appName -pid -summary -report -appImage) and shows the report it is given on its
// standard output instead of sending it. Exit codes: 0 shown, 1 bad command line, 2 report not readable.
using System;
using System.Collections.Generic;
using System.IO;

namespace ErrorReporter
{
	public static class Program
	{
		private static readonly string[] Switches = { "-server", "-appId", "-appName", "-pid", "-summary", "-report", "-appImage" };

		public static int Main(string[] args)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < args.Length; i++)
			{
				if (Array.IndexOf(Switches, args[i]) < 0 || i + 1 >= args.Length)
				{
					Console.WriteLine("Usage: ErrorReporter -server <name> -appId <id> -appName <name> -pid <id> -summary <text> -report <file> [-appImage <icon>]");
					return 1;
				}
				values[args[i]] = args[++i];
			}

			string report;
			if (!values.TryGetValue("-report", out report))
			{
				Console.WriteLine("ErrorReporter: no -report file given");
				return 1;
			}

			string text;
			try
			{
				text = File.ReadAllText(report);
			}
			catch (Exception ex)
			{
				Console.WriteLine("ErrorReporter: cannot read the report " + report + ": " + ex.Message);
				return 2;
			}

			Console.WriteLine("Error report of {0} (process {1}, application id {2}, server {3})",
				Value(values, "-appName"), Value(values, "-pid"), Value(values, "-appId"), Value(values, "-server"));
			Console.WriteLine("Summary: " + Value(values, "-summary"));
			Console.WriteLine("Report: " + report);
			Console.WriteLine(text);
			return 0;
		}

		private static string Value(Dictionary<string, string> values, string name)
		{
			string value;
			return values.TryGetValue(name, out value) ? value : "";
		}
	}
}
