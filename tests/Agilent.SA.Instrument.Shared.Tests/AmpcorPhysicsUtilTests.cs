/*
 * Tests how AmpcorPhysicsUtil sends amplitude correction tables to the physics layer and reads
 * back which corrections are on. Corrections builds a DataDictionary with three ordinary
 * corrections, one MPA adapter correction and a ten-range correction group. Each test opens a
 * PhysicsTestHost and calls CreateAmpcorSetupRequest on its factory before loading; without that
 * call, loading fails. Physics answers with string ids such as "SAAmpcor8", which GetAmpcorIndex
 * and AmpcorAppliedByPhysics map back to correction indexes.
 */
using System.Linq;
using System.Threading.Tasks;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class AmpcorPhysicsUtilTests
    {
        /// <summary>
        /// Makes one array element per table and sets that element's list value to the table.
        /// </summary>
        private static SAListParameterArray<double> Tables(params double[][] tables)
        {
            var array = new SAListParameterArray<double> { Size = tables.Length };
            for (int i = 0; i < tables.Length; i++)
                array[i].Value = new SAListValue<double>(tables[i]);
            return array;
        }

        // Corrections 0..2: 0 and 2 on, 1 off; MPA correction 0 on; the group on, 10 ranges.
        private static DataDictionary Corrections()
        {
            var data = new DataDictionary("Meas");
            // Correction 2 has empty X and Y tables, which a later test uses to show that an empty
            // table is refused.
            data.Add("AmpcorX", Tables(new[] { 1e9, 2e9 }, new[] { 1e9, 3e9, 5e9 }, new double[0]));
            data.Add("AmpcorY", Tables(new[] { 0.5, 1.0 }, new[] { 1.0, 2.0, 3.0 }, new double[0]));
            var descriptions = new SAListParameter<string> { Value = new SAListValue<string>(new[] { "cable", "antenna", "probe" }) };
            data.Add("AmpcorDescription", descriptions);
            var states = new BooleanParameterArray { Size = 3 };
            states[0].Value = true;
            states[2].Value = true;
            data.Add("AmpcorState", states);

            data.Add("MPAdapterAmpcorX", Tables(new[] { 1e9 }));
            data.Add("MPAdapterAmpcorY", Tables(new[] { 2.0 }));
            data.Add("MPAdapterAmpcorDescription", new SAListParameter<string> { Value = new SAListValue<string>(new[] { "adapter" }) });
            var mpaStates = new BooleanParameterArray { Size = 1 };
            mpaStates[0].Value = true;
            data.Add("MPAdapterAmpcorState", mpaStates);

            // Ten single-point tables at 1 to 10 GHz. The Y tables follow the same shape, with 1.5
            // at each point.
            double[][] x = Enumerable.Range(1, 10).Select(i => new[] { i * 1e9 }).ToArray();
            data.Add("AmpcorGroupRangeCompositeX", Tables(x));
            data.Add("AmpcorGroupRangeCompositeY", Tables(x.Select(t => new[] { 1.5 }).ToArray()));
            data.Add("AmpcorGroupDescription", new StringParameter { Value = "range set" });
            data.Add("AmpcorGroupState", new BooleanParameter { Value = true });
            return data;
        }

        [Fact]
        public void CorrectionsAreLoadedUpdatedAndRemovedAndPhysicsReportsWhichAreOn()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Corrections();
                AmpcorPhysicsUtil.CreateAmpcorSetupRequest(host.Factory);

                Assert.True(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 0));
                // Correction 1 is loaded but its state is off, so it is sent yet not reported as
                // on.
                Assert.True(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 1));
                Assert.True(AmpcorPhysicsUtil.LoadNewMPAAmpcorSetup(data, 0));
                string[] on = AmpcorPhysicsUtil.GetONAmpcorFromPhysics();
                // The MPA correction 0 reports as SAAmpcor8. The order of the ids is not fixed, so
                // they are sorted before comparing.
                Assert.Equal(new[] { "SAAmpcor0", "SAAmpcor8" }, on.OrderBy(id => id).ToArray());
                Assert.True(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(on, 0));
                Assert.False(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(on, 1));

                // turning correction 1 on changes only its description ("T" + text)
                ((BooleanParameterArray)data["AmpcorState"])[1].Value = true;
                // The description and the tables are sent by separate calls. After both, physics
                // reports correction 1 as on.
                AmpcorPhysicsUtil.LoadDescOnlyAmpcorSetup(data, 1);
                AmpcorPhysicsUtil.LoadDataOnlyAmpcorSetup(data, 1);
                Assert.True(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(AmpcorPhysicsUtil.GetONAmpcorFromPhysics(), 1));

                // Removing correction 0 leaves correction 1 on.
                AmpcorPhysicsUtil.RemoveAmpcorSetup(0);
                on = AmpcorPhysicsUtil.GetONAmpcorFromPhysics();
                Assert.False(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(on, 0));
                Assert.True(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(on, 1));
            }
        }

        [Fact]
        public void TheCorrectionGroupTakesTheTenIdsAfterTheMpaCorrections()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Corrections();
                AmpcorPhysicsUtil.CreateAmpcorSetupRequest(host.Factory);

                Assert.True(AmpcorPhysicsUtil.LoadNewAmpcorGroupSetup(data));
                string[] on = AmpcorPhysicsUtil.GetONAmpcorFromPhysics();
                // Enumerable.Range(24, 10) gives indexes 24 to 33, one for each of the ten group
                // ranges.
                Assert.Equal(Enumerable.Range(24, 10).ToArray(), on.Select(AmpcorPhysicsUtil.GetAmpcorIndex).OrderBy(i => i).ToArray());

                AmpcorPhysicsUtil.RemoveAmpcorGroupSetup();
                Assert.Empty(AmpcorPhysicsUtil.GetONAmpcorFromPhysics());

                // a range without points stops the load after five ranges; removing takes away those five
                ((SAListParameterArray<double>)data["AmpcorGroupRangeCompositeX"])[5].Value = new SAListValue<double>(new double[0]);
                Assert.False(AmpcorPhysicsUtil.LoadNewAmpcorGroupSetup(data));
                // The five ranges sent before the empty one stay on, so the failed load is not
                // rolled back.
                Assert.Equal(5, AmpcorPhysicsUtil.GetONAmpcorFromPhysics().Length);
                AmpcorPhysicsUtil.RemoveAmpcorGroupSetup();
                Assert.Empty(AmpcorPhysicsUtil.GetONAmpcorFromPhysics());
            }
        }

        [Fact]
        public void ThreadsAskingForTheCorrectionsAtOnceAllGetTheirAnswer()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Corrections();
                AmpcorPhysicsUtil.CreateAmpcorSetupRequest(host.Factory);
                Assert.True(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 0));

                // Four long-running tasks each query 200 times, so 800 queries overlap, and each
                // must see exactly SAAmpcor0. WaitAll throws if a task's assertion failed and
                // returns false if 30 s pass first, so a hang fails the test instead of blocking
                // it.
                Task[] askers = Enumerable.Range(0, 4).Select(t => Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i < 200; i++)
                        Assert.Equal(new[] { "SAAmpcor0" }, AmpcorPhysicsUtil.GetONAmpcorFromPhysics());
                }, TaskCreationOptions.LongRunning)).ToArray();
                Assert.True(Task.WaitAll(askers, 30000));
            }
        }

        [Fact]
        public void TablesThatCannotBeAppliedAreNotSent()
        {
            using (var host = new PhysicsTestHost())
            {
                DataDictionary data = Corrections();
                // Resetting the statics removes any setup request an earlier test made. Without
                // one, the load fails and the query returns null rather than an empty array.
                StaticResetHandler.ResetAll();
                Assert.False(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 0));    // no setup request yet
                Assert.Null(AmpcorPhysicsUtil.GetONAmpcorFromPhysics());

                AmpcorPhysicsUtil.CreateAmpcorSetupRequest(host.Factory);
                Assert.False(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 2));    // an empty table
                ((SAListParameterArray<double>)data["AmpcorY"])[1].Value = new SAListValue<double>(new[] { 1.0 });
                // Correction 1's Y table is cut to one point while X has three, and the table is
                // refused.
                Assert.False(AmpcorPhysicsUtil.LoadNewAmpcorSetup(data, 1));    // X and Y of different lengths
                Assert.Empty(AmpcorPhysicsUtil.GetONAmpcorFromPhysics());
                // A null id list answers false instead of throwing.
                Assert.False(AmpcorPhysicsUtil.AmpcorAppliedByPhysics(null, 0));
                AmpcorPhysicsUtil.RemoveAmpcorSetup(2);                          // never loaded: nothing to remove
                Assert.Empty(AmpcorPhysicsUtil.GetONAmpcorFromPhysics());
            }
        }
    }
}
