/*
 * Checks that HardwareVersionInfoUtil builds its board and FPGA texts from what PhysicsTestHost
 * provides, sets its timeout and updated flags, recovers after a request that fails, feeds the
 * error report, and times out with no host at all. Each test calls StaticResetHandler.ResetAll
 * first, so values held statically by an earlier test don't decide the result.
 */
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.Instrument.Shared.Utils;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// In the "Physics layer" collection, xUnit runs these tests one after another with the other
    /// classes there, because they all reset and read the same static state.
    /// </summary>
    [Collection("Physics layer")]
    public class HardwareVersionInfoUtilTests
    {
        /// <summary>
        /// Fixed answers for the ISystemApplication service, registered before the error report is
        /// built; GetSoftware gives an empty list.
        /// </summary>
        private class SystemApplication : ISystemApplication
        {
            public string ModelName { get { return "N9030B"; } }
            public string ModelDescription { get { return "PXA Signal Analyzer"; } }
            public string Model { get { return "N9030B"; } }
            public bool UsesSerialNumber { get { return true; } }
            public string SerialNumber { get { return "MY55140012"; } }
            public string FirmwareLevel { get { return "A.33.03"; } }
            public string RevisionDate { get { return "2024-03-01"; } }
            public string ProcessConfigDisplayName { get { return ""; } }
            public SortedList GetSoftware() { return new SortedList(); }
        }

        [Fact]
        public void BoardAndFpgaTextsComeFromTheInstrumentsVersionAndAssemblyRequests()
        {
            using (new PhysicsTestHost())
            {
                StaticResetHandler.ResetAll();
                // Cleared here so that the later True check proves this request set the flag.
                HardwareVersionInfoUtil.HwBoardsUpdated = false;

                string boards = HardwareVersionInfoUtil.GetHardwareInformationString().ToString();
                // The text opens with a newline, then one "Field: value" line per item for the
                // first board, ending with an empty Misc line.
                Assert.StartsWith("\nName: Digital IF\nPart#: N9030-60006\nSerial#: MY55140012\nMat Rev: A.02\nBd Rev: B\nOF Rev: 2.0.5\nHW Id: 0x0A31\nMisc:\n", boards);
                Assert.Contains("\nName: Front Panel\n", boards);
                Assert.DoesNotContain("Power Supply", boards);     // a chassis part carries no standard header
                Assert.False(HardwareVersionInfoUtil.HwRequestTimeout);
                Assert.True(HardwareVersionInfoUtil.HwBoardsUpdated);

                // One line per assembly; TrimEnd('\r') lets the checks pass whether lines end in
                // "\n" or "\r\n".
                string[] fpgas = HardwareVersionInfoUtil.GetHardwareFPGAInformationString().ToString().Split('\n');
                Assert.Equal("DIF:A1; 5.12: Digital IF baseline (0x0A31/B)", fpgas[0].TrimEnd('\r'));
                Assert.Equal("WBDIF:A2; 2.07: Wideband digital IF (0x0A35/A)", fpgas[1].TrimEnd('\r'));
                Assert.False(HardwareVersionInfoUtil.FPGARequestTimeout);
            }
        }

        [Fact]
        public void AfterARequestThatFailsToStartTheNextOneIsMade()
        {
            using (var host = new PhysicsTestHost())
            {
                StaticResetHandler.ResetAll();
                host.Factory.Instrument.Fpgas.Add(new string[0]);       // an assembly the physics layer cannot read
                for (int i = 0; i < 2; i++)     // the first may wait on a list an earlier test left; the second asks physics
                {
                    // Both calls return null and leave FPGARequestTimeout set, so a failed start
                    // doesn't stop the next call from asking again.
                    Assert.Null(HardwareVersionInfoUtil.GetHardwareFPGAInformation());
                    Assert.True(HardwareVersionInfoUtil.FPGARequestTimeout);
                }

                // With the unreadable entry gone, the very next request succeeds with three
                // assemblies and clears the timeout flag.
                host.Factory.Instrument.Fpgas.RemoveAt(3);
                Assert.Equal(3, HardwareVersionInfoUtil.GetHardwareFPGAInformation().Count);
                Assert.False(HardwareVersionInfoUtil.FPGARequestTimeout);
            }
        }

        [Fact]
        public void TheErrorReportListsTheHardware()
        {
            using (new LocalEventLog())
            using (new PhysicsTestHost())
            {
                StaticResetHandler.ResetAll();
                HardwareVersionInfoUtil.HwBoardsUpdated = false;
                InstrumentServiceProvider.AddService<ISystemApplication>(new SystemApplication());
                InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
                try
                {
                    AssertUtil.DebugAssert("Trace math", false, "trace 1 is empty");
                    // Line endings are normalised so the expected text, indented two spaces under
                    // each heading, can be written with "\n" alone.
                    string report = MessageLogger.CreateReport().Replace("\r\n", "\n");
                    Assert.Contains("Hardware:\n  Name: Digital IF\n  Part#: N9030-60006", report);
                    Assert.Contains("FPGA version:\n  DIF:A1; 5.12: Digital IF baseline (0x0A31/B)", report);
                }
                finally
                {
                    // Registering null removes the services, and the flag is cleared, even when an
                    // assertion above fails, so later tests don't inherit them.
                    InstrumentServiceProvider.AddService<ISystemApplication>(null);
                    InstrumentServiceProvider.AddService<ILicenseHandler>(null);
                    MessageLogger._errGenReport = false;
                }
            }
        }

        /// <summary>
        /// No PhysicsTestHost is created, so nothing answers the FPGA request: the call returns
        /// null and sets the timeout flag.
        /// </summary>
        [Fact]
        public void WithoutThePhysicsLayerTheFpgaRequestTimesOut()
        {
            StaticResetHandler.ResetAll();
            try
            {
                Assert.Null(HardwareVersionInfoUtil.GetHardwareFPGAInformationString());
                Assert.True(HardwareVersionInfoUtil.FPGARequestTimeout);
            }
            finally
            {
                // Reset again so the timeout state left here does not reach the next test.
                StaticResetHandler.ResetAll();
            }
        }
    }
}
