using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// A catalogable trace switch
    /// Every instance is registered in a static catalog keyed by its display name.
    /// The list of registered switches with level and description can be retrieved by getting the property RegisteredList.
    /// </summary>
    public class DiagTraceSwitch : TraceSwitch, IDisposable
    {
        /// <summary>
        /// Static catalog shared by all switches, keyed by DisplayName and locked on itself. Being
        /// sorted, RegisteredList lines come out in key order.
        /// </summary>
        private static SortedDictionary<string, TraceSwitch> m_registeredInstances = new SortedDictionary<string, TraceSwitch>();

        /// <summary>
        /// Instantiate a DiagTraceSwitch without a default switch value
        /// </summary>
        /// <param name="displayName">collaborative short uppercase switch name - also used for indexing</param>
        /// <param name="description">collaborative short description string</param>
        public DiagTraceSwitch(string displayName, string description)
            : base(displayName, description)
        {
            RegisterTraceSwitch(this);
        }

        /// <summary>
        /// Instantiate a DiagTraceSwitch
        /// </summary>
        /// <param name="displayName">collaborative short uppercase switch name - also used for indexing</param>
        /// <param name="description">collaborative short description string</param>
        /// <param name="defaultSwitchValue">Initial switch level (0=off, 1=error, 2=warning, 3=info, 4=verbose)</param>
        public DiagTraceSwitch(string displayName, string description, string defaultSwitchValue)
            : base(displayName, description, defaultSwitchValue)
        {
            // Apply the default only when the base left the switch at Off. Any string other than
            // "1" to "4" maps to Off.
            if (!string.IsNullOrEmpty(defaultSwitchValue) && Level == 0)
            {
                TraceLevel level = TraceLevel.Off;
                switch(defaultSwitchValue)
                {
                    case "1":
                        level = TraceLevel.Error;
                        break;
                    case "2":
                        level = TraceLevel.Warning;
                        break;
                    case "3":
                        level = TraceLevel.Info;
                        break;
                    case "4":
                        level = TraceLevel.Verbose;
                        break;
                    default:
                        level = TraceLevel.Off;
                        break;
                }
                // The default can only raise the level, never lower it.
                if (level > Level)
                {
                    Level = level;
                }

            }
            // Registration comes after the level is settled, so the catalog never holds this
            // switch at its pre-default level.
            RegisterTraceSwitch(this);
        }

        #region "Static Methods"
        /// <summary>
        /// A means to manually register a TraceSwitch to be part of the catalog...
        /// </summary>
        /// <remarks>This happens automatically for any DiagTraceSwitch instantiation; however, it also provides functionality to enroll any existing TraceSwitch instance into the catalog</remarks>
        /// <param name="traceSwitch"></param>
        public static void RegisterTraceSwitch(TraceSwitch traceSwitch)
        {
            lock (m_registeredInstances)
            {
                // The first switch registered under a name keeps the entry. A later switch with
                // the same DisplayName is silently left out of the catalog.
                if (!m_registeredInstances.ContainsKey(traceSwitch.DisplayName))
                    m_registeredInstances.Add(traceSwitch.DisplayName, traceSwitch);
            }
        }

        /// <summary>
        /// A means to manually unregister a TraceSwitch to remove it from the catalog...
        /// </summary>
        /// <remarks>This happens automatically within the Dispose implementation; however, it also provides functionality to remove any existing TraceSwitch instance from the catalog</remarks>
        /// <param name="traceSwitch"></param>
        public static void UnregisterTraceSwitch(TraceSwitch traceSwitch)
        {
            lock (m_registeredInstances)
            {
                String keyName = null;
                // If the name is held by a different switch, nothing is removed.
                if (m_registeredInstances.ContainsKey(traceSwitch.DisplayName))
                {
                    if (m_registeredInstances[traceSwitch.DisplayName] == traceSwitch)
                    {
                        keyName = traceSwitch.DisplayName;
                    }
                }
                else
                {
                    // When the name is not a key, search by reference and remove the first entry
                    // that holds this switch.
                    foreach (string key in m_registeredInstances.Keys)
                    {
                        if (m_registeredInstances[key] == traceSwitch)
                        {
                            keyName = key;
                            break;
                        }
                    }
                }
                // keyName stays null when the switch is not in the catalog, making the call a
                // no-op.
                if (!string.IsNullOrEmpty(keyName))
                    m_registeredInstances.Remove(keyName);
            }
        }

        /// <summary>
        /// Returns a string list of registered TraceSwitches annotated with level and description
        /// </summary>
        public static List<string> RegisteredList
        {
            get
            {
                List<string> list = new List<string>();
                lock (m_registeredInstances)
                {
                    // With an empty catalog neither loop runs and an empty list is returned, so
                    // the column values are never used.
                    int maxKeyChars = Int32.MinValue;
                    int maxLevelChars = Int32.MinValue;

                    foreach( string key in m_registeredInstances.Keys )
                    {
                        if (key.Length > maxKeyChars)
                            maxKeyChars = key.Length;
                        int levelLen = m_registeredInstances[key].Level.ToString().Length;
                        if (levelLen > maxLevelChars)
                            maxLevelChars = levelLen;
                    }


                    //  starting with column arithmetic
                    //  width of key string (quoted...+2) + 2 means step over to level column
                    int levelCol = 1 + maxKeyChars + 3;
                    //  width of level string +2 means  step over to description column..
                    int descriptionCol = levelCol + maxLevelChars + 2;
                    // Example: keys "AB" and "TRACE" with longest level "Verbose" give levelCol =
                    // 1+5+3 = 9 and descriptionCol = 9+7+2 = 18. "\"AB\", " is 6 chars and gets 3
                    // pad spaces. Adding "Off, " makes 14 chars, which gets 4 more.
                    foreach (string key in m_registeredInstances.Keys)
                    {
                        TraceSwitch ts = m_registeredInstances[key];
                        StringBuilder line = new StringBuilder();
                        line.Append("\"");
                        line.Append(key);
                        line.Append("\", ");
                        int size = levelCol - line.Length;
                        // Pad only when the line is short of the column. The longest key and
                        // longest level land on it exactly.
                        if (size>0)
                            line.Append(' ', size);
                        line.Append(ts.Level.ToString());
                        line.Append(", ");
                        size = descriptionCol - line.Length;
                        if (size > 0)
                            line.Append(' ', size);
                        line.Append("\"");
                        line.Append(ts.Description);
                        line.Append("\"");
                        list.Add(line.ToString());
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Return enum value of trace level for the switch registered with key=DisplayName
        /// </summary>
        /// <param name="displayName">unique switch identifier (usually all caps)</param>
        /// <returns>TraceLevel of the switch or TraceLevel.Off if switch not found</returns>
        public static TraceLevel GetTraceLevel(String displayName)
        {
            lock (m_registeredInstances)
            {
                // Unknown names read as Off, which cannot be told apart from a registered switch
                // set to Off.
                if (m_registeredInstances.ContainsKey(displayName))
                {
                    return m_registeredInstances[displayName].Level;
                }
                else
                {
                    return TraceLevel.Off;
                }
            }
        }

        /// <summary>
        /// Set trace level for the switch registered with key=DisplayName
        /// </summary>
        /// <param name="displayName">unique switch identifier (usually all caps)</param>
        /// <param name="level">enumeration value (i.e. Off, Error, Warning, Info, Verbose)</param>
        public static void SetTraceLevel(String displayName, TraceLevel level)
        {
            lock (m_registeredInstances)
            {
                // Unknown names are silently ignored. No switch is created.
                if (m_registeredInstances.ContainsKey(displayName))
                {
                    m_registeredInstances[displayName].Level = level;
                }
            }
        }
        #endregion
        #region "Instance Methods"
        /// <summary>
        /// Unregisters this switch from the catalog
        /// </summary>
        public void Dispose()
        {
            // Removal is by reference, so another switch registered under the same name stays in
            // the catalog.
            DiagTraceSwitch.UnregisterTraceSwitch(this);
        }
        #endregion
    }
}
