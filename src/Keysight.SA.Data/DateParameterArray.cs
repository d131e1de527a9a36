using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Array whose elements are DateParameter, so indexed items expose the unpacked date parts and
    /// formatted string.
    /// </summary>
    [DesignerCategory("")]
    public class DateParameterArray : ParameterArray
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public DateParameterArray()
        {
        }


        /// <summary>
        ///     Gets all the exact type of the DateParameter.
        /// </summary>
        public new DateParameter this[int index]
        {
            get { return (DateParameter) base[index]; }
        }
        #region ParameterArray Overrides
        protected override IParameterArray CreateSimilar()
        {
            // A derived array type is created through Activator, which needs a public
            // parameterless constructor, so the copy keeps the derived type.
            if (GetType() == typeof (DateParameterArray))
                return new DateParameterArray();
            else
                return System.Activator.CreateInstance(GetType()) as IParameterArray;
        }

        /// <summary>
        ///     Creates a new Parameter of the exact type of the instance
        /// </summary>
        /// <remarks>
        ///     This method is used by the simple {} and MyParam = MyParam constructors
        /// </remarks>
        protected override IParameter CreateParameter()
        {
            DateParameter aParam = new DateParameter();
            // Each new element takes the array's default value converted to int and shares the
            // array's Key.
            aParam.DefaultValue = System.Convert.ToInt32(DefaultValue);
            aParam.Key = Key;

            return aParam;
        }
        #endregion
    }
}
