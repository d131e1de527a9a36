/*
 * Checks that the helper looks up messages by string key or by common-catalog enum id, and that
 * English messages keep '.' as the decimal separator while localized ones follow the thread
 * culture. The first class registers a resource manager factory as a shared service in its
 * constructor. Its Dispose removes the factory and restores the thread culture, so the next test
 * starts from the same state. The second class registers no factory itself. It checks that enum
 * ids outside the common catalog give null or empty results and write entries to the event log.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using Agilent.SA.Application;
using Agilent.SA.Application.ResourceCatalog.files.Common;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection don't run in parallel, which matters because the
    /// constructor and Dispose replace a process-wide service.
    /// </summary>
    [Collection("InstrumentServices")]
    public class ApplicationResourceHelperTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit constructs the class, before a test changes the culture, so Dispose
        /// can put it back.
        /// </summary>
        private readonly CultureInfo m_culture = Thread.CurrentThread.CurrentCulture;

        public ApplicationResourceHelperTests()
        {
            // as the application registers its catalogs
            SAResourceManagerFactory factory = new SAResourceManagerFactory();
            factory.CreateResourceManager("Application", SAResourceManagerTests.LibraryPath);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(factory);
        }

        public void Dispose()
        {
            // Registering null in place of the factory keeps it from leaking into later tests.
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            Thread.CurrentThread.CurrentCulture = m_culture;
        }

        [Fact]
        public void EnglishMessagesAreFormattedInEnglishWhateverTheCulture()
        {
            // German culture uses a comma as decimal separator, so the two messages below differ
            // only in how 2.5 is written.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

            Assert.Equal("Access denied: 2.5", ApplicationResourceHelper.GetEnglishMessage("SaveRecall.AccessDenied", 2.5));
            Assert.Equal("Access denied: 2,5", ApplicationResourceHelper.GetMessage("SaveRecall.AccessDenied", 2.5));
            // The key can also come from a member declared on the helper instead of a literal
            // string.
            Assert.Equal("Custom", ApplicationResourceHelper.GetEnglishMessage(ApplicationResourceHelper.SoftpanelKeys.Custom));
        }

        [Fact]
        public void GetsCommonMessagesByEnumId()
        {
            // The manager is chosen from the enum value, and GetString with the enum's name
            // returns the raw template with {0} unfilled.
            ResourceManager common = ApplicationResourceHelper.GetResourceManager(CommonResources.UnexpectedFileExtension);

            Assert.Equal("Unexpected file extension; expected {0}", common.GetString(CommonResources.UnexpectedFileExtension.ToString()));
            Assert.Equal("Frequency bands must be contiguous", ApplicationResourceHelper.GetMessage(CommonResources.FreqBandsMustBeContiguous));
            // With no arguments the placeholder is left in the returned text.
            Assert.Equal("Directory not found: {0}", ApplicationResourceHelper.GetEnglishMessage(CommonResources.DirectoryNotFoundCommon));
        }
    }

    [Collection("Event log")]
    public class ApplicationResourceHelperErrorTests
    {
        [Fact]
        public void EnumIdsOutsideTheCommonCatalogHaveNoMessageAndAreLogged()
        {
            using (LocalEventLog log = new LocalEventLog())
            {
                // This id is outside the common catalog, so no manager is found and both message
                // lookups return an empty string instead of throwing.
                Assert.Null(ApplicationResourceHelper.GetResourceManager(SaveRecall.AccessDenied));
                Assert.Equal("", ApplicationResourceHelper.GetMessage(SaveRecall.AccessDenied));
                Assert.Equal("", ApplicationResourceHelper.GetEnglishMessage(SaveRecall.AccessDenied));

                Assert.Contains(log.Entries, e => e.Message.Contains("Agilent.SA.Instrument.Shared.ApplicationHelper.GetResourceManager()"));
                // Across the three calls exactly two log entries mention
                // MissingManifestResourceException.
                Assert.Equal(2, log.Entries.Count(e => e.Message.Contains("MissingManifestResourceException")));
            }
        }
    }
}
