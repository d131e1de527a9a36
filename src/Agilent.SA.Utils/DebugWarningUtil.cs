using System;

using Agilent.SA.Types;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Base implementation whose Post overloads do nothing, so warnings are dropped unless a
    /// derived instance has been installed.
    /// </summary>
    public class DebugWarningUtil : IDebugPostWarning  
    {
        // Added as a singleton so that the core-specific implementation of IDebugPostWarning can be 
        // replaced at application startup by calling SetInstance with a derived instance.

        private static DebugWarningUtil _instance;

        protected DebugWarningUtil() { }

        public static DebugWarningUtil Instance
        {
            get
            {
                // Created lazily on first access when no derived instance has been set.
                if (_instance == null)
                {
                    _instance = new DebugWarningUtil();
                }

                return _instance;
            }

            // Protected so only derived classes can replace the shared instance.
            protected set
            {
                _instance = value;
            }
        }

        public virtual void Post(string key, string message)
        {

        }

        public virtual void Post(string key, Exception ex)
        {

        }

        public virtual void Post(string key, string message, Exception ex)
        {

        }
    }
}
