using System.Collections.Generic;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// This is a generic class allowing a dictionary to return a correctly typed property in place of that nasty "convert your object" syntax.
    /// To use it, simply say:
    /// 
    /// Dictionary myTest = ,...;
    /// int myInt = myTest.GetValueWithDefault("Sample", -1);
    /// 
    /// It all compiles even though nothing is immediately obvious as to how it's getting to any of the methods.
    /// 
    /// </summary>
    public static class DictExtensions
    {
        public static VAL /* ActualReturnType */ GetValueWithDefault<KEY, VAL>(this IDictionary<KEY, VAL> src, KEY key, VAL defaultValue)
        {
            VAL result;
            // A missing key returns defaultValue. A present key whose stored value is null or
            // default(VAL) returns that stored value, not defaultValue.
            bool status = src.TryGetValue(key, out result);

            if (!status)
            {
                return defaultValue;
            }

            return result;
        }
    }   // end class
}   // end namespace
