/*
 * Exercises the service that saves state tables to files, to numbered registers and to streams,
 * and recalls them. A small host class answers as the application's identity and message services.
 * Save uses it to stamp the state with model and firmware level, and recall failures are read back
 * from it as posted SCPI errors. Each test instance registers the host in the shared service
 * provider and works in a new temporary folder; Dispose clears the services and deletes the
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.SystemInternal;
using Keysight.Ccl.Api;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // the services an application registers for save and recall: its identity and its error queue
    internal sealed class SaveRecallHost : ISystemApplication, IMessageService
    {
        /// <summary>
        /// Every posted error lands here as a status with its formatted text, so tests assert on
        /// the pair.
        /// </summary>
        public readonly List<KeyValuePair<ScpiStatusNumber, string>> Errors = new List<KeyValuePair<ScpiStatusNumber, string>>();

        public string ModelName { get { return "N9020B"; } }
        public string ModelDescription { get { return "MXA Signal Analyzer"; } }
        public string Model { get { return "N9020B"; } }
        public bool UsesSerialNumber { get { return false; } }
        public string SerialNumber { get { return ""; } }
        public string FirmwareLevel { get { return "A.33.03"; } }
        public string RevisionDate { get { return ""; } }
        public string ProcessConfigDisplayName { get { return ""; } }
        public SortedList GetSoftware() { return new SortedList(); }

        public void PostErrorMsg(ScpiStatusNumber status, string message)
        {
            Errors.Add(new KeyValuePair<ScpiStatusNumber, string>(status, message));
        }

        public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, string key, params object[] args)
        {
            Errors.Add(new KeyValuePair<ScpiStatusNumber, string>(status, string.Format(resourceManager.GetString(key), args)));
        }

        /// <summary>
        /// Looks up the resource manager for the enum's resources and hands on to the overload
        /// below, which uses the enum member's name as the resource key and formats the text with
        /// the arguments.
        /// </summary>
        public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { PostErrorMsg(status, Agilent.SA.Application.ApplicationResourceHelper.GetResourceManager(id), id); }
        public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, System.Enum id, params object[] args) { PostErrorMsg(status, resourceManager, id.ToString(), args); }

        public void PostAdvisoryMsg(string message)
        {
        }

        /// <summary>
        /// Registers one instance as both services, then adds a resource manager factory holding
        /// the Application and BaseInstrument resources read from the factory's own assembly. The
        /// instance is returned so a test can read its Errors.
        /// </summary>
        public static SaveRecallHost Register()
        {
            SaveRecallHost app = new SaveRecallHost();
            InstrumentServiceProvider.AddService<ISystemApplication>(app);
            InstrumentServiceProvider.AddService<IMessageService>(app);
            SAResourceManagerFactory resources = new SAResourceManagerFactory();
            resources.CreateResourceManager("Application", typeof(SAResourceManagerFactory).Assembly.Location);
            resources.CreateResourceManager("BaseInstrument", typeof(SAResourceManagerFactory).Assembly.Location);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(resources);
            return app;
        }
    }

    /// <summary>
    /// The service provider is static shared state, and both classes here that register services
    /// join this collection, so xUnit runs them one at a time and one test's host is not replaced
    /// by another's mid-test.
    /// </summary>
    [Collection("InstrumentServices")]
    public class SerializeServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and no
        /// files are shared.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SerializeServiceTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor body, so the host is registered before the
        /// folder is created and before any test code runs.
        /// </summary>
        private readonly SaveRecallHost _app = SaveRecallHost.Register();

        public SerializeServiceTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<ISystemApplication>(null);
            InstrumentServiceProvider.AddService<IMessageService>(null);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            Directory.Delete(_folder, true);
        }

        private static Hashtable State()
        {
            Hashtable state = new Hashtable();
            state["Center Freq"] = 1.5e9;
            state["Span"] = 2e6;
            state["Title"] = "Swept SA";
            return state;
        }

        [Theory]
        [InlineData("a.state")] // binary
        [InlineData("a.dat")]   // binary, as any name but .xml
        [InlineData("a.xml")]   // SOAP
        public void StateSavedToAFileRecallsWithTheInstrumentsIdentity(string name)
        {
            string file = Path.Combine(_folder, name);

            // The file type is chosen from the name: .xml saves as SOAP, anything else as binary.
            // Recall is given only the path, so it tells the two formats apart by itself.
            Assert.True(SerializeService.Save(State(), file, name.EndsWith(".xml") ? FileType.Soap : FileType.Binary));
            Hashtable recalled = SerializeService.Recall(file);

            Assert.Equal(1.5e9, recalled["Center Freq"]);
            Assert.Equal("Swept SA", recalled["Title"]);
            // Model was never put in State(), so finding it shows that save adds the host's
            // identity to the table; the firmware level comes back through RecalledInfo.
            Assert.Equal("N9020B", recalled["Model"]);
            Assert.Equal("A.33.03", SerializeService.RecalledInfo.Version);
        }

        [Theory]
        [InlineData("b.state")]
        [InlineData("b.xml")]
        public void AFileHoldingATypeNoStateHoldsIsRefusedWithAReadError(string name)
        {
            string file = Path.Combine(_folder, name);
            Hashtable state = State();
            state["Link"] = new Uri("http://localhost/");
            // Save's result is not checked; what counts is that recall then returns null and posts
            // a read error whose text is the file path.
            SerializeService.Save(state, file, name.EndsWith(".xml") ? FileType.Soap : FileType.Binary);

            Assert.Null(SerializeService.Recall(file));
            Assert.Contains(new KeyValuePair<ScpiStatusNumber, string>(ScpiStatusNumber.MassStorageReadError, file), _app.Errors);
        }

        [Fact]
        public void StateSavedToARegisterRecallsFromIt()
        {
            // RegistersDirectory is static, so each register test sets it before use.
            SerializeService.RegistersDirectory = _folder;

            SerializeService.Save(State(), 7, ".state");

            // The index is written as three digits, so register 7 becomes Register007.state in the
            // registers directory.
            Assert.True(File.Exists(Path.Combine(_folder, "Register007.state")));
            Assert.Equal(2e6, SerializeService.Recall(7, ".state")["Span"]);
        }

        [Fact]
        public void RegisterNamesAreNumberedAndBounded()
        {
            SerializeService.RegistersDirectory = ".";

            // Indexes 0 to 127 give names, with header files named RegisterHeader followed by the
            // three digits; 128 and -1 throw ArgumentOutOfRangeException.
            Assert.Equal(Path.Combine(".", "Register000.state"), SerializeService.ConvertRegisterIndexToFileName(0, ".state"));
            Assert.Equal(Path.Combine(".", "RegisterHeader127.xml"), SerializeService.ConvertRegisterIndexToFileNameForHeaderInfo(127, ".xml"));
            Assert.Throws<ArgumentOutOfRangeException>(() => SerializeService.ConvertRegisterIndexToFileName(128, ".state"));
            Assert.Throws<ArgumentOutOfRangeException>(() => SerializeService.ConvertRegisterIndexToFileName(-1, ".state"));
        }

        [Fact]
        public void RecallOfAMissingFilePostsFileNotFound()
        {
            string file = Path.Combine(_folder, "missing.state");

            // A missing file returns null instead of throwing and is reported as FileNotFound,
            // again with the path as the text.
            Assert.Null(SerializeService.Recall(file));
            Assert.Contains(new KeyValuePair<ScpiStatusNumber, string>(ScpiStatusNumber.FileNotFound, file), _app.Errors);
        }

        [Fact]
        public void RecallOfAFileThatIsNoStatePostsAReadError()
        {
            string file = Path.Combine(_folder, "junk.state");
            File.WriteAllText(file, "not a state");

            // Text that is not a saved state, under a state file name, also returns null, but
            // posts MassStorageReadError rather than FileNotFound.
            Assert.Null(SerializeService.Recall(file));
            Assert.Contains(new KeyValuePair<ScpiStatusNumber, string>(ScpiStatusNumber.MassStorageReadError, file), _app.Errors);
        }

        [Fact]
        public void SaveAndRecallKeepTheCallersCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The finally puts the original culture back, so a failing assert can't leave de-DE on
            // this thread for later tests.
            try
            {
                string file = Path.Combine(_folder, "c.xml");
                SerializeService.Save(State(), file, FileType.Soap);
                SerializeService.Recall(file);

                // Save and recall both ran under de-DE, and neither may leave another culture on
                // the calling thread.
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Contains("1500000000", File.ReadAllText(file)); // the SOAP text is written in en-US
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StateStreamsRecallInBinary()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                SerializeService.Save(State(), stream, FileType.Binary);
                // Writing leaves the stream at its end; rewinding to 0 lets recall read the state
                // from its first byte.
                stream.Position = 0;

                Assert.Equal("Swept SA", SerializeService.Recall(stream)["Title"]);
            }
        }

        [Fact]
        public void LegacyTypeNamesAreRemappedOnRecall()
        {
            BwDeserializationBinder binder = new BwDeserializationBinder();
            string assembly = typeof(Keysight.SA.Data.IDataItem).Assembly.FullName;

            // The binder maps a type name under the older namespace to the same-named type in the
            // current assembly. For a name that is already current it returns null, which for a
            // serialization binder means the formatter resolves the type itself.
            Assert.Equal(typeof(Keysight.SA.Data.IDataItem), binder.BindToType(assembly, "Agilent.SA.Data.IDataItem"));
            Assert.Null(binder.BindToType(assembly, "Keysight.SA.Data.IDataItem")); // current names bind as they are
        }
    }
}
