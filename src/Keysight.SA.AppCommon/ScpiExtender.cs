using System;
using System.Collections;
using System.Collections.Generic;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;
using Keysight.SA.Data.CdfExtensions;

namespace Keysight.SA.AppCommon
{
    /// <summary>
    /// Collects the SCPI commands, queries and aliases of a measurement's parameters by header path.
    /// The SCPI factory builds them into its tree (SAScpiFactory.AddScpiExtender); each parameter
    /// supplies its command and query through its OnCreateScpi* overrides.
    /// </summary>
    public class ScpiExtender
    {
        /// <summary>
        /// One header path registered for a parameter or parameter array.
        /// </summary>
        public class Entry
        {
            private readonly object m_parameter;
            private readonly string m_path;
            private readonly bool m_command;
            private readonly bool m_query;
            private readonly bool m_alias;

            public Entry(object parameter, string path, bool command, bool query, bool alias)
            {
                m_parameter = parameter;
                m_path = path;
                m_command = command;
                m_query = query;
                m_alias = alias;
            }

            public object Parameter
            {
                get { return m_parameter; }
            }

            public string Path
            {
                get { return m_path; }
            }

            public bool IsCommand
            {
                get { return m_command; }
            }

            public bool IsQuery
            {
                get { return m_query; }
            }

            public bool IsAlias
            {
                get { return m_alias; }
            }
        }

        private readonly List<Entry> m_entries = new List<Entry>();
        private readonly Dictionary<object, ScpiCommand> m_commands = new Dictionary<object, ScpiCommand>();
        private readonly Dictionary<object, ScpiQuery> m_queries = new Dictionary<object, ScpiQuery>();
        private readonly Dictionary<object, SANumericSuffixDataElement> m_suffixes = new Dictionary<object, SANumericSuffixDataElement>();

        /// <summary>
        /// The registered paths, in the order they were set.
        /// </summary>
        public IList<Entry> Entries
        {
            get { return m_entries.AsReadOnly(); }
        }

        /// <summary>
        /// Registers the parameter's SCPI command at a header path.
        /// </summary>
        public void SetScpiCommand(object parameter, string command)
        {
            m_entries.Add(new Entry(parameter, command, true, false, false));
        }

        /// <summary>
        /// Registers the parameter's SCPI query at a header path (without the '?').
        /// </summary>
        public void SetScpiQuery(object parameter, string query)
        {
            m_entries.Add(new Entry(parameter, query, false, true, false));
        }

        /// <summary>
        /// Registers another header path for the parameter's command and/or query.
        /// </summary>
        public void SetScpiAlias(object parameter, string alias, bool command, bool query)
        {
            m_entries.Add(new Entry(parameter, alias, command, query, true));
        }

        /// <summary>
        /// The header path of the parameter's command (its query's when it has no command), or null.
        /// </summary>
        public string GetScpiCommand(object parameter)
        {
            string queryPath = null;
            foreach (Entry entry in m_entries)
            {
                if (ReferenceEquals(entry.Parameter, parameter) && !entry.IsAlias)
                {
                    if (entry.IsCommand)
                    {
                        return entry.Path;
                    }
                    if (queryPath == null)
                    {
                        queryPath = entry.Path;
                    }
                }
            }
            return queryPath;
        }

        /// <summary>
        /// The header path of a parameter array's command, or null.
        /// </summary>
        public string GetArrayScpiCommand(object parameterArray)
        {
            return GetScpiCommand(parameterArray);
        }

        /// <summary>
        /// The SCPI command of a registered parameter, created once through its OnCreateScpiCommand.
        /// Null when the parameter makes none.
        /// </summary>
        public ScpiCommand GetCommand(object parameter)
        {
            ScpiCommand command;
            if (!m_commands.TryGetValue(parameter, out command))
            {
                IScpiProvider provider = parameter as IScpiProvider;
                command = provider == null ? null : provider.CreateScpiCommand(GetNumericSuffix(parameter));
                m_commands[parameter] = command;
            }
            return command;
        }

        /// <summary>
        /// The SCPI query of a registered parameter, created once through its OnCreateScpiQuery.
        /// Null when the parameter makes none.
        /// </summary>
        public ScpiQuery GetQuery(object parameter)
        {
            ScpiQuery query;
            if (!m_queries.TryGetValue(parameter, out query))
            {
                IScpiProvider provider = parameter as IScpiProvider;
                query = provider == null ? null : provider.CreateScpiQuery(GetNumericSuffix(parameter));
                m_queries[parameter] = query;
            }
            return query;
        }

        /// <summary>
        /// The SCPI form of a parameter's value by its type: ON|OFF for a boolean, a quoted string, an enum
        /// member by its member info's SCPI string (where that is only a member's name, by EnumParameter.ScpiNameOf),
        /// a whole number, else a number with unit suffixes. Null for a parameter with no value type of these.
        /// </summary>
        public static ScpiParameter CreateScpiParameter(IParameter parameter)
        {
            object value = parameter.DataElement.Value;
            if (value is bool)
            {
                return new BoolParameter(parameter.DataElement);
            }
            if (value is string)
            {
                return new Keysight.Ccl.Api.UI.Scpi.StringParameter(parameter.DataElement);
            }
            if (value is Enum)
            {
                Keysight.Ccl.Api.UI.Scpi.EnumParameter enumParameter = new Keysight.Ccl.Api.UI.Scpi.EnumParameter(parameter.DataElement);
                IEnumParameter enumSetting = parameter as IEnumParameter;
                if (enumSetting != null && enumSetting.Members.Count > 0)
                {
                    Hashtable names = new Hashtable();
                    foreach (DictionaryEntry entry in enumSetting.Members)
                    {
                        EnumMemberInfo info = (EnumMemberInfo)entry.Value;
                        names[info.EnumValue] = string.IsNullOrEmpty(info.SCPIString) || Enum.IsDefined(info.EnumValue.GetType(), info.SCPIString) ?
                            Keysight.Ccl.Api.UI.Scpi.EnumParameter.ScpiNameOf(info.EnumValue) : info.SCPIString;
                    }
                    enumParameter.ScpiNames = names;
                }
                return enumParameter;
            }
            if (value is int || value is short || value is byte)
            {
                return new ScpiNumericParameter<int>(parameter.DataElement);
            }
            if (value is long)
            {
                return new ScpiNumericParameter<long>(parameter.DataElement);
            }
            if (value is double || value is float)
            {
                return new Keysight.Ccl.Api.UI.Scpi.QuantityParameter(parameter.DataElement);
            }
            return null;
        }

        /// <summary>
        /// The numeric suffix element of a parameter's nodes (suffix 1 only, unless the parameter array widens it).
        /// </summary>
        public SANumericSuffixDataElement GetNumericSuffix(object parameter)
        {
            SANumericSuffixDataElement suffix;
            if (!m_suffixes.TryGetValue(parameter, out suffix))
            {
                suffix = new SANumericSuffixDataElement(1, 1, 1);
                m_suffixes[parameter] = suffix;
            }
            return suffix;
        }
    }
}
