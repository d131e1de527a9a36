using System;
using System.Collections.Generic;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class EventUtilTests
    {
        private class Source
        {
            public event EventHandler Changed;
            public event EventHandler Closed;

            public int Raise()
            {
                int raised = 0;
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

            EventUtil.VerifyEventSourceHasNoListners(source, false);
            Assert.Equal(2, source.Raise());

            EventUtil.VerifyEventSourceHasNoListners(source, true);
            calls = 0;
            Assert.Equal(0, source.Raise());
            Assert.Equal(0, calls);
        }
    }

    public class DebugWarningUtilTests
    {
        private class CollectingWarnings : DebugWarningUtil
        {
            public readonly List<string> Posted = new List<string>();

            public static void Install(CollectingWarnings instance) { Instance = instance; }

            public override void Post(string key, string message) { Posted.Add(key + ": " + message); }

            public override void Post(string key, Exception ex) { Posted.Add(key + ": " + ex.Message); }
        }

        [Fact]
        public void ApplicationCanReplaceTheWarningPoster()
        {
            IDebugPostWarning core = DebugWarningUtil.Instance;
            core.Post("Trace", "ignored by the core poster");
            Assert.Same(core, DebugWarningUtil.Instance);

            var collecting = new CollectingWarnings();
            CollectingWarnings.Install(collecting);
            try
            {
                DebugWarningUtil.Instance.Post("Trace", "no data");
                DebugWarningUtil.Instance.Post("Sweep", new TimeoutException("late"));
                Assert.Equal(new[] { "Trace: no data", "Sweep: late" }, collecting.Posted);
            }
            finally
            {
                CollectingWarnings.Install(null);
            }
            Assert.NotSame(collecting, DebugWarningUtil.Instance);
        }
    }
}
