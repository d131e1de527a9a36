/*
 * Checks where SaveRecallHelper puts user folders, all under a Keysight/Instrument folder in the
 * user's documents. Also checks that power-on file names gain a configuration prefix while a
 * selected configuration is registered as a service.
 */
using System;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
	[Collection("InstrumentServices")]
	public class SaveRecallHelperTests
	{
		[Fact]
		public void UserFoldersLieUnderTheInstrumentFolder()
		{
			string personal = SaveRecallHelper.GetPersonalFolder();

			Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Keysight", "Instrument"), personal);
			// The test expects the folder to exist once its path is asked for.
			Assert.True(Directory.Exists(personal));
			Assert.Equal(Path.Combine(personal, "SA", "state"), SaveRecallHelper.GetStateDefaultDirectory("SA"));
			Assert.Equal(Path.Combine(personal, "SA", "data"), SaveRecallHelper.GetDataDefaultDirectory("SA"));
			Assert.Equal(Path.Combine(personal, "UserViews"), SaveRecallHelper.GetUserViewDefaultDirectory());
			Assert.Equal(Path.Combine(personal, "system"), SaveRecallHelper.SystemDirectory);
			Assert.True(Directory.Exists(SaveRecallHelper.SystemDirectory));
		}

		[Fact]
		public void FileNamesCarryTheConfigurationNameWhenSeveralRun()
		{
			XsaConfiguration config = new XsaConfiguration();
			InstrumentServiceProvider.AddService<IxSAConfiguration>(config);
			// With the service registered but no configuration selected, the name has no prefix.
			Assert.Equal("PowerOnPersistents.bin", SaveRecallHelper.PonPersistentFile);   // no configuration selected

			Assert.True(config.SelectCurrentProcessConfig("VXT"));
			Assert.Equal("VXT_PowerOnPersistents.bin", SaveRecallHelper.PonPersistentFile);
			Assert.Equal("VXT_LastState.bin", SaveRecallHelper.PowerOnLastStateFile);
			// This name takes the given mode name as its prefix, with no underscore, even with a
			// configuration selected.
			Assert.Equal("SAPowerOnPersistents.bin", SaveRecallHelper.GetBwcPonPersistentFile("SA"));

			InstrumentServiceProvider.AddService<IxSAConfiguration>(null);
			// Without the service the prefix is gone again.
			Assert.Equal("LastState.bin", SaveRecallHelper.PowerOnLastStateFile);
		}
	}
}
