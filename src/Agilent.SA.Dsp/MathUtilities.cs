using System;
using System.Collections.Generic;

namespace Agilent.SA.Dsp
{
    public static class MathUtilities
    {
        /// <summary>
        /// The largest absolute value of list[startIndex] .. list[endIndex] (both included; NaN elements are
        /// passed over); 0 when the range is empty.
        /// </summary>
        public static double AbsMax<T>(IList<T> list, int startIndex, int endIndex)
        {
            double max = 0.0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                double abs = Math.Abs(Convert.ToDouble(list[i]));
                if (abs > max)
                {
                    max = abs;
                }
            }
            return max;
        }
    }
}
