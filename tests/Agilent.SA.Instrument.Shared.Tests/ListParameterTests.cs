/*
 * Exercises the list-valued parameter types and their helpers. It covers parsing and formatting
 * SAListParameter values, replacing them from plain ListValues, detaching and reattaching storage
 * through IResourceLifeCycle, splitting long lists into columns, and copying list data into lists,
 * spanned arrays, native buffers and ColumnData. It also checks how ColumnData formats a cell
 * according to a parameter interface type, and how DataElementUtil maps data elements to CLR
 * types. Each test builds its own values, and only ListValueUtilTests joins the
 * "InstrumentServices" collection.
 */
using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;
using Agilent.SA.Instrument.Shared.Utils;
using Agilent.SA.Types;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class SAListParameterTests
    {
        [Fact]
        public void AListIsParsedElementByElementAndFormatted()
        {
            // The element type is a DoubleParameter whose maximum is set to 10, so the third
            // element, 40, is clamped to 10 while 1.5 and 2 pass unchanged. Spaces after commas
            // are accepted on parsing, and the formatted value has none.
            var limits = new SAListParameter<double> { Key = "Limits" };
            ((DoubleParameter)limits.ElementType).MaxValue = 10;
            limits.Parse("1.5, 2,40");
            Assert.Equal(new[] { 1.5, 2, 10 }, limits.Value.RefArray);
            Assert.Equal("1.5,2,10", limits.FormattedValue);
            // The previous value is the one-element list of 0 that the parameter held before the
            // parse.
            Assert.Equal(new double[1], limits.PreviousValue.RefArray);
        }

        [Fact]
        public void AnInvalidElementOrAListTooLongIsRefusedAndTheValueKept()
        {
            // MaxLength 2 admits the first parse, where ON and 0 read as true and false. A list
            // with an element that is not a boolean throws, and so does a list of three elements.
            // Neither failed parse changes the stored value.
            var flags = new SAListParameter<bool> { MaxLength = 2 };
            flags.Parse("ON,0");
            Assert.Throws<InvalidParameterValueException>(() => flags.Parse("ON,maybe"));
            Assert.Throws<InvalidParameterValueException>(() => flags.Parse("1,1,1"));
            Assert.Equal(new[] { true, false }, flags.Value.RefArray);
        }

        [Fact]
        public void APlainListBecomesTheTypedListAndPresetRestoresTheDefault()
        {
            var counts = new SAListParameter<int>();
            // Assigning through IListParameter passes an untyped ListValue of doubles, which the
            // parameter converts to its int list, so 7.0 becomes 7. Preset then restores a single
            // 0, not the earlier 4 and 5.
            counts.Value = new SAListValue<int>(new[] { 4, 5 });
            ((IListParameter)counts).Value = new Keysight.Ccl.Api.UI.ListValue(new[] { 7.0 });
            Assert.Equal(new[] { 7 }, counts.Value.RefArray);
            counts.Preset();
            Assert.Equal(new[] { 0 }, counts.Value.RefArray);
        }

        [Fact]
        public void AValueOverASegmentIsDetachedOnReleaseAndAttachedOnPrepare()
        {
            // The segment starts at offset 1 with length 3 over a 4-element array. The list
            // therefore sees 1, 2 and 3, index 1 reads 2, and RefArrayInnerOffset reports the
            // start offset of 1.
            var backing = new ArraySegmentEx<float>(new float[] { 9, 1, 2, 3 }, 1, 3);
            var trace = new SAListParameter<float>();
            trace.Value = new SAListValue<float>(backing);
            Assert.Equal(2f, trace.Value[1]);
            Assert.Equal(1, trace.Value.RefArrayInnerOffset);
            ((IResourceLifeCycle)trace).Release();
            Assert.Equal(0, trace.Value.Length);
            ((IResourceLifeCycle)trace).Prepare();
            Assert.Equal(new float[] { 1, 2, 3 }, (float[])trace.Value.ToArray());
        }

        [Fact]
        public void LongListsAreSplitIntoColumns()
        {
            // 50000 elements come out as three columns of 21243, 21243 and 7514, which add up to
            // 50000. An empty list gives no columns at all.
            var values = new SAListValue<int>(new int[50000]);
            int[][] columns = values.ToJaggedArray();
            Assert.Equal(new[] { 21243, 21243, 7514 }, Array.ConvertAll(columns, c => c.Length));
            Assert.Empty(new SAListValue<int>(new int[0]).ToJaggedArray());
        }
    }

    public class SAListParameterArrayTests
    {
        [Fact]
        public void ElementsAreTypedListParametersUnderTheArrayKey()
        {
            // Before Size is set the array has no elements, so index 0 is null. Growing it to 2
            // creates typed list parameters that carry the array's Key. The array's default is a
            // one-element list of 0.
            var traces = new SAListParameterArray<double> { Key = "Traces" };
            Assert.Null(traces[0]);
            traces.Size = 2;
            traces[1].Value = new SAListValue<double>(new[] { 3.0 });
            Assert.Equal("Traces", traces[1].Key);
            Assert.Equal(new[] { 3.0 }, traces[1].Value.RefArray);
            Assert.Equal(new double[1], traces.DefaultValue.RefArray);
        }
    }

    public class NativeListValueTests
    {
        [Fact]
        public void ANativeListIsReadAndWrittenInPlaceAndReleased()
        {
            // The value wraps a 3-element native array and At writes into it in place, so index 2
            // reads 4.5 and the other two stay 0. AlreadyFilled(0, 1) is expected to be false for
            // this data.
            var trace = new NativeDoubleListParameter();
            var native = new NativeArray<double>(3);
            var value = new NativeDoubleListValue(native);
            value.At(2, 4.5);
            trace.Value = value;
            Assert.Equal(4.5, trace.Value[2]);
            Assert.Equal(new[] { 0, 0, 4.5 }, (double[])trace.Value.ToArray());
            Assert.False(trace.Value.AlreadyFilled(0, 1));
            ((IResourceLifeCycle)trace).Release();
            Assert.Equal(1, ((Keysight.Ccl.Api.UI.ListValue)trace.Value).Length);
            ((IResourceLifeCycle)trace).Prepare();
            Assert.Equal(3, ((Keysight.Ccl.Api.UI.ListValue)trace.Value).Length);
        }
    }

    [Collection("InstrumentServices")]
    public class ListValueUtilTests
    {
        [Fact]
        public void ListValuesAreCopiedIntoListsAndSpannedArrays()
        {
            var src = new SAListValue<double>(new[] { 1.0, 2.0, 3.0 });
            var list = new List<double>();
            // Copy fills the List<double>. Given a null SpannedArray by ref, Copy creates one of
            // float and converts each value, so 2.0 becomes 2f.
            ListValueUtil.Copy(src, list);
            SpannedArray<float> spanned = null;
            ListValueUtil.Copy<float>(src, ref spanned);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, list);
            Assert.Equal(3, spanned.Length);
            Assert.Equal(2f, spanned[1]);

            ListValueUtil.Copy(new SAListValue<double>(new[] { 4.0 }), list); // a shorter list replaces the longer one
            Assert.Equal(new[] { 4.0 }, list);
        }

        [Fact]
        public void SnapshotsAreTakenIntoTheirOwnBuffers()
        {
            var snapshot = new ArraySegmentEx<double>(new double[3], 0, 3);
            // The float source is converted into the caller's double snapshot segment and returned
            // as an SAListValue over that segment. CopyAndGetListValue does the same with a native
            // array and wraps the result as a NativeDoubleListValue.
            SAListValue<double> value = ListValueUtil.CopyAndGetSAListValue(new float[] { 1, 2, 3 }, (IArraySegmentEx<double>)snapshot);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, (double[])value.ToArray());
            NativeDoubleListValue native = ListValueUtil.CopyAndGetListValue(new[] { 5.0, 6.0 }, new NativeArray<double>(2));
            Assert.Equal(6.0, native[1]);
        }

        [Fact]
        public void FillSkipsAListThatLooksFilledAtTheSampledPoints()
        {
            var backing = new ArraySegmentEx<int>(new int[20], 0, 20);
            var list = new SAListParameter<int>();
            list.Value = new SAListValue<int>(backing);
            // The first Fill writes 3 throughout, up to index 19. After index 5 of the backing
            // segment is zeroed, the list reads 0 there as well, because the list and the segment
            // share storage. The second Fill is expected to skip the list, since the points it
            // samples still look filled, so index 5 stays 0.
            ListValueUtil.Fill(list, backing, 3);
            Assert.Equal(3, list.Value[19]);
            backing[5] = 0;
            ListValueUtil.Fill(list, backing, 3);
            Assert.Equal(0, list.Value[5]);
        }

        [Fact]
        public void ColumnsAreFilledFromJaggedOrFlatSourcesWithConversion()
        {
            var column = new ColumnData<double>(new double[4]);
            // The jagged source holds 2 + 3 ints, which are flattened in order into the 4-element
            // column and converted to double. The fifth value, 5, does not fit and is left out.
            // The second Copy converts a single float into element 0.
            ListValueUtil.Copy(new[] { new[] { 1, 2 }, new[] { 3, 4, 5 } }, column);
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, (double[])column.ToArray());
            ListValueUtil.Copy<float, double>(new float[] { 7 }, column);
            Assert.Equal(7.0, column[0]);
        }

        [Fact]
        public void TheListFieldsAndEntriesOfAMeasurementAreNamed()
        {
            var dic = new DataDictionary("Meas");
            dic.Add("Trace", new SAListParameter<float>());
            dic.Add("Span", new DoubleParameter());
            // ListValueDump names only the list entries, so the SAListParameter Trace is listed
            // and the DoubleParameter Span is not.
            Assert.Equal(new[] { "Trace" }, ListValueUtil.ListValueDump(typeof(SAListParameterTests), dic));
        }
    }

    public class ColumnDataTests
    {
        [Fact]
        public void CellsAreFormattedAsTheirColumnsParameter()
        {
            // F3 gives three decimals. Cell 0 read as a frequency shows 1.5e9 in GHz. Cell 1 uses
            // Volts as its amplitude unit, and -10 converted with the extra argument 50 gives
            // 70.711 mV. Cell 2, 0.02, read as a time is 20 ms. Cell 3, 20240305, read as a date
            // splits into year, month and day. Cell 4, 10205, read as a time of day is 01:02:05. A
            // NaN cell formats as an empty string.
            var column = new ColumnData<double>(new[] { 1.5e9, -10, 0.02, 20240305, 10205 }) { FormatString = "F3" };
            column.AmplitudeUnit[1] = AntennaAmplitudeUnit.Volts;
            Assert.Equal("1.500 GHz", column.GetFormattedValue(typeof(IFrequencyParameter), 0));
            Assert.Equal("70.711 mV", column.GetFormattedValue(typeof(IAmplitudeParameter), 1, 50));
            Assert.Equal("20.000 ms", column.GetFormattedValue(typeof(ITimeParameter), 2));
            Assert.Equal("2024/03/05", column.GetFormattedValue(typeof(DateParameter), 3));
            Assert.Equal("01:02:05", column.GetFormattedValue(typeof(ITimeOfDayParameter), 4));
            Assert.Equal("", new ColumnData<double>(new[] { double.NaN }).GetFormattedValue(typeof(IFrequencyParameter), 0));
        }
    }

    public class DataElementUtilTests
    {
        [Fact]
        public void EachDataElementMapsToTheTypeOfItsValue()
        {
            // Each element maps to the CLR type of its value. An enum element maps to Enum itself
            // rather than to SignalInput, and both a plain DataElement and null give null.
            Assert.Equal(typeof(bool), Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new Keysight.Ccl.Api.UI.BooleanDataElement(true)));
            Assert.Equal(typeof(double), Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new FrequencyParameter().DataElement));
            Assert.Equal(typeof(Enum), Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new Keysight.Ccl.Api.UI.EnumDataElement(SignalInput.RF)));
            Assert.Equal(typeof(string), Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new Keysight.Ccl.Api.UI.IdentifierDataElement("A")));
            Assert.Equal(typeof(int), Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new Keysight.Ccl.Api.UI.IntDataElement(1)));
            Assert.Null(Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(new Keysight.Ccl.Api.UI.DataElement()));
            Assert.Null(Agilent.SA.Utils.DataElementUtil.GetSystemTypeForDataElement(null));
        }
    }
}
