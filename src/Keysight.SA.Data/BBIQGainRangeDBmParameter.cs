/*
 * Presents a baseband IQ gain range, held as an enum parameter, as a dBm amplitude and keeps the
 * two in step in both directions. A dBm value written here is mapped to the nearest enum range by
 * voltage thresholds, and the displayed value is then snapped to that range's exact dBm, rounded
 * to 0.1 dB. Changes to the enum, its default, the shared reference impedance or the signal input
 * push a fresh dBm back into the base value. While the mapping is being recomputed, a static
 * counter stops those base-value writes from flowing back into the enum. Stepping is delegated to
 * BBIQGainRangeVoltDbmProvider, which converts enum steps to dBm.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using System;
using System.ComponentModel;
using System.Runtime.Versioning;

namespace Keysight.SA.Data
{
    /// <summary>
    /// This parameter is used by [:SENSe]:POWer:IQ[:I[n]|Q[n]]:RANGe[:UPPer]
    /// </summary>
    
    [DesignerCategory("")]
    public class BBIQGainRangeDBmParameter : AmplitudeParameter
    {
        /// <summary>
        /// Static cache for the reference impedance, shared by all instances; BbiqReferenceZ fills
        /// it lazily and StaticReset clears it.
        /// </summary>
        private static IImpedanceParameter m_IQImpedance = null;
        private IEnumParameter<BbiqGainRange> m_IQRange;
        /// <summary>
        /// Static nesting count of mapping recomputations; while it is above zero,
        /// SetUnderlyingValues ignores incoming dBm values for every instance.
        /// </summary>
        private static int m_EnumToDbmMapChangeInProcessCount = 0;
        private static object m_EnumToDbmMapChangeLock = new object();

        static BBIQGainRangeDBmParameter()
        {
            // Lets the global reset handler clear the impedance cache and the suppression counter.
            StaticResetHandler.Register(typeof(BBIQGainRangeDBmParameter), StaticReset);
            }

        private static void StaticReset()
        {
            m_IQImpedance = null;
            m_EnumToDbmMapChangeInProcessCount = 0;
        }

        public BBIQGainRangeDBmParameter(IEnumParameter<BbiqGainRange> iqRange)
        {
            m_DebugName = ""; // Backward Compatibility
            
            if (iqRange == null)
            {
                throw new InvalidParameterValueException("Required iqRange parameter is null", iqRange);
            }
            m_IQRange = iqRange;

            // Must come before any ToDBm call, because the instance conversion reads Impedance.
            Impedance = BbiqReferenceZ;

            // Sets the limits and base value from the current enum before any value handlers are
            // attached.
            OnEnumToDbmMapChanged(this, EventArgs.Empty);

            // set up delegates

            m_IQRange.ValueChanged += new EventHandler(OnUnderlyingValueChanged);
            m_IQRange.DefaultValueChanged += new EventHandler(OnUnderlyingDefaultValueChanged);

            // A new impedance or signal input changes the enum-to-dBm mapping, so limits and value
            // are recomputed while the enum itself is kept.
            BbiqReferenceZ.ValueChanged += new EventHandler(OnEnumToDbmMapChanged);
            Agilent.SA.Utils.IoUtils.BbiqSignalInput.ValueChanged += new EventHandler(OnEnumToDbmMapChanged);            

            //define how the amplitude will behave, should range be redefined.

            this.InternalUnit = AntennaAmplitudeUnit.dBm;
            // With a 50 ohm impedance, 1 V peak gives 10 dBm (ceiling 10) and 0.125 V gives about
            // -8.06 dBm (floor -9).
            this.MaxValue = Math.Ceiling(ToDBm(BbiqGainRange.G1_0));
            this.MinValue = Math.Floor(ToDBm(BbiqGainRange.G0_125));

            // create a range provider sensitive to the range setting and graduated volts

            this.RpgProvider = new BBIQGainRangeVoltDbmProvider(m_IQRange);
            // Both providers step between enum ranges and report the result in dBm.
            this.StepProvider = new BBIQGainRangeVoltDbmProvider(m_IQRange);

            // hide this parameter

            this.SaveRecallType = SaveRecallTypes.None;

            // wire in our own event handlers AFTER initialization

            ValueChanged += new EventHandler(OnBaseValueChanged);
            // The handlers are attached only now, and the two calls below then align the default
            // and the value with the enum.
            DefaultValueChanged += new EventHandler(OnBaseDefaultValueChanged);
            OnUnderlyingDefaultValueChanged(this, EventArgs.Empty);
            OnUnderlyingValueChanged(this, EventArgs.Empty);
        }

        private string m_DebugName = "";
        public string DebugName { get { return m_DebugName; } set { m_DebugName = value; } }

        /// <summary>
        /// Each read re-derives the value from the enum and writes it into the base if it differs,
        /// so the base never shows a stale dBm; writes go through the enum mapping.
        /// </summary>
        public new double Value
        {
            get
            {
                double originalValue = Math.Round(ToDBm(m_IQRange.Value), 1);
                if (base.Value != originalValue)
                    base.Value = originalValue;

                return base.Value;
            }
            set
            {
                SetUnderlyingValues(value);
            }
        }

        /// <summary>
        /// Read-only: the setter ignores the given value and only resyncs the default from the
        /// enum.
        /// </summary>
        public new double DefaultValue
        {
            get
            {
                CheckDefaultValue();
                return base.DefaultValue;
            }
            set
            {
                // do nothing - read only
                CheckDefaultValue();
            }
        }

        /// <summary>
        /// Returns early during a mapping change so the limit and value adjustments there cannot
        /// alter the enum. Example at 50 ohm: 3 dBm is above the 0.252 V threshold (about -1.97
        /// dBm) and within the 0.502 V threshold (about 4.01 dBm), so it maps to G0_5, and the base
        /// value becomes 4.0.
        /// </summary>
        private void SetUnderlyingValues(double value)
        {
            if (EnumToDbmMapChangeInProcess)
                return;

            BbiqGainRange newValue = DBmToBbiqGainRange(value, Impedance);

            if (m_IQRange.Value != newValue)
            {
                m_IQRange.Value = newValue;
            }

            double originalValue = Math.Round(ToDBm(m_IQRange.Value), 1);
            if (base.Value != originalValue)
                base.Value = originalValue;

            return;
        }

        private void CheckDefaultValue()
        {
            double newDefaultValue = Math.Round(ToDBm(m_IQRange.DefaultValue), 1);
            if (base.DefaultValue != newDefaultValue)
                base.DefaultValue = newDefaultValue;
        }

        /// <summary>
        /// Uses this instance's Impedance, whereas BbiqGainRangeToDBm uses the static reference
        /// impedance; any unlisted enum value is treated as 1 V.
        /// </summary>
        private double ToDBm(BbiqGainRange range)
        {
            switch (range)
            {
                case (BbiqGainRange.G0_125):
                    return VoltPeakToDbm(0.125, Impedance);
                case (BbiqGainRange.G0_25):
                    return VoltPeakToDbm(0.25, Impedance);
                case (BbiqGainRange.G0_5):
                    return VoltPeakToDbm(0.5, Impedance);
                case (BbiqGainRange.G1_0):
                    return VoltPeakToDbm(1, Impedance);
                default:
                    return VoltPeakToDbm(1, Impedance);
            }
        }

        /// <summary>
        /// The dBm written to the base raises OnBaseValueChanged, which maps back to the same
        /// range. The thresholds sit slightly above the nominal voltages, so a rounded nominal dBm
        /// never crosses into the next range, and the loop ends.
        /// </summary>
        new private void OnUnderlyingValueChanged(object sender, EventArgs e)
        {
            double originalValue = Math.Round(ToDBm(m_IQRange.Value), 1);
            if (base.Value != originalValue)
                base.Value = originalValue;
        }

        new private void OnUnderlyingDefaultValueChanged(object sender, EventArgs e)
        {
            CheckDefaultValue();
        }

        new private void OnBaseValueChanged(object sender, EventArgs e)
        {
            SetUnderlyingValues(base.Value);
        }

        new private void OnBaseDefaultValueChanged(object sender, EventArgs e)
        {
            CheckDefaultValue();
        }

        // need to maintain current enum value even when mapping changes

        private void OnEnumToDbmMapChanged(object sender, EventArgs e)
        {
            // Raised first, so the base.Value write below cannot reach SetUnderlyingValues and
            // change the enum.
            EnumToDbmMapChangeInProcess = true;

            BbiqGainRange savedEnumValue = m_IQRange.Value;

            double maxEnumMapValue = Math.Ceiling(ToDBm(BbiqGainRange.G1_0));
            double minEnumMapValue = Math.Floor(ToDBm(BbiqGainRange.G0_125));
            double valueBeingReset = Math.Round(ToDBm(m_IQRange.Value), 1);

            // A limit that tightens past the current value is held back until the value has moved
            // inside it, while widened limits are applied first.
            bool maxLimitChanged = maxEnumMapValue < MaxValue;
            bool minLimitChanged = minEnumMapValue > MinValue;

            if (!maxLimitChanged && MaxValue != maxEnumMapValue)
                MaxValue = maxEnumMapValue;

            if (!minLimitChanged && MinValue != minEnumMapValue)
                MinValue = minEnumMapValue;

            // now set the 'value' so it will stay within limits
            if (base.Value != valueBeingReset)
                base.Value = valueBeingReset;

            // reset the limits if they had to be changed so the change will stick!
            if (maxLimitChanged && MaxValue != maxEnumMapValue)
                MaxValue = maxEnumMapValue;

            if (minLimitChanged && MinValue != minEnumMapValue)
                MinValue = minEnumMapValue;

            // reset the IQrange value
            if (savedEnumValue != m_IQRange.Value)
                m_IQRange.Value = savedEnumValue;

            // Decrements the counter, which is floored at zero, so nested changes keep suppression
            // on until the outermost one finishes.
            EnumToDbmMapChangeInProcess = false;
        }

        /// <summary>
        /// Fetched once from IoUtils and then cached until StaticReset clears it.
        /// </summary>
        public static IImpedanceParameter BbiqReferenceZ
        {
            get
            {
                if (m_IQImpedance == null)
                {
                    IImpedanceParameter temp = Agilent.SA.Utils.IoUtils.BbiqRefImpedance;

                    m_IQImpedance = temp;
                }
                return m_IQImpedance;
            }
        }

        /// <summary>
        /// Acts as a counter rather than a flag: true increments and false decrements. The writes
        /// are taken under a lock, while the getter reads without one. If an exception occurs, the
        /// counter is forced back to zero.
        /// </summary>
        protected static bool EnumToDbmMapChangeInProcess
        {
            get
            {
                return (m_EnumToDbmMapChangeInProcessCount > 0);
            }
            set
            {
                try
                {
                    lock (m_EnumToDbmMapChangeLock)
                    {
                        if (value)
                        {
                            m_EnumToDbmMapChangeInProcessCount++;
                        }
                        else
                        {
                            m_EnumToDbmMapChangeInProcessCount--;
                            if (m_EnumToDbmMapChangeInProcessCount < 0)
                            {
                                m_EnumToDbmMapChangeInProcessCount = 0;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    m_EnumToDbmMapChangeInProcessCount = 0;
                }
            }
        }

        /// <summary>
        /// Maps dBm to a range using the shared reference impedance rather than an instance's
        /// Impedance.
        /// </summary>
        public static BbiqGainRange ToIQGainRange(double dBm)
        {
            double gainRangeTmp = dBm;

            return DBmToBbiqGainRange(gainRangeTmp, BbiqReferenceZ);
        }

        public static double BbiqGainRangeToDBm(BbiqGainRange range)
        {
            switch (range)
            {
                case (BbiqGainRange.G0_125):
                    return VoltPeakToDbm(0.125, BbiqReferenceZ);
                case (BbiqGainRange.G0_25):
                    return VoltPeakToDbm(0.25, BbiqReferenceZ);
                case (BbiqGainRange.G0_5):
                    return VoltPeakToDbm(0.5, BbiqReferenceZ);
                case (BbiqGainRange.G1_0):
                    return VoltPeakToDbm(1, BbiqReferenceZ);
                default:
                    return VoltPeakToDbm(1, BbiqReferenceZ);
            }
        }

        /// <summary>
        /// Thresholds are 0.127, 0.252 and 0.502 V peak, each just above a nominal range voltage;
        /// anything above the last threshold maps to G1_0.
        /// </summary>
        public static BbiqGainRange DBmToBbiqGainRange(double dBm, IImpedanceParameter impedance)
        {
            if (dBm <= VoltPeakToDbm(.127, impedance))
            {
                return BbiqGainRange.G0_125;
            }
            else if (dBm <= VoltPeakToDbm(.252, impedance))
            {
                return BbiqGainRange.G0_25;
            }
            else if (dBm <= VoltPeakToDbm(.502, impedance))
            {
                return BbiqGainRange.G0_5;
            }

            return BbiqGainRange.G1_0;
        }

        private static double VoltPeakToDbm(double peakVoltage, IImpedanceParameter impedance)
        {
            // Peak voltage V into impedance Z gives V²/2Z watts, which the 1000 factor turns into
            // mW. For example, 1 V into 50 ohms is 10 mW, or 10 dBm.
            double dBmValue = Math.Log10((peakVoltage * peakVoltage / 2) * (1000 / impedance.Value)) * 10;
            // It's the caller's responsibility to rounding.
            return dBmValue;
        }

        /// <summary>
        /// Supplies the enum parameter needed to construct an equivalent instance.
        /// </summary>
        public object[] GetConstructorArgs()
        {
            return new object[] { m_IQRange };
        }
    }

    public class BBIQGainRangeVoltDbmProvider : BBIQGainRangeStepProvider
    {

        public BBIQGainRangeVoltDbmProvider(IEnumParameter<BbiqGainRange> iqRange)
            : base(iqRange)
        {
        }


        /// <summary>
        /// Converts using the static reference impedance, not the owning parameter's Impedance.
        /// </summary>
        protected override double ToDouble(BbiqGainRange rangeValue)
        {
            return BBIQGainRangeDBmParameter.BbiqGainRangeToDBm(rangeValue);
        }

    }
}
