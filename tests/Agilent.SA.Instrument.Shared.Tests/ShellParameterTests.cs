/*
 * Checks that ShellParameter objects answer SCPI queries whose query objects are built by
 * delegates. One delegate takes only the parameter; the other also receives the argument array
 * given at construction.
 */
using System;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class ShellParameterTests
    {
        [Fact]
        public void AShellParameterAnswersTheQueriesItsDelegatesBuild()
        {
            int runs = 0;
            IntDataElement count = new IntDataElement(0);
            StringDataElement name = new StringDataElement("");
            ShellParameter counter = new ShellParameter(
                p => new ScpiQuery(null, new QueryUIAction(new Action(() => count.Value = ++runs), null), new ScpiNumericParameter<int>(count)));
            ShellParameter general = new ShellParameter(
                (p, args) => new ScpiQuery(null, new QueryUIAction(new Action(() => name.Value = string.Join("/", args)), null), new Keysight.Ccl.Api.UI.Scpi.StringParameter(name)),
                new object[] { "RF", "IQ" }, null);

            ScpiExtender extender = new ScpiExtender();
            extender.SetScpiQuery(counter, ":SYSTem:COUNt");
            extender.SetScpiQuery(general, ":SYSTem:INPuts");
            SAScpiFactory factory = new SAScpiFactory();
            factory.AddScpiExtender(extender);

            // Each query runs its action before reading the element: COUN? answers 1, then 2.
            // INPuts? answers the two arguments joined with '/' and quoted as a string.
            Assert.Equal(new[] { "1", "2", "\"RF/IQ\"" }, factory.ScpiTree.Execute(":SYST:COUN?;COUN?;:SYSTem:INPuts?").ToArray());
            Assert.StartsWith("ShellParamNoDataElement", counter.Key);
        }
    }
}
