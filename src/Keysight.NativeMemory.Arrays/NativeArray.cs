using System;
using System.Runtime.CompilerServices;

namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// Copies, element access and searches over NativeArray&lt;T&gt;. A copy makes the destination the copy:
    /// it is resized to hold what was copied (allocating native memory), with the element type converted.
    /// </summary>
    public static class NativeArray
    {
        public static T At<T>(NativeArray<T> array, int index)
        {
            return array[index];
        }

        public static unsafe double* AsPointer(NativeArray<double> array)
        {
            return (double*)array.Handle;
        }

        public static unsafe float* AsPointer(NativeArray<float> array)
        {
            return (float*)array.Handle;
        }

        public static void CopyFrom<TDst, TSrc>(NativeArray<TDst> dst, TSrc[] src)
        {
            CopyFrom(dst, src, 0, 0, src.Length, true);
        }

        /// <summary>
        /// Copies the rows of a jagged array one after the other.
        /// </summary>
        public static void CopyFrom<TDst, TSrc>(NativeArray<TDst> dst, TSrc[][] src)
        {
            int totalLength = 0;
            for (int i = 0; i < src.Length; i++)
            {
                totalLength += src[i].Length;
            }
            dst.Resize(totalLength);

            int index = 0;
            for (int i = 0; i < src.Length; i++)
            {
                TSrc[] row = src[i];
                for (int j = 0; j < row.Length; j++)
                {
                    dst[index++] = ConvertElement<TSrc, TDst>(row[j]);
                }
            }
        }

        /// <returns>false when the destination could not be allocated and throwOnAllocFailure is false.</returns>
        public static bool CopyFrom<TDst, TSrc>(NativeArray<TDst> dst, TSrc[] src, int srcIndex, int dstIndex, int length, bool throwOnAllocFailure = false)
        {
            if (!Allocate(dst, dstIndex + length, throwOnAllocFailure))
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                dst[dstIndex + i] = ConvertElement<TSrc, TDst>(src[srcIndex + i]);
            }
            return true;
        }

        /// <returns>false when the destination could not be allocated and throwOnAllocFailure is false.</returns>
        public static bool CopyTo<TSrc, TDst>(NativeArray<TSrc> src, NativeArray<TDst> dst, int srcIndex, int dstIndex, int length, bool throwOnAllocFailure = false)
        {
            if (!Allocate(dst, dstIndex + length, throwOnAllocFailure))
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                dst[dstIndex + i] = ConvertElement<TSrc, TDst>(src[srcIndex + i]);
            }
            return true;
        }

        /// <summary>
        /// Whether every sampleN-th element, from the first, holds the value.
        /// </summary>
        public static bool AlreadyFilled(NativeArray<double> array, double value, int sampleN)
        {
            if (array == null)
            {
                return false;
            }
            for (int i = 0; i < array.Length; i += sampleN)
            {
                if (array[i] != value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether every sampleN-th element, from the first, holds the value.
        /// </summary>
        public static bool AlreadyFilled(NativeArray<float> array, float value, int sampleN)
        {
            if (array == null)
            {
                return false;
            }
            for (int i = 0; i < array.Length; i += sampleN)
            {
                if (array[i] != value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The largest absolute value of the elements (NaN elements are passed over); 0 for an empty array.
        /// </summary>
        public static double AbsMax<T>(NativeArray<T> array)
        {
            double max = 0.0;
            for (int i = 0; i < array.Length; i++)
            {
                double abs = Math.Abs(Convert.ToDouble(array[i]));
                if (abs > max)
                {
                    max = abs;
                }
            }
            return max;
        }

        private static bool Allocate<T>(NativeArray<T> array, int length, bool throwOnAllocFailure)
        {
            try
            {
                array.Resize(length);
            }
            catch (OutOfMemoryException)
            {
                if (throwOnAllocFailure)
                {
                    throw;
                }
                return false;
            }
            return true;
        }

        internal static TDst ConvertElement<TSrc, TDst>(TSrc value)
        {
            if (typeof(TSrc) == typeof(TDst))
            {
                return Unsafe.As<TSrc, TDst>(ref value);
            }
            return (TDst)Convert.ChangeType(value, typeof(TDst));
        }
    }
}
