/*
 * Covers several single-value and array parameter types. These are DateParameter's split into
 * year, month and day with rollover and year clamping, the date and string arrays that create
 * elements as they grow, and ratio and ampere parsing and formatting. They also include
 * Int64Parameter's clamping, stepping, dynamic limits and change events, EnumParameter's SCPI
 * lookup and disabled members, and ParamProxy's pair of conversion functions. The last test checks
 * that LoadDataFromStorage blocks a reader until its transaction completes. Each test builds its
 * own parameters and needs no shared services.
 */
using System;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class DateParameterTests
    {
        [Fact]
        public void AValueIsSplitIntoDateAndFormatted()
        {
            var date = new DateParameter { MinYear = 2000 };
            // The int value is read as yyyymmdd, so 20240305 gives 2024, 3 and 5, formatted with
            // slashes and zero-padded month and day.
            date.Value = 20240305;
            Assert.Equal(2024, date.Year);
            Assert.Equal(3, date.Month);
            Assert.Equal(5, date.Day);
            Assert.Equal("2024/03/05", date.FormattedString);
        }

        [Fact]
        public void DaysAndMonthsOutOfRangeRollOverAndTheYearIsClampedToItsLimits()
        {
            var date = new DateParameter { MinYear = 2000, MaxYear = 2030 };
            // Day 32 of January rolls to 1 February, day 0 of March becomes the last day of
            // February (the 29th in leap year 2024), and month 13 becomes January of the next
            // year. 1999 is below MinYear, so the year is clamped to 2000.
            date.Value = 20240132;
            Assert.Equal("2024/02/01", date.FormattedString);
            date.Value = 20240300;
            Assert.Equal("2024/02/29", date.FormattedString);
            date.Value = 20241301;
            Assert.Equal("2025/01/01", date.FormattedString);
            date.Value = 19990101;
            Assert.Equal(2000, date.Year);
        }
    }

    public class DateParameterArrayTests
    {
        [Fact]
        public void GrowingTheArrayAddsDateParametersWithTheArrayDefault()
        {
            // Elements created by growing the array take the array's DefaultValue and Key.
            var dates = new DateParameterArray { Key = "AlarmDate", DefaultValue = 20300101 };
            dates.Size = 2;
            Assert.Equal(20300101, dates[1].Value);
            Assert.Equal("AlarmDate", dates[1].Key);
            Assert.Equal(2, dates.Size);
        }
    }

    public class StringParameterArrayTests
    {
        [Fact]
        public void ElementsTakeTheDefaultAndAreFoundByValue()
        {
            var names = new StringParameterArray { Key = "Names", DefaultValue = "none" };
            // Elements exist only once Size is set, and each starts at the array default.
            // FindIndex gives the index of the element holding the value, or -1 when none does.
            Assert.Null(names[0]);
            names.Size = 3;
            names[1].Value = "Trace 2";
            Assert.Equal("none", names[0].Value);
            Assert.Equal(1, names.FindIndex("Trace 2"));
            Assert.Equal(-1, names.FindIndex("Trace 9"));
        }

        [Fact]
        public void AResizePresetsTheValues()
        {
            var names = new StringParameterArray();
            names.Size = 1;
            names[0].Value = "A";
            // The resize presets the existing element as well, so A is lost and the value returns
            // to the empty default.
            names.Size = 2;
            Assert.Equal(string.Empty, names[0].Value);
        }
    }

    public class RatioToOneParameterTests
    {
        [Fact]
        public void ParsesRatiosAndDecibelsAndShowsTheRatioToOne()
        {
            var ratio = new RatioToOneParameter { MinValue = 0, MaxValue = 1000, FormatString = "F1" };
            // Text in n:1 form gives n directly. Text in dB is taken as a power ratio, so 20 dB
            // gives 100 and -100 dB gives 1e-10, which the test checks by converting back with
            // 10·log10.
            ratio.Parse("4.5:1");
            Assert.Equal(4.5, ratio.Value);
            Assert.Equal("4.5:1", ratio.ToString());
            ratio.Parse("20 dB");
            Assert.Equal(100.0, ratio.Value, 6);
            ratio.Parse("-100 dB");
            Assert.Equal(-100.0, 10 * Math.Log10(ratio.Value), 6);
        }
    }

    public class AmpereParameterTests
    {
        [Fact]
        public void FormatsAndParsesInAmperes()
        {
            var current = new AmpereParameter();
            current.Parse("2.5 A");
            Assert.Equal(2.5, current.Value);
            Assert.Equal("2.500 A", current.FormattedValue);
        }
    }

    public class Int64ParameterTests
    {
        [Fact]
        public void ValuesAreClampedToTheLimitsAndStepped()
        {
            // Out-of-range values are clamped rather than refused, yet IsValid still reports -5 as
            // invalid. StepUp from 0 moves to 1, and PreviousValue keeps 0.
            var count = new Int64Parameter { MinValue = 0, MaxValue = 10000000000 };
            count.Value = 20000000000;
            Assert.Equal(10000000000, count.Value);
            count.Value = -5;
            Assert.Equal(0, count.Value);
            Assert.False(count.IsValid(-5L));
            count.StepUp();
            Assert.Equal(1, count.Value);
            Assert.Equal(0, count.PreviousValue);
            Assert.Equal("1", count.FormattedValue);
        }

        [Fact]
        public void DynamicLimitsNarrowTheRange()
        {
            var max = new Int64Parameter { MaxValue = 100 };
            max.Value = 50;
            // DynamicMax takes its limit from another parameter's value, 50, which is below the
            // static MaxValue of 100, so 80 is clamped to 50.
            var count = new Int64Parameter { MaxValue = 100, DynamicMax = max };
            count.Value = 80;
            Assert.Equal(50, count.Value);
        }

        [Fact]
        public void ChangesRaiseTheEventAndPresetRestoresTheDefault()
        {
            var count = new Int64Parameter { DefaultValue = 7 };
            int changes = 0;
            // Setting 3 twice raises one event, since the second set changes nothing. Preset back
            // to 7 raises the second event.
            count.ValueChanged += (s, e) => changes++;
            count.Value = 3;
            count.Value = 3;
            count.Preset();
            Assert.Equal(7, count.Value);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void TextThatIsNoNumberIsRefused()
        {
            var count = new Int64Parameter();
            Assert.Throws<InvalidParameterValueException>(() => count.Parse("many"));
        }
    }

    public class EnumParameterTests
    {
        private enum Detector { Normal, Peak, Sample }

        [Fact]
        public void MembersAreReadByScpiStringAndDisabledOnesAreRefused()
        {
            var detector = new EnumParameter<Detector>(true);
            // Validate maps the lowercase SCPI text "peak" to Peak and returns it as Enum, which
            // is cast back to Detector. Once Sample's member info is disabled, setting Sample
            // throws and the value stays Peak.
            detector.Value = (Detector)(Enum)detector.Validate("peak");
            Assert.Equal(Detector.Peak, detector.Value);
            detector.GetEnumMemberInfo(Detector.Sample).Enabled = false;
            Assert.Throws<InvalidParameterValueException>(() => detector.Value = Detector.Sample);
            Assert.Equal(Detector.Peak, detector.Value);
        }

        [Fact]
        public void ASimilarParameterCopiesMembersAndValues()
        {
            var detector = new EnumParameter<Detector>(true) { Key = "Det" };
            detector.GetEnumMemberInfo(Detector.Sample).Enabled = false;
            detector.Value = Detector.Peak;
            // The copy carries both the current value and each member's enabled state.
            var copy = (EnumParameter<Detector>)detector.CreateSimilarEnumParameter();
            Assert.Equal(Detector.Peak, copy.Value);
            Assert.False(copy.GetEnumMemberInfo(Detector.Sample).Enabled);
        }
    }

    public class ParamProxyTests
    {
        [Fact]
        public void TheProxyConvertsBetweenEngineeringAndUiValues()
        {
            var frequency = new DoubleParameter();
            // The first function maps the proxy's value into the parameter (MHz to Hz here) and
            // the second maps it back. So 2.5 is stored as 2.5e6 and reads back as 2.5.
            var proxy = new ParamProxy<double, double>(frequency, mhz => mhz * 1e6, hz => hz / 1e6);
            proxy.Value = 2.5;
            Assert.Equal(2.5e6, frequency.Value);
            Assert.Equal(2.5, proxy.Value);
        }
    }
}

namespace Agilent.SA.Instrument.Shared.Tests
{
    using System.Threading.Tasks;

    public class LoadDataFromStorageTests
    {
        [Fact]
        public void AWaitingReaderResumesWhenTheTransactionCompletes()
        {
            var load = new Agilent.SA.Utils.LoadDataFromStorage { StartIndex = 10, StopIndex = 20 };
            // WaitForData blocks in another task until TransactionComplete is called. The waiter
            // is still running after 100 ms and finishes within 5 s once the transaction
            // completes.
            Task waiter = Task.Run(() => load.WaitForData());
            Assert.False(waiter.Wait(100));
            load.TransactionComplete();
            Assert.True(waiter.Wait(5000));
        }
    }
}
