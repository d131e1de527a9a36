using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;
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
            var limits = new SAListParameter<double> { Key = "Limits" };
            ((DoubleParameter)limits.ElementType).MaxValue = 10;
            limits.Parse("1.5, 2,40");
            Assert.Equal(new[] { 1.5, 2, 10 }, limits.Value.RefArray);
            Assert.Equal("1.5,2,10", limits.FormattedValue);
            Assert.Equal(new double[1], limits.PreviousValue.RefArray);
        }

        [Fact]
        public void AnInvalidElementOrAListTooLongIsRefusedAndTheValueKept()
        {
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
            counts.Value = new SAListValue<int>(new[] { 4, 5 });
            ((IListParameter)counts).Value = new Keysight.Ccl.Api.UI.ListValue(new[] { 7.0 });
            Assert.Equal(new[] { 7 }, counts.Value.RefArray);
            counts.Preset();
            Assert.Equal(new[] { 0 }, counts.Value.RefArray);
        }

        [Fact]
        public void AValueOverASegmentIsDetachedOnReleaseAndAttachedOnPrepare()
        {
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

    public class DataElementUtilTests
    {
        [Fact]
        public void EachDataElementMapsToTheTypeOfItsValue()
        {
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
