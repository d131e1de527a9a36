/*
 * Checks how ActiveIFDatabase builds per-path capability tables from the platform database,
 * follows the IFPathSelection parameter, and chooses paths, trigger sources and capture limits.
 * Each test opens a PhysicsTestHost. Create then puts the input port and external digitizer
 * parameters on the host, passes a DataDictionary holding the host's platform database to the
 * constructor, and keeps the IFPathSelection parameter that the constructor adds. Tests change
 * that parameter and read the values that follow from it. The static fields are overwritten on
 * every Create call, and the "Physics layer" collection stops these tests from running in parallel
 * with the others in that collection.
 */
using System.Collections;
using Agilent.Physics;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class ActiveIFDatabaseTests
    {
        /// <summary>
        /// These two flags are kept so a test can set the ready state and read back the
        /// availability that ActiveIFDatabase writes in response.
        /// </summary>
        private static BooleanParameter _externalDifReady;
        private static BooleanParameter _externalDifAvailable;

        /// <summary>
        /// The host entries are set before the constructor runs. supportAuxWB defaults to false,
        /// which leaves AuxWB null (see the first test).
        /// </summary>
        private static ActiveIFDatabase Create(PhysicsTestHost host, IFPathSelection defaultPath, bool supportAuxWB = false)
        {
            _externalDifReady = new BooleanParameter();
            _externalDifAvailable = new BooleanParameter();
            host["Input Port"] = new EnumParameter<SignalInput>(true);
            host["ExternalDifReady"] = _externalDifReady;
            host["ExternalDifAvailable"] = _externalDifAvailable;
            var data = new DataDictionary("Meas");
            data.Add("PlatformDatabase", host.PlatformDatabase);
            var db = new ActiveIFDatabase(data, defaultPath, supportAuxWB);
            // IFPathSelection is not passed in. The constructor adds it to data, and it is fetched
            // afterwards so tests can switch the selected path.
            PathSelection = (IEnumParameter)data["IFPathSelection"];
            return db;
        }

        /// <summary>
        /// Static and reassigned by every Create call, so it always refers to the database built
        /// last.
        /// </summary>
        private static IEnumParameter PathSelection;

        [Fact]
        public void CapabilityTablesComeFromThePlatformDatabase()
        {
            using (var host = new PhysicsTestHost())
            {
                ActiveIFDatabase db = Create(host, IFPathSelection.B10MMaxBw);

                Assert.Equal(IFPathSelection.B10MMaxBw, (IFPathSelection)PathSelection.Value);
                Assert.Equal(10e6, (double)db.DIF10MHz["MaxIFBw"]);
                Assert.Equal(40e6, (double)db.DIF40MHz["MaxIFBw"]);
                Assert.Equal(160e6, (double)db.WBPath["MaxIFBw"]);
                Assert.Equal(IFPathSelection.WB, db.MaxBwIFPath);
                // 160e6 is the WB path's MaxIFBw, consistent with MaxBwIFPath being WB. The 200e6
                // sample rate is the value GetMaxSampleRate reports once WB is selected.
                Assert.Equal(160e6, db.AbsMaxBw);
                Assert.Equal(200e6, db.AbsMaxSampleRate);
                // a MaxBw path spans the widest bandwidth range of the instrument
                Assert.Equal(160e6, (double)db.DIF10MHzMaxBw["MaxIFBw"]);
                // The MaxBw table takes its 160 MHz ceiling from the widest path but keeps a floor
                // of 10.
                Assert.Equal(10.0, (double)db.DIF10MHzMaxBw["MinIFBw"]);
                Assert.Equal("SweptDIF", db.Swept8MHzPath["Name"]);
                Assert.Null(db.AuxWB);      // the application does not support the aux wideband path
                // the platform database itself stays as it was
                Assert.Equal(10e6, (double)((Hashtable)host.PlatformDatabase["DIFB10MCapabilities"])["MaxIFBw"]);
            }
        }

        [Fact]
        public void CurrentPathValuesFollowTheSelectedPath()
        {
            using (var host = new PhysicsTestHost())
            {
                ActiveIFDatabase db = Create(host, IFPathSelection.B10MMaxBw);
                // 32767 and -32768 are the Int16 limits. After the switch to WB, the positive full
                // scale becomes 8191, which is 2^13 - 1.
                Assert.Equal("B10M", db.CurrentPath["Name"]);
                Assert.Equal(32767, db.CurrentPosFullScale);
                Assert.Equal(-32768, db.CurrentNegFullScale);
                Assert.False(db.IsFeatureAvailableForCurrentPath(ActiveIFDatabase.AvailableFeatures.HwAveraging));

                // Setting the parameter is enough. The values below are read for the new path
                // without any further call on db.
                PathSelection.Value = IFPathSelection.WB;
                Assert.Equal(8191, db.CurrentPosFullScale);
                Assert.Equal(200e6, db.GetMaxSampleRate());
                // 2L * 1073741824 is 2^31 = 2147483648 points. That exceeds int.MaxValue, so the
                // long literal keeps the product from overflowing. The aux wideband test expects
                // the same count.
                Assert.Equal(2L * 1073741824, db.GetMaxFastCapturePoints(FastCaptureDataFormatType.InterleavedTightlyPacked, 100e6));
                // 536870912 is 2^29.
                Assert.Equal(536870912, db.GetMaxFastCaptureBlockSize());
                Assert.Equal(4000000, db.GetHwAvgAcqPointLimit());
                Assert.Equal(200e6, db.GetMaxHwAvgSampleRate());
                Assert.True(db.IsFeatureAvailableForCurrentPath(ActiveIFDatabase.AvailableFeatures.HwAveraging));
                Assert.True(db.IsFeatureAvailableForCurrentPath(ActiveIFDatabase.AvailableFeatures.AdcDither));
                Assert.False(db.IsDualDIF());

                // These static overloads take an IFTypes directly, so they ignore the selected
                // path.
                Assert.Equal(12.5e6, ActiveIFDatabase.GetMaxSampleRate(IFTypes.B10M));
                Assert.Equal(16000000, ActiveIFDatabase.GetMaxIqPoints(IFTypes.WBDIF));
            }
        }

        [Fact]
        public void PathsAreChosenForABandwidth()
        {
            using (var host = new PhysicsTestHost())
            {
                ActiveIFDatabase db = Create(host, IFPathSelection.B10MMaxBw);
                // The current selection is a MaxBw path, so the result follows the bandwidth: 20
                // MHz is beyond B10M and gives B25MMaxBw, and 100 MHz gives WBMaxBw.
                Assert.Equal(IFPathSelection.B25MMaxBw, db.GetIfPathFromBw(20e6));
                Assert.Equal(IFPathSelection.WBMaxBw, db.GetIfPathFromBw(100e6));
                // GetNarrowestIFPath returns an IFPathMode. 5 MHz fits B10M, while 30 MHz lands on
                // B40M.
                Assert.Equal(IFPathMode.B10M, db.GetNarrowestIFPath(5e6));
                Assert.Equal(IFPathMode.B40M, db.GetNarrowestIFPath(30e6));
                Assert.Equal(IFTypes.AUXWB, ActiveIFDatabase.ConvertIFPathMode2IQIFTypes(IFPathMode.AUXWB));
                // Several modes map to one IFTypes: WBDIF_80M maps to WBDIF.
                Assert.Equal(IFTypes.WBDIF, ActiveIFDatabase.ConvertIFPathMode2IQIFTypes(IFPathMode.WBDIF_80M));

                // a path that is not a MaxBw path keeps itself whatever the bandwidth
                PathSelection.Value = IFPathSelection.B25M;
                Assert.Equal(IFPathSelection.B25M, db.GetIfPathFromBw(100e6));
            }
        }

        [Fact]
        public void TriggerSourcesDependOnThePath()
        {
            using (var host = new PhysicsTestHost())
            {
                // supportAuxWB is true so the AuxWB selection exists. The aux wideband path offers
                // only these three sources.
                ActiveIFDatabase db = Create(host, IFPathSelection.AuxWB, true);
                Assert.Equal(new[] { TriggerSource.Immediate, TriggerSource.RFBurst, TriggerSource.RFSwitched }, db.GetSupportedTrigSourceList().ToArray());

                PathSelection.Value = IFPathSelection.B40M;
                Assert.Equal(new[] { TriggerSource.Immediate, TriggerSource.RFBurst, TriggerSource.Video, TriggerSource.External1,
                    TriggerSource.External2, TriggerSource.Periodic, TriggerSource.BBIQ, TriggerSource.Internal }, db.GetSupportedTrigSourceList().ToArray());
                // RFSwitched is missing from the B40M list but still ends TrigSrcListRfAll, so
                // that list does not shrink with the current path.
                Assert.Equal(TriggerSource.RFSwitched, db.TrigSrcListRfAll[db.TrigSrcListRfAll.Count - 1]);
            }
        }

        [Fact]
        public void OverSampleRatioAndCaptureSizeComeFromThePhysicsPreview()
        {
            using (var host = new PhysicsTestHost())
            {
                ActiveIFDatabase db = Create(host, IFPathSelection.B10M, true);
                // 8 MHz times 1.25 is 10 MHz. The precision of 6 decimal places allows for
                // floating-point rounding.
                Assert.Equal(1.25, db.GetOverSampleRatio(8e6, false), 6);

                // the aux wideband (H1G) path asks physics for its capture size
                PathSelection.Value = IFPathSelection.AuxWB;
                // 2^31 points, the same count that WB gave at 100 MHz.
                Assert.Equal(2147483648L, db.GetMaxFastCapturePoints(FastCaptureDataFormatType.InterleavedTightlyPacked, 1e9));
            }
        }

        [Fact]
        public void PathsMissingFromThePlatformDataAreDisabledAndDefaultToAWiderOne()
        {
            // The Hashtable clone is a separate top-level table, so setting the two flags below
            // leaves the factory's own platform database as it was.
            var pdb = (Hashtable)new PhysicsRequestFactory().Instrument.PlatformDatabase.Clone();
            pdb["DIFB25MAvailable"] = false;
            pdb["DIFB40MAvailable"] = false;
            using (var host = new PhysicsTestHost(pdb))
            {
                ActiveIFDatabase db = Create(host, IFPathSelection.B25M);
                // With B25M and B40M gone, the B25M default moves to WB. The missing members stay
                // in the enum but are disabled.
                Assert.Equal(IFPathSelection.WB, (IFPathSelection)PathSelection.Value);
                Assert.Null(db.DIF25MHz);
                Assert.False(((EnumParameter)PathSelection).GetEnumMemberInfo(IFPathSelection.B25M).Enabled);
                Assert.True(((EnumParameter)PathSelection).GetEnumMemberInfo(IFPathSelection.WB).Enabled);
                // the sample rate of a 25 MHz IF falls back to the narrow path there is
                Assert.Equal(12.5e6, ActiveIFDatabase.GetMaxSampleRate(IFTypes.B25M));
            }
        }

        [Fact]
        public void AnExternalDigitizerThatBecomesReadyIsUsed()
        {
            using (var host = new PhysicsTestHost())
            {
                // A new BooleanParameter starts false, so the digitizer is not ready and not
                // available.
                ActiveIFDatabase db = Create(host, IFPathSelection.WB);
                Assert.False(db.IsExternalDifAvailable());

                // The database reacts to the flag alone: it writes ExternalDifAvailable, and the
                // maximum sample rate becomes 2.4e9 instead of WB's 200e6, although the path is
                // still WB.
                _externalDifReady.Value = true;
                Assert.True(db.IsExternalDifAvailable());
                Assert.True(_externalDifAvailable.Value);
                Assert.Equal(2.4e9, db.GetMaxSampleRate());
                Assert.Equal(64000000, ActiveIFDatabase.GetMaxIqPoints(IFTypes.EXTERNAL));

                // Clearing the ready flag takes both availability answers back to false.
                _externalDifReady.Value = false;
                Assert.False(db.IsExternalDifAvailable());
                Assert.False(_externalDifAvailable.Value);
            }
        }
    }
}
