using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class CharUtilTests
    {
        [Fact]
        public void Placeholder() { }
    }
}
