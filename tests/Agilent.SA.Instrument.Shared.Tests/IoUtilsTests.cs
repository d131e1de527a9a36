/*
 * Tests IoUtils, IoUtilsCalcs and PlatformUtils: reading capabilities from a platform database
 * Hashtable, mapping ports to maximum-frequency keys, volts-squared to dBm offsets, calibration
 * time conversion and licence checks. IoUtilsTests registers RefusingLicenseHandler and resets
 * static state before and after each test, then assigns IoUtils.SystemPlatformDatabase.
 * PlatformUtilsTests passes its own tables to each call instead.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// The "Instrument registry" collection keeps these tests from running at the same time as the
    /// other classes in it.
    /// </summary>
    [Collection("Instrument registry")]
    public class IoUtilsTests : IDisposable
    {
        public IoUtilsTests()
        {
            // Forces LicenseUtil's static constructor to run before the handler is registered and
            // static state reset.
            RuntimeHelpers.RunClassConstructor(typeof(LicenseUtil).TypeHandle);
            InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
            StaticResetHandler.ResetAll();
        }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<ILicenseHandler>(null);
            StaticResetHandler.ResetAll();
        }

        /// <summary>
        /// A new table on every call, so changes made in one test don't reach another; keys left
        /// out here test the defaults.
        /// </summary>
        private static Hashtable PlatformDatabase()
        {
            var pdb = new Hashtable();
            pdb["AttenAvailable"] = true;
            pdb["ZeroSpanAvailable"] = false;
            pdb["FsFractionAvailable"] = false;
            pdb["FixedFsNarrow"] = 30e6;
            pdb["FixedFsWider"] = 90e6;
            pdb["FixedFsDefault"] = 60e6;
            pdb["RF Preselector Avail"] = false;
            pdb["ExtMixAvailable"] = true;
            return pdb;
        }

        [Fact]
        public void CapabilitiesAreReadFromThePlatformDatabase()
        {
            IoUtils.SystemPlatformDatabase = PlatformDatabase();

            Assert.True(IoUtils.AttenIsAvailable);
            Assert.False(IoUtils.ZeroSpanAvailable());
            Assert.False(IoUtils.RFPreselectorHwAvailable);
            // FsFractionAvailable is false, so the requested 1 MHz is ignored and the fixed rate
            // for the index comes back: 30, 90 or 60 MHz.
            Assert.Equal(30e6, IoUtils.DetermineHwDefaultFs(1e6, NonFractionFsIndex.Narrow));
            Assert.Equal(90e6, IoUtils.DetermineHwDefaultFs(1e6, NonFractionFsIndex.Wider));
            Assert.Equal(60e6, IoUtils.DetermineHwDefaultFs(1e6, NonFractionFsIndex.Default));
        }

        [Fact]
        public void MissingCapabilitiesReadAsTheirDefaults()
        {
            IoUtils.SystemPlatformDatabase = PlatformDatabase();

            // None of these keys are in the table: ranging and the no-FPGA flag read false, the
            // calibrator reads true, and an empty table gives no half-duplex RF I/O.
            Assert.False(IoUtils.RFInputPowerRangingAvailable);
            Assert.True(IoUtils.RFCalibratorIsAvailable);
            Assert.False(IoUtils.IsPlatformNoHwFpgaSupport);
            Assert.False(IoUtils.HalfDuplexRFIOAvailable(new Hashtable()));

            var fractional = PlatformDatabase();
            fractional["FsFractionAvailable"] = true;
            // As in the constructor, static state is reset before the changed table is assigned.
            StaticResetHandler.ResetAll();
            IoUtils.SystemPlatformDatabase = fractional;
            // With FsFractionAvailable true, the requested 1 MHz comes back unchanged.
            Assert.Equal(1e6, IoUtils.DetermineHwDefaultFs(1e6, NonFractionFsIndex.Narrow));
        }

        [Fact]
        public void PortsMapToTheirPlatformDatabaseKeys()
        {
            Assert.Equal("RFInputHeadB2MaxFreq", IoUtils.ConvertInputPortValueToMaxFreqPdbKey(RfInputPort.RfHeadB2Port));
            Assert.Equal("IFInputOutput1MaxFreq", IoUtils.ConvertInputPortValueToMaxFreqPdbKey(RfInputPort.IfioInput2));
            // A port with no maximum-frequency key gives null.
            Assert.Null(IoUtils.ConvertInputPortValueToMaxFreqPdbKey(RfInputPort.Port2));
            Assert.Equal("RFOutputHeadA3MaxFreq", IoUtils.ConvertOutputPortValueToMaxFreqPdbKey(RfOutputPort.RfHeadA3Port));
            Assert.Equal("IFInputOutputMaxFreq", IoUtils.ConvertOutputPortValueToMaxFreqPdbKey(RfOutputPort.IfioOutput1));
        }

        [Fact]
        public void VoltsSquaredToDbmDependsOnInputPortAndImpedance()
        {
            IoUtils.SystemPlatformDatabase = PlatformDatabase();

            // An Rf input at 50 ohms gives the 50-ohm constant directly.
            Assert.Equal(PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM,
                IoUtilsCalcs.GetVoltsSqToDbmForInput(SignalInput.Rf, RfInputPort.RF2_Coupled, BbiqSignalInput.IQ, 50));
            // Port1 uses RF2_Impedance, whatever impedance is passed in.
            Assert.Equal(PowerCalcUtil.MagSqTodBmOffset(IoUtils.RF2_Impedance),
                IoUtilsCalcs.GetVoltsSqToDbmForInput(SignalInput.Port1, RfInputPort.Port2, BbiqSignalInput.IQ, 50));
            // Bbiq uses the impedance passed in, here 100 ohms.
            Assert.Equal(PowerCalcUtil.MagSqTodBmOffset(100),
                IoUtilsCalcs.GetVoltsSqToDbmForInput(SignalInput.Bbiq, RfInputPort.Port2, BbiqSignalInput.IQ, 100));
            // BbiqSignalInput value 1 adds IQRealOnlyAdjustment; the comparison allows six decimal
            // places.
            Assert.Equal(PowerCalcUtil.MagSqTodBmOffset(50) + IoUtils.IQRealOnlyAdjustment,
                IoUtilsCalcs.GetVoltsSqToDbmForInput(SignalInput.Digitizer, RfInputPort.Port2, (BbiqSignalInput)1, 50), 6);
            Assert.Equal(PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM_F + IoUtils.IQRealOnlyAdjustment_F,
                IoUtilsCalcs.GetVoltsSqToDbmForInputAsFloat(SignalInput.IQ, RfInputPort.Port2, (BbiqSignalInput)1, 50.0));
            // For Rf2 the float version equals the double result cast to float.
            Assert.Equal((float)IoUtilsCalcs.GetVoltsSqToDbmForInput(SignalInput.Rf2, RfInputPort.Port2, BbiqSignalInput.IQ, 50),
                IoUtilsCalcs.GetVoltsSqToDbmForInputAsFloat(SignalInput.Rf2, RfInputPort.Port2, BbiqSignalInput.IQ, 50));

            Assert.False(IoUtilsCalcs.GetInputRequiresImpedanceCorrection(SignalInput.Ext2));
            Assert.True(IoUtilsCalcs.GetInputRequiresImpedanceCorrection(SignalInput.PreselectorBypass));
        }

        /// <summary>
        /// The calibration time is read as yyyyMMdd.hhmmss; a day past the month's end clamps to
        /// its last day, hour 25 and minute 99 clamp to 23:59, and zero maps to a fixed fallback.
        /// </summary>
        [Theory]
        [InlineData(20240315.123045, 2024, 3, 15, 12, 30, 45)]
        [InlineData(20230231.2599, 2023, 2, 28, 23, 59, 0)]
        [InlineData(0, 1970, 1, 1, 1, 1, 1)]
        public void CalibrationTimesConvertToDates(double calTime, int year, int month, int day, int hour, int minute, int second)
        {
            Assert.Equal(new DateTime(year, month, day, hour, minute, second), IoUtils.ConvertCalTime(calTime));
        }

        [Fact]
        public void LicensedFeaturesAreUnavailableWhenTheLicenceIsRefused()
        {
            IoUtils.SystemPlatformDatabase = PlatformDatabase();

            Assert.False(IoUtils.BbiqIsLicensed);
            Assert.False(IoUtils.ExtMixerIsLicensed);
            Assert.False(IoUtils.AudioInputIsLicensed);
            Assert.False(IoUtils.PreselectorBypassIsLicensed());
            // Preselector bypass is unavailable at any frequency once its licence is refused.
            Assert.False(IoUtils.PreselectorBypassIsAvailable(0, 1e9, 2e9));
            // RF needs no licence, while Bbiq and the AM demod input are refused.
            Assert.True(IoUtils.SignalInputIsLicensed(SignalInput.Rf));
            Assert.False(IoUtils.SignalInputIsLicensed(SignalInput.Bbiq));
            Assert.False(IoUtils.SignalInputIsLicensed(SignalInput.AmDemodInput));
            // DcOut needs no licence; SecondIfOut and YFactor are refused with the licence.
            Assert.True(IoUtils.AuxIfOutSelectionIsAvailable(AuxIFOutMode.DcOut));
            Assert.False(IoUtils.AuxIfOutSelectionIsAvailable(AuxIFOutMode.SecondIfOut));
            Assert.False(IoUtils.AuxIfOutSelectionIsAvailable(AuxIFOutMode.YFactor));
        }
    }

    /// <summary>
    /// The table goes into each call, so no IoUtils state is set and no reset is needed.
    /// </summary>
    public class PlatformUtilsTests
    {
        [Fact]
        public void CapabilitiesAreReadFromThePlatformDatabase()
        {
            var pdb = new Hashtable { { "AnyArbSampleRateAvailable", false }, { "BBIQ Available", true }, { "LOCanSweep", true } };
            Assert.True(PlatformUtils.IsMEQHardwareCapabilityAvailable(pdb));
            Assert.True(PlatformUtils.LOCanSweep(pdb));
            // SteppedBucketsAvailable reads false when its key is missing from the table.
            Assert.False(PlatformUtils.SteppedBucketsAvailable(pdb));
        }

        [Fact]
        public void WidebandIfFlatnessIsExtendedBeyondTheWidebandPathsBandwidth()
        {
            // DIFCapabilities is an array with one table per IF path; the entry named WBDIF
            // supplies the 160 MHz bandwidth.
            var pdb = new Hashtable
            {
                { "WBDIFAvailable", true }, { "WBDIF_ExtendedAvailable", true },
                { "DIFCapabilities", new[] { new Hashtable { { "Name", "NBDIF" }, { "MaxIFBw", 25e6 } }, new Hashtable { { "Name", "WBDIF" }, { "MaxIFBw", 160e6 } } } }
            };
            Assert.Equal(160e6, PlatformUtils.GetWBDIF_MaxIFBw(pdb));
            // 200 MHz exceeds the 160 MHz wideband bandwidth, so flatness is extended; 100 MHz
            // does not.
            Assert.True(PlatformUtils.GetWBExtendIfFlatness(200e6, pdb));
            Assert.False(PlatformUtils.GetWBExtendIfFlatness(100e6, pdb));

            pdb["WBDIF_ExtendedAvailable"] = false;
            Assert.False(PlatformUtils.GetWBExtendIfFlatness(200e6, pdb));
            pdb["DIFCapabilities"] = null;
            // With no capability array, reading the wideband bandwidth throws
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => PlatformUtils.GetWBDIF_MaxIFBw(pdb));
        }
    }
}
