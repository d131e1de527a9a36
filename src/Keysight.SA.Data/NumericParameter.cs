/*
 * Holds a number of one CLR type and passes every change through Validate, which converts it
 * through the base class and clamps it into the tighter of the static and dynamic limits. Setting
 * MinValue or MaxValue stores the limit in the value type, raises its event and then reassigns the
 * current value so that it is clamped again. Stepping, RPG ticks and parsing all end by assigning
 * Value, so their results are clamped the same way. A single adapter instance does both formatting
 * and parsing, and it is given the current format string and provider each time it is fetched.
 */
namespace Keysight.SA.Data
{
    using System;
    using System.Globalization;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter with a numeric value held between <see cref="MinValue"/> and <see cref="MaxValue"/>
    /// (and between the values of <see cref="DynamicMin"/> and <see cref="DynamicMax"/> when set):
    /// a value outside is clamped to the nearer limit. Steps go through the step and knob providers;
    /// text is formatted and parsed by the UI adapter.
    /// </summary>
    public abstract class NumericParameter<TUIAdapter> : Parameter, INumericParameter, IFormatAdapter<TUIAdapter>
        where TUIAdapter : SANumericUIAdapter, new()
    {
        private readonly TUIAdapter m_Adapter = new TUIAdapter();
        private object m_MinValue;
        private object m_MaxValue;
        private INumericStepProvider m_StepProvider;
        private INumericParameter m_DynamicMin;
        private INumericParameter m_DynamicMax;

        protected NumericParameter(DataElement dataElement, Type valueType, string formatString)
            : base(dataElement, valueType, formatString)
        {
            // The limits start at the type's ends, for an int -2147483648 and 2147483647. They are
            // set before the value because Validate, run by base.Value, reads them.
            m_MinValue = FromDouble(LowestOf(valueType));
            m_MaxValue = FromDouble(HighestOf(valueType));
            base.Value = Convert.ChangeType(0, valueType, CultureInfo.InvariantCulture);
            // The default goes through Validate and the equality check, so it starts as the same
            // boxed zero.
            base.DefaultValue = base.Value;
            RpgTicksPerRevolution = 1;
        }

        public object MinValue
        {
            get { return m_MinValue; }
            set
            {
                // The limit is stored in the value type, so for an int 3.7 becomes 4. Only a real
                // change raises the event, and the event fires before the value is clamped, so
                // handlers may still see a value outside the new limit.
                object val = ToLimit(value);
                if (!Equals(val, m_MinValue))
                {
                    m_MinValue = val;
                    MinValueChanged?.Invoke(this, EventArgs.Empty);
                    // With min 0, max 100 and value 80, setting MaxValue to 50 changes the value
                    // to 50 and raises ValueChanged.
                    ReclampValue();
                }
            }
        }

        public object MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                object val = ToLimit(value);
                if (!Equals(val, m_MaxValue))
                {
                    m_MaxValue = val;
                    MaxValueChanged?.Invoke(this, EventArgs.Empty);
                    ReclampValue();
                }
            }
        }

        /// <summary>
        /// A parameter whose value is a further lower limit of this one.
        /// </summary>
        public INumericParameter DynamicMin
        {
            get { return m_DynamicMin; }
            // Setting a dynamic limit raises no event and does not clamp again; the parameter's
            // value is read anew each time a limit is computed, so it only takes effect at the
            // next assignment.
            set { m_DynamicMin = value; }
        }

        /// <summary>
        /// A parameter whose value is a further upper limit of this one.
        /// </summary>
        public INumericParameter DynamicMax
        {
            get { return m_DynamicMax; }
            set { m_DynamicMax = value; }
        }

        public virtual INumericStepProvider StepProvider
        {
            get { return m_StepProvider; }
            set
            {
                // The event fires only when a different provider object is assigned.
                if (m_StepProvider != value)
                {
                    m_StepProvider = value;
                    StepProviderChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual INumericStepProvider RpgProvider { get; set; }

        public virtual int RpgTicksPerRevolution { get; set; }

        /// <summary>
        /// Rounds a value entered by the user to the values the parameter can take.
        /// </summary>
        public INumericStepProvider EntryQuantizer { get; set; }

        public override string FormatString
        {
            get { return base.FormatString; }
            set
            {
                base.FormatString = value;
                m_Adapter.FormatString = value;
            }
        }

        protected TUIAdapter FormattingUIAdapter
        {
            get
            {
                // The adapter is refreshed on each fetch, so it always follows the current
                // FormatString and FormatProvider, even when the FormatString setter is
                // overridden.
                m_Adapter.FormatString = FormatString;
                m_Adapter.FormatProvider = FormatProvider;
                return m_Adapter;
            }
        }

        protected TUIAdapter ParsingUIAdapter
        {
            get { return FormattingUIAdapter; }
        }

        TUIAdapter IFormatAdapter<TUIAdapter>.FormattingUIAdapter
        {
            get { return FormattingUIAdapter; }
        }

        TUIAdapter IFormatAdapter<TUIAdapter>.ParsingUIAdapter
        {
            get { return ParsingUIAdapter; }
        }

        public event EventHandler MinValueChanged;

        public event EventHandler MaxValueChanged;

        public event EventHandler StepProviderChanged;

        /// <summary>
        /// Converts the value to the parameter's type and clamps it to the limits. NaN is refused.
        /// </summary>
        public override object Validate(object value)
        {
            object val = base.Validate(value);
            // A null value reads as 0 here, so it stays null when 0 lies within the limits and
            // becomes the low limit otherwise.
            double number = Convert.ToDouble(val, CultureInfo.InvariantCulture);
            if (double.IsNaN(number) && !AllowsNaN)
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.InvariantCulture, "{0}: NaN is not a value of this parameter", Key), value);
            }
            if (double.IsNaN(number))
            {
                return val;
            }
            // The low limit is checked first, so if it exceeds the high one, a value below it
            // takes the low limit. For limits 0 to 100 an int 150 becomes 100.
            double low = LowLimit;
            double high = HighLimit;
            if (number < low)
            {
                return FromDouble(low);
            }
            if (number > high)
            {
                return FromDouble(high);
            }
            return val;
        }

        /// <summary>
        /// True when the value is of the parameter's type and within its limits.
        /// </summary>
        public override bool IsValid(object value)
        {
            if (!base.IsValid(value))
            {
                return false;
            }
            // This calls the base conversion without clamping, so a value out of range is reported
            // invalid instead of being clamped as Validate would do.
            double number = Convert.ToDouble(base.Validate(value), CultureInfo.InvariantCulture);
            return double.IsNaN(number) ? AllowsNaN : number >= LowLimit && number <= HighLimit;
        }

        public override void Parse(string parseString)
        {
            object val;
            try
            {
                val = ParsingUIAdapter.Parse(parseString, ValueType);
            }
            catch (FormatException e)
            {
                // Only a FormatException is wrapped; any other exception from the adapter passes
                // through unchanged.
                throw new InvalidParameterValueException(e.Message, parseString);
            }
            if (EntryQuantizer != null)
            {
                // Asking for zero steps rounds the entry to a value the quantizer allows. The
                // double it returns is then converted and clamped by the Value setter, so a
                // clamped limit can lie off the quantizer's grid.
                val = EntryQuantizer.GetNextValue(Convert.ToDouble(val, CultureInfo.InvariantCulture), 0);
            }
            Value = val;
        }

        public override string FormattedValue
        {
            get { return FormattingUIAdapter.Format(Value); }
        }

        public virtual void StepUp()
        {
            Step(StepProvider, 1);
        }

        public virtual void StepDown()
        {
            Step(StepProvider, -1);
        }

        public virtual void RpgStep(int numberOfTicks)
        {
            // The tick count is the step count, and the normal step provider serves when no RPG
            // provider is set.
            Step(RpgProvider ?? StepProvider, numberOfTicks);
        }

        protected virtual bool AllowsNaN
        {
            get { return false; }
        }

        /// <summary>
        /// Without a step provider a step is one unit.
        /// </summary>
        private void Step(INumericStepProvider provider, int steps)
        {
            double current = Convert.ToDouble(Value, CultureInfo.InvariantCulture);
            // An int at 5 with no provider steps down to 4. A step past a limit is clamped back to
            // that limit.
            Value = provider != null ? provider.GetNextValue(current, steps) : current + steps;
        }

        private double LowLimit
        {
            get
            {
                double low = Convert.ToDouble(m_MinValue, CultureInfo.InvariantCulture);
                if (m_DynamicMin != null)
                {
                    // The larger of the static and dynamic lows wins: min 0 with a dynamic min
                    // whose value is 10 gives 10.
                    low = Math.Max(low, Convert.ToDouble(m_DynamicMin.Value, CultureInfo.InvariantCulture));
                }
                return low;
            }
        }

        private double HighLimit
        {
            get
            {
                double high = Convert.ToDouble(m_MaxValue, CultureInfo.InvariantCulture);
                if (m_DynamicMax != null)
                {
                    high = Math.Min(high, Convert.ToDouble(m_DynamicMax.Value, CultureInfo.InvariantCulture));
                }
                return high;
            }
        }

        /// <summary>
        /// A limit in the parameter's type; a limit beyond the type's range (double.MaxValue for an int) is the type's end.
        /// </summary>
        private object ToLimit(object value)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // A limit is first cut to the type's range, so double.MaxValue given to an int
            // parameter becomes int.MaxValue.
            return FromDouble(Math.Max(LowestOf(ValueType), Math.Min(HighestOf(ValueType), number)));
        }

        private object FromDouble(double number)
        {
            // long.MaxValue as a double rounds up past the long range, so Convert.ChangeType would
            // overflow; values at or beyond either end map straight to that end.
            if (ValueType == typeof(long) && number >= long.MaxValue)
            {
                return long.MaxValue;
            }
            if (ValueType == typeof(long) && number <= long.MinValue)
            {
                return long.MinValue;
            }
            return Convert.ChangeType(number, ValueType, CultureInfo.InvariantCulture);
        }

        private void ReclampValue()
        {
            if (Value != null)
            {
                // Reassigning runs Validate again; SetValue returns early when the clamped result
                // equals the current value, so ValueChanged fires only when clamping changes
                // something.
                Value = Value;
            }
        }

        private static double LowestOf(Type type)
        {
            if (type == typeof(int)) return int.MinValue;
            if (type == typeof(long)) return long.MinValue;
            // float.MinValue is the most negative float. A type not listed here gets double's
            // ends.
            if (type == typeof(float)) return float.MinValue;
            return double.MinValue;
        }

        private static double HighestOf(Type type)
        {
            if (type == typeof(int)) return int.MaxValue;
            if (type == typeof(long)) return long.MaxValue;
            if (type == typeof(float)) return float.MaxValue;
            return double.MaxValue;
        }
    }
}
