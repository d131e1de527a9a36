/*
 * Registers seven keyed parameter types on one SCPI tree, each at a node named after its key, and
 * drives them with commands whose first argument is the key string. The message service is
 * registered only while keys are added and during each Run, then set back to null, so errors from
 * other tests aren't collected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// Used by KeyedEnumParameter; queries answer the member name in upper case, e.g. "ARMED".
    /// </summary>
    public enum LxiTestMode
    {
        Off,
        Armed,
    }

    // keyed LXI parameters on a SCPI tree, each at a node named after its key, as the application registers them
    [Collection("InstrumentServices")]
    public class KeyedParameterTests
    {
        /// <summary>
        /// Records only plain-text errors as "code,text"; resource and enum overloads and
        /// advisories are dropped.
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

        private readonly SAScpiFactory m_factory = new SAScpiFactory();
        private readonly ErrorQueue m_errors = new ErrorQueue();
        private readonly KeyedBooleanParameter m_bool = new KeyedBooleanParameter();
        private readonly KeyedIntParameter m_int = new KeyedIntParameter();
        private readonly KeyedStringParameter m_string = new KeyedStringParameter();
        private readonly KeyedEnumParameter<LxiTestMode> m_enum = new KeyedEnumParameter<LxiTestMode>();
        private readonly KeyedTimeParameter m_time = new KeyedTimeParameter();
        private readonly KeyedDateParameter m_date = new KeyedDateParameter();
        private readonly KeyedDateTimeParameter m_alarm = new KeyedDateTimeParameter();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own tree, parameters
        /// and keys.
        /// </summary>
        public KeyedParameterTests()
        {
            ScpiExtender extender = new ScpiExtender();
            Register(extender, "LxiBool", m_bool);
            Register(extender, "LxiInt", m_int);
            Register(extender, "LxiString", m_string);
            Register(extender, "LxiEnum", m_enum);
            Register(extender, "LxiTime", m_time);
            Register(extender, "LxiDate", m_date);
            Register(extender, "LxiAlarm", m_alarm);
            m_factory.AddScpiExtender(extender);
        }

        /// <summary>
        /// The same header serves set and query; its upper-case letters form the SCPI short form,
        /// which is why ":LB?" reaches LxiBool.
        /// </summary>
        private static void Register(ScpiExtender extender, string key, object parameter)
        {
            extender.SetScpiCommand(parameter, ":" + key);
            extender.SetScpiQuery(parameter, ":" + key);
        }

        /// <summary>
        /// The error queue is set only for this call; finally clears it even when execution throws.
        /// </summary>
        private List<string> Run(string line)
        {
            InstrumentServiceProvider.AddService<IMessageService>(m_errors);
            try
            {
                return m_factory.ScpiTree.Execute(line);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IMessageService>(null);
            }
        }

        [Fact]
        public void KeyedValuesAreAddedSetAndQueriedByKey()
        {
            InstrumentServiceProvider.AddService<IMessageService>(m_errors);
            m_bool.AddKeyedParameter("LAN0");
            m_int.AddKeyedParameter("LAN0");
            m_string.AddKeyedParameter("LAN0");
            m_enum.AddKeyedParameter("LAN0");
            m_time.AddKeyedParameter("LAN0");
            m_date.AddKeyedParameter("LAN0");
            m_alarm.AddKeyedParameter("ALARM1");
            InstrumentServiceProvider.AddService<IMessageService>(null);
            // Next year keeps the date and alarm in the future, so they are accepted.
            string year = (DateTime.Now.Year + 1).ToString();

            List<string> answers = Run(":LXIBOOL \"LAN0\",ON;:LXIINT \"LAN0\",42;:LXISTRING \"LAN0\",'host';:LxiEnum \"LAN0\",ARMed;:LXITIME \"LAN0\",2.5 ms;" +
                ":LXIDATE \"LAN0\"," + year + "0304;:LXIALARM \"ALARM1\",\"" + year + "/3/4\",\"12:30:15.5\";" +
                ":LB? \"LAN0\";:LXIINT? \"LAN0\";:LXISTRING? \"LAN0\";:LxiEnum? \"LAN0\";:LXITIME? \"LAN0\";:LXIDATE? \"LAN0\";:LXIALARM? \"ALARM1\"");

            Assert.Empty(m_errors.Errors);
            // 2.5 ms answers in seconds as "0.002500"; the date comes back as yyyyMMdd and the
            // alarm as a quoted string with zero-padded month and day and six fractional digits of
            // seconds.
            Assert.Equal(new[] { "1", "42", "\"host\"", "ARMED", "0.002500", year + "0304", "\"" + year + "/03/04 12:30:15.500000\"" }, answers);
        }

        [Fact]
        public void AnUnknownOrTwiceAddedKeyPostsItsErrorAndBadDatesAndTimesAreRefused()
        {
            InstrumentServiceProvider.AddService<IMessageService>(m_errors);
            m_int.AddKeyedParameter("LAN0");
            // Adding the same key twice posts "already exists" and keeps the first.
            m_int.AddKeyedParameter("LAN0");
            m_alarm.AddKeyedParameter("ALARM1");
            InstrumentServiceProvider.AddService<IMessageService>(null);

            // midnight today is past; a past date is refused and the time then falls on the date held, today
            string today = DateTime.Now.ToString("yyyy/M/d", CultureInfo.InvariantCulture);
            // LAN1 was never added, so its set and query each post an error and the query answers
            // -1; LAN0 answers its initial 0. The three alarm commands post three past-time
            // errors, and the bad hour also posts Invalid argument.
            List<string> answers = Run(":LXIINT \"LAN1\",7;:LXIINT? \"LAN1\";:LXIINT? \"LAN0\";:LXIALARM \"ALARM1\",\"" + today + "\",\"00:00:00\";" +
                ":LXIALARM \"ALARM1\",\"2020/1/1\",\"00:00:00\";:LXIALARM \"ALARM1\",\"" + (DateTime.Now.Year + 1) + "/1/1\",\"25:00:00\"");

            Assert.Equal(new[]
            {
                "-224,Key 'LAN0' already exists.",
                "-224,Key 'LAN1' does not exist.",
                "-224,Key 'LAN1' does not exist.",
                "-224,Alarm time occurs in the past.",
                "-224,Alarm time occurs in the past.",
                "-224,Alarm time occurs in the past.",
                "-224,Invalid argument '25:00:00'.",
            }, m_errors.Errors);
            Assert.Equal(new[] { "-1", "0" }, answers);

            // an unknown alarm key answers as such, after its key error
            Assert.Equal(new[] { "\"Invalid Key\"" }, Run(":LXIALARM? \"NOPE\""));
            Assert.Contains("-224,Key 'NOPE' does not exist.", m_errors.Errors);
            // No generic -200 execution error is posted alongside the key errors.
            Assert.DoesNotContain(m_errors.Errors, e => e.StartsWith("-200"));
        }
    }
}
