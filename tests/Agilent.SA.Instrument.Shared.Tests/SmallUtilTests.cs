/*
 * Covers small helpers: dictionary lookups with defaults, epsilon comparison, assembly version and
 * description text, saturating double-to-int conversion, free TCP port search, the
 * magnitude-squared to dBm offset, and two parallel for-loops. Each class checks one helper and
 * uses no shared services, so none joins a collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class DicUtilTests
    {
        [Fact]
        public void LookupsReturnTheValueOrTheDefault()
        {
            var table = new Hashtable { { "Points", 1001 } };
            Assert.Equal(1001, DicUtil.SafeBind(table, "Points", typeof(int)));
            // A missing key gives null from SafeBind, while GetValueWithDefault returns the
            // caller's default.
            Assert.Null(DicUtil.SafeBind(table, "Span", typeof(double)));

            IDictionary<string, int> dict = new Dictionary<string, int> { { "Sample", 7 } };
            Assert.Equal(7, dict.GetValueWithDefault("Sample", -1));
            Assert.Equal(-1, dict.GetValueWithDefault("Missing", -1));
        }
    }

    public class CompareUtilTests
    {
        [Fact]
        public void EqualityHoldsWithinTheEpsilon()
        {
            // The default epsilon lies between 1e-10 and 1e-8. With an explicit 0.5, a difference
            // of 0.4 counts as equal but exactly 0.5 does not, so the bound is exclusive.
            Assert.True(CompareUtil.CompareEqualsEps(1.0, 1.0 + 1e-10));
            Assert.False(CompareUtil.CompareEqualsEps(1.0, 1.0 + 1e-8));
            Assert.True(CompareUtil.CompareEqualsEps(100, 100.4, 0.5));
            Assert.False(CompareUtil.CompareEqualsEps(100, 100.5, 0.5));
        }
    }

    public class AssemblyUtilTests
    {
        [Fact]
        public void DescriptionAndVersionComeFromTheAssembly()
        {
            Assembly lib = typeof(AssemblyUtil).Assembly;
            Assert.Equal(lib.GetName().Version.ToString(), AssemblyUtil.GetVersion(lib));
            Assert.Equal("", AssemblyUtil.GetVersion(null));
            Assert.Equal("", AssemblyUtil.GetDescription(null));
            // Both null and the test framework's assembly give an empty string rather than null.
            Assert.Equal("", AssemblyUtil.GetDescription(typeof(FactAttribute).Assembly));
        }
    }

    public class ConvertUtilTests
    {
        [Fact]
        public void DoublesConvertSaturatingAtTheIntRange()
        {
            // 2.6 rounds to 3 rather than truncating; values beyond the int range clamp to its
            // ends, and NaN becomes 0.
            Assert.Equal(3, ConvertUtil.SafeConvertToInt32(2.6));
            Assert.Equal(int.MaxValue, ConvertUtil.SafeConvertToInt32(1e12));
            Assert.Equal(int.MinValue, ConvertUtil.SafeConvertToInt32(-1e12));
            Assert.Equal(0, ConvertUtil.SafeConvertToInt32(double.NaN));
        }
    }

    public class PortUtilTests
    {
        [Fact]
        public void ListeningPortsAreSkipped()
        {
            // Port 0 lets the OS pick a free port, which stays taken until the finally stops the
            // listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int busy = ((IPEndPoint)listener.LocalEndpoint).Port;
                int port = PortUtil.GetNextAvailablePort(busy);
                Assert.True(port > busy);
                // The no-argument call is expected to return a port above the one found just
                // before.
                Assert.True(PortUtil.GetNextAvailablePort() > port);
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    public class PowerCalcUtilTests
    {
        [Fact]
        public void MagnitudeSquaredOffsetDependsOnImpedance()
        {
            // The expected offset is 10·log10(500/Z): 50 ohms gives exactly 10, 75 ohms about 8.24
            // and 1e6 ohms about -33.01. An impedance of 0 returns 0 instead of the log of an
            // infinite ratio.
            Assert.Equal(10.0, PowerCalcUtil.MagSqTodBmOffset(50.0));
            Assert.Equal(10 * Math.Log10(500.0 / 75.0), PowerCalcUtil.MagSqTodBmOffset(75.0), 12);
            Assert.Equal(0.0, PowerCalcUtil.MagSqTodBmOffset(0.0));
            Assert.Equal(10 * Math.Log10(500.0 / 1e6), PowerCalcUtil.MagSqTodBmOffset(1e6), 12);
        }
    }

    public class ParallelTests
    {
        [Fact]
        public void BatchCoversEveryIndexOnceInChunks()
        {
            int[] hits = new int[1000];
            ParallelBatch.For(0, hits.Length, (begin, end) =>
            {
                for (int i = begin; i < end; i++)
                {
                    // Chunks may run on different threads at once, so the count is raised with
                    // Interlocked.
                    System.Threading.Interlocked.Increment(ref hits[i]);
                }
            });
            Assert.All(hits, h => Assert.Equal(1, h));
        }

        [Fact]
        public void BatchWithLocalStateSumsThePartials()
        {
            long total = 0;
            // Each chunk starts from its own 0L partial, adds its indexes and returns the partial.
            // The last delegate merges the partials into total atomically, giving 10 + 11 + … +
            // 109 = 5950.
            ParallelBatch.For(10, 110, () => 0L,
                (begin, end, sum) => { for (int i = begin; i < end; i++) { sum += i; } return sum; },
                sum => System.Threading.Interlocked.Add(ref total, sum));
            Assert.Equal(Enumerable.Range(10, 100).Sum(), total);
        }

        [Fact]
        public void BatchRangesAreCheckedAndEmptyRangesSkipped()
        {
            bool called = false;
            // An empty range never calls the body; a reversed range throws ArgumentException and a
            // null body throws ArgumentNullException.
            ParallelBatch.For(5, 5, (b, e) => called = true);
            Assert.False(called);
            Assert.Throws<ArgumentException>(() => ParallelBatch.For(5, 4, (b, e) => { }));
            Assert.Throws<ArgumentNullException>(() => ParallelBatch.For(0, 4, null));
        }

        [Fact]
        public void ParallelUtilsRunsEveryIndexOnce()
        {
            int[] hits = new int[37];
            ParallelUtils.For(0, hits.Length, i => System.Threading.Interlocked.Increment(ref hits[i]));
            Assert.All(hits, h => Assert.Equal(1, h));
        }
    }
}
