/*
 * Builds a small SCPI tree for each test: center and auto leaves under FREQuency beneath an
 * optional SENSe node, and a source leaf under TRIGger with an optional SEQuence node. Each leaf
 * is made from a parameter's command and query. Lines run through the tree with a recording error
 * queue registered only for that run. The tests cover short and long forms, levels after a
 * semicolon, units, clamping, the error each bad line posts, node lookup, suffixes on a parameter
 * array, and multi-line error text.
 */
using System;
using System.Collections.Generic;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Agilent.SA.InstInterfaces;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public enum ScpiTestSource
    {
        /// <summary>
        /// The uppercase part is the short form; queries answer with it, as "EXT1" shows.
        /// </summary>
        [ScpiName("IMMediate")]
        Immediate,
        [ScpiName("EXTernal1")]
        External1,
        [ScpiName("VIDeo")]
        Video,
    }

    /// <summary>
    /// These tests register the message service in the static InstrumentServiceProvider, so they
    /// run one at a time with the others in this collection.
    /// </summary>
    [Collection("InstrumentServices")]
    public class ScpiTreeTests
    {
        private class ErrorQueue : IMessageService
        {
            public List<string> Errors = new List<string>();
            /// <summary>
            /// Only this overload records, as "number,message"; the tests parse the number before
            /// the first comma.
            /// </summary>
            public void PostErrorMsg(ScpiStatusNumber status, string message) { Errors.Add((int)status + "," + message); }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, string key, params object[] args) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, System.Enum id, params object[] args) { }
            public void PostAdvisoryMsg(string message) { }
        }

        private readonly ScpiTree m_tree = new ScpiTree();
        private readonly ScpiExtender m_extender = new ScpiExtender();
        private readonly DoubleParameter m_center = new DoubleParameter();
        private readonly BooleanParameter m_auto = new BooleanParameter();
        private readonly EnumParameter<ScpiTestSource> m_source = new EnumParameter<ScpiTestSource>(true);

        public ScpiTreeTests()
        {
            // These limits are used by the clamping test: values below 10 or above 26.5e9 are
            // taken as those bounds.
            m_center.MinValue = 10;
            m_center.MaxValue = 26.5e9;
            // Brackets mark a node that a command may leave out.
            ScpiNode sense = new ScpiNode("[SENSe]");
            m_tree.Root.AddChild(sense);
            ScpiNode frequency = new ScpiNode("FREQuency");
            sense.AddChild(frequency);
            frequency.AddChild(Leaf("CENTer", m_center));
            frequency.AddChild(Leaf("AUTO", m_auto));
            ScpiNode trigger = new ScpiNode("TRIGger");
            m_tree.Root.AddChild(trigger);
            ScpiNode sequence = new ScpiNode("[SEQuence]");
            trigger.AddChild(sequence);
            sequence.AddChild(Leaf("SOURce|SRC", m_source));
        }

        private ScpiNode Leaf(string names, object parameter)
        {
            // The first name builds the node, and each name after a '|' is added as another
            // mnemonic for it.
            string[] mnemonics = names.Split('|');
            ScpiNode node = new ScpiNode(mnemonics[0], m_extender.GetCommand(parameter), m_extender.GetQuery(parameter));
            for (int i = 1; i < mnemonics.Length; i++)
            {
                node.AddMnemonic(mnemonics[i]);
            }
            // Taken from the extender for the parameter; under it CENT1 is accepted and CENT2 is
            // refused.
            node.NumericSuffix = m_extender.GetNumericSuffix(parameter);
            return node;
        }

        private List<string> Run(string line, ErrorQueue errors)
        {
            // Registered only for this run and removed in finally, so no test leaves its queue
            // behind for another.
            InstrumentServiceProvider.AddService<IMessageService>(errors);
            try
            {
                return m_tree.Execute(line);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IMessageService>(null);
            }
        }

        [Fact]
        public void ShortAndLongFormsInAnyCaseWithOptionalNodesLeftOutOrGiven()
        {
            var errors = new ErrorQueue();
            Run(":SENS:FREQ:CENT 1e9", errors);
            Assert.Equal(1e9, m_center.Value);
            Run("frequency:center 2.5 GHz", errors);
            Assert.Equal(2.5e9, m_center.Value);
            Assert.Equal(new[] { "2500000000" }, Run(":SENSe:FREQuency:CENTer?", errors));
            Assert.Equal(new[] { "2500000000" }, Run("FREQ:CENT1?", errors));
            Assert.Empty(errors.Errors);
        }

        [Fact]
        public void ProgramMessageUnitsAfterASemicolonAreRelativeToTheLevelOfTheLastOne()
        {
            var errors = new ErrorQueue();
            // AUTO and CENT? resolve under FREQ, the level of the last unit. The leading colon of
            // :TRIG starts again at the root, and SOUR? then resolves under TRIG with SEQuence
            // left out.
            List<string> answers = Run("FREQ:CENT 100 MHZ;AUTO ON;CENT?;AUTO?;:TRIG:SRC EXT1;SOUR?", errors);
            // A boolean answers 1, and an enumerated value answers its short form.
            Assert.Equal(new[] { "100000000", "1", "EXT1" }, answers);
            Assert.Equal(ScpiTestSource.External1, m_source.Value);
            Assert.Empty(errors.Errors);
        }

        [Fact]
        public void ArgumentsTakeUnitSuffixesAndBooleanAndEnumForms()
        {
            var errors = new ErrorQueue();
            Run("FREQ:CENT 150 kHz", errors);
            Assert.Equal(150e3, m_center.Value);
            // MA is the mega prefix, so 3MAHZ is 3e6.
            Run("FREQ:CENT 3MAHZ", errors);
            Assert.Equal(3e6, m_center.Value);
            Assert.Equal(-3, Keysight.Ccl.Api.UI.Scpi.QuantityParameter.ParseQuantity("-3 dBuV", "DBUV"));
            Assert.Equal(5, Keysight.Ccl.Api.UI.Scpi.QuantityParameter.ParseQuantity("5 DBMV"));
            // 1 and ON both set a boolean, and an enum value matches in any case.
            Run("FREQ:AUTO 1;:TRIG:SEQ:SOUR video", errors);
            Assert.True(m_auto.Value);
            Assert.Equal(ScpiTestSource.Video, m_source.Value);
            Run("FREQ:AUTO OFF", errors);
            Assert.False(m_auto.Value);
            Assert.Empty(errors.Errors);
        }

        [Fact]
        public void AValueBeyondTheLimitsIsClampedAndTheAnswerShowsWhatWasTaken()
        {
            var errors = new ErrorQueue();
            // Clamping posts no error; the query after it answers the limit that was taken.
            Assert.Equal(new[] { "26500000000" }, Run("FREQ:CENT 30 GHz;CENT?", errors));
            Assert.Equal(new[] { "26500000000" }, Run("FREQ:CENT 40 GHz;CENT?", errors));
            Assert.Equal(new[] { "10" }, Run("FREQ:CENT -5;CENT?", errors));
            Assert.Empty(errors.Errors);
        }

        [Fact]
        public void UnknownHeadersAndBadArgumentsPostTheirErrorsAndEndTheMessage()
        {
            var errors = new ErrorQueue();
            m_center.Value = 1e9;
            // The unknown SPAN header ends the message, so the query after it is never answered.
            Assert.Empty(Run(":FREQ:SPAN 1 MHz;:FREQ:CENT?", errors));
            Run("FREQ:CENT abc", errors);
            Run("FREQ:CENT 1 XHZ", errors);
            Run("FREQ:CENT", errors);
            Run("FREQ:CENT 1,2", errors);
            Run(":TRIG:SOUR BUS", errors);
            Run("FREQ:AUTO MAYBE", errors);
            Run("FREQ:CENT2 1e9", errors);
            Run("CENT?", errors);
            // One error is posted per line, in the order run: -113 for SPAN, -104 for abc and -131
            // for XHZ. Then -109 for no argument, -108 for two, -224 for BUS and for MAYBE, -114
            // for the suffix 2, and -113 for CENT? at the root.
            Assert.Equal(new[] { -113, -104, -131, -109, -108, -224, -224, -114, -113 },
                errors.Errors.ConvertAll(e => int.Parse(e.Substring(0, e.IndexOf(',')))).ToArray());
            Assert.Equal(1e9, m_center.Value);
        }

        [Fact]
        public void NodesAreFoundByTheNamesTheyWereWrittenWithAndTwinsAreRefused()
        {
            // FindChild takes the names exactly as written, brackets included, so "SENSe" without
            // them does not match.
            ScpiNode frequency = m_tree.Root.FindChild("[SENSe]:FREQuency");
            Assert.NotNull(frequency);
            // FindNode parses a header instead, so short forms and left-out optional nodes work.
            Assert.Same(frequency.FindChild("CENTer"), m_tree.FindNode(":SENS:FREQ:CENT"));
            Assert.Null(m_tree.Root.FindChild("SENSe:FREQuency"));
            Assert.Same(m_tree.Root.FindChild("TRIGger:[SEQuence]:SRC"), m_tree.FindNode("TRIG:SOUR"));
            Assert.Equal(":[SENSe]:FREQuency:CENTer", frequency.FindChild("CENTer").Path);
            Assert.Equal("SOURce|SRC", m_tree.FindNode("TRIG:SOUR").ToString());

            // A child with a mnemonic that an existing child already has is refused, with the
            // existing node's path in the message.
            var error = Assert.Throws<System.ArgumentException>(() => frequency.AddChild(new ScpiNode("CENTer")));
            Assert.Contains("existing node ':[SENSe]:FREQuency:CENTer'", error.Message);
            // Called on FREQuency with its child AUTO, it returns true and the node is gone from
            // lookups.
            Assert.True(frequency.DeleteGrandchild(frequency.FindChild("AUTO")));
            Assert.Null(m_tree.FindNode("FREQ:AUTO"));
        }
    
        [Fact]
        public void AParameterArraysSuffixSelectsTheElementThatItsNodeSetsAndAnswers()
        {
            var errors = new ErrorQueue();
            IntParameterArray counts = new IntParameterArray();
            counts.Size = 3;
            ScpiExtender extender = new ScpiExtender();
            // Command and query share one path, which the factory adds to the tree beside the
            // nodes built in the constructor.
            extender.SetScpiCommand(counts, ":AVERage:COUNt");
            extender.SetScpiQuery(counts, ":AVERage:COUNt");
            new SAScpiFactory(m_tree).AddScpiExtender(extender);

            // COUN3 sets element 2, and COUN without a suffix sets element 0, as suffix 1 does.
            // Each query answers the element its suffix picks, giving 7 and then 5.
            List<string> answers = Run(":AVER:COUN3 7;COUN3?;:AVER:COUN 5;COUN1?", errors);
            Assert.Empty(errors.Errors);
            Assert.Equal(new[] { "7", "5" }, answers);
            Assert.Equal(new[] { 5, 0, 7 }, new[] { counts[0].Value, counts[1].Value, counts[2].Value });
            Run(":AVER:COUN2 1,2", errors);
            Run(":AVER:COUN4?", errors);
            // The suffix 4 is past the three elements; its message carries the header after a
            // semicolon.
            Assert.Equal(new[] { "-108,Parameter not allowed", "-114,Header suffix out of range;COUN4" }, errors.Errors);
            Assert.Equal(0, counts[1].Value);
        }

        [Fact]
        public void AnErrorTextOfSeveralLinesIsPostedOnOneLine()
        {
            // *SAV as the application joins it: the register index check's message has three lines
            var errors = new ErrorQueue();
            var register = new ScpiNumericParameter<int>(new IntDataElement(0));
            Action<int> save = r => SerializeService.ConvertRegisterIndexToFileName(r, ".state");
            ScpiUtil.CreateOrUpdateNode(m_tree, "*SAV", new ScpiCommand(new ScpiParameter[] { register }, new CommandUIAction(save, null, register.Setting)), null);

            Run("*SAV 200", errors);
            string error = Assert.Single(errors.Errors);
            Assert.StartsWith("-222,Data out of range;The register index must be between 0 and 127. ", error);
            Assert.EndsWith(" Actual value was 200.", error);
            // The three lines of the check's message arrive as one, with no newline left.
            Assert.DoesNotContain("\n", error);
        }
    }
}
