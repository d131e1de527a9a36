/*
 * Tests the enum display helpers against a test enum. Its members carry either a plain GUI name
 * attribute, a localizable name with a hint, or no attributes. The tests also check EnumParameter
 * member lists and validation, a theme parameter and a date parameter. The theme and date tests
 * register a stub service with InstrumentServiceProvider and clear it in finally. They share the
 * "InstrumentServices" collection, so xUnit does not run them in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.Ccl.Api;
using Keysight.Ccl.Api.UI;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public enum SweepType
    {
        /// <summary>
        /// For this attribute the first argument is the short name and the second is the full GUI
        /// name.
        /// </summary>
        [GuiName("Swept", "Swept Analysis")]
        [ScpiName("SWE")]
        Swept,
        /// <summary>
        /// For the localizable attribute the first argument is the softkey label and the second is
        /// the short name. Hint supplies the panel view hint.
        /// </summary>
        [LocalizeableGuiName("Fast Fourier Transform", "FFT", Hint = "Faster at narrow RBW")]
        [ScpiName("FFT")]
        Fft,
        /// <summary>
        /// Without attributes, the invariant name is the member name. A GetGuiName call with a
        /// fallback returns that fallback instead.
        /// </summary>
        Auto,
    }

    public class EnumUtilsTests
    {
        [Fact]
        public void DisplayTextsComeFromTheGuiNameAttributes()
        {
            Assert.Equal("Swept Analysis", EnumUtils.GetGuiName(SweepType.Swept));
            Assert.Equal("Swept", EnumUtils.GetGuiShortName(SweepType.Swept));
            Assert.Equal("FFT", EnumUtils.GetGuiShortName(SweepType.Fft));
            Assert.Equal("Fast Fourier Transform", EnumUtils.GetSoftkeyLabel(SweepType.Fft));
            Assert.Equal("Faster at narrow RBW", EnumUtils.GetPanelViewHint(SweepType.Fft));
            Assert.Null(EnumUtils.GetPanelViewHint(SweepType.Swept));
            Assert.Equal("Auto", EnumUtils.GetGuiInvariantName(SweepType.Auto));
            Assert.Equal("none", EnumUtils.GetGuiName(SweepType.Auto, "none"));
        }

        [Fact]
        public void AStringIdentifiesAValueOnlyByATextOfTheUsageAskedFor()
        {
            // A string matches only the text of the requested usage. With no usage given, the
            // softkey label is matched.
            Assert.True(EnumUtils.DoesStringIdValue("Faster at narrow RBW", SweepType.Fft, UIUsage.PV_Hint));
            Assert.True(EnumUtils.DoesStringIdValue("Fast Fourier Transform", SweepType.Fft));
            Assert.False(EnumUtils.DoesStringIdValue("Fast Fourier Transform", SweepType.Fft, UIUsage.PV_Note)); // it has no note
        }

        [Fact]
        public void MemberListsCarryScpiNamesAndEnableStates()
        {
            // Only the listed members are allowed. Validate accepts the lower-case form of a SCPI
            // name, returning it as an Enum that is cast back to the member.
            var sweep = new EnumParameter<SweepType>(false);
            EnumUtils.SetEnumMembers(new[] { SweepType.Swept, SweepType.Fft }, sweep);
            sweep.Value = (SweepType)(Enum)sweep.Validate("fft");
            Assert.Equal(SweepType.Fft, sweep.Value);
            // Auto is not in the member list, so assigning it throws.
            Assert.Throws<InvalidParameterValueException>(() => sweep.Value = SweepType.Auto);

            // Passing false sets Enabled to false, while the default enable state stays true.
            EnumMemberInfo info = EnumUtils.CreateEnumMemberInfo(SweepType.Swept, false);
            Assert.Equal("SWE", info.SCPIString);
            Assert.False(info.Enabled);
            Assert.True(info.DefaultEnableState);
        }

        [Fact]
        public void MembersSetFromAListHaveTheInvariantNamesOfMembersMadeOneByOne()
        {
            var sweep = new EnumParameter<SweepType>(false);
            EnumUtils.SetEnumMembers(new[] { SweepType.Swept, SweepType.Auto }, sweep);

            Assert.Equal("Swept", sweep.GetEnumMemberInfo(SweepType.Swept).GuiName);
            // A member with no attributes falls back to its own name as the display name.
            Assert.Equal("Auto", sweep.GetEnumMemberInfo(SweepType.Auto).DisplayName); // no attributes: the member's name
        }
    }

    [Collection("InstrumentServices")]
    public class UiThemeParameterTests
    {
        private class Presentation : IPresentation
        {
            public UiType CurrentPresentation { get; set; }
        }

        [Fact]
        public void ThemesFollowTheUserInterfaceInUse()
        {
            // The WPF presentation must be registered before the parameter is built. Under WPF the
            // AirH value given to the constructor reads back as AcrylicH, and Winforms reads back
            // as Acrylic.
            InstrumentServiceProvider.AddService<IPresentation>(new Presentation { CurrentPresentation = UiType.Wpf });
            try
            {
                var theme = new UiThemeParameter(Themes.AirH);
                Assert.Equal(Themes.AcrylicH, theme.Value);
                theme.Value = Themes.Winforms;
                Assert.Equal(Themes.Acrylic, theme.Value);
                Assert.Equal(new[] { Themes.Acrylic, Themes.AcrylicH }, theme.GetUiThemes().ToArray());

                // Save/recall types are kept per UI type. Setting None for WPF, the current UI,
                // makes SaveRecallType read 0, while Winforms keeps OnAllTime.
                theme.SetUiSaveRecallType(UiType.Wpf, Agilent.SA.Serialize.SaveRecallType.None);
                Assert.Equal(0, theme.SaveRecallType);
                Assert.Equal(Agilent.SA.Serialize.SaveRecallType.OnAllTime, theme.GetUiSaveRecallType(UiType.Winforms));
            }
            finally
            {
                InstrumentServiceProvider.AddService<IPresentation>(null);
            }
        }
    }

    [Collection("InstrumentServices")]
    public class DateFormatParameterTests
    {
        private class Messages : IMessageService
        {
            /// <summary>
            /// Error posts are ignored; only advisory texts are recorded, so the test can count
            /// them.
            /// </summary>
            public List<string> Advisories = new List<string>();
            public void PostErrorMsg(ScpiStatusNumber status, string message) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, string key, params object[] args) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, System.Enum id, params object[] args) { }
            public void PostAdvisoryMsg(string message) { Advisories.Add(message); }
        }

        [Fact]
        public void AValidDateIsFormattedAndAnInvalidOneRevertsWithAnAdvisory()
        {
            var messages = new Messages();
            InstrumentServiceProvider.AddService<IMessageService>(messages);
            try
            {
                var date = new DateFormatParameter();
                // An eight-digit year-month-day integer is formatted with slashes between its
                // parts and converted to the matching DateTime.
                date.Value = 20230715;
                Assert.Equal("2023/07/15", date.FormattedString);
                Assert.Equal(new DateTime(2023, 7, 15), date.Datetime);

                // A day that does not exist in its month is refused. The value reverts to the last
                // accepted one and an advisory is posted. The next refused value posts a second
                // advisory.
                date.Value = 20230231;
                Assert.Equal(20230715, date.Value);
                date.Value = 19991231;
                Assert.Equal(20230715, date.Value);
                Assert.Equal(2, messages.Advisories.Count);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IMessageService>(null);
            }
        }
    }
}
