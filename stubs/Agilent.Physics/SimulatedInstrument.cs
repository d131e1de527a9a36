// Stands in for the instrument hardware behind the physics library: one simulated X-Series analyzer described
// by SimulatedInstrument.xml (its platform database, boards, FPGA assemblies and external mixer bands), the
// amplitude corrections loaded into it, and the thread on which its requests complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Agilent.Physics
{
	public class SimulatedInstrument
	{
		private readonly object _queueLock = new object();
		private Task _lastRequest = Task.FromResult(0);

		public SimulatedInstrument()
		{
			XDocument doc;
			using (var stream = typeof(SimulatedInstrument).Assembly.GetManifestResourceStream("SimulatedInstrument.xml"))
				doc = XDocument.Load(stream);
			XElement root = doc.Root;

			PlatformDatabase = ReadTable(root.Element("PlatformDatabase"));

			Boards = root.Element("Boards").Elements("Board")
				.Select(b => new KeyValuePair<string, string>((string)b.Attribute("location"), (string)b.Attribute("header")))
				.ToList();
			Fpgas = root.Element("Fpgas").Elements("Fpga")
				.Select(f => new[] { (string)f.Attribute("specifier"), (string)f.Attribute("revision"), (string)f.Attribute("description"), (string)f.Attribute("hardwareIdRev") })
				.ToList();

			XElement mixing = root.Element("ExternalMixing");
			MixerLoMinFreq = Number(mixing.Attribute("loMin").Value);
			MixerLoMaxFreq = Number(mixing.Attribute("loMax").Value);
			MixerIFFreq = Number(mixing.Attribute("ifFrequency").Value);
			MixerBands = mixing.Elements("Mixer").ToList();

			AmpCors = new Dictionary<string, AmpCorTable>();
		}

		/// <summary>The platform database: capability keys and the DIF capability tables.</summary>
		public Hashtable PlatformDatabase { get; private set; }

		/// <summary>Boards: location kind and the comma-separated identification header.</summary>
		public List<KeyValuePair<string, string>> Boards { get; private set; }

		/// <summary>FPGA assemblies: specifier, revision, description, hardware id/rev.</summary>
		public List<string[]> Fpgas { get; private set; }

		public double MixerLoMinFreq { get; private set; }
		public double MixerLoMaxFreq { get; private set; }
		public double MixerIFFreq { get; private set; }
		internal List<XElement> MixerBands { get; private set; }

		/// <summary>Amplitude corrections loaded by ExternalAmpCorSetup requests, by ID.</summary>
		internal Dictionary<string, AmpCorTable> AmpCors { get; private set; }

		/// <summary>Runs a request's completion on the request thread, after those posted before it.</summary>
		internal void Post(Action complete)
		{
			lock (_queueLock)
			{
				_lastRequest = _lastRequest.ContinueWith(t => complete(), TaskScheduler.Default);
			}
		}

		/// <summary>The DIF capability table of the platform database for an IF type, or null.</summary>
		internal Hashtable FindDifCapabilities(IFTypes ifType)
		{
			foreach (DictionaryEntry entry in PlatformDatabase)
			{
				var table = entry.Value as Hashtable;
				if (table == null || !((string)entry.Key).EndsWith("Capabilities") || !table.ContainsKey("IFType"))
					continue;
				string availableKey = ((string)entry.Key).Replace("Capabilities", "Available");
				if (PlatformDatabase.ContainsKey(availableKey) && !(bool)PlatformDatabase[availableKey])
					continue;
				if ((IFTypes)table["IFType"] == ifType)
					return table;
			}
			return null;
		}

		private Hashtable ReadTable(XElement element)
		{
			var table = new Hashtable();
			foreach (XElement item in element.Elements())
			{
				string key = (string)item.Attribute("key");
				switch (item.Name.LocalName)
				{
					case "bool": table[key] = bool.Parse(item.Value); break;
					case "int": table[key] = int.Parse(item.Value, CultureInfo.InvariantCulture); break;
					case "double": table[key] = Number(item.Value); break;
					case "string": table[key] = item.Value; break;
					case "IFTypes": table[key] = (IFTypes)Enum.Parse(typeof(IFTypes), item.Value); break;
					case "doubles": table[key] = Split(item.Value).Select(Number).ToArray(); break;
					case "strings": table[key] = Split(item.Value); break;
					case "table": table[key] = ReadTable(item); break;
					case "tables": table[key] = Split(item.Value).Select(k => (Hashtable)table[k]).ToArray(); break;
					default: throw new FormatException("SimulatedInstrument.xml: unknown value type " + item.Name);
				}
			}
			return table;
		}

		private static string[] Split(string list)
		{
			return list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
		}

		internal static double Number(string text)
		{
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal class AmpCorTable
		{
			public string Description;
			public Guid Guid;
			public double[] Frequency;
			public double[] Amplitude;
		}
	}
}
