using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using System.Runtime.Versioning;

namespace Keysight.SA.Data
{
    public abstract class BBIQGainRangeStepProvider : INumericStepProvider, INumericStepProvider<double>
    {
        protected IEnumParameter<BbiqGainRange> m_IQRange;

        public BBIQGainRangeStepProvider(IEnumParameter<BbiqGainRange> iqRange)
        {
            m_IQRange = iqRange;
        }

        /// <summary>
        /// currentValue is not used, and only the sign of stepCount matters: -3 steps exactly one
        /// range down, and 0 counts as a step up.
        /// </summary>
        public double GetNextValue(double currentValue, int stepCount)
        {
            // to figure out what to do, we have to take current value we are displaying and convert it to the next enum in the sequence

            BbiqGainRange originalValue = m_IQRange.Value;
            BbiqGainRange returnValue = originalValue;

            if (stepCount < 0)
            {
                switch (originalValue)
                {
                    case (BbiqGainRange.G1_0):
                        returnValue = BbiqGainRange.G0_5;
                        break;
                    case (BbiqGainRange.G0_5):
                        returnValue = BbiqGainRange.G0_25;
                        break;
                    case (BbiqGainRange.G0_25):
                    // The lowest range cannot go lower, so it stays at G0_125.
                    case (BbiqGainRange.G0_125):
                        returnValue = BbiqGainRange.G0_125;
                        break;
                }
            }
            else
            {
                switch (originalValue)
                {
                    case (BbiqGainRange.G1_0):
                    // The highest range clamps at G1_0; enum values not listed in either switch
                    // are returned unchanged.
                    case (BbiqGainRange.G0_5):
                        returnValue = BbiqGainRange.G1_0;
                        break;
                    case (BbiqGainRange.G0_25):
                        returnValue = BbiqGainRange.G0_5;
                        break;
                    case (BbiqGainRange.G0_125):
                        returnValue = BbiqGainRange.G0_25;
                        break;
                }
            }

            return ToDouble(returnValue);
        }

        /// <summary>
        /// Converts the chosen range into the numeric unit the subclass displays.
        /// </summary>
        protected abstract double ToDouble(BbiqGainRange rangeValue);
    }
}
