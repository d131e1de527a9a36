using System;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Data
{
    [System.ComponentModel.DesignerCategory("")]//so the code wont get shown on the WinForm designer
    public class BBIQGainRangeVoltParameter : AmplitudeParameter
    {
        /// <summary>
        /// The range parameter is what holds the state. The volt value is always derived from it,
        /// and every write snaps to one of four ranges.
        /// </summary>
        private IEnumParameter<BbiqGainRange> m_IQRange;

        public BBIQGainRangeVoltParameter(IEnumParameter<BbiqGainRange> iqRange)
        {
            m_DebugName = "";
            // A null range throws InvalidParameterValueException; every member below dereferences
            // m_IQRange.
            if (iqRange == null)
            {
                throw new InvalidParameterValueException("Required iqRange parameter is null", iqRange);
            }
            m_IQRange = iqRange;

            //re-throw value updates from the underlying range
            m_IQRange.ValueChanged += OnUnderlyingValueChanged;
            m_IQRange.DefaultValueChanged += OnUnderlyingDefaultValueChanged;

            // The limits are the nominal voltages of the widest and narrowest ranges: 1.0 V and
            // 0.125 V.
            InternalUnit = AntennaAmplitudeUnit.Volts;

            // Override the base class settings of min & max
            MaxValue = ToVolts(BbiqGainRange.Plus0dB);
            MinValue = ToVolts(BbiqGainRange.Minus18dB);

            // The RPG and the step keys each get their own provider, and both step between the
            // voltages of the range members.
            RpgProvider = new BBIQGainRangeVoltStepProvider(m_IQRange);
            StepProvider = new BBIQGainRangeVoltStepProvider(m_IQRange);

            /* synchronize our values and saveRecall types */
            base.Value = ToVolts(m_IQRange.Value);

            // Never saved, because the range parameter holds the state.
            base.SaveRecallType = SaveRecallTypes.None;

            // Attached only after base.Value was first set from the range, so that initial write
            // does not run OnBaseValueChanged.
            ValueChanged += OnBaseValueChanged;
            DefaultValueChanged += OnBaseDefaultValueChanged;

            /* initialize defaults */
            OnUnderlyingDefaultValueChanged(this, EventArgs.Empty);
            // The range raises no event for its current state, so both handlers are run once here:
            // the default first, then the value.
            OnUnderlyingValueChanged(this, EventArgs.Empty);
        }

        #region private data
        private string m_DebugName;
        public string DebugName
        {
            get { return m_DebugName; }
            set { m_DebugName = value; }
        }
        #endregion private data

        /// <summary>
        /// The getter always reads the range and brings base.Value into line. The setter snaps to
        /// the nearest range, so reading back 0.3 V gives 0.5 V.
        /// </summary>
        public double Value
        {
            get
            {
                double volts = ToVolts(m_IQRange.Value);
                if (base.Value != volts)
                {
                    base.Value = volts;
                }
                return volts;
            }
            set
            {
                SetUnderlyingValues(value);
            }
        }

        public double DefaultValue
        {
            get
            {
                double volts = ToVolts(m_IQRange.DefaultValue);
                if (base.DefaultValue != volts)
                {
                    base.DefaultValue = volts;
                }
                return volts;
            }
            set
            {
                SetUnderlyingDefaultValues(value);
            }
        }

        /// <summary>
        /// Example: 0.3 V becomes Minus6dB, and base.Value becomes 0.5 V. The range is written
        /// before base, so if the range rejects the value, base keeps its old one.
        /// </summary>
        private void SetUnderlyingValues(double value)
        {
            BbiqGainRange range = ToIQGainRange(value);

            // if this set fails, it will throw an Exception which means we wont reach the
            // duplicate event-suppression reachabout in the if
            if (m_IQRange.Value != range)
            {
                m_IQRange.Value = range;
            }

            // if we get here, either it was already set or it just got set,
            // so just catch-up the base's value (double<->double) if needed
            double paramValue = ToVolts(m_IQRange.Value);
            if (base.Value != paramValue)
            {
                base.Value = paramValue;
            }
        }

        private void SetUnderlyingDefaultValues(double value)
        {
            BbiqGainRange range = ToIQGainRange(value);

            // if this set fails, it will throw an Exception which means we wont reach the
            // duplicate event-suppression reachabout in the if
            if (m_IQRange.DefaultValue != range)
            {
                m_IQRange.DefaultValue = range;
            }

            // if we get here, either it was already set or it just got set,
            // so just catch-up the base's default value (double<->double) if needed
            double paramValue = ToVolts(m_IQRange.DefaultValue);
            if (base.DefaultValue != paramValue)
            {
                base.DefaultValue = paramValue;
            }
        }

        /// <summary>
        /// Any member not listed, and any value outside the enum, maps to 1.0 V.
        /// </summary>
        public static double ToVolts(BbiqGainRange range)
        {
            switch (range)
            {
                case BbiqGainRange.Plus0dB: return 1.0;
                case BbiqGainRange.Minus6dB: return 500.0e-3;
                case BbiqGainRange.Minus12dB: return 250.0e-3;
                case BbiqGainRange.Minus18dB: return 125.0e-3;
            }
            return 1.0;
        }

        /// <summary>
        /// Picks the narrowest range whose break point covers |volts|. Each break point sits just
        /// above its nominal value (0.127 against 0.125), so a nominal value with a little rounding
        /// stays in its own range. Anything above 0.502 V, and NaN, gives Plus0dB.
        /// </summary>
        public static BbiqGainRange ToIQGainRange(double volts)
        {
            if (volts <= BreakPoint_DB18 && volts >= -BreakPoint_DB18)
            {
                return BbiqGainRange.Minus18dB;
            }
            if (volts <= BreakPoint_DB12 && volts >= -BreakPoint_DB12)
            {
                return BbiqGainRange.Minus12dB;
            }
            if (volts <= BreakPoint_DB6 && volts >= -BreakPoint_DB6)
            {
                return BbiqGainRange.Minus6dB;
            }
            return BbiqGainRange.Plus0dB;
        }

        private void OnUnderlyingValueChanged(object sender, EventArgs e)
        {
            double volts = ToVolts(m_IQRange.Value);
            if (base.Value != volts)
            {
                base.Value = ToVolts(m_IQRange.Value);
            }
        }

        private void OnUnderlyingDefaultValueChanged(object sender, EventArgs e)
        {
            double volts = ToVolts(m_IQRange.DefaultValue);
            if (base.DefaultValue != volts)
            {
                base.DefaultValue = ToVolts(m_IQRange.DefaultValue);
            }
        }

        /// <summary>
        /// Runs when base.Value is set directly rather than through Value. It snaps the range to
        /// match, and the comparison stops the echo back from the range's own event.
        /// </summary>
        private void OnBaseValueChanged(object sender, EventArgs e)
        {
            double volts = ToVolts(m_IQRange.Value);
            if (base.Value != volts)
            {
                SetUnderlyingValues(base.Value);
            }
        }

        private void OnBaseDefaultValueChanged(object sender, EventArgs e)
        {
            double volts = ToVolts(m_IQRange.DefaultValue);
            if (base.DefaultValue != volts)
            {
                SetUnderlyingDefaultValues(base.DefaultValue);
            }
        }

        /// <summary>
        /// The range parameter is the only constructor argument, so a copy made from these
        /// arguments shares the same range.
        /// </summary>
        public object[] GetConstructorArgs()
        {
            return new object[] { m_IQRange, };
        }

        /// <summary>
        /// Break points are the upper edges used by ToIQGainRange. Nominal values are what ToVolts
        /// reports.
        /// </summary>
        public const double BreakPoint_DB0 = 1.02;
        public const double BreakPoint_DB6 = 0.502;
        public const double BreakPoint_DB12 = 0.252;
        public const double BreakPoint_DB18 = 0.127;

        public const double Nominal_DB0 = 1.0;
        public const double Nominal_DB6 = 0.5;
        public const double Nominal_DB12 = 0.25;
        public const double Nominal_DB18 = 0.125;
    } // class Parameter

    /// <summary>
    /// Class shim which determines the best step of conversion from 0dB to -6dB to -12dB and -18dB
    /// <see cref="BBIQGainRangeStepProvider" />
    /// </summary>
    public class BBIQGainRangeVoltStepProvider : BBIQGainRangeStepProvider
    {
        public BBIQGainRangeVoltStepProvider(IEnumParameter<BbiqGainRange> iqRange)
            : base(iqRange)
        {
        }

        /// <summary>
        /// Convert the BbiqGainRange range value into a double [volts, multiple]
        /// </summary>
        /// <param name="rangeValue">Range</param>
        /// <returns>Volts</returns>
        protected override double ToDouble(BbiqGainRange rangeValue)
        {
            return BBIQGainRangeVoltParameter.ToVolts(rangeValue);
        }
    }
} // namespace
