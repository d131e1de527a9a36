/*
 * Checks that DataCollector.Collect adds every parameter field of a plain object to a
 * DataDictionary. With the static BuildApi switch on, Collect also builds a PropertyApi table,
 * keyed by SCPI command or by attribute name, plus a pending set. BuildApi is shared static state,
 * so the test turns it off again in finally.
 */
using System.Collections;
using System.Collections.Generic;
using Agilent.SA.Instrument;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // DataCollector gathers a measurement's parameters into its data dictionary with their API metadata (DataObjectUtil)
    public class DataCollectorTests
    {
        /// <summary>
        /// Each field is one case: an attributed enum, a customer-visible double with a SCPI
        /// command, a hidden double, a customer-visible int with no command, and a customer-visible
        /// shell parameter.
        /// </summary>
        private class Measurement
        {
            [PropertyApi("TriggerSource", GroupName = "Trigger")]
            public EnumParameter<TriggerSource> Trigger = new EnumParameter<TriggerSource>(true) { Key = "TrigSrc" };
            public DoubleParameter Span = new DoubleParameter { Key = "Span", CustomerVisible = true };
            public DoubleParameter Hidden = new DoubleParameter { Key = "Hidden" };
            public IntParameter Pending = new IntParameter { Key = "Points", CustomerVisible = true };
            public ShellParameter Shell = new ShellParameter { Key = "Shell", CustomerVisible = true };
        }

        [Fact]
        public void CollectAddsEveryParameterAndPublishesTheApiOfTheMarkedOrCustomerVisibleOnes()
        {
            Measurement measurement = new Measurement();
            ScpiExtender extender = new ScpiExtender();
            extender.SetScpiCommand(measurement.Span, "[:SENSe]:FREQuency:SPAN");
            extender.SetScpiCommand(measurement.Trigger, ":TRIGger[:SEQuence]:SOURce");
            DataDictionary data = new DataDictionary("Measurement");
            DataCollector.BuildApi = true;
            try
            {
                DataCollector.Collect(measurement, data, false, extender);
            }
            finally
            {
                DataCollector.BuildApi = false;
            }

            foreach (string key in new[] { "TrigSrc", "Span", "Hidden", "Points", "Shell" })
                Assert.True(data.Contains(key), key);
            Hashtable api = data.SafeGet<Hashtable>("PropertyApi");
            // Span is keyed by its command with the optional bracketed part dropped, so
            // "[:SENSe]:FREQuency:SPAN" becomes ":SENSe:FREQuency:SPAN", and Trigger is keyed by
            // its attribute name. Hidden, Points and Shell get no entry.
            Assert.Equal(new[] { ":SENSe:FREQuency:SPAN", "TriggerSource" }, Sorted(api.Keys));
            Hashtable span = (Hashtable)api[":SENSe:FREQuency:SPAN"];
            Assert.Equal("Span", span["DicKey"]);
            Assert.Equal(new[] { typeof(double) }, ((List<System.Type>)span["UnderlyingTypes"]).ToArray());
            Hashtable trigger = (Hashtable)api["TriggerSource"];
            Assert.Equal("Trigger", trigger["GroupName"]);
            // The choices come from TriggerSource's members, given as names such as RFBurst and
            // IMMediate.
            Assert.Contains("RFBurst", (List<string>)trigger["PossibleChoices"]);
            Assert.Contains("IMMediate", (List<string>)trigger["PossibleChoices"]);
            // Points is customer visible but has no SCPI command set, and it goes into the pending
            // set instead.
            Assert.Equal(new[] { "Points" }, data.SafeGet<SortedSet<string>>("PropertyApiPending"));
        }

        /// <summary>
        /// Sorts the Hashtable keys ordinally, so the comparison does not depend on hash order.
        /// </summary>
        private static string[] Sorted(ICollection keys)
        {
            List<string> list = new List<string>();
            foreach (object key in keys)
                list.Add((string)key);
            list.Sort(System.StringComparer.Ordinal);
            return list.ToArray();
        }
    }
}
