/*
 * Reads a SCPI number argument into a value of T: QuantityParameter.ParseQuantity reads the
 * number, types other than double and float get it rounded first, and a number that T cannot hold
 * is reported as SCPI error -222. Format is the base class's invariant-culture text of the
 * setting.
 */
using System;
using System.Globalization;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI number argument of a numeric type (an int, say): the number is rounded to the type.
    /// </summary>
    public class ScpiNumericParameter<T> : ScpiParameter where T : struct, IConvertible
    {
        public ScpiNumericParameter(DataElement dataElement)
            : base(dataElement)
        {
        }

        public DataElement DataElement
        {
            get { return (DataElement)Setting; }
        }

        public override object ParseValue(string text)
        {
            double number = QuantityParameter.ParseQuantity(text);
            if (typeof(T) != typeof(double) && typeof(T) != typeof(float))
            {
                // Rounds half away from zero before the conversion, so 2.5 gives 3 and -2.5 gives
                // -3 rather than the 2 and -2 that Convert's round-half-to-even would make.
                number = Math.Round(number, MidpointRounding.AwayFromZero);
            }
            try
            {
                return (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                throw new ScpiException(ScpiException.DataOutOfRange, "Data out of range;" + text);
            }
        }
    }
}
