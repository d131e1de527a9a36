/*
 * Wraps a double in an SADoubleDataElement and gives typed views of the base numeric parameter's
 * value, default, previous value, limits and dynamic limit parameters. The display format comes
 * either from an Accuracy, which writes a fixed-point format string, or from a format string set
 * directly, which clears the Accuracy. Each setter overrides the other, so the two cannot
 * disagree. FormattedValue adds an optional suffix, and AllowsNaN passes NanAllowed to the base.
 */
namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A numeric parameter of double values; <see cref="Accuracy"/> sets the digits it is shown with.
    /// </summary>
    [DesignerCategory("")]
    public class DoubleParameter : NumericParameter<SANumericUIAdapter>, IDoubleParameter
    {
        private Accuracy m_Accuracy;
        private bool m_NanAllowed;

        /// <summary>
        /// With no arguments, the parameter uses a plain SADoubleDataElement and the general "G"
        /// format.
        /// </summary>
        public DoubleParameter()
            : this(new SADoubleDataElement(), "G")
        {
        }

        public DoubleParameter(SADoubleDataElement dataElement, string initialFormat)
            : base(dataElement, typeof(double), initialFormat)
        {
        }

        public new virtual double Value
        {
            get { return (double)base.Value; }
            set { base.Value = value; }
        }

        public new SADoubleDataElement DataElement
        {
            get { return (SADoubleDataElement)base.DataElement; }
        }

        public new double DefaultValue
        {
            get { return (double)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        public new double PreviousValue
        {
            // Until a previous value exists the base returns null, and this property reads that as
            // 0.0 instead of failing the unboxing.
            get { return base.PreviousValue == null ? 0.0 : (double)base.PreviousValue; }
        }

        public new virtual double MinValue
        {
            get { return (double)base.MinValue; }
            set { base.MinValue = value; }
        }

        public new virtual double MaxValue
        {
            get { return (double)base.MaxValue; }
            set { base.MaxValue = value; }
        }

        public new IDoubleParameter DynamicMin
        {
            get { return (IDoubleParameter)base.DynamicMin; }
            set { base.DynamicMin = value; }
        }

        public new IDoubleParameter DynamicMax
        {
            get { return (IDoubleParameter)base.DynamicMax; }
            set { base.DynamicMax = value; }
        }

        /// <summary>
        /// Setting an accuracy replaces the format string by a fixed-point one of that many digits.
        /// </summary>
        public virtual Accuracy Accuracy
        {
            get { return m_Accuracy; }
            set
            {
                m_Accuracy = value;
                // A null accuracy is stored but keeps the current format string. Example: Digits 3
                // gives the format "F3", which shows 1.5 as 1.500.
                if (value != null)
                {
                    // Writing base.FormatString skips the override below, so this write does not
                    // clear m_Accuracy.
                    base.FormatString = "F" + value.Digits;
                }
            }
        }

        public override string FormatString
        {
            get { return base.FormatString; }
            set
            {
                // A format string set directly ends the link to the accuracy, so Accuracy reads
                // null afterwards.
                m_Accuracy = null;
                base.FormatString = value;
            }
        }

        public virtual bool NanAllowed
        {
            get { return m_NanAllowed; }
            set { m_NanAllowed = value; }
        }

        /// <summary>
        /// Text shown after the formatted value (a unit).
        /// </summary>
        public virtual string FormattedValueSuffix { get; set; }

        public override string FormattedValue
        {
            // A null suffix adds nothing, because string concatenation treats null as empty.
            get { return base.FormattedValue + FormattedValueSuffix; }
        }

        /// <summary>
        /// NanAllowed starts false.
        /// </summary>
        protected override bool AllowsNaN
        {
            get { return NanAllowed; }
        }
    }
}
