using System;
using System.Collections.Generic;
using System.IO;
using Keysight.SA.InstConfInterfaces;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// The instrument software's configuration, read from the plain settings file that ships beside
	/// the programs: the process configurations (name, display name, family, enabled), the one the
	/// current process runs, the instrument identity and the application settings.
	/// </summary>
	public class XsaConfiguration : IxSAConfiguration
	{
		/// <summary>The settings file, in the folder of the programs.</summary>
		public const string SettingsFileName = "xSA.settings";

		private const string ProcessSetting = "Process";

		private readonly List<XsaProcessConfiguration> _processConfigs = new List<XsaProcessConfiguration>();
		private readonly XsaAppSettings _appSettings = new XsaAppSettings();
		private readonly XsaSettings _settings;
		private XsaProcessConfiguration _currentProcessConfig;

		/// <summary>
		/// Reads the settings file; no process configuration is selected for the current process.
		/// </summary>
		public XsaConfiguration()
		{
			_settings = new XsaSettings(_appSettings);
			foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName)))
			{
				string text = line.Trim();
				int equals = text.IndexOf('=');
				if (text.Length == 0 || text.StartsWith("#") || equals < 0)
					continue;

				string name = text.Substring(0, equals).Trim();
				string value = text.Substring(equals + 1).Trim();
				if (string.Equals(name, ProcessSetting, StringComparison.OrdinalIgnoreCase))
				{
					// <name>; <display name>; <family>; <enabled>
					string[] fields = value.Split(';');
					for (int i = 0; i < fields.Length; i++)
						fields[i] = fields[i].Trim();
					_processConfigs.Add(new XsaProcessConfiguration(fields[0],
						fields.Length > 1 ? fields[1] : fields[0],
						fields.Length > 2 ? fields[2] : string.Empty,
						fields.Length <= 3 || IsTrue(fields[3])));
				}
				else
				{
					_appSettings[name] = value;
				}
			}
		}

		/// <summary>All process configurations of the settings file, in launch order.</summary>
		public IList<XsaProcessConfiguration> ProcessConfigurations
		{
			get { return _processConfigs.AsReadOnly(); }
		}

		/// <summary>The process configuration of this name, or null.</summary>
		public XsaProcessConfiguration GetProcessConfiguration(string configurationName)
		{
			return _processConfigs.Find(c => c.ConfigurationName == configurationName);
		}

		/// <summary>
		/// Selects the configuration that the current process runs; null or empty selects the first
		/// enabled one. Returns false when no enabled configuration has this name.
		/// </summary>
		public bool SelectCurrentProcessConfig(string configurationName)
		{
			XsaProcessConfiguration config = string.IsNullOrEmpty(configurationName) ?
				_processConfigs.Find(c => c.Enabled) : GetProcessConfiguration(configurationName);
			if (config == null || !config.Enabled)
				return false;
			_currentProcessConfig = config;
			return true;
		}

		#region IxSAConfiguration
		/// <summary>
		/// True when the current process runs a configuration and several are enabled, so that the
		/// user must be told which one it is.
		/// </summary>
		public bool IsCurrentProcessConfigDisplayable
		{
			get { return _currentProcessConfig != null && GetEnabledConfigurationNames().Length > 1; }
		}

		public IxSAProcessConfiguration CurrentProcessConfig
		{
			get { return _currentProcessConfig; }
		}

		public string CurrentProcessConfigName
		{
			get { return _currentProcessConfig != null ? _currentProcessConfig.ConfigurationName : string.Empty; }
		}

		public string ModelNumber
		{
			get { return _appSettings["Model"] ?? string.Empty; }
		}

		public string SerialNumber
		{
			get { return _appSettings["SerialNumber"] ?? string.Empty; }
		}

		public bool IsSimulatedPhysics
		{
			get { return IsTrue(_appSettings["SimulatedPhysics"]); }
		}

		public PhysicsImplementationEnum PhysicsImplementation
		{
			get
			{
				PhysicsImplementationEnum physics;
				return Enum.TryParse(_appSettings["PhysicsImplementation"], true, out physics) ? physics : PhysicsImplementationEnum.SA;
			}
		}

		public bool AllowMultiInstance
		{
			get { return IsTrue(_appSettings["AllowMultiInstance"]); }
		}

		public bool IsStandaloneApp
		{
			get { return IsTrue(_appSettings["Standalone"]); }
		}

		IxSASettings IxSAConfiguration.Settings
		{
			get { return _settings; }
		}

		public XsaSettings Settings
		{
			get { return _settings; }
		}

		public string[] GetEnabledConfigurationNames()
		{
			return _processConfigs.FindAll(c => c.Enabled).ConvertAll(c => c.ConfigurationName).ToArray();
		}
		#endregion

		private static bool IsTrue(string value)
		{
			bool result;
			return bool.TryParse(value, out result) && result;
		}
	}
}
