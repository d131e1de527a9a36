/*
 * Checks EventUtil.VerifyEventSourceHasNoListners on an object with two events. Called with false,
 * it only reports the attached handlers to an event log scoped to that call, and both events still
 * fire afterwards. Called with true, it detaches every handler of both events.
 */
using System;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // an event source left with listeners is reported through the event log
    [Collection("Event log")]
    public class EventUtilTests
    {
        private class Source
        {
            public event EventHandler Changed;
            public event EventHandler Closed;

            public int Raise()
            {
                int raised = 0;
                // Counts only the events that still have a handler, so 2 means both kept theirs
                // and 0 means both were cleared.
                if (Changed != null) { Changed(this, EventArgs.Empty); raised++; }
                if (Closed != null) { Closed(this, EventArgs.Empty); raised++; }
                return raised;
            }
        }

        [Fact]
        public void ForcedVerificationDisconnectsEveryListener()
        {
            var source = new Source();
            int calls = 0;
            source.Changed += (s, e) => calls++;
            source.Changed += (s, e) => calls++;
            source.Closed += (s, e) => calls++;

            using (new LocalEventLog())
            {
                EventUtil.VerifyEventSourceHasNoListners(source, false);
            }
            Assert.Equal(2, source.Raise());

            EventUtil.VerifyEventSourceHasNoListners(source, true);
            calls = 0;
            Assert.Equal(0, source.Raise());
            Assert.Equal(0, calls);
        }
    }
}
