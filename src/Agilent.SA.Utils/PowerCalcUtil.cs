using System;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Power calculation helpers for converting squared magnitudes to dBm display offsets.
    /// </summary>
    public class PowerCalcUtil
    {
        // These are both dBm values to initialize our offsets:
        // The conversion constants are always the same.
        public static readonly float VOLTS_SQ_TO_0DBM_FOR_50OHM_F = 10.0f;
        /// <summary>
        /// 10.0f is exact in binary, so this double is exactly 10.0.
        /// </summary>
        public static readonly double VOLTS_SQ_TO_0DBM_FOR_50OHM = VOLTS_SQ_TO_0DBM_FOR_50OHM_F;

        /// <summary>
        /// Returns the "volts squared to dBm" offset for the given impedance.
        /// </summary>
        public static double MagSqTodBmOffset(double impedance)
        {

            // If we're looking for 50Ohm, use the 50-ohm constant.
            if (impedance == 50.0)
            {
                // Exact comparison. A value such as 50.0000001 takes the computed path, which
                // yields almost the same offset.
                return VOLTS_SQ_TO_0DBM_FOR_50OHM;
            }

            // If we need to, recalculate the last impedance
            if (m_lastImpedance != impedance)
            {
                m_lastCalculatedOffset = 0;
                // Zero or negative impedance yields an offset of 0 rather than taking the log of
                // infinity or a negative number.
                if (impedance > 0)
                {
                    // 10*log10(500/Z): 50 ohm gives 10, matching the constant, and 75 ohm gives
                    // about 8.24.
                    m_lastCalculatedOffset = 10 * Math.Log10(500.0 / impedance);
                }
            }

            return m_lastCalculatedOffset;
        }

        /// <summary>
        /// Keep track of the last impedance and the value we returned, so we can avoid
        /// needless Log10 calls.
        /// </summary>
        private static double m_lastImpedance = 50.0;
        /// <summary>
        /// The starting cache pair agrees, because 50 ohm maps to the 50-ohm constant.
        /// </summary>
        private static double m_lastCalculatedOffset = VOLTS_SQ_TO_0DBM_FOR_50OHM;
    }
}
