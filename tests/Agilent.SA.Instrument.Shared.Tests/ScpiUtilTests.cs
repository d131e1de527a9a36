/*
 * Checks the SCPI tree helpers: registering an extender through the utility wrapper, what happens
 * when two extenders claim one node, and finding, creating and replacing nodes by path. The first
 * two tests attach parameters to command paths. They then run command strings through the
 * factory's tree to see which parameter received each value.
 */
using System;
using Agilent.SA.Utils;
using Agilent.Scpi.DynamicCommunication;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so no other test of the collection
    /// writes log entries while the second test here reads them.
    /// </summary>
    [Collection("Event log")]
    public class ScpiUtilTests
    {
        [Fact]
        public void AnExtenderAddsItsParametersAndTheTreeRunsTheirCommands()
        {
            var factory = new SAScpiFactory();
            var extender = new ScpiExtender();
            var span = new DoubleParameter();
            var center = new DoubleParameter();
            extender.SetScpiCommand(span, "[:SENSe]:FREQuency:SPAN");
            extender.SetScpiQuery(span, "[:SENSe]:FREQuency:SPAN");
            extender.SetScpiCommand(center, "[:SENSe]:FREQuency:CENTer|CENTre");
            extender.SetScpiQuery(center, "[:SENSe]:FREQuency:CENTer|CENTre");
            ScpiUtil.AddScpiExtender(factory, extender, "Test", "Frequency");

            // After a ';', a command without a leading ':' stays under the last branch, so SPAN?
            // resolves to FREQ:SPAN?. The ':' before FREQ:CENTRE goes back to the root, and CENTRE
            // is the spelling after '|'. The optional SENSe level is left out throughout, and only
            // the two queries answer, with 1 MHz read back as 1000000.
            Assert.Equal(new[] { "1000000", "2000000" }, factory.ScpiTree.Execute("FREQ:SPAN 1 MHz;SPAN?;:FREQ:CENTRE 2e6;CENT?"));
            Assert.Equal("[:SENSe]:FREQuency:SPAN", extender.GetScpiCommand(span));
            Assert.Equal(new[] { ":[SENSe]", ":[SENSe]:FREQuency", ":[SENSe]:FREQuency:SPAN", ":[SENSe]:FREQuency:CENTer|CENTre" },
                ScpiUtil.ScpiTreeToList(factory.ScpiTree, "[:SENSe]", 0, 2).ToArray());
        }

        [Fact]
        public void ASecondCommandOnANodeIsRefusedAndTheFirstKeepsIt()
        {
            var factory = new SAScpiFactory();
            var first = new ScpiExtender();
            var level = new DoubleParameter();
            first.SetScpiCommand(level, ":DISPlay:WINDow:TRACe:Y:RLEVel");
            factory.AddScpiExtender(first);
            var second = new ScpiExtender();
            var other = new DoubleParameter();
            second.SetScpiCommand(other, ":DISPlay:WINDow:TRACe:Y:RLEVel");

            using (var log = new LocalEventLog())
            {
                ScpiUtil.AddScpiExtender(factory, second, "Test", "Display");
                // The duplicate's ArgumentException does not escape the helper; the test expects a
                // logged message naming the caller and what it was adding.
                Assert.Contains(log.Entries, e => e.Message.Contains("ArgumentException in AddScpiExtender() while Test adds Display"));
            }

            factory.ScpiTree.Execute(":DISP:WIND:TRAC:Y:RLEV 5");
            Assert.Equal(5, level.Value);
            Assert.Equal(0, other.Value);
        }

        [Fact]
        public void NodesAreCreatedFoundAndReplacedKeepingTheirChildren()
        {
            var tree = new ScpiTree();
            ScpiNode marker = ScpiUtil.FindOrCreateChildNode(tree, ":CALCulate:MARKer[:SET]:CENTer");
            // This spelling drops the leading colon and puts the colon outside the brackets, yet
            // it still finds the node created above.
            Assert.Same(marker, ScpiUtil.FindChildNoCreate(tree, "CALCulate:MARKer:[SET]:CENTer"));
            Assert.Same(marker, ScpiUtil.FindOrCreateChildNode(tree, ":CALCulate:MARKer[:SET]:CENTer"));
            Assert.Null(ScpiUtil.FindChildNoCreate(tree, ":CALCulate:MARKer:MODE"));

            ScpiNode set = ScpiUtil.FindChildNoCreate(tree, ":CALCulate:MARKer[:SET]");
            // Adding a '|' spelling replaces the SET node with a new object, yet the CENTer node
            // created earlier carries over as its child.
            ScpiNode replaced = ScpiUtil.CreateOrUpdateNode(tree, ":CALCulate:MARKer[:SET]|STATe", null, null);
            Assert.NotSame(set, replaced);
            Assert.Same(marker, replaced.FindChild("CENTer"));
            Assert.Equal("[SET|STATe]", replaced.ToString());
            // After the Replace, the expected text is :CALCulate:MODE // NOT FOUND!, which is what
            // the printout gives for a path absent from the tree.
            Assert.Equal(":CALCulate:MARKer // NOT FOUND!".Replace(":MARKer", ":MODE"),
                ScpiUtil.ScpiTreeToString(tree, ":CALCulate:MODE", 0, 1).Trim());
        }
    }
}
