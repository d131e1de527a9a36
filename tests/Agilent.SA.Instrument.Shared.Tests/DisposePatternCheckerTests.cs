/*
 * Checks DisposePatternChecker through a small disposable class that creates a checker in its
 * constructor and runs its dispose checks from Dispose. One test reads the recorded allocation
 * stack trace. The other follows the checker's state text from active, through disposed, to
 * finalized.
 */
using System;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class DisposePatternCheckerTests
    {
        private class WatchedResource : IDisposable
        {
            public DisposePatternChecker Checker;

            public WatchedResource()
            {
                // The checker is created inside the constructor. The recorded trace still starts
                // at the caller, CreateResource, because constructor frames are left out.
                Checker = new DisposePatternChecker(typeof(WatchedResource));
            }

            public void Dispose()
            {
                // The dispose check runs before the virtual check with true, which produces
                // "Disposing=Y, VirtualDisposeWasCalled=Y" in the state text.
                Checker.DisposeFinalizeCheck();
                Checker.VirtualDisposeCheck(true);
            }
        }

        private WatchedResource CreateResource()
        {
            return new WatchedResource();
        }

        [Fact]
        public void AllocationStackTraceStartsAtTheCodeThatCreatedTheObject()
        {
            var resource = CreateResource();
            string trace = resource.Checker.AllocationStackTrace;

            Assert.StartsWith("   at " + typeof(DisposePatternCheckerTests).FullName + ".CreateResource", trace);
            Assert.Contains(nameof(AllocationStackTraceStartsAtTheCodeThatCreatedTheObject), trace);
            Assert.DoesNotContain(".ctor", trace);
        }

        [Fact]
        public void DisposeEndsTheActiveStateAndFinalizeIsRecorded()
        {
            var resource = CreateResource();
            Assert.True(resource.Checker.IsActive);
            Assert.Equal("Active", resource.Checker.ToString());

            resource.Dispose();
            Assert.False(resource.Checker.IsActive);
            Assert.Equal("Disposing=Y, VirtualDisposeWasCalled=Y, FinalizeWasCalled=N", resource.Checker.ToString());

            // Running the finalize check after Dispose turns Disposing back to N and marks
            // FinalizeWasCalled, while VirtualDisposeWasCalled stays Y.
            resource.Checker.FinalizeDisposeCheck();
            Assert.True(resource.Checker.FinalizeWasCalled);
            Assert.Equal("Disposing=N, VirtualDisposeWasCalled=Y, FinalizeWasCalled=Y", resource.Checker.ToString());
        }
    }
}
