/*
 * Checks that running Connection Expert where it is not installed returns without throwing and
 * writes an entry starting with the external source control message to a LocalEventLog scoped to
 * the test.
 */
using System.Linq;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Event log")]
    public class ConnectionExpertUtilTests
    {
        [Fact]
        public void ConnectionExpertThatIsNotInstalledIsAsserted()
        {
            using (var log = new LocalEventLog())
            {
                // no IO Libraries Suite under the program-files folder here
                ConnectionExpertUtil.RunConnectionExpert();

                Assert.Contains(log.Entries, e => e.Message.StartsWith("External source control: Can not start Connection Expert"));
            }
        }
    }
}
