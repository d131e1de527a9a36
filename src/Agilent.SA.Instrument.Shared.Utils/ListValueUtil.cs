/*
 * Moves sample data between list values and list parameters, native, spanned and managed arrays,
 * lists and column data, and fills arrays with one value. The copy-and-get methods copy a source
 * into a destination buffer the caller supplies, then build the returned list value from that
 * destination rather than from the source. Copies that read an SAListValue hold its SyncRoot for
 * the whole read. Filling a list parameter first samples its current contents through
 * AlreadyFilled and returns early when they already match, so the backing buffer is only rewritten
 * and reassigned when something changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Agilent.Common.MemoryManager;
using Keysight.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.NativeMemory.Arrays;
using Keysight.Ccl.Api.UI;

namespace Agilent.SA.Instrument.Shared.Utils
{
    /// <summary>
    /// SAListValue helper
    /// </summary>
    public sealed class ListValueUtil
    {
        #region Private Methods

        // private constructor, don't allow to instantiate this class object.
        private ListValueUtil()
        {
        }

        /// <summary>
        /// Only indices 0, sampleN, 2*sampleN and so on are checked: a length of 30 with sampleN 13
        /// checks 0, 13 and 26. A null parameter gives false, so the caller goes on to fill; an
        /// empty list gives true. sampleN must be positive for the loop to advance.
        /// </summary>
        private static bool AlreadyFilled(SAListParameter<int> theArray, int theValue, int sampleN)
        {
            if (theArray == null)
            {
                return false;
            }

            SAListValue<int> theList = theArray.Value;
            for (int i = 0; i < theList.Length; i += sampleN)
            {
                if (theList[i] != theValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same sampling as the int overload. The test is exact equality, so a NaN fill value never
        /// counts as already filled.
        /// </summary>
        private static bool AlreadyFilled(SAListParameter<float> theArray, float theValue, int sampleN)
        {
            if (theArray == null)
            {
                return false;
            }

            SAListValue<float> theList = theArray.Value;
            for (int i = 0; i < theList.Length; i += sampleN)
            {
                if (theList[i] != theValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same sampling and exact-equality rule as the float overload, for doubles.
        /// </summary>
        private static bool AlreadyFilled(SAListParameter<double> theArray, double theValue, int sampleN)
        {
            if (theArray == null)
            {
                return false;
            }

            SAListValue<double> theList = theArray.Value;
            for (int i = 0; i < theList.Length; i += sampleN)
            {
                if (theList[i] != theValue)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Private Methods

        #region Public Methods

        public static SAListValue<T> GetSAListValue<T>(IArraySegmentEx<T> sourceArray)
        {
            // The segment is cast to the concrete ArraySegmentEx before construction, so any other
            // IArraySegmentEx implementation reaches the constructor as null.
            return new SAListValue<T>(sourceArray as ArraySegmentEx<T>);
        }

        public static SAListValue<DEST> CopyAndGetSAListValue<SRC, DEST>(IArraySegmentEx<SRC> sourceArray, IArraySegmentEx<DEST> arrayHoldingSnapshotThatIsReferredBySAListValue)
        {
            // The copy must run before the wrap, because the returned value is built from the
            // destination and not from sourceArray.
            sourceArray.CopyTo<DEST>(arrayHoldingSnapshotThatIsReferredBySAListValue);
            return GetSAListValue<DEST>(arrayHoldingSnapshotThatIsReferredBySAListValue);
        }

        public static NativeSingleListValue CopyAndGetListValue(NativeArray<float> sourceArray, NativeArray<float> arrayHoldingSnapshotThatIsReferredByListValue)
        {
            // Copies sourceArray.Length elements from offset 0 into offset 0, so the destination
            // has to hold at least that many.
            NativeArray.CopyTo(sourceArray, arrayHoldingSnapshotThatIsReferredByListValue, 0, 0, sourceArray.Length, throwOnAllocFailure: true);
            return new NativeSingleListValue(arrayHoldingSnapshotThatIsReferredByListValue);
        }

        public static NativeDoubleListValue CopyAndGetListValue(NativeArray<float> sourceArray, NativeArray<double> arrayHoldingSnapshotThatIsReferredByListValue)
        {
            // Float samples go into a double destination, and the result is wrapped as a double
            // list value.
            NativeArray.CopyTo(sourceArray, arrayHoldingSnapshotThatIsReferredByListValue, 0, 0, sourceArray.Length, throwOnAllocFailure: true);
            return new NativeDoubleListValue(arrayHoldingSnapshotThatIsReferredByListValue);
        }

        public static NativeDoubleListValue CopyAndGetListValue(double[] sourceArray, NativeArray<double> arrayHoldingSnapshotThatIsReferredByListValue)
        {
            // CopyFrom takes the native destination first and the managed source second, the
            // reverse of CopyTo above.
            NativeArray.CopyFrom(arrayHoldingSnapshotThatIsReferredByListValue, sourceArray, 0, 0, sourceArray.Length, throwOnAllocFailure: true);
            return new NativeDoubleListValue(arrayHoldingSnapshotThatIsReferredByListValue);
        }

        public static NativeSingleListValue CopyAndGetListValue(float[] sourceArray, NativeArray<float> arrayHoldingSnapshotThatIsReferredByListValue)
        {
            // Same as the double overload, but keeps float samples in a float destination.
            NativeArray.CopyFrom(arrayHoldingSnapshotThatIsReferredByListValue, sourceArray, 0, 0, sourceArray.Length, throwOnAllocFailure: true);
            return new NativeSingleListValue(arrayHoldingSnapshotThatIsReferredByListValue);
        }

        public static SAListValue<DEST> CopyAndGetSAListValue<SRC, DEST>(SRC[] sourceArray, IArraySegmentEx<DEST> arrayHoldingSnapshotThatIsReferredBySAListValue)
        {
            // The segment copies from the managed array itself, then is wrapped the same way
            // GetSAListValue does.
            arrayHoldingSnapshotThatIsReferredBySAListValue.CopyFrom(sourceArray);
            return GetSAListValue<DEST>(arrayHoldingSnapshotThatIsReferredBySAListValue);
        }

        public static void Copy<SRC, DST>(SAListValue<SRC> src, IArraySegmentEx<DST> dst)
        {
            lock (src.SyncRoot)
            {
                // The source's data lives in a shared reference array starting at
                // RefArrayInnerOffset, so the copy reads src.Length elements from that offset into
                // dst from index 0.
                dst.CopyFrom(src.RefArray as Array, src.RefArrayInnerOffset, 0, src.Length, true);
            }
        }

        public static void Copy<SRC, DST>(SAListValue<SRC> src, ref SpannedArray<DST> dst)
        {
            lock (src.SyncRoot)
            {
                int length = src.Length;
                // Only a null dst is allocated; an existing dst is not resized, so it must already
                // hold at least src.Length elements.
                if (dst == null)
                {
                    dst = new SpannedArray<DST>(length);
                }

                dst.CopyFrom(src.RefArray as Array, src.RefArrayInnerOffset, 0, src.Length, true);
            }
        }

        public static void Copy<T>(SAListValue<T> src, List<T> dst)
        {
            lock (src.SyncRoot)
            {
                // Setting Capacity after Clear sizes the list once, so the Add loop does not
                // regrow it.
                dst.Clear();
                dst.Capacity = src.Length;
                for (int i = 0; i < src.Length; i++)
                {
                    dst.Add(src[i]);
                }
            }
        }

        public static void Copy<DST>(ListValue src, ref SpannedArray<DST> dst)
        {
            int srcN = src.Length;

            // dst is sized to the source before its lock is taken, so the conversion loop below
            // can write indices 0 to srcN-1.
            if (dst == null)
            {
                dst = new SpannedArray<DST>(srcN);
            }
            else
            {
                dst.Resize(srcN);
            }

            lock (dst.SyncRoot)
            {
                // Only float and double destinations are converted. Any other type hits the debug
                // assertion and is left resized but unwritten.
                if (typeof(DST) == typeof(float))
                {
                    SpannedArray<float> theDst = dst as SpannedArray<float>;
                    for (int i = 0; i < srcN; i++)
                    {
                        theDst[i] = Convert.ToSingle(src[i]);
                    }
                }
                else if (typeof(DST) == typeof(double))
                {
                    SpannedArray<double> theDst = dst as SpannedArray<double>;
                    for (int i = 0; i < srcN; i++)
                    {
                        theDst[i] = Convert.ToDouble(src[i]);
                    }
                }
                else
                {
                    AssertUtil.DebugAssert("ListValueUtil.Copy()", false, string.Format("Unsupported type({0})", typeof(DST).ToString()));
                }
            }
        }

        // This must be used carefully. It is assumed that SRC[][] src has the same dimention as dst.

        public static void Copy<SRC, DST>(SRC[][] src, ColumnData<DST> dst)
        {
            // Rows are flattened in order into one run of dst. Rows of lengths 3 and 2 into a dst
            // of length 4 write four values and stop at the fifth.
            int lenDst = dst.Length;
            int ii = 0;

            if (typeof(SRC) == typeof(DST))
            {
                for (int i = 0; i < src.Length; i++)
                {
                    // In the same-type path each row is cast to DST[] and copied directly, with no
                    // conversion.
                    DST[] theSrc = src[i] as DST[];
                    for (int j = 0; j < theSrc.Length; j++)
                    {
                        if (ii >= lenDst)
                        {
                            // should not happend; src array is set based on adc sample length
                            return;
                        }

                        dst[ii] = theSrc[j];
                        ii++;
                    }
                }
            }
            else
            {
                // there is type of conversion
                for (int i = 0; i < src.Length; i++)
                {
                    for (int j = 0; j < src[i].Length; j++)
                    {
                        if (ii >= lenDst)
                        {
                            // should not happend; src array is set based on adc sample length
                            return;
                        }

                        // Each element goes through Convert.ChangeType, which throws for values
                        // that cannot be converted to DST.
                        dst[ii] = (DST)Convert.ChangeType(src[i][j], typeof(DST));
                        ii++;
                    }
                }
            }
        }

        // This must be used carefully. It is assumed that IList<SRC> src has the same dimention as dst.

        public static void Copy<SRC, DST>(IList<SRC> src, ColumnData<DST> dst)
        {
            int lenSrc = src.Count;
            int lenDst = dst.Length;
            // Only the shorter of the two lengths is copied; extra source items are ignored and
            // extra dst slots keep their old values.
            int len = Math.Min(lenSrc, lenDst);

            if (typeof(SRC) == typeof(DST))
            {
                IList<DST> theSrc = src as IList<DST>;
                for (int i = 0; i < len; i++)
                {
                    dst[i] = theSrc[i];
                }
            }
            else
            {
                // there is type of conversion
                for (int i = 0; i < len; i++)
                {
                    dst[i] = (DST)Convert.ChangeType(src[i], typeof(DST));
                }
            }
        }

        public static void Fill<T>(T[] theArray, T theValue)
        {
            // A null array is ignored rather than treated as an error, here and in the two
            // overloads below.
            if (theArray == null)
            {
                return;
            }

            for (int i = 0; i < theArray.Length; i++)
            {
                theArray[i] = theValue;
            }
        }

        public static void Fill<T>(ArraySegmentEx<T> theArray, T theValue)
        {
            if (theArray == null)
            {
                return;
            }

            for (int i = 0; i < theArray.Length; i++)
            {
                theArray[i] = theValue;
            }
        }

        public static void Fill<T>(SpannedArray<T> theArray, T theValue)
        {
            if (theArray == null)
            {
                return;
            }

            for (int i = 0; i < theArray.Length; i++)
            {
                theArray[i] = theValue;
            }
        }

        public static void Fill<T>(SAListParameter<T> theArray, ArraySegmentEx<T> backingArray, T theValue)
        {
            if (theArray == null)
            {
                return;
            }

            // The stride of 13 means only every 13th element is checked. When it matches, neither
            // the buffer nor the parameter's Value is touched.
            if (AlreadyFilled<T>(theArray, theValue, 13))
            {
                return;
            }

            // The supplied backingArray is the buffer that gets filled, not the parameter's
            // current value, and it then becomes the parameter's new value.
            Fill<T>(backingArray, theValue);
            theArray.Value = ListValueUtil.GetSAListValue(backingArray);
        }

        public static bool AlreadyFilled<T>(SAListParameter<T> theArray, T theValue, int sampleN)
        {
            // Dispatches on the runtime element type to the typed overloads, converting theValue
            // to match. Any other element type returns false, so Fill always writes.
            if (theArray is SAListParameter<int>)
            {
                SAListParameter<int> theList = theArray as SAListParameter<int>;
                return ListValueUtil.AlreadyFilled(theList, Convert.ToInt32(theValue), sampleN);
            }
            else if (theArray is SAListParameter<float>)
            {
                SAListParameter<float> theList = theArray as SAListParameter<float>;
                return ListValueUtil.AlreadyFilled(theList, Convert.ToSingle(theValue), sampleN);
            }
            else if (theArray is SAListParameter<double>)
            {
                SAListParameter<double> theList = theArray as SAListParameter<double>;
                return ListValueUtil.AlreadyFilled(theList, Convert.ToDouble(theValue), sampleN);
            }

            return false;
        }

        public static List<string> ListValueDump(Type typeToDump, IDataDictionary dict)
        {
            List<string> keys = new List<string>();

            // Instance fields of the six list types are reported as the type's full name joined
            // directly to the field name, with no separator.
            FieldInfo[] theFields = typeToDump.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo fi in theFields)
            {
                if (fi.FieldType == typeof(SAListParameter<float>) ||
                    fi.FieldType == typeof(SAListParameter<double>) ||
                    fi.FieldType == typeof(SAListValue<float>) ||
                    fi.FieldType == typeof(SAListValue<double>) ||
                    fi.FieldType == typeof(SAListParameterArray<float>) ||
                    fi.FieldType == typeof(SAListParameterArray<double>))
                {
                    keys.Add(typeToDump.ToString() + fi.Name);
                }
            }

            // dict must also implement IDictionary to be enumerated. Entries whose values have a
            // listed type are reported by key, and a key that is not a string is added as null.
            foreach (System.Collections.DictionaryEntry d in dict as System.Collections.IDictionary)
            {
                if (d.Value is SAListParameter<float> ||
                    d.Value is SAListParameter<double> ||
                    d.Value is SAListValue<float> ||
                    d.Value is SAListValue<double> ||
                    d.Value is SAListParameterArray<float> ||
                    d.Value is SAListParameterArray<double>)
                {
                    keys.Add(d.Key as string);
                }
            }

            return keys;
        }

        #endregion Public Methods
    }
}
