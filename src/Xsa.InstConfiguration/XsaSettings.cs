/*
 * Holds the application settings object passed in, and gives that same instance both through the
 * interface property and through the public property of the concrete type.
 */
using System;
using Keysight.SA.InstConfInterfaces;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// The instrument software's settings.
	/// </summary>
	public class XsaSettings : IxSASettings
	{
		public XsaSettings(XsaAppSettings appSettings)
		{
			AppSettings = appSettings;
		}

		IxSAAppSettings IxSASettings.AppSettings
		{
			get { return AppSettings; }
		}

		public XsaAppSettings AppSettings { get; private set; }
	}
}
