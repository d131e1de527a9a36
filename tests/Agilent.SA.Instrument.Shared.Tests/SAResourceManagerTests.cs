/*
 * Tests SAResourceManager, which reads message catalogs from a library file. A key "Module.Id"
 * picks the catalog by its module part, and a numeric message id becomes a five-digit signed key.
 * Format arguments use the culture given, and the thread's culture is left as it was. Also tests
 * the factory that keeps managers by name behind the instrument service provider and reports
 * failures to the diagnostics service, and WebPasswordUtil, which reads through the manager named
 * "common".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // A module named by its enum type: its ids are looked up as "SaveRecall.<id>".
    public enum SaveRecall
    {
        AccessDenied,
        /// <summary>
        /// The catalog has no entry for this id, so lookups through it give null.
        /// </summary>
        NoSuchMessage,
    }

    public class SAResourceManagerTests
    {
        /// <summary>
        /// The assembly that holds SAResourceManager doubles as the resource library every manager
        /// in these tests reads.
        /// </summary>
        internal static readonly string LibraryPath = typeof(SAResourceManager).Assembly.Location;

        private static SAResourceManager NewManager()
        {
            return new SAResourceManager(LibraryPath);
        }

        [Fact]
        public void GetsMessagesByKeyWithAndWithoutArguments()
        {
            SAResourceManager mgr = NewManager();

            Assert.Equal("Limit Test", mgr.GetMessage("Softpanel.LimitTest"));
            Assert.Equal("Save Screen Image", mgr.GetMessage("SaveScreenImageGuide.Headline"));
            Assert.Equal("Access denied: /data/x.state", mgr.GetMessage("SaveRecall.AccessDenied", "/data/x.state"));
        }

        [Fact]
        public void GetsMessagesByEnumIdAndByMessageId()
        {
            SAResourceManager mgr = NewManager();

            Assert.Equal("Access denied: a", mgr.GetMessageWithEnum(SaveRecall.AccessDenied, "a"));
            // A message id is looked up through the key GetKeyFromMessageId makes for it.
            Assert.Equal("Settings conflict", mgr.GetMessage((short)-221));
            Assert.Equal("-00221", mgr.GetKeyFromMessageId(-221));
            // The id is padded to five digits after any minus sign: -221 gives "-00221" and 42
            // gives "00042".
            Assert.Equal("00042", mgr.GetKeyFromMessageId(42));
        }

        [Fact]
        public void FormatsInTheGivenCultureAndRestoresTheThreadCulture()
        {
            SAResourceManager mgr = NewManager();
            CultureInfo before = Thread.CurrentThread.CurrentCulture;

            // German formats 1.5 with a decimal comma and US English with a point; the culture
            // given applies only to this formatting.
            Assert.Equal("Access denied: 1,5", mgr.GetMessage("SaveRecall.AccessDenied", new CultureInfo("de-DE"), 1.5));
            Assert.Equal("Access denied: 1.5", mgr.GetMessageWithEnum(SaveRecall.AccessDenied, new CultureInfo("en-US"), 1.5));
            // No catalog in another language: the English text is the fallback.
            Assert.Equal("Off", mgr.GetMessage("Softpanel.Off", new CultureInfo("fr-FR")));
            // The assert checks for the same object, not just an equal culture: the thread's
            // culture is put back as it was.
            Assert.Same(before, Thread.CurrentThread.CurrentCulture);
        }

        [Fact]
        public void UnknownKeysAndIdsGiveNullAndUnknownModulesThrow()
        {
            SAResourceManager mgr = NewManager();

            Assert.Null(mgr.GetMessage("Softpanel.NoSuchKey"));
            Assert.Null(mgr.GetMessageWithEnum(SaveRecall.NoSuchMessage));
            Assert.Null(mgr.GetMessage((short)123));
            // An unknown module has no catalog to look in and throws, unlike an unknown key of a
            // known module, which gives null.
            Assert.Throws<MissingManifestResourceException>(() => mgr.GetMessage("NoSuchModule.Key"));
            // A key with no dot has no module part.
            Assert.Throws<ArgumentOutOfRangeException>(() => mgr.GetMessage("KeyWithoutModule"));
        }

        [Fact]
        public void HandsOutTheResourceManagerOfAModule()
        {
            SAResourceManager mgr = NewManager();

            // Keys of one module share one ResourceManager.
            Assert.Same(mgr.GetResourceManager("Softpanel.On"), mgr.GetResourceManager("Softpanel.Off"));
            Assert.Equal("Directory not found", mgr.GetResourceManager("SaveRecall.DirectoryNotFound").GetString("SaveRecall.DirectoryNotFound"));
            // A numeric id also selects a module's manager, which answers for the id's key.
            Assert.Equal("File name error", mgr.GetResourceManager((short)-257).GetString("-00257"));
        }

        [Fact]
        public void RefusesAnEmptyOrMissingResourceFile()
        {
            // Assert.Throws matches the exact type, so an empty path must throw a plain Exception,
            // not a subclass.
            Assert.Throws<Exception>(() => new SAResourceManager(""));
            Assert.Throws<System.IO.FileNotFoundException>(() => new SAResourceManager("/no/such/Resources.dll"));
        }
    }

    /// <summary>
    /// Tests in this collection run one at a time, since they put services into the static
    /// InstrumentServiceProvider and take them out again by adding null.
    /// </summary>
    [Collection("InstrumentServices")]
    public class SAResourceManagerFactoryTests
    {
        // Records what the factory reports to the diagnostics service.
        private class RecordingDiagData : IDiagRuntimeData
        {
            public readonly List<string> Entries = new List<string>();
            /// <summary>
            /// Set to Verbose, so every trace level is enabled on this switch.
            /// </summary>
            public TraceSwitch DebugSwitch { get; } = new TraceSwitch("RecordingDiagData", "test") { Level = TraceLevel.Verbose };
            /// <summary>
            /// Titled markers are recorded as "title: message", the form the failure test looks
            /// for.
            /// </summary>
            public void AddCodeMarker(DiagRuntimeCategory category, string title, string message) { Entries.Add(title + ": " + message); }
            public void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message) { if (condition) Entries.Add(message); }
            public void AddElapsedMsIf(TraceLevel level, DiagRuntimeCategory category, string message, double elapsedMs) { Entries.Add(message); }
            public string GetRecentEntriesForEventLog() { return string.Join(Environment.NewLine, Entries); }
        }

        [Fact]
        public void CreatesManagersByNameThatTheServiceHandsOut()
        {
            SAResourceManagerFactory factory = new SAResourceManagerFactory();
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(factory);
            try
            {
                ISAResourceManager created = factory.CreateResourceManager("Application", SAResourceManagerTests.LibraryPath);

                // The manager comes back through the registered service under the name it was
                // created with.
                ISAResourceManager mgr = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>().GetResourceManager("Application");
                Assert.Same(created, mgr);
                Assert.Equal("Settings conflict", mgr.GetMessage((short)-221));
                Assert.Equal("SAResourceManagerFactoryService", factory.Name);
            }
            finally
            {
                InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            }
        }

        [Fact]
        public void ReplacesAManagerOfTheSameNameAndHasNoneForUnknownNames()
        {
            SAResourceManagerFactory factory = new SAResourceManagerFactory();
            ISAResourceManager first = factory.CreateResourceManager("common", SAResourceManagerTests.LibraryPath);
            ISAResourceManager second = factory.CreateResourceManager("common", SAResourceManagerTests.LibraryPath);

            // Creating under a name already in use builds a new manager, and the name now maps to
            // it.
            Assert.NotSame(first, second);
            Assert.Same(second, factory.GetResourceManager("common"));
            // A name never created gives null rather than an exception.
            Assert.Null(factory.GetResourceManager("BaseInstrument"));
        }

        [Fact]
        public void AFailedCreationIsReportedAndRegistersNothing()
        {
            RecordingDiagData diag = new RecordingDiagData();
            InstrumentServiceProvider.AddService<IDiagRuntimeData>(diag);
            try
            {
                SAResourceManagerFactory factory = new SAResourceManagerFactory();

                // The missing file's exception passes to the caller, and no manager is kept under
                // the name.
                Assert.Throws<FileNotFoundException>(() => factory.CreateResourceManager("Application", "/no/such/Resources.dll"));

                Assert.Null(factory.GetResourceManager("Application"));
                Assert.Contains(diag.Entries, e => e.StartsWith("SAResourceManager.CreateResourceManager, Application, FileNotFoundException"));
                // The lookup that gave null is reported as well.
                Assert.Contains("SAResourceManager.GetResourceManager(Application) not found", diag.Entries);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IDiagRuntimeData>(null);
            }
        }
    }

    [Collection("InstrumentServices")]
    public class WebPasswordUtilTests
    {
        [Fact]
        public void GetsMessagesFromTheCommonResourceManager()
        {
            SAResourceManagerFactory factory = new SAResourceManagerFactory();
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(factory);
            try
            {
                // Without a "common" manager there is nothing to ask.
                Assert.Throws<NullReferenceException>(() => WebPasswordUtil.GetCommonMessage("SaveRecall.DirectoryNotFound"));

                // Once a "common" manager exists, GetCommonMessage reads through it.
                factory.CreateResourceManager("common", SAResourceManagerTests.LibraryPath);

                Assert.Equal("Directory not found", WebPasswordUtil.GetCommonMessage("SaveRecall.DirectoryNotFound"));
            }
            finally
            {
                InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            }
        }
    }
}
