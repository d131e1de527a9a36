/*
 * Tests doubles for near equality within a tolerance, 1e-9 by default.
 */
using System;

namespace Agilent.SA.Utils
{
    public static class CompareUtil
    {
        private static double EPS = 1e-09;
        public static bool CompareEqualsEps(double val1, double val2)
        {
            return CompareEqualsEps(val1, val2, EPS);
        }
        public static bool CompareEqualsEps(double val1, double val2, double eps)
        {
            bool retVal = false;
            // Strictly less-than, so with eps 0.5 the values 1.0 and 1.5 differ. Any NaN input
            // gives false.
            if (Math.Abs(val1 - val2) < eps)
            {
                retVal = true;
            }
            return retVal;
        }
    }
}
