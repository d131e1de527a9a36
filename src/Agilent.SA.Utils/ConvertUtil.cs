/*
 * Converts a double to an int without throwing: out-of-range values clamp to the int limits and
 * NaN becomes zero.
 */
using System;

namespace Agilent.SA.Utils
{
    public static class ConvertUtil
    {
        public static int SafeConvertToInt32(double inputD)
        {
            int retVal = 0;

            if (inputD > int.MaxValue)
            {
                retVal = int.MaxValue;
            }
            else if (inputD < int.MinValue)
            {
                retVal = int.MinValue;
            }
            else if (double.IsNaN(inputD))
            {
                retVal = 0;
            }
            else
            {
                // Rounds to nearest, ties to even: 2.5 gives 2 and 3.5 gives 4.
                retVal = Convert.ToInt32(inputD);
            }

            return retVal;
        }
    }
}
