/*
 * Tests the external mixer helpers in ExtMixUtil against a PhysicsTestHost. Mixer builds the
 * measurement data dictionary that the helpers read by key name and installs it as the host's
 * dictionary. The tests build mixer setups from it, check when a new setup is needed, and read the
 * frequency limits and display texts. They also map selections to physics enums and post conflict
 * errors through a recording message service. The class is in the "Physics layer" collection, so
 * it does not run in parallel with the other tests in that collection.
 */
using System.Collections.Generic;
using System.Resources;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SAPhysics.ExternalMixing;
using Keysight.Ccl.Api;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class ExtMixUtilTests
    {
        /// <summary>
        /// Each error is recorded as its numeric status followed by the formatted text. An enum id
        /// is turned into a resource manager and then looked up by the enum's name.
        /// </summary>
        private class Messages : IMessageService
        {
            public readonly List<string> Errors = new List<string>();
            public void PostErrorMsg(ScpiStatusNumber status, string message) { Errors.Add((int)status + " " + message); }
            public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, string key, params object[] args)
            {
                Errors.Add((int)status + " " + string.Format(resourceManager.GetString(key), args));
            }
            public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { PostErrorMsg(status, Agilent.SA.Application.ApplicationResourceHelper.GetResourceManager(id), id); }
            public void PostErrorMsg(ScpiStatusNumber status, ResourceManager resourceManager, System.Enum id, params object[] args) { PostErrorMsg(status, resourceManager, id.ToString(), args); }
            public void PostAdvisoryMsg(string message) { }
        }

        // The external-mixer parameters of a measurement: a custom mixer with a block harmonic table.
        private static DataDictionary Mixer(PhysicsTestHost host, ExtMixSelection band)
        {
            var data = new DataDictionary("Meas");
            data.Add("PlatformDatabase", host.PlatformDatabase);
            // The members are added before Value is assigned, so the chosen band is among the
            // allowed members.
            var bands = new EnumParameter<ExtMixSelection>(false);
            bands.Members.Add(new EnumMemberInfo(ExtMixSelection.Custom, "Custom", null, "CUST"));
            bands.Members.Add(new EnumMemberInfo(ExtMixSelection.Agilent_E_60_90_GHz, "Agilent E-Band 60-90 GHz", null, "E60"));
            bands.Members.Add(new EnumMemberInfo(ExtMixSelection.MMS_E_60_90_GHz, "M1970E", null, "M1970E"));
            bands.Members.Add(new EnumMemberInfo(ExtMixSelection.MixerPath_D_110_170_GHz, "D 110-170 GHz", null, "D110"));
            bands.Members.Add(new EnumMemberInfo(ExtMixSelection.MMS_E_60_90_Dual_GHz, "M1971E", null, "M1971E"));
            bands.Value = band;
            data.Add("ExtMixBand", bands);
            var table = new EnumParameter<HarmonicTableType>(true);
            table.Value = HarmonicTableType.BlockHarm;
            data.Add("HarmonicTableType", table);
            data.Add("Harmonic", new IntParameter { Value = 6 });
            data.Add("LoDoubler", new BooleanParameter { Value = true });
            data.Add("ExtMixBias", new DoubleParameter { Value = 0.002 });
            // The bias is switched off, so a setup built from this dictionary carries a bias of 0
            // despite the 0.002 value.
            data.Add("ExtMixBiasState", new BooleanParameter { Value = false });
            data.Add("ExtMixCableIFLoss", new RelativeAmplitudeParameter { Value = 1.5 });
            var path = new EnumParameter<MixerIFPath>(true);
            path.Value = MixerIFPath.Diplex_IF;
            data.Add("ExternalMixerIFPath", path);
            data.Add("ExternalMixerUserIFFreq", new FrequencyParameter { Value = 322.5e6 });
            // The 50 GHz and 90 GHz limits of this parameter are what the min and max frequency
            // helpers report below.
            data.Add("ExtMixFreqLimits", new FrequencyParameter { MinValue = 50e9, MaxValue = 90e9, Value = 75e9 });
            data.Add("ExtMixSpan", new FrequencyParameter { MaxValue = 40e9, Value = 1e6 });
            var input = new EnumParameter<SignalInput>(true);
            input.Value = SignalInput.EXM_ExternalMixer;
            data.Add("Input Port", input);
            data.Add("External Mixer Ready", new BooleanParameter { Value = true });
            data.Add("USB Ext Mix Model", new StringParameter { Value = "M1970E" });
            data.Add("USB Ext Mix Serial", new StringParameter { Value = "MY56010101" });
            host.DataDictionary = data;
            return data;
        }

        [Fact]
        public void WithoutTheMixerLicenceTheSetupIsFilledFromTheUserSettingsOnly()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Mixer(host, ExtMixSelection.Custom);
                // The initial setup is stored under "MixerSetup" and is the same object that
                // GetUIMixerSetup returns.
                ExtMixUtil.InitialMixerSetup(host.Factory, data);
                Assert.Same(ExtMixUtil.GetUIMixerSetup(), data["MixerSetup"]);

                // A custom mixer with a block harmonic table gives two bands, with harmonics 6 and
                // 8 and the LO doubler on in both. The diplexed IF path maps to IF1 of the dual
                // IF.
                MixerSetup setup = ExtMixUtil.GetNewUIMixerSetup(data, true);
                Assert.Equal(MixerSelection.MixerCustom, setup.MixerID);
                Assert.Equal(2, setup.NumBands);
                Assert.Equal(new[] { 6, 8 }, setup.Harmonic);
                Assert.Equal(new[] { true, true }, setup.LODoubler);
                Assert.Equal(0.0, setup.MixerBias);             // the bias is off
                Assert.Equal(1.5, setup.CableIFLoss);
                Assert.Equal(ExternalMixerIFPath.MIXER_DUAL_IF_IF1, setup.IFPath);
                // Right after the build the setup matches the dictionary; changing Harmonic makes
                // a new setup necessary.
                Assert.False(ExtMixUtil.NeedNewMixerSetup(data));

                ((IntParameter)data["Harmonic"]).Value = 4;
                Assert.True(ExtMixUtil.NeedNewMixerSetup(data));
                Assert.Equal(90e9, ExtMixUtil.GetCurrentMixerMaxFreq(host.PlatformDatabase, data));
                Assert.Equal(50e9, ExtMixUtil.GetCurrentMixerMinFreq(host.PlatformDatabase, data));

                // a packaged mixer's setup counts no bands: its band is the first
                ((EnumParameter<ExtMixSelection>)data["ExtMixBand"]).Value = ExtMixSelection.Agilent_E_60_90_GHz;
                setup = ExtMixUtil.GetNewUIMixerSetup(data, true);
                Assert.Equal(0, setup.NumBands);
                // The current stop frequency is the maximum frequency of the first band.
                Assert.Equal(setup.MaxFreq[0], ExtMixUtil.GetCurrentMixerStopFreq());
            }
        }

        [Fact]
        public void MixerSelectionsMapToThePhysicsMixers()
        {
            Assert.Equal(MixerSelection.MixerCustom, ExtMixUtil.ToPhysics(ExtMixSelection.Custom));
            Assert.Equal(MixerSelection.Mixer_E_60_to_90, ExtMixUtil.ToPhysics(ExtMixSelection.Agilent_E_60_90_GHz));
            Assert.Equal(MixerSelection.USB_E_60_to_90_DualGHz, ExtMixUtil.ToPhysics(ExtMixSelection.MMS_E_60_90_Dual_GHz));
            Assert.Equal(MixerSelection.USB_C_3p4_to_4p2GHz, ExtMixUtil.ToPhysics(ExtMixSelection.MMS_C_3p4_to_4p2GHz));
            Assert.Equal(ExternalMixerIFPath.MIXER_SINGLE_IF, ExtMixUtil.ToPhysics(MixerIFPath.Single_IF));
            Assert.Equal(ExternalMixerIFPath.MIXER_DUAL_IF_IF2, ExtMixUtil.ToPhysics(MixerIFPath.Dual_IF));
        }

        [Fact]
        public void LimitsAreMovedInTheOrderThatKeepsTheValueValid()
        {
            var center = new FrequencyParameter { MinValue = 0, MaxValue = 2e9, Value = 1e9 };
            // Both limits move above the old maximum of 2e9, and the value is pulled up to the new
            // minimum of 3e9. The returned -2e9 is the old value 1e9 minus the new value 3e9.
            Assert.Equal(-2e9, ExtMixUtil.SafeMinMaxUpdater(center, 5e9, 3e9));
            Assert.Equal(3e9, center.MinValue);
            Assert.Equal(5e9, center.MaxValue);
            Assert.Equal(3e9, center.Value);
        }

        [Fact]
        public void MixerTextsNameTheSelectedMixer()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Mixer(host, ExtMixSelection.Agilent_E_60_90_GHz);
                // true gives the bracketed short text and false the full text. The second text is
                // empty for this mixer.
                Assert.Equal("[E-Band 60-90 GHz]", ExtMixUtil.GetSelectedMixerSupplementalText(data, true));
                Assert.Equal("E-Band 60-90 GHz", ExtMixUtil.GetSelectedMixerSupplementalText(data, false));
                Assert.Equal("", ExtMixUtil.GetSelectedMixerSupplementalText2(data));
                Assert.False(ExtMixUtil.IsUsbMixer(data));

                var band = (EnumParameter<ExtMixSelection>)data["ExtMixBand"];
                band.Value = ExtMixSelection.MixerPath_D_110_170_GHz;
                // The D band mixer gets a multiple-harmonic text, and its band name appears in the
                // second text.
                Assert.Equal("[Multi Harm]", ExtMixUtil.GetSelectedMixerSupplementalText(data, true));
                Assert.Equal("D 110-170 GHz Multiple Harmonic", ExtMixUtil.GetSelectedMixerSupplementalText(data, false));
                Assert.Equal("[D 110-170 GHz]", ExtMixUtil.GetSelectedMixerSupplementalText2(data));

                band.Value = ExtMixSelection.MMS_E_60_90_GHz;
                // The setup is rebuilt for the USB selection before the USB checks. The connection
                // text combines the model and serial number from the dictionary.
                ExtMixUtil.InitialMixerSetup(host.Factory, data);
                ExtMixUtil.GetNewUIMixerSetup(data, true);
                Assert.True(ExtMixUtil.IsUsbMixer(data));
                Assert.Equal("[USB Mixer]", ExtMixUtil.GetSelectedMixerSupplementalText(data, true));
                Assert.Equal("USB - M1970E E-Band", ExtMixUtil.GetSelectedMixerSupplementalText(data, false));
                Assert.Equal("Keysight M1970E E-Band Mixer MY56010101", ExtMixUtil.GetUSBMixerConnectionText(data));
                Assert.False(ExtMixUtil.IsMixerPathAux(data));

                // a dual-band USB mixer on the diplexed IF path uses the aux path
                band.Value = ExtMixSelection.MMS_E_60_90_Dual_GHz;
                Assert.True(ExtMixUtil.IsMixerPathAux(data));
            }
        }

        [Fact]
        public void SettingsConflictsArePostedWithTheirCatalogTexts()
        {
            var messages = new Messages();
            InstrumentServiceProvider.AddService<IMessageService>(messages);
            try
            {
                // With false nothing is posted. -221 is the SCPI settings-conflict status, and the
                // texts come from the message catalog with their arguments filled in.
                ExtMixUtil.PostErrorMsg_MixerBiasNotAvailable(false);
                Assert.Empty(messages.Errors);
                ExtMixUtil.PostErrorMsg_MixerBiasNotAvailable(true);
                ExtMixUtil.PostErrorMsg_HarmonicSwitchingLimit(true, "Stop Freq", "90 GHz");
                Assert.Equal(new[] { "-221 Mixer bias is not available with the selected mixer",
                    "-221 Stop Freq value limited to 90 GHz for harmonic switching" }, messages.Errors);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IMessageService>(null);
            }
        }
    }
}
