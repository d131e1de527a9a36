using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Provides an utility functions regarding IDataObject.
    /// </summary>
    public static class DataObjectUtil
    {
        /// <summary>
        /// Gets types that client codes can use when they get or set proper values
        /// to/from data object represented by the given data object.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static List<Type> GetUnderlyingTypes(object dataObject)
        {
            // An object that is both an IParameter and an IParameterArray is handled as a single
            // parameter, because this check comes first.
            var param = dataObject as IParameter;
            if (param != null)
            {
                return GetUnderlyingTypes(param);
            }
            var pa = dataObject as IParameterArray;
            if (pa != null)
            {
                return GetUnderlyingTypes(pa);
            }
            // Callers must handle a null result for any type other than IParameter or
            // IParameterArray.
            AssertUtil.DebugAssert("DataObjectUtil.GetUnderlyingTypes()", false,
                string.Format("The given dataObject's type({0}) is not supported.", dataObject.GetType().ToString()));
            return null;
        }

        /// <summary>
        /// Gets the SCPI interface key of the given parameter object.
        /// 
        /// This will get a string looks like "CHAN:SPUR:PLIS:ATABL:DATA(RBW,CHanPower,FSWEep)".
        /// </summary>
        /// <param name="p">Parameter object whose SCPI key you want to get</param>
        /// <param name="extender"></param>
        /// <returns>SCPI interface key like "CHAN:SPUR:PLIS:ATABL:DATA(RBW,CHanPower,FSWEep)",
        /// or null if not available.</returns>
        public static string GetScpiKey(IParameter p, ScpiExtender extender)
        {
            // A null extender gives a null key instead of throwing.
            if (extender != null)
            {
                return extender.GetScpiCommand(p);
            }
            return null;
        }

        /// <summary>
        /// Gets the CCL/SCPI key of the given indexed parameter.
        /// </summary>
        /// <param name="pa"></param>
        /// <param name="extender"></param>
        /// <returns></returns>
        public static string GetScpiKey(IParameterArray pa, ScpiExtender extender)
        {
            if (extender != null)
            {
                return extender.GetArrayScpiCommand(pa);
            }
            return null;
        }

        /// <summary>
        /// Gets the SCPI strings of all possible choices of the given enum parameter or enum parameter array.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static List<string> GetPossibleEnumChoices(object dataObject)
        {
            var choices = new List<string>();
            var param = dataObject as IEnumParameter;
            if (param != null)
            {
                var members = param.Members;
                // One choice is added per member, in the order the Members dictionary enumerates
                // them.
                foreach (DictionaryEntry entry in members)
                {
                    var memberInfo = entry.Value as EnumMemberInfo;
                    choices.Add(memberInfo.SCPIString);
                }
            }
            else
            {
                var pa = dataObject as IEnumParameterArray;
                if (pa != null)
                {
                    // Choices come only from the first element, so every element of the array is
                    // expected to share the same member set.
                    var members = (((IParameterArray)pa).Value[0] as IEnumParameter).Members;
                    foreach (DictionaryEntry entry in members)
                    {
                        var memberInfo = entry.Value as EnumMemberInfo;
                        choices.Add(memberInfo.SCPIString);
                    }
                }
            }
            // Input that is neither an enum parameter nor an enum parameter array gives an empty
            // list, not null.
            return choices;
        }

        /// <summary>
        /// Converts the given value of a parameter or a parametr array into string.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetString(object obj)
        {
            // List and set parameters are checked before IParameter, so they are joined element by
            // element instead of using Value.ToString(). For example, values 1, 2, 3 become
            // "1,2,3", with no spaces.
            var lp = obj as IListParameter;
            if (lp != null)
            {
                var sb = new StringBuilder();
                for (var i = 0; i < lp.Value.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(lp.Value[i].ToString());
                }
                return sb.ToString();
            }
            var set = obj as ISetParameter;
            if(set!=null)
            {
                object[] values = set.GetDataValues();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < values.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(values[i].ToString());
                }
                return sb.ToString();
            }
            var param = obj as IParameter;
            if (param != null)
            {
                return param.Value.ToString();
            }
            var pa = obj as IParameterArray;
            if (pa != null)
            {
                var sb = new StringBuilder();
                for (var i = 0; i < pa.Value.Count; i++)
                {
                    var p = pa.Value[i] as IDataObject;
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(p.Value.ToString());
                }
                return sb.ToString();
            }

            // Anything that is not a parameter or a parameter array falls back to its own
            // ToString().
            return obj.ToString();
        }

        /// <summary>
        /// Gets types that client codes can use when they get or set proper values
        /// to/from data object represented by the given 
        /// data object.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        static List<Type> GetUnderlyingTypes(IParameter p)
        {
            // The first interface that matches wins. Enum and string parameters both map to
            // string.
            Type type = p.GetType();
            if (typeof(IDoubleParameter).IsAssignableFrom(type))
            {
                return new List<Type>{
                    typeof (double),
                };
            }
            if (typeof(IIntParameter).IsAssignableFrom(type))
            {
                return new List<Type>{
                    typeof (int),
                };
            }
            if (typeof(IBooleanParameter).IsAssignableFrom(type))
            {
                return new List<Type>{
                    typeof (bool),
                };
            }
            if (typeof(IEnumParameter).IsAssignableFrom(type))
            {
                return new List<Type>{
                    typeof (string),
                };
            }
            if (typeof(IStringParameter).IsAssignableFrom(type))
            {
                return new List<Type>{
                    typeof (string),
                };
            }
            if (typeof(IListParameter).IsAssignableFrom(type))
            {
                var v = (p as IListParameter).Value;
                // The result is Array followed by the element type. For example, a list of doubles
                // gives [Array, double].
                var types = new List<Type>() { typeof(Array) };

                Type t;
                // Enum element types are exposed as string, the same as scalar enum parameters.
                if (typeof(Enum).IsAssignableFrom(v.ElementType))
                {
                    t = typeof(string);
                }
                else
                {
                    t = v.ElementType;
                }
                // Only double, int, bool and string are expected as exposed element types.
                AssertUtil.DebugAssert(string.Format("DataObjectUtil.GetUnderlyingTypes(Parameter key={0})", p.Key),
                    t == typeof(double) || t == typeof(int) || t == typeof(bool) || t == typeof(string),
                    "Unsupported type(" + t.ToString() + ") is about to be exposed by property API.");

                types.Add(t);
                return types;
            }
            AssertUtil.DebugAssert("DataObjectUtil.GetUnderlyingTypes()", false,
                string.Format("cannot get underlying types of the given Parameter: type={0}, key={1}",
                type, p.Key));
            return null;
        }
        
        static List<Type> GetUnderlyingTypes(IParameterArray pa)
        {
            // The element types come from pa[0], so an array of int parameters gives [Array, int].
            var types = new List<Type> { typeof (Array) };
            types.AddRange(GetUnderlyingTypes(pa[0]));
            return types;
        }
    }
}
