/*
 * Static helpers that move numeric data between managed arrays, lists and native-memory array
 * types, and that allocate, resize and release those buffers. The Copy overloads test the generic
 * source and destination types at run time and cast to concrete double, float or int types before
 * calling the matching NativeArray.CopyFrom; unsupported pairs are logged through
 * AssertUtil.DebugAssert, which does not throw, and nothing is copied. Allocate and Release form a
 * pair: Allocate resizes a passed-in buffer or creates one when it is null, and Release disposes
 * it and nulls the caller's reference so the next Allocate creates a fresh buffer.
 */
using Agilent.Common.MemoryManager;
using Keysight.SA.Data;
using Keysight.NativeMemory.Arrays;
using Agilent.SA.Dsp;
using Agilent.SA.SystemInternal;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace Agilent.SA.Utils
{
    public class ArrayUtil
    {
        /// <summary>
        /// Copies elements into a new array of the same length; for reference types the element
        /// objects are shared, and null input gives null.
        /// </summary>
        private static T[] Clone<T>(T[] sourceArray)
        {
            if (sourceArray == null) return null;
            // (define copyArray as the same size as sourceArray)
            T[] copyArray = new T[sourceArray.Length];
            // (use the native method .Copy from the Array class)
            Array.Copy(sourceArray, copyArray, sourceArray.Length);
            return copyArray;
        }

        public static SAListValue<float> SingleNaN()
        {
            return new SAListValue<float>(new float[] { float.NaN });
        }

        /// <summary>
        /// Only the four exact jagged types float, double, int and byte have their inner lengths
        /// summed; a jagged array of any other element type returns its outer count, and a
        /// rectangular array returns its element count. A float[2][] with inner lengths 3 and 5
        /// gives 8.
        /// </summary>
        public static int GetTotalLength(Array arr)
        {
            if(arr.GetType() == typeof(float[][]))
            {
                return GetTotalLength((float[][])arr);
            }
            else if(arr.GetType() == typeof(double[][]))
            {
                return GetTotalLength((double[][])arr);
            }
            else if (arr.GetType() == typeof(int[][]))
            {
                return GetTotalLength((int[][])arr);
            }
            else if (arr.GetType() == typeof(byte[][]))
            {
                return GetTotalLength((byte[][])arr);
            }
            else 
            {
                return arr.Length;
            } 
        }
        /// <summary>
        /// A null inner array makes this loop throw.
        /// </summary>
        private static int GetTotalLength<T>(T[][] jaggedArray)
        {
            int totalLength = 0;
            for (int i = 0; i < jaggedArray.Length; i++)
            {
                totalLength += jaggedArray[i].Length;
            }
            return totalLength;
        }
        
        public static void Copy<SRC, DST>(SRC[][] src, ArraySegmentEx<DST> dst)
        {
            // The destination is sized to the total first so each segment lands at the running
            // offset; inner lengths 3 and 5 are written at offsets 0 and 3.
            int totalLength = GetTotalLength(src);
            dst.Resize(totalLength);
            int index = 0;
            for (int i = 0; i < src.Length; i++)
            {
                // Each inner array is passed as a plain Array with source offset 0 and destination
                // offset index.
                var segment = src[i] as Array;
                dst.CopyFrom(segment, 0, index, segment.Length);
                index += segment.Length;
            }
        }

        public static void Copy<SRC, DST>(SRC[][] src, NativeArray<DST> dst)
        {
            // The typeof tests are on the generic arguments, so the as casts below cannot yield
            // null for a matching branch; three source types times three destination types are
            // handled, and every other pair only logs an error.
            if(typeof(SRC) == typeof(double))
            {
                var tmp = src as double[][];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else if(typeof(SRC) == typeof(float))
            {
                var tmp = src as float[][];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else if(typeof(SRC) == typeof(int))
            {
                var tmp = src as int[][];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else
            {
                AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
            }

        }

        public static void Copy<SRC, DST>(SRC[] src, NativeArray<DST> dst)
        {

            // Same dispatch as the jagged overload, for a one-dimensional source.
            if(typeof(SRC) == typeof(double))
            {
                var tmp = src as double[];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else if(typeof(SRC) == typeof(float))
            {
                var tmp = src as float[];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else if(typeof(SRC) == typeof(int))
            {
                var tmp = src as int[];
                if(typeof(DST) == typeof(double))
                {
                    NativeArray.CopyFrom(dst as NativeArray<double>, tmp);
                }
                else if(typeof(DST) == typeof(float))
                {
                    NativeArray.CopyFrom(dst as NativeArray<float>, tmp);
                }
                else if(typeof(DST) == typeof(int))
                {
                    NativeArray.CopyFrom(dst as NativeArray<int>, tmp);
                }
                else
                {
                    AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
                }
            }
            else
            {
                AssertUtil.DebugAssert("", false, typeof(SRC) + " to "+ typeof(DST)+ "is not supported.");
            }

        }

        public static void Copy<SRC, DST>(IList<SRC> src, SpannedArray<DST> dst)
        {
            // The destination is resized to src.Count first. Float to float and double to double
            // copy directly; every other pair converts each element with Convert.ChangeType, which
            // throws for values that cannot be converted and rounds when narrowing, so double 2.6
            // becomes int 3.
            int length = src.Count;
            dst.Resize(length);
            if (typeof(SRC) == typeof(float) && typeof(DST) == typeof(float))
            {
                var srcArray = src as IList<float>;
                var dstArray = dst as SpannedArray<float>;
                for (int i = 0; i < length; i++)
                {
                    dstArray[i] = srcArray[i];
                }
            }
            else if (typeof(SRC) == typeof(double) && typeof(DST) == typeof(double))
            {
                var srcArray = src as IList<double>;
                var dstArray = dst as SpannedArray<double>;
                for (int i = 0; i < length; i++)
                {
                    dstArray[i] = srcArray[i];
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    dst[i] = (DST)Convert.ChangeType(src[i], typeof(DST));
                }
            }
        }

        public static void Copy<SRC>(IList<SRC> src, DoubleArray dst)
        {
            int length = src.Count;
            dst.Resize(length);
            // A double source is copied directly; any other type is converted per element, so int
            // 5 becomes 5.0.
            if(typeof(SRC) == typeof(double))
            {
                var srcArray = src as IList<double>;
                for (int i = 0; i < length; i++)
                {
                    dst[i] = srcArray[i];
                }
            }
            else
            {
                for(int i = 0; i < length; i++)
                {
                    dst[i] = (double)Convert.ChangeType(src[i], typeof(double));
                }
            }
        }

        public static double AbsMax<T>(SAListValue<T> src)
        {
            // The value can view a slice of a larger backing array, so the search runs over an
            // inclusive index range; offset 10 and length 4 give indices 10 to 13.
            var array = src.RefArray;
            int startIndex = src.RefArrayInnerOffset;
            int endIndex = startIndex + src.Length - 1;
            return MathUtilities.AbsMax(array, startIndex, endIndex);
        }

        public static double AbsMax(NativeSingleListValue src)
        {
            var array = src.RefArray;
            // Here the whole native array is scanned, with no offset.
            return NativeArray.AbsMax<float>(array);
        }

        /// <summary>
        /// A non-null buffer is resized and returned as the same object; null gives a new buffer,
        /// so callers must keep the return value.
        /// </summary>
        public static NativeArray<float> Allocate(NativeArray<float> arr, int size)
        {
            var result = arr;
            if(result == null)
            {
                return result = new NativeArray<float>(size);
            }
            else
            {
                result.Resize(size);
            }
            return result;
        }

        public static SingleArray Allocate(SingleArray arr, int size)
        {
            var result = arr;
            if(result == null)
            {
                return result = new SingleArray(size);
            }
            else
            {
                result.Resize(size);
            }
            return result;
        }

        /// <summary>
        /// Taking the reference lets the caller's variable become null after Dispose, so a later
        /// Allocate creates a new buffer instead of resizing a disposed one.
        /// </summary>
        public static void Release(ref NativeArray<float> arr)
        {
            if(arr != null)
            {
                arr.Dispose();
                arr = null;
            }
        }

        public static void Release(ref SingleArray arr)
        {
            if(arr != null)
            {
                arr.Dispose();
                arr = null;
            }
        }
        
        // Allocate from NativeMemory
        public static NativeArray<double> Allocate(NativeArray<double> arr, int size)
        {
            var result = arr;   
            if(result == null)
            {
                return result = new NativeArray<double>(size);
            }
            else
            {
                result.Resize(size);
            }
            return result;
        }

        public static void Release(ref NativeArray<double> arr)
        {
            if(arr != null)
            {
                arr.Dispose();
                arr = null;
            }
        }

        // Allocations from NativeMemory
        public static DoubleArray Allocate(DoubleArray arr, int size)
        {
            var result = arr;
            if(result == null)
            {
                return result = new DoubleArray(size);
            }
            else
            {
                result.Resize(size);
            }
            return result;
        }

        public static void Release(ref DoubleArray arr)
        {
            if(arr != null)
            {
                arr.Dispose();
                arr = null;
            }
        }
    }
}
