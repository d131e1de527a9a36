/*
 * Exercises the time-of-day parameter through a small SCPI tree. Text in hh:mm:ss form becomes a
 * number whose digits read hhmmss, with the fraction as fractional seconds. Queries return the
 * value quoted, with six fractional digits. Rejected text is reported to the message service while
 * the previous value stays.
 */
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class TimeOfDayParameterTests
    {
        /// <summary>
        /// Stands in for the message service. It keeps only what the status-and-text overload
        /// posts, as the status number and the message joined by a comma.
        /// </summary>
        private class ErrorQueue : IMessageService
        {
            public List<string> Errors = new List<string>();
            public void PostErrorMsg(ScpiStatusNumber status, string message) { Errors.Add((int)status + "," + message); }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, string key, params object[] args) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { }
            public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, System.Enum id, params object[] args) { }
            public void PostAdvisoryMsg(string message) { }
        }

        [Fact]
        public void TheTimeIsSetAndQueriedOverScpiAsText()
        {
            var time = new TimeOfDayParameter();
            var extender = new ScpiExtender();
            var tree = new ScpiTree();
            var system = new ScpiNode("SYSTem");
            tree.Root.AddChild(system);
            system.AddChild(new ScpiNode("TIME", extender.GetCommand(time), extender.GetQuery(time)));
            var errors = new ErrorQueue();
            InstrumentServiceProvider.AddService<IMessageService>(errors);
            try
            {
                // The query after the semicolon reaches TIME under the same SYSTem node, because a
                // compound SCPI command keeps its current path.
                Assert.Equal(new[] { "\"13:30:15.250000\"" }, tree.Execute(":SYST:TIME \"13:30:15.25\";TIME?"));
                Assert.Equal(133015.25, time.Value, 6);
                Assert.Equal(13, time.Hour);

                tree.Execute(":SYST:TIME \"11:75:00\"");
                tree.Execute(":SYST:TIME \"noon\"");
                // With the parameterless constructor, a negative time is refused just like an
                // out-of-range minute or a non-time word, and each one posts error -224.
                tree.Execute(":SYST:TIME \"-00:30:00\"");
                Assert.Equal(new[] { "-224,Invalid argument '11:75:00'.", "-224,Invalid argument 'noon'.", "-224,Invalid argument '-00:30:00'." }, errors.Errors);
                Assert.Equal("13:30:15.250000", time.FormattedString);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IMessageService>(null);
            }
        }

        [Fact]
        public void ANegativeTimeUnderAnHourKeepsItsSign()
        {
            // With both flags set, a leading minus is accepted and kept even though the hour is
            // zero: -00:30:15.5 becomes -3015.5, and the minute reads -30.
            var offset = new TimeOfDayParameter(true, true);
            var extender = new ScpiExtender();
            var tree = new ScpiTree();
            tree.Root.AddChild(new ScpiNode("OFFSet", extender.GetCommand(offset), extender.GetQuery(offset)));

            Assert.Equal(new[] { "\"-00:30:15.500000\"" }, tree.Execute(":OFFS \"-00:30:15.5\";:OFFS?"));
            Assert.Equal(-3015.5, offset.Value, 6);
            Assert.Equal(-30, offset.Minute);
        }

        [Fact]
        public void AnInvalidTimeFallsBackToThePreviousOne()
        {
            var time = new TimeOfDayParameter();
            time.Value = 101010;
            // A minute field of 60 makes the value invalid, so the setter keeps the earlier one.
            time.Value = 106010;
            Assert.Equal(101010, time.Value);
            Assert.Equal("10:10:10.000000", time.FormattedString);
        }
    }
}
