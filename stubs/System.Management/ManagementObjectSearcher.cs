// Replaces WMI (System.Management): runs a WQL query (SELECT properties FROM class [WHERE property = value])
// over the instances that MachineClasses reads from this machine's own files.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementObjectSearcher : IDisposable
	{
		private static readonly Regex Wql = new Regex(
			@"^\s*select\s+(?<props>.+?)\s+from\s+(?<class>\w+)(\s+where\s+(?<prop>\w+)\s*=\s*(?<q>[""'])(?<value>.*)\k<q>)?\s*$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private readonly ObjectQuery _query;

		public ManagementObjectSearcher(string queryString)
			: this(new ObjectQuery(queryString))
		{
		}

		public ManagementObjectSearcher(ObjectQuery query)
		{
			_query = query;
		}

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
			: this(query)
		{
			Scope = scope;
		}

		public ManagementScope Scope { get; private set; }

		public ManagementObjectCollection Get()
		{
			Match match = Wql.Match(_query.QueryString ?? "");
			if (!match.Success)
				throw new ManagementException("Invalid query");

			string[] selected = match.Groups["props"].Value.Split(',');
			List<PropertyDataCollection> results = new List<PropertyDataCollection>();
			foreach (PropertyDataCollection instance in MachineClasses.GetInstances(match.Groups["class"].Value))
			{
				if (match.Groups["prop"].Success
					&& !MachineClasses.ValuesEqual(instance[match.Groups["prop"].Value].Value, match.Groups["value"].Value))
					continue;

				if (selected.Length == 1 && selected[0].Trim() == "*")
				{
					results.Add(instance);
					continue;
				}

				// as WMI does, a query returns only the properties it selects
				PropertyDataCollection properties = new PropertyDataCollection();
				foreach (string name in selected)
					properties.Add(instance[name.Trim()].Name, instance[name.Trim()].Value);
				results.Add(properties);
			}
			return new ManagementObjectCollection(results);
		}

		public void Dispose()
		{
			// nothing is held open
		}
	}
}
