/*
 * Exercises HppCclUtil helpers on CCL parameters: edits on a list capped at four values, a SCPI
 * command and query pair for an indexed string array built by StringParmArray and run through a
 * ScpiTree, and cloning of parameters.
 */
using Agilent.SA.Instrument.Shared.Utils;
using Keysight.Ccl.Api.UI;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class HppCclUtilTests
    {
        [Fact]
        public void ListValuesAreReadSetInsertedRemovedAndMoved()
        {
            // MaxLength 4 caps the list, which decides how the second insert below behaves.
            IListParameter list = new SAListParameter<double> { MaxLength = 4 };
            list.Value = new ListValue(new double[] { 1, 2, 3 });

            HppCclUtil.SetListValue(list, 1, 20);
            HppCclUtil.InsertListValue(list, 0, 0.5);
            Assert.Equal(new double[] { 0.5, 1, 20, 3 }, (double[])list.Value.ToArray());
            // The list is already at four values, so this insert is ignored; the move below still
            // starts from { 0.5, 1, 20, 3 }.
            HppCclUtil.InsertListValue(list, 2, 9);
            Assert.Equal(4, list.Value.Length);

            HppCclUtil.MoveListValue(list, 0, 3);
            Assert.Equal(new double[] { 1, 20, 3, 0.5 }, (double[])list.Value.ToArray());
            // Moving index 3 to 1 gives { 1, 0.5, 20, 3 }; removing index 0 then leaves { 0.5, 20,
            // 3 }.
            HppCclUtil.MoveListValue(list, 3, 1);
            HppCclUtil.RemoveListValue(list, 0);
            Assert.Equal(new double[] { 0.5, 20, 3 }, (double[])list.Value.ToArray());
            // An index past the end reads the last value, here 3.
            Assert.Equal(3, HppCclUtil.GetListValue(list, 7));
            // An index past the end appends: 4 is added after the three values.
            HppCclUtil.SetListValue(list, 5, 4);
            Assert.Equal(new double[] { 0.5, 20, 3, 4 }, (double[])list.Value.ToArray());
        }

        [Fact]
        public void AStringArrayRecordIsWrittenAndReadByItsSuffixAndATooLongStringIsRefused()
        {
            string[] titles = { "", "", "" };
            NumericSuffixDataElement index = new NumericSuffixDataElement(1, 1, 3);
            Keysight.Ccl.Api.UI.Scpi.ScpiCommand command;
            Keysight.Ccl.Api.UI.Scpi.ScpiQuery query;
            // The lambdas map SCPI suffix i to titles[i - 1], so suffix 2 reaches the second
            // element; 8 is the longest string accepted.
            HppCclUtil.StringParmArray((i, text) => titles[i - 1] = text, 8, "", index, i => titles[i - 1], out command, out query);
            Agilent.Scpi.DynamicCommunication.ScpiTree tree = new Agilent.Scpi.DynamicCommunication.ScpiTree();
            Agilent.Scpi.DynamicCommunication.ScpiNode title = new Agilent.Scpi.DynamicCommunication.ScpiNode("TITLe", command, query);
            title.NumericSuffix = index;
            tree.Root.AddChild(title);
            // ScpiHost is made with no parameters: it is used here only to collect the errors the
            // tree posts.
            using (ScpiHost scpi = new ScpiHost())
            {
                Assert.Equal(new[] { "\"Sweep\"" }, tree.Execute(":TITL2 'Sweep';:TITL2?").ToArray());
                // The 16-character string exceeds 8, so it is refused with a -150 error and the
                // third title stays empty.
                tree.Execute(":TITL3 'Too long a title'");
                Assert.Equal(new[] { "", "Sweep", "" }, titles);
                Assert.Equal(new[] { "-150,String data error;length 16 outside 0 to 8" }, scpi.Errors);
            }
        }

        [Fact]
        public void AFrequencyParameterIsClonedWithItsLimitsAndValueAndOtherKindsAreNot()
        {
            FrequencyParameter center = new FrequencyParameter { MinValue = 10.0, MaxValue = 1e9, DisplayName = "Center" };
            center.Value = 5e8;

            IFrequencyParameter clone = (IFrequencyParameter)HppCclUtil.CloneParameter(center);

            Assert.Equal(1e9, clone.MaxValue);
            Assert.Equal("Center", clone.DisplayName);
            Assert.Equal(5e8, clone.Value);
            // 2e9 is above the copied MaxValue, so the clone clamps it to 1e9 while the original
            // keeps 5e8, showing the two are separate.
            clone.Value = 2e9;
            Assert.Equal(1e9, clone.Value);
            Assert.Equal(5e8, center.Value);
            // Only frequency parameters are cloned; a StringParameter gives null.
            Assert.Null(HppCclUtil.CloneParameter(new StringParameter()));
        }
    }
}
