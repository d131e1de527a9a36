/*
 * Returns a value looked up by key in a non-generic dictionary, handing it back as the indexer
 * gave it; expectedType is only passed to a check that exists in DEBUG builds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace Agilent.SA.Utils
{
    public class DicUtil
    {
        public static object/* actual expectedType*/ SafeBind(IDictionary dic, object key, Type expectedType)
        {
            // The lookup runs before the check and nothing is cast, so callers still cast the
            // result themselves.
            object value = dic[key];
            NullCheck(dic, key, expectedType);
            return value;
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method, and the evaluation of its
        /// arguments, from builds without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void NullCheck(IDictionary dic, object key, Type expectedType)
        {
            if (dic == null)
            {
                return;
            }
            if (key == null)
            {
                return;
            }
            object value = dic[key];
            if (value == null)
            {
                return;
            }
            if (!expectedType.IsInstanceOfType(value) &&
                !value.GetType().IsSubclassOf(expectedType))
            {
                return;
            }
        }
    }
}
