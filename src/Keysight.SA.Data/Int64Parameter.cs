using System;
using System.Linq;
using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter that holds instrument state as a 64-bit integer.
    /// </summary>
    /// <remarks>
    /// This parameter should be instantiated using factly methods on
    /// a parent data object. The inflated object will be added to
    /// the parent object's internal parameters hash.
    /// </remarks>
    public class Int64Parameter : NumericParameter<SANumericUIAdapter>, IInt64Parameter
    {
        #region Constructors

        /// <summary>
        /// Constructs a new <c>Int64Parameter</c>.
        /// </summary>
        /// <remarks>
        /// This constructor is used only by the spectrum analyzer object model
        /// runtime and should not be used by user code directly.
        /// 
        /// Parameters should be constructed using one of the factory methods on
        /// a parameter's parent <see cref="Keysight.SA.Data.DataObject"/> instance.
        /// </remarks>
        public Int64Parameter()
            : base(new SAInt64DataElement(), typeof (Int64), "D")
        {
        }
        #endregion

        #region Value Handlers

        /// <summary>
        /// Validates a 64-bit integer module specific validation rules and returns the result.
        /// </summary>
        public virtual long Validate(long value)
        {
            // The cast to object makes this call the base Validate(object) overload; without it
            // the call would bind to this method and recurse forever. The result must be a boxed
            // Int64 or the unboxing throws.
            return (long) Validate((object) value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The minimum allowed value for this parameter.
        /// </summary>
        new public Int64 MinValue
        {
            get { return (Int64) base.MinValue; }
            set { base.MinValue = value; }
        }

        /// <summary>
        /// The maximum allowed value for this parameter.
        /// </summary>
        new public Int64 MaxValue
        {
            get { return (Int64) base.MaxValue; }
            set { base.MaxValue = value; }
        }

        /// <summary>
        /// A parameter that can be read from instead of the <i>MinValue</i> property.
        /// </summary>
        new public IInt64Parameter DynamicMin
        {
            // This throws InvalidCastException if a parameter that is not IInt64Parameter was
            // assigned through the base property.
            get { return (IInt64Parameter) base.DynamicMin; }
            set { base.DynamicMin = value; }
        }

        /// <summary>
        /// A parameter that can be read from instead of the <i>MaxValue</i> property.
        /// </summary>
        new public IInt64Parameter DynamicMax
        {
            get { return (IInt64Parameter) base.DynamicMax; }
            set { base.DynamicMax = value; }
        }

        /// <summary>
        /// The underlying data element for this parameter.
        /// </summary>
        new public SAInt64DataElement DataElement
        {
            get { return (SAInt64DataElement) base.DataElement; }
        }

        #endregion

        #region Value Properties

        /// <summary>
        /// This <see cref="Keysight.SA.Data.Parameter"/>'s default value. Set by the <c>InitializeValues</c>
        /// call in <c>ApplicationModuleBase</c>.
        /// </summary>
        public virtual long DefaultValue
        {
            get { return (long) base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// The previous value of this parameter. Set in the <i>Value</i> setter.
        /// </summary>
        public new long PreviousValue
        {
            get
            {
                // A null previous value reads as 0, so callers cannot tell "no previous value"
                // from a previous value of zero.
                return base.PreviousValue == null ? 0 : (long)base.PreviousValue;
            }
        }

        /// <summary>
        /// Provide support for continous rotary pulse generator input.
        /// </summary>
        public override void RpgStep(int numberOfTicks)
        {
            // The step provider works in double. Convert.ToInt64 rounds half to even (2.5 becomes
            // 2, 3.5 becomes 4) and throws OverflowException outside the Int64 range.
            var rpgValue = Convert.ToInt64(((INumericStepProvider<double>)RpgProvider).GetNextValue(Convert.ToInt64(Value), numberOfTicks));
            // The result goes through the Value setter, so the normal set path, including
            // PreviousValue, applies.
            Value = rpgValue;
        }

        /// <summary>
        /// The current value of the 64-bit integer parameter.
        /// </summary>
        new public long Value
        {
            // Unboxing succeeds only while the base holds a boxed Int64; a null or any other boxed
            // type throws.
            get { return (long) base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Provides access to the collection of eight array values for this parameter.
        /// </summary>
        new public IParameterArray<long> ParameterArrayTypedValue
        {
            get { return (IParameterArray<long>) base.ParameterArray; }
        }

        /// <summary>
        /// The locked value of this parameter. Is not actively updated while locked.
        /// </summary>
        new public long ValueLocked
        {
            get { return (long) base.ValueLocked; }
        }

        #endregion

        override protected void SyncOnDynamicQuery(object value)
        {
            // Only boxed Int64 values are synced; any other boxed type, such as int or double, is
            // ignored without error.
            if(value is Int64)
            {
                var v = (long)value;
                // An unchanged value skips the base sync, which avoids a redundant update for each
                // dynamic query.
                if (!v.Equals(this.Value))
                {
                    base.SyncOnDynamicQuery(value);
                }
            }
        }

        /// <summary>
        /// Helper method for asynchronous set command invocation.
        /// </summary>
        public void AsyncSetValue(long value)
        {
            // The value is only queued here, so Value is not changed by this call itself.
            AsyncSetter.Instance.EnqueueRequest(new AsyncSetQueueItem<Int64Parameter, long>(this, value));
        }

        /// <summary>
        /// Asserts that the cached value is consistent with the underlying element value, when present.
        /// </summary>
        protected override void AssertValueIsConsistent()
        {
            var cachedValue = Value;
            var elementValue = DataElement.Value;

            if (InternalCachedValue is Int64)
            {
                var cachedTypedValue = Value;
                var elementTypedValue = (Int64)InternalCachedValue;
            }
        }

        /// <summary>
        /// Validator to determine if value is invalid
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>true if value is valid, false if invalid</returns>
        public bool IsValid(Int64 value)
        {
            return base.IsValid(value);
        }

        #region IFormatAdapter<SANumericUIAdapter> Members

        /// <summary>
        /// The explicit implementation exposes the inherited adapter under the typed interface.
        /// </summary>
        SANumericUIAdapter IFormatAdapter<SANumericUIAdapter>.FormattingUIAdapter
        {
            get { return this.FormattingUIAdapter; }
        }

        SANumericUIAdapter IFormatAdapter<SANumericUIAdapter>.ParsingUIAdapter
        {
            get { return this.ParsingUIAdapter; }
        }

        #endregion

    }
}
