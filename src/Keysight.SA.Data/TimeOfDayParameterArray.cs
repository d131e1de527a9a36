using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Double-valued parameter array whose elements are TimeOfDayParameter, exposed as
    /// ITimeOfDayParameter.
    /// </summary>
    [DesignerCategory("")]
    public class TimeOfDayParameterArray : DoubleParameterArray, ITimeOfDayParameterArray
    {
        public TimeOfDayParameterArray()
        {
        }

        #region ParameterArray Overrides
        protected override IParameterArray CreateSimilar()
        {
            // A derived array type is created through Activator, so the copy keeps the derived
            // type.
            if (GetType() == typeof (TimeOfDayParameterArray))
                return new TimeOfDayParameterArray();
            else
                return System.Activator.CreateInstance(GetType()) as IParameterArray;
        }

        #endregion

        /// <summary>
        ///     Gets the specified ITimeOfDayParameter.
        /// </summary>
        public new ITimeOfDayParameter this[int index]
        {
            get { return (ITimeOfDayParameter) base[index]; }
        }

        /// <summary>
        ///     Creates a new Parameter of the exact type of the instance
        /// </summary>
        /// <remarks>
        ///     This method is used by the simple {} and MyParam = MyParam constructors
        /// </remarks>
        /// <inheritdoc />
        protected override IParameter CreateParameter()
        {
            ITimeOfDayParameter aParam = new TimeOfDayParameter();
            // Each new element takes the array's default converted to double and shares the
            // array's Key.
            aParam.DefaultValue = System.Convert.ToDouble(DefaultValue);
            aParam.Key = Key;
            return aParam;
        }

        /// <summary>
        ///     Gets or sets the default value
        /// </summary>
        double IParameterArray<double>.DefaultValue
        {
            // Explicit implementation that routes the typed IParameterArray<double> property to
            // the base DefaultValue.
            get { return (double)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }
    }
}
