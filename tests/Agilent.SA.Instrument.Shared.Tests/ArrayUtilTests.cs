/*
 * Tests the array helpers: total length of jagged arrays, copying between managed, segment,
 * spanned and native arrays with element conversion, absolute maximum over list values, and
 * allocating and releasing native arrays. As the asserts show, a copy target ends up with exactly
 * the source's element count, grown or shrunk as needed. When the native element type isn't
 * handled, Copy leaves the target unchanged instead of throwing.
 */
using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;
using Agilent.SA.Utils;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class ArrayUtilTests
    {
        [Fact]
        public void TotalLengthCountsEveryRowOfAJaggedArray()
        {
            // Rows are summed: 2 + 3 = 5, and an empty row adds nothing, so 4 + 0 = 4.
            Assert.Equal(5, ArrayUtil.GetTotalLength(new[] { new float[2], new float[3] }));
            Assert.Equal(4, ArrayUtil.GetTotalLength(new[] { new double[4], new double[0] }));
            Assert.Equal(1, ArrayUtil.GetTotalLength(new[] { new int[1] }));
            Assert.Equal(6, ArrayUtil.GetTotalLength(new[] { new byte[3], new byte[3] }));
            // A flat array counts its own length.
            Assert.Equal(7, ArrayUtil.GetTotalLength(new double[7]));
            // a jagged array of another element type counts its rows
            Assert.Equal(2, ArrayUtil.GetTotalLength(new[] { new long[3], new long[3] }));
        }

        [Fact]
        public void CopiesJaggedRowsIntoASegmentOneAfterTheOther()
        {
            var block = new double[8];
            // The segment starts at index 2 with room for 6 elements; copying three values leaves
            // its Length at 3 and writes block[2..4], the rest staying 0.
            var segment = new ArraySegmentEx<double>(block, 2, 6);
            // Float rows are converted to double and laid end to end.
            ArrayUtil.Copy(new[] { new float[] { 1.5f, 2.5f }, new float[] { 3.5f } }, segment);

            Assert.Equal(3, segment.Length);
            Assert.Equal(new double[] { 0, 0, 1.5, 2.5, 3.5, 0, 0, 0 }, block);
        }

        [Fact]
        public void CopiesManagedArraysIntoNativeArraysConvertingTheElements()
        {
            // Starts with 1 element but receives three, so the copy grows it to the source's total
            // length.
            using (var native = new NativeArray<float>(1))
            {
                ArrayUtil.Copy(new[] { new double[] { -1.25, 2 }, new double[] { 3 } }, native);
                Assert.Equal(new float[] { -1.25f, 2f, 3f }, new List<float>(native));
            }
            // Starts with 5 elements and ends with 2, so the copy also shrinks.
            using (var native = new NativeArray<double>(5))
            {
                ArrayUtil.Copy(new int[] { 7, -8 }, native);
                Assert.Equal(new double[] { 7, -8 }, new List<double>(native));
            }
            using (var native = new NativeArray<int>(0))
            {
                // Floats convert to ints: 4f and 5f become 4 and 5.
                ArrayUtil.Copy(new float[] { 4f, 5f }, native);
                Assert.Equal(new[] { 4, 5 }, new List<int>(native));
            }
        }

        [Fact]
        public void AnUnsupportedElementTypeLeavesTheNativeArrayAsItWas()
        {
            using (var native = new NativeArray<long>(2))
            {
                // Neither a flat double array nor a jagged byte array goes into long elements;
                // both calls return quietly and the zeros remain.
                ArrayUtil.Copy(new double[] { 1, 2, 3 }, native);
                ArrayUtil.Copy(new[] { new byte[] { 1 } }, native);
                Assert.Equal(new long[] { 0, 0 }, new List<long>(native));
            }
        }

        [Fact]
        public void CopiesListsIntoSpannedAndDoubleArrays()
        {
            // Starts with 1 element and grows to the list's 3.
            var spanned = new SpannedArray<float>(1);
            ArrayUtil.Copy(new List<float> { 1f, 2f, 3f }, spanned);
            Assert.Equal(3, spanned.Length);
            Assert.Equal(3f, spanned[2]);

            var converted = new SpannedArray<double>(4);
            // Ints convert to doubles, and capacity 4 shrinks to the list's count of 2.
            ArrayUtil.Copy(new List<int> { 9, 8 }, converted);
            Assert.Equal(2, converted.Length);
            Assert.Equal(8.0, converted[1]);

            // A zero-length native trace grows to hold both list values.
            using (var trace = new DoubleArray(0))
            {
                ArrayUtil.Copy(new List<float> { 0.5f, -0.25f }, trace);
                Assert.Equal(new[] { 0.5, -0.25 }, new List<double>(trace));
            }
        }

        [Fact]
        public void AbsMaxLooksOnlyAtTheListsOwnElements()
        {
            // Offset 1, count 3 covers 3, -4.5 and 2, so the ±100 at both ends lie outside the
            // list and the result is 4.5.
            var block = new double[] { -100, 3, -4.5, 2, 100 };
            Assert.Equal(4.5, ArrayUtil.AbsMax(new SAListValue<double>(new ArraySegmentEx<double>(block, 1, 3))));
            Assert.Equal(100.0, ArrayUtil.AbsMax(new SAListValue<double>(block)));

            using (var native = new NativeArray<float>(3))
            {
                native[0] = 1f;
                native[1] = -7f;
                // NaN is skipped: the result is 7 from -7, not NaN.
                native[2] = float.NaN;
                Assert.Equal(7.0, ArrayUtil.AbsMax(new NativeSingleListValue(native)));
            }
            Assert.True(float.IsNaN(ArrayUtil.SingleNaN()[0]));
        }

        [Fact]
        public void AllocateCreatesOrResizesAndReleaseFrees()
        {
            // A null argument allocates a new array of the requested length.
            DoubleArray trace = ArrayUtil.Allocate((DoubleArray)null, 4);
            trace[3] = 2.0;
            // A non-null array is resized in place and returned as the same object, keeping its
            // values (trace[3] is still 2).
            Assert.Same(trace, ArrayUtil.Allocate(trace, 6));
            Assert.Equal(6, trace.Length);
            Assert.Equal(2.0, trace[3]);
            DoubleArray released = trace;
            // Release disposes the array and sets the caller's reference to null.
            ArrayUtil.Release(ref trace);
            Assert.Null(trace);
            Assert.True(released.IsDisposed);

            SingleArray single = ArrayUtil.Allocate((SingleArray)null, 2);
            NativeArray<float> floats = ArrayUtil.Allocate((NativeArray<float>)null, 3);
            // The inner call allocates length 1, and the outer call grows that array to 5.
            NativeArray<double> doubles = ArrayUtil.Allocate(ArrayUtil.Allocate((NativeArray<double>)null, 1), 5);
            Assert.Equal(new[] { 2, 3, 5 }, new[] { single.Length, floats.Length, doubles.Length });
            ArrayUtil.Release(ref single);
            ArrayUtil.Release(ref floats);
            ArrayUtil.Release(ref doubles);
            Assert.True(single == null && floats == null && doubles == null);
            // Releasing a reference that is already null is allowed.
            ArrayUtil.Release(ref doubles);
        }
    }
}
