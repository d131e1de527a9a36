using System;
using System.Globalization;
using Agilent.SA.Instrument.Shared.Utils;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class CharUtilTests
    {
        [Fact]
        public void SpecialCharactersEscapeToUnicodeAndBack()
        {
            string escaped = CharUtil.ConvertSpecialCharToUnicodeValue("5 \u00b5s\u00b0");
            // This pair writes lowercase hex digits and round-trips exactly, while
            // ConvertCharToUnicodeNumber below writes uppercase ones.
            Assert.Equal("5 \\u00b5s\\u00b0", escaped);
            Assert.Equal("5 \u00b5s\u00b0", CharUtil.ConvertUnicodeValueToSpecialChar(escaped));
        }

        [Fact]
        public void UnicodeNumberConversionKeepsPlainTextAndEncodesTheRest()
        {
            Assert.Equal(string.Empty, CharUtil.ConvertCharToUnicodeNumber(null));
            Assert.Equal("Trace 1", CharUtil.ConvertCharToUnicodeNumber("Trace 1"));
            Assert.Equal("\\u00B5" + "Volt", CharUtil.ConvertCharToUnicodeNumber("\u00b5Volt"));
            Assert.Equal("Volt" + "\\u00B5", CharUtil.ConvertCharToUnicodeNumber("Volt\u00b5"));
            Assert.Equal("a\\u00B5b\\u00B0c", CharUtil.ConvertCharToUnicodeNumber("a\u00b5b\u00b0c"));
        }

        [Fact]
        public void UnicodeNumberConversionEncodesEveryCharacterBesideOnePlainRun()
        {
            // Two special characters in a row are both escaped, and so are ones at both ends. In
            // the last case, a combining accent that follows a letter is expected to stay as it
            // is.
            Assert.Equal("\\u00B5\\u00B5Volt", CharUtil.ConvertCharToUnicodeNumber("\u00b5\u00b5Volt"));
            Assert.Equal("\\u00B5Volt\\u00B0", CharUtil.ConvertCharToUnicodeNumber("\u00b5Volt\u00b0"));
            Assert.Equal("Cafe\u0301", CharUtil.ConvertCharToUnicodeNumber("Cafe\u0301"));   // the run's last letter takes the accent
        }
    }

    public class UnitStringTests
    {
        [Fact]
        public void MultiplierFollowsTheUnitPrefix()
        {
            // Convert scales the leading number by the prefix of the unit, so 10 with M gives
            // 10e6. A bare prefix counts as one of that unit. dB carries no prefix, so 3 stays 3.
            Assert.Equal(10e6, UnitString.Convert("10 MHz"));
            Assert.Equal(1e3, UnitString.Convert("kHz"));
            Assert.Equal(2.5e-3, UnitString.Convert("2.5ms"), 12);
            Assert.Equal(3, UnitString.Convert("3 dB"));
            Assert.Equal(4, UnitString.Convert("4"));
        }

        [Fact]
        public void FrequencyIsFormattedInItsOwnUnit()
        {
            Assert.Equal("GHz", UnitString.FreqUnitString(1.5e9));
            // The unit follows the magnitude, so a negative value still gets kHz. A value beyond
            // GHz falls back to Hz.
            Assert.Equal("kHz", UnitString.FreqUnitString(-2e3));
            Assert.Equal("Hz", UnitString.FreqUnitString(5));
            Assert.Equal("Hz", UnitString.FreqUnitString(5e12));
            Assert.Equal(1.5.ToString("F2"), UnitString.DoubleToFrequencyString(1.5e9, false, 2));
            // Expected texts use the current culture's number format. With true, the digit count
            // follows the unit and keeps whole hertz: 1234567 Hz in MHz needs six decimals, and
            // 1000 Hz in kHz needs three.
            Assert.Equal(1.234567.ToString("F6"), UnitString.DoubleToFrequencyString(1234567, true, 0));
            Assert.Equal(1.0.ToString("F3"), UnitString.DoubleToFrequencyString(1000, true, 0));
        }
    }

    public class DateTimeFormatterTests
    {
        private static readonly DateTime When = new DateTime(2012, 4, 16, 14, 23, 55);

        [Fact]
        public void FormatsFollowTheEnUsPatterns()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // Under en-US the one-argument form gives the long date with 12-hour time, and
                // true switches to an abbreviated month with 24-hour time. When a third argument
                // is passed with false, the expected result is exactly that text.
                Assert.Equal("Monday, April 16, 2012 2:23:55 PM", DateTimeFormatter.GetShortMonthMilitaryTime(When));
                Assert.Equal("Apr 16, 2012; 14:23:55", DateTimeFormatter.GetShortMonthMilitaryTime(When, true));
                Assert.Equal("n/a", DateTimeFormatter.GetShortMonthMilitaryTime(When, false, "n/a"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void StandardDateAndTimeRoundTripsWhateverTheCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Even under a German culture, the standard form is written and read in the US
                // pattern without seconds, so parsing gives the time back with zero seconds. Text
                // in the German pattern parses to null, and the culture is left unchanged.
                string text = DateTimeFormatter.GetDateAndTimeStandard(When);
                Assert.Equal("4/16/2012 2:23 PM", text);
                Assert.Equal(new DateTime(2012, 4, 16, 14, 23, 0), DateTimeFormatter.ParseDateAndTimeStandard(text));
                Assert.Null(DateTimeFormatter.ParseDateAndTimeStandard("16.04.2012 14:23"));
                Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }

    public class RecalledEventArgsTests
    {
        [Fact]
        public void FirmwareVersionsCompareByModelMajorAndMinor()
        {
            var args = new RecalledEventArgs("N9030A", "A.12.05", "503");
            // The result describes this event's version relative to the argument. The model letter
            // decides first, then the major number, then the minor, so B.01.00 is newer than
            // A.12.05 despite its lower major number.
            Assert.Equal(RecalledEventArgs.CompareVersionType.Same, args.CompareVersion("A.12.05"));
            Assert.Equal(RecalledEventArgs.CompareVersionType.Older, args.CompareVersion("B.01.00"));
            Assert.Equal(RecalledEventArgs.CompareVersionType.Newer, args.CompareVersion("A.11.99"));
            Assert.Equal(RecalledEventArgs.CompareVersionType.Older, args.CompareVersion("A.12.06"));
        }

        [Fact]
        public void MissingModelLetterCountsAsA()
        {
            // A version with no letter before the first dot takes A, and a trailing non-digit
            // after the minor number is dropped, giving major 3 and minor 7.
            var args = new RecalledEventArgs("N9030A", ".3.7x", "");
            Assert.Equal("A", args.ModelVersion);
            Assert.Equal(3, args.MajorVersion);
            Assert.Equal(7, args.MinorVersion);
            Assert.Equal(RecalledEventArgs.CompareVersionType.Same, args.CompareVersion("A.03.07"));
        }

        [Fact]
        public void MissingMajorOrMinorNumbersCountAsZero()
        {
            var args = new RecalledEventArgs("N9030A", "A.12", "");
            Assert.Equal(0, args.MinorVersion);
            Assert.Equal(RecalledEventArgs.CompareVersionType.Same, args.CompareVersion("A.12.00"));
            // A string holding only the letter gives major zero, so this event's major of 12 makes
            // it newer.
            Assert.Equal(RecalledEventArgs.CompareVersionType.Newer, args.CompareVersion("A"));
        }
    }
}
