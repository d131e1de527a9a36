// Stands in for the instrument application's system application service (Agilent.SA.xSA.exe): the
// instrument's identity from the settings file, its software, and the save/recall state.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Xsa.InstConfiguration;

namespace Agilent.SA.xSA
{
	public class SystemApplication : ISystemApplication, ISystemState
	{
		private readonly XsaConfiguration _config;

		public SystemApplication(XsaConfiguration config)
		{
			_config = config;
		}

		private string Setting(string name)
		{
			return _config.Settings.AppSettings[name] ?? string.Empty;
		}

		public string ModelName { get { return Setting("ModelName"); } }

		public string ModelDescription { get { return Setting("ModelDescription"); } }

		public string Model { get { return _config.ModelNumber; } }

		public bool UsesSerialNumber { get { return !string.IsNullOrEmpty(SerialNumber); } }

		public string SerialNumber { get { return _config.SerialNumber; } }

		public string FirmwareLevel { get { return Setting("FirmwareLevel"); } }

		public string RevisionDate { get { return Setting("RevisionDate"); } }

		public string ProcessConfigDisplayName
		{
			get { return _config.CurrentProcessConfig != null ? _config.CurrentProcessConfig.DisplayName : string.Empty; }
		}

		/// <summary>The application's assemblies and the library: name to version.</summary>
		public SortedList GetSoftware()
		{
			SortedList software = new SortedList();
			foreach (Assembly assembly in new Assembly[] { Assembly.GetEntryAssembly(), typeof(InstrumentServiceProvider).Assembly })
			{
				if (assembly != null)
				{
					AssemblyName name = assembly.GetName();
					software[name.Name] = name.Version.ToString();
				}
			}
			return software;
		}

		/// <summary>Where the last screen image was saved; the default quick save path to begin with.</summary>
		public string SavedPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SaveRecallHelper.GetQuickSaveDefaultSubpath());
	}
}
