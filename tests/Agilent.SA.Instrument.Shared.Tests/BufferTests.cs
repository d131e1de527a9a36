/*
 * Tests buffer types: range copies out of native double traces, adapters that index arrays and
 * segments as doubles, and a fixed-capacity ring where index 1 is the newest entry. It also covers
 * a ring storage of traces with a start time per trace, and a scan history that stores scans as
 * floats with times and ids. Each test builds its own instances, so no state is shared between
 * tests. The ring, storage and history tests trace how writes wrap once capacity is reached, and
 * how counts and indices follow.
 */
using System;
using Agilent.Common.MemoryManager;
using Agilent.SA.Utils;
using Keysight.NativeMemory.Arrays;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class DoubleArrayExtensionsTests
    {
        /// <summary>
        /// Builds a native trace holding the given values; callers own and dispose it.
        /// </summary>
        private static DoubleArray Trace(params double[] values)
        {
            var trace = new DoubleArray(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                trace[i] = values[i];
            }
            return trace;
        }

        [Fact]
        public void CopiesARangeOfANativeTraceIntoFloatsAndDoubles()
        {
            using (DoubleArray trace = Trace(-10.25, -20.5, -30.75, -40.125))
            {
                var floats = new float[4];
                // Arguments are source start, destination start and count: source elements 1 and 2
                // go to floats[2] and floats[3].
                trace.CopyTo(floats, 1, 2, 2);
                Assert.Equal(new float[] { 0, 0, -20.5f, -30.75f }, floats);

                var spannedFloats = new SpannedArray<float>(3);
                // Copies the first three values; element 2 is the source's -30.75.
                trace.CopyTo(spannedFloats, 0, 0, 3);
                Assert.Equal(-30.75f, spannedFloats[2]);

                var spannedDoubles = new SpannedArray<double>(4);
                // Copies only the last source value to the first destination slot.
                trace.CopyTo(spannedDoubles, 3, 0, 1);
                Assert.Equal(-40.125, spannedDoubles[0]);
            }
        }

        [Fact]
        public void RangesOutsideEitherArrayAreRefused()
        {
            using (DoubleArray trace = Trace(1, 2, 3))
            {
                // Source start 1 plus count 3 runs past the 3-element trace.
                Assert.Throws<ArgumentOutOfRangeException>(() => trace.CopyTo(new float[5], 1, 0, 3));
                // A 2-element destination can't take 3 values.
                Assert.Throws<ArgumentOutOfRangeException>(() => trace.CopyTo(new float[2], 0, 0, 3));
                // A negative source start.
                Assert.Throws<ArgumentOutOfRangeException>(() => trace.CopyTo(new float[3], -1, 0, 1));
                // resize is not honoured: the destination must already hold the range
                Assert.Throws<ArgumentOutOfRangeException>(() => trace.CopyTo(new SpannedArray<double>(1), 0, 0, 3, true));
            }
        }
    }

    public class BwArrayTests
    {
        [Fact]
        public void AdaptersIndexArraysAndSegmentsAsDoubles()
        {
            var values = new double[] { 1.5, 2.5 };
            // Writes through the adapter land in the wrapped array.
            IArrayAdapter plain = new DoubleArrayAdapter(values);
            plain[1] = 7;
            Assert.Equal(7.0, values[1]);
            Assert.Equal(2, plain.Length);

            var floats = new float[] { 0f, 1f, 2f, 3f, 4f };
            // Offset 2, count 3: adapter index 0 is floats[2], index 2 is floats[4], and index 3
            // lies past the segment and throws.
            IArrayAdapter floatSegment = new ArraySegmentFloatAdapter(new ArraySegmentEx<float>(floats, 2, 3));
            Assert.Equal(3, floatSegment.Length);
            Assert.Equal(2.0, floatSegment[0]);
            // The double is narrowed to float when written.
            floatSegment[2] = 9.75;
            Assert.Equal(9.75f, floats[4]);
            Assert.Throws<IndexOutOfRangeException>(() => floatSegment[3]);

            var doubles = new double[] { 0, 1, 2 };
            IArrayAdapter doubleSegment = new ArraySegmentDoubleAdapter(new ArraySegmentEx<double>(doubles, 1, 2));
            doubleSegment[0] = -3;
            Assert.Equal(new double[] { 0, -3, 2 }, doubles);
        }
    }

    public class RingArrayTests
    {
        [Fact]
        public void ZeroIsTheNextSlotAndOneTheNewest()
        {
            var ring = new RingArray<string>(3);
            ring.insert("a");
            ring.insert("b");
            // After two inserts, index 1 is the newest ("b") and 2 the one before; ReferenceIndex
            // 2 is the actual slot the next insert goes to, and logical index 0 maps to it.
            Assert.Equal("b", ring[1]);
            Assert.Equal("a", ring[2]);
            Assert.Equal(2, ring.ReferenceIndex);
            Assert.Equal(2, ring.actualIndex(0));

            ring.insert("c");
            ring.insert("d");
            // "a" was overwritten: the ring holds the last three, newest first from 1
            Assert.Equal(new[] { "d", "c", "b" }, new[] { ring[1], ring[2], ring[3] });
            // Four inserts into three slots wrapped the fourth into actual slot 0.
            Assert.Equal("d", ring.getValueAtActualIndex(0));
            Assert.Equal(3, ring.NumOfItemsStored);
        }

        [Fact]
        public void RingSizeIsCappedByTheBackingStore()
        {
            var ring = new RingArray<int>(4);
            // A size above the backing capacity of 4 is capped at 4; a smaller size limits the
            // ring to 2 entries.
            ring.RingSize = 10;
            Assert.Equal(4, ring.RingSize);
            ring.RingSize = 2;
            ring.insert(1);
            ring.insert(2);
            // The third insert overwrites the oldest of the two entries.
            ring.insert(3);
            Assert.Equal(2, ring.NumOfItemsStored);
            Assert.Equal(3, ring[1]);
            Assert.Equal(2, ring[2]);
            // an index past the ring and the reference clamps to the first actual slot
            Assert.Equal(0, ring.actualIndex(7));

            // Clear resets both the count and the reference index to 0.
            ring.Clear();
            Assert.Equal(0, ring.NumOfItemsStored);
            Assert.Equal(0, ring.ReferenceIndex);
        }
    }

    public class RingArrayStorageTests
    {
        /// <summary>
        /// Builds level, level + 1, and so on; for example, Sweep(-97, 4) gives -97 to -94.
        /// </summary>
        private static double[] Sweep(double level, int points)
        {
            var sweep = new double[points];
            for (int i = 0; i < points; i++)
            {
                sweep[i] = level + i;
            }
            return sweep;
        }

        [Fact]
        public void KeepsTheLastTracesWithTheirStartTimes()
        {
            var storage = new RingArrayStorage(new object());
            // Three slots of four points each.
            storage.InitializeStorage(3, 4);
            Assert.True(storage.StorageInitialized);
            Assert.Equal(3, storage.RingSize);
            Assert.Equal(0, storage.NumOfItemsStored);

            for (int sweep = 0; sweep < 4; sweep++)
            {
                // Four sweeps into three slots, with start times 0, 0.5, 1 and 1.5, so the first
                // sweep is overwritten.
                storage.StoreNextArray(0, Sweep(-100 + sweep, 4), 4, 0.5 * sweep, 0, true, false, false);
            }

            DoubleArray newest;
            storage.GetArrayFromIndex(1, out newest);
            Assert.Equal(-97.0, newest[0]);
            Assert.Equal(-94.0, newest[3]);
            // Index 1 is the newest sweep (start 1.5), index 2 the one before (start 1.0).
            Assert.Equal(1.5, storage.GetStartArrayValueAtIndex(1));
            Assert.Equal(1.0, storage.GetStartArrayValueAtIndex(2));
            // All three kept start times are present, and the first sweep's 0 is no longer stored.
            Assert.Equal(new[] { 0.5, 1.5, 1.0 }, storage.GetStartArray());
            Assert.Equal(3, storage.NumOfItemsStored);
            Assert.Equal(4, storage.DataToRead);
            // An index past the stored count gives NaN instead of throwing.
            Assert.True(double.IsNaN(storage.GetStartArrayValueAtIndex(3)));
        }

        [Fact]
        public void StoringInPlaceOrOverwritingDoesNotAdvanceTheRing()
        {
            var storage = new RingArrayStorage(new object());
            storage.InitializeStorage(2, 2);
            storage.StoreNextArray(0, new double[] { 1, 2 }, 2, 10, 0, false, false, false);
            // This store replaces the previous trace instead of advancing: index 1 then holds 3, 4
            // with start 20 in place of 10.
            storage.StoreNextArray(0, new double[] { 3, 4 }, 2, 20, 1, false, true, false);
            // This store writes into the slot at index 0, and the leading argument 1 skips the
            // source's leading 0, so the slot holds 5, 6.
            storage.StoreNextArray(1, new double[] { 0, 5, 6 }, 2, 30, 0, false, false, true);

            DoubleArray slot;
            storage.GetArrayFromIndex(1, out slot);
            Assert.Equal(new[] { 3.0, 4.0 }, new[] { slot[0], slot[1] });
            Assert.Equal(20.0, storage.GetStartArrayValueAtIndex(1));
            storage.GetArrayFromIndex(0, out slot);
            Assert.Equal(new[] { 5.0, 6.0 }, new[] { slot[0], slot[1] });
            Assert.Equal(0, storage.DataToRead);
        }

        [Fact]
        public void ClearAndDefaultFillsTheSlotsAndRaisesCleared()
        {
            var storage = new RingArrayStorage(new object());
            storage.InitializeStorage(3, 5);
            storage.StoreNextArray(0, Sweep(1, 5), 5, 2.0, 0, true, false, false);
            int cleared = 0;
            storage.ClearedTraceHistory += (s, e) => cleared++;

            // Afterwards the first three points of slot 0 are -200, points 3 and 4 keep the
            // sweep's 4 and 5, every start time is -1, the counts drop to 0 and the event fires
            // once.
            storage.ClearAndDefault(2, 3, -200.0, -1.0);

            Assert.Equal(1, cleared);
            Assert.Equal(0, storage.NumOfItemsStored);
            Assert.Equal(0, storage.DataToRead);
            DoubleArray slot;
            storage.GetArrayFromIndex(0, out slot);
            Assert.Equal(new[] { -200.0, -200.0, -200.0, 4.0, 5.0 }, new[] { slot[0], slot[1], slot[2], slot[3], slot[4] });
            Assert.Equal(new[] { -1.0, -1.0, -1.0 }, storage.GetStartArray());
        }

        [Fact]
        public void StorageCanBeFreedAndAllocatedAgain()
        {
            var storage = new RingArrayStorage(new object());
            storage.InitializeStorage(4, 8);
            DoubleArray first;
            storage.GetArrayFromIndex(0, out first);

            storage.InitializeStorage(2, 4);   // fewer and narrower: the slots are kept
            DoubleArray kept;
            storage.GetArrayFromIndex(0, out kept);
            Assert.Same(first, kept);
            Assert.Equal(2, storage.RingSize);

            storage.InitializeStorage(2, 16);  // wider: new slots
            storage.GetArrayFromIndex(0, out kept);
            Assert.Equal(16, kept.Length);
            // Replacing the slots disposes the old arrays.
            Assert.True(first.IsDisposed);

            storage.InitializeStorage(0, 16);  // let the memory go
            storage.GetArrayFromIndex(0, out kept);
            // With zero slots there is no array to return.
            Assert.Null(kept);

            // Storage freed this way can be initialised again; one store makes index 1 the sweep 0
            // to 3.
            storage.InitializeStorage(3, 4);
            storage.StoreNextArray(0, Sweep(0, 4), 4, 1.0, 0, false, false, false);
            storage.GetArrayFromIndex(1, out kept);
            Assert.Equal(3.0, kept[3]);
        }
    }

    public class DataVectorTests
    {
        /// <summary>
        /// Each scan is recorded in this order: PushScan, then AddScan at the current Scan, then
        /// the time stamp.
        /// </summary>
        private static void Record(DataVector history, double time, params double[] points)
        {
            history.PushScan();
            using (var scan = new DoubleArray(points.Length))
            {
                for (int i = 0; i < points.Length; i++)
                {
                    scan[i] = points[i];
                }
                history.AddScan(scan, history.Scan);
            }
            history.SetTimeAtScan(time);
        }

        [Fact]
        public void KeepsTheLastScansOldestFirst()
        {
            // Room for 3 scans of 2 points each.
            var history = new DataVector(3, 2);
            Record(history, 1.0, -50, -51);
            Record(history, 2.0, -60, -61);
            Record(history, 3.0, -70, -71);
            Record(history, 4.5, -80, -81);

            // Scans stops at the capacity of 3, while TotalScans counts all 4 recorded.
            Assert.Equal(3, history.Scans);
            Assert.Equal(4, history.TotalScans);
            // Position 0 is the oldest kept scan, the second one recorded; points come back as
            // float[].
            Assert.Equal(new float[] { -60, -61 }, (float[])history.DataAtScan(0));
            Assert.Equal(new float[] { -80, -81 }, (float[])history.DataAtScan(2));
            // A position past the end returns the newest scan.
            Assert.Equal(new float[] { -80, -81 }, (float[])history.DataAtScan(9));
            // raw slots: the fourth scan took the first slot
            Assert.Equal(new float[] { -80, -81 }, (float[])history.DataAtScan2(0));
            // Gives 2.0 - 4.5 = -2.5, the second recorded scan's time less the newest scan's time;
            // 4 is out of range and gives NaN.
            Assert.Equal(2.0 - 4.5, history.MarkerTimeQuery(3));
            Assert.True(double.IsNaN(history.MarkerTimeQuery(4)));
        }

        [Fact]
        public void ScanIdsCountFromTheFirstScanKept()
        {
            // Two one-point scans, filled by five records.
            var history = new DataVector(2, 1);
            for (int i = 0; i < 5; i++)
            {
                Record(history, i, i);
            }
            // Ids count records from 0, so the fifth record has id 4. Ids 3 and 4 are still kept
            // at positions 0 and 1, and id 2 was dropped, so it maps to -1.
            Assert.Equal(4, history.ScanId);
            Assert.Equal(1, history.ScanAtId(4));
            Assert.Equal(0, history.ScanAtId(3));
            Assert.Equal(-1, history.ScanAtId(2));

            // A position past the end is clamped to 1, the last kept position.
            history.Scan = 7;
            Assert.Equal(1, history.Scan);
            history.ClearScans();
            Assert.Equal(0, history.Scans);
            Assert.Equal(0, history.TotalScans);
        }

        [Fact]
        public void AddsAScanFromManagedDoubles()
        {
            var history = new DataVector(3, 4);
            history.PushScan();
            // Five values into a four-point allocation: the stored scan keeps the first four, as
            // floats.
            history.AddScan(new double[] { 1.5, 2.5, 3.5, 4.5, 5.5 }, 0, 5);
            Assert.Equal(new float[] { 1.5f, 2.5f, 3.5f, 4.5f }, (float[])history.DataAtScan(0));
        }

        [Fact]
        public void ANativeScanShorterThanTheAllocationIsRefused()
        {
            var history = new DataVector(2, 4);
            history.PushScan();
            // A 3-point native scan can't fill the 4-point allocation and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => history.AddScan(new DoubleArray(3), 0));
        }
    }
}
