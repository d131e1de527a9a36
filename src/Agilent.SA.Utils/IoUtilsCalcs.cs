using Agilent.SA.Types;


namespace Agilent.SA.Utils
{
    /// <summary>
    /// This class is a temporary catch-all place for small helper functions. Once a scheme to share code between
    /// the 1740 and 9000A is formed, this functionality should live elsewhere.
    /// </summary>
    public static class IoUtilsCalcs
    {
        //This method can't be hoisted to the shared space past this class because
        //it depends on PowerCalcUtil, which depends on an instrument service.
        /// <summary>
        /// Returns the volts to dBm offset for the given input and port on the Xsa via packaging
        /// </summary>
        /// <param name="input">input</param>
        /// <param name="port">port</param>
        /// <param name="bbiqInput">baseband IQ input</param>
        /// <param name="bbiqRefImpedance">baseband IQ reference impedance</param>
        /// <returns>offset value</returns>
        public static double GetVoltsSqToDbmForInput(SignalInput input, RfInputPort port, BbiqSignalInput bbiqInput, double bbiqRefImpedance)
        {
            // Digitizer offsets follow the caller's baseband reference impedance. The listed
            // inputs and any other input use the 50 ohm constant, except Port2 on hardware without
            // the RF preselector.
            switch (input)
            {
                case SignalInput.Digitizer:
                    double extraOffset = 0;

                    // Every baseband selection other than IQ counts as real-only and gets the
                    // adjustment. The adjustment is added to the offset, not multiplied.
                    if (bbiqInput != BbiqSignalInput.IQ)
                    {
                        // Apply the adjustment for real-only baseband inputs.
                        extraOffset =  IoUtils.IQRealOnlyAdjustment;;
                    }

                    return (PowerCalcUtil.MagSqTodBmOffset(bbiqRefImpedance) + extraOffset);
                case SignalInput.Port1:
                case SignalInput.PreselectorBypass:
                case SignalInput.Ext1:
                case SignalInput.Ext2:
                case SignalInput.Rf2:
                    // The port argument only matters for these inputs, and only when no
                    // preselector hardware is present. With the preselector, Port2 also gets the
                    // 50 ohm value.
                    if ((port == RfInputPort.Port2) && !IoUtils.RFPreselectorHwAvailable)
                    {
                        // CR 1B50: Use 75 ohm reference values when using Port 2
                        return PowerCalcUtil.MagSqTodBmOffset(IoUtils.RF2_Impedance);
                    }
                    else
                        return PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM;
                // Unlisted inputs fall back to the 50 ohm offset rather than throwing.
                default:
                    return PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM;
            }


        }
        /// <summary>
        /// This version returns the offset in 'float' format. This is an opimization to
        /// prevent creating lots of 'double' formatted offsets.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="port"></param>
        /// <param name="bbiqInput"></param>
        /// <param name="bbiqRefImpedance"></param>
        /// <returns></returns>
        public static float GetVoltsSqToDbmForInputAsFloat(SignalInput input, RfInputPort port, BbiqSignalInput bbiqInput, double bbiqRefImpedance)
        {
            // Keep these branches in step with GetVoltsSqToDbmForInput. Both must choose the same
            // offset for the same arguments.
            switch (input)
            {
                case SignalInput.Digitizer:
                    float extraOffset = 0;

                    if (bbiqInput != BbiqSignalInput.IQ)
                    {
                        // Apply the adjustment for real-only baseband inputs.
                        extraOffset =  IoUtils.IQRealOnlyAdjustment_F;
                    }

                    // This is an exact comparison, so only a value of exactly 50.0 takes the
                    // precomputed float constant. Any other value, even 50.0000001, is computed in
                    // double and narrowed to float.
                    if (bbiqRefImpedance == 50.0)
                    {
                        return PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM_F + extraOffset;
                    }
                    else
                    {
                        return extraOffset + (float)PowerCalcUtil.MagSqTodBmOffset(bbiqRefImpedance);
                    }
                case SignalInput.Port1:
                case SignalInput.PreselectorBypass:
                case SignalInput.Ext1:
                case SignalInput.Ext2:
                case SignalInput.Rf2:
                    if ((port == RfInputPort.Port2) && !IoUtils.RFPreselectorHwAvailable)
                    {
                        // CR 1B50: Use 75 ohm reference values when using Port 2
                        return (float)PowerCalcUtil.MagSqTodBmOffset(IoUtils.RF2_Impedance);
                    }
                    else
                        return PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM_F;
                default:
                    return PowerCalcUtil.VOLTS_SQ_TO_0DBM_FOR_50OHM_F;
            }
        }
        /// <summary>
        /// Determines if the Impedance Correction Factor routines of the data path should be
        /// called for a given Signal Input on Xsa via packaging.
        /// </summary>
        /// <param name="inputPort"></param>
        /// <returns>
        /// Returns true if the Impedance Correction Factor routine should be called.
        /// </returns>
        public static bool GetInputRequiresImpedanceCorrection(SignalInput inputPort)
        {
            // The result depends on the input only; unlike the offset methods, the port and
            // preselector availability play no part. Port1, PreselectorBypass and any unlisted
            // input get the correction.
            switch (inputPort)
            {
                case SignalInput.Digitizer:
                case SignalInput.Ext1:
                case SignalInput.Ext2:
                case SignalInput.Rf2:
                    return false;
                case SignalInput.Port1:
                case SignalInput.PreselectorBypass:
                    return true;
                default:
                    return true;
            }
        }

    }
}
