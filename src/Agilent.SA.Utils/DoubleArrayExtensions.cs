/*
 * Copies a range of a DoubleArray into a float or double destination, either a managed array or a
 * SpannedArray. Each CopyTo overload first validates both ranges through the two SanityCheck
 * helpers, which throw before anything is written, then copies element by element from the given
 * offsets. The float overloads narrow each value, so precision is lost and values beyond float
 * range become infinity.
 */
using Agilent.Common.MemoryManager;
using Keysight.NativeMemory.Arrays;
using System;

namespace Agilent.SA.Utils
{
    public static class DoubleArrayExtensions
    {
        public static void CopyTo(this DoubleArray da, SpannedArray<float> yArray, int srcArrayOffset, int yArrayOffset, int length, bool resize = false)
        {
            // Example: a 10-element source with srcArrayOffset 8 and length 3 fails here, since 8
            // + 3 > 10.
            DoubleArrayExtensions.SanityCheckSourceArray(da, da.Length, srcArrayOffset, length);
            DoubleArrayExtensions.SanityCheckDestinationArray(yArray, yArray.Length, yArrayOffset, length);

            int srcArrayIndexIterator = srcArrayOffset;
            int destArrayIndexIterator = yArrayOffset;
            // Copies exactly length elements; the loop would also stop early if either index
            // reached its array's end.
            for (; srcArrayIndexIterator < srcArrayOffset + length; srcArrayIndexIterator++)
            {
                if (srcArrayIndexIterator == da.Length || destArrayIndexIterator == yArray.Length)
                {
                    break;
                }
                else
                {
                    yArray[destArrayIndexIterator] = (float)da[srcArrayIndexIterator];
                    destArrayIndexIterator++;
                }
            }//end of for loop
        }

        /// <summary>
        /// Managed float[] variant; it follows the same path as the SpannedArray&lt;float&gt;
        /// overload.
        /// </summary>
        public static void CopyTo(this DoubleArray da, float[] yArray, int srcArrayOffset, int yArrayOffset, int length, bool resize = false)
        {
            DoubleArrayExtensions.SanityCheckSourceArray(da, da.Length, srcArrayOffset, length);
            // E.g. a 5-element destination with yArrayOffset 3 and length 3 throws, since 3 + 3 >
            // 5.
            DoubleArrayExtensions.SanityCheckDestinationArray(yArray, yArray.Length, yArrayOffset, length);

            int srcArrayIndexIterator = srcArrayOffset;
            int destArrayIndexIterator = yArrayOffset;
            for (; srcArrayIndexIterator < srcArrayOffset + length; srcArrayIndexIterator++)
            {
                if (srcArrayIndexIterator == da.Length || destArrayIndexIterator == yArray.Length)
                {
                    break;
                }
                else
                {
                    yArray[destArrayIndexIterator] = (float)da[srcArrayIndexIterator];
                    destArrayIndexIterator++;
                }
            }//end of for loop
        }

        /// <summary>
        /// Double destination variant, so values are copied unchanged with no narrowing.
        /// </summary>
        public static void CopyTo(this DoubleArray da, SpannedArray<double> yArray, int srcArrayOffset, int yArrayOffset, int length, bool resize = false)
        {
            DoubleArrayExtensions.SanityCheckSourceArray(da, da.Length, srcArrayOffset, length);
            DoubleArrayExtensions.SanityCheckDestinationArray(yArray, yArray.Length, yArrayOffset, length);

            int srcArrayIndexIterator = srcArrayOffset;
            int destArrayIndexIterator = yArrayOffset;
            for (; srcArrayIndexIterator < srcArrayOffset + length; srcArrayIndexIterator++)
            {
                if (srcArrayIndexIterator == da.Length || destArrayIndexIterator == yArray.Length)
                {
                    break;
                }
                else
                {
                    yArray[destArrayIndexIterator] = da[srcArrayIndexIterator];
                    destArrayIndexIterator++;
                }
            }//end of for loop
        }

        /// <summary>
        /// Throws ArgumentNullException for a null array, and ArgumentOutOfRangeException for a
        /// negative index or length or a range ending past sourceArrayLength; a zero length at an
        /// offset equal to the length passes and copies nothing.
        /// </summary>
        private static void SanityCheckSourceArray(object sourceArray, int sourceArrayLength, int sourceIndex, int copyLength)
        {
            if (sourceArray == null)
                throw new ArgumentNullException("sourceArray is null.");

            if ((sourceIndex < 0) || (copyLength < 0))
                throw new ArgumentOutOfRangeException("sourceIndex(" + sourceIndex +
                                                      ") < 0 or or copyLength(" + copyLength +
                                                      ") < 0");

            // copy within bounds of source array
            if ((sourceIndex + copyLength) > sourceArrayLength)
                throw new ArgumentOutOfRangeException("sourceIndex(" + sourceIndex +
                                                      ") + copyLength(" + copyLength +
                                                      ") > source array's length(" + sourceArrayLength + ")");
        }
        /// <summary>
        /// Mirrors the source check against the destination's length, so a copy that would overrun
        /// the destination is refused up front rather than cut short.
        /// </summary>
        private static void SanityCheckDestinationArray(object destinationArray, int destinationArrayMaxLength, int destinationIndex, int copyLength)
        {
            if (destinationArray == null)
                throw new ArgumentNullException("destinationArray is null.");

            if ((destinationIndex < 0) || (copyLength < 0))
                throw new ArgumentOutOfRangeException("destinationIndex(" + destinationIndex +
                                                      ") < 0 or copyLength(" + copyLength +
                                                      ") < 0");

            // copy within bounds of destination array
            if ((destinationIndex + copyLength) > destinationArrayMaxLength)
                throw new ArgumentOutOfRangeException("destinationIndex(" + destinationIndex +
                                                      ") + copyLength(" + copyLength +
                                                      ") > destination array's max length(" + destinationArrayMaxLength + ")");
        }
    }
}
