using System;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Contains the set item informatiom used for the Generic Set.
    /// </summary>
    /// <typeparam name="T">
    /// Type of member parameter to be set.
    /// </typeparam>
    public class SetItemInfo<T>
    {
        /// <summary>
        /// Null until DebugName is assigned; no constructor sets it.
        /// </summary>
        private string m_DebugName;
        private T m_Parm;
        private string m_ScpiSubnodeName;
        private string m_ScpiCommand;
        private object m_Key;
        private bool m_HasScpiSetCmd;
        private bool m_HasScpiQueryCmd;
        private bool m_RecieveBroadcastSettings;

        /// <summary>
        /// Construct a GEneric Set item Info
        /// </summary>
        /// <param name="memberParm">Parm to be set</param>
        /// <param name="scpiSubnodeName">subnode</param>
        /// <param name="key">key</param>
        /// <param name="createScpiSet">whether to create scpiSet</param>
        /// <param name="createScpiQuery">whether o create scpi query</param>
        public SetItemInfo(T memberParm, string scpiSubnodeName, object key, bool createScpiSet, bool createScpiQuery)
        {
            m_Parm = memberParm;
            m_ScpiSubnodeName = scpiSubnodeName;
            m_Key = key;
            m_HasScpiSetCmd = createScpiSet;
            m_HasScpiQueryCmd = createScpiQuery;
            // Every item starts out receiving broadcast settings; only the
            // ReceiveBroadcastSettings setter can turn this off.
            m_RecieveBroadcastSettings = true;

            // if it is not within a scpiSubnodeName, prepend with ":"
            if (scpiSubnodeName.StartsWith(":") || scpiSubnodeName.StartsWith("[:"))
            {
                m_ScpiSubnodeName = scpiSubnodeName;
            }
            else
            {
                // Names already starting with ":" or "[:" are kept, so "[:SENSe]" stays as is
                // while "FREQ" becomes ":FREQ". scpiSubnodeName must not be null, because
                // StartsWith throws before this point.
                m_ScpiSubnodeName = ":" + scpiSubnodeName;
            }
        }

        /// <summary>
        /// Shorthand that enables both the SCPI set and query commands.
        /// </summary>
        public SetItemInfo(T memberParm, string scpiSubnodeName, object key) : this(memberParm, scpiSubnodeName, key, true, true)
        { }

        public T TypedParm
        {
            get { return m_Parm; }
        }
        /// <summary>
        /// Always starts with ":" or "[:" after construction.
        /// </summary>
        public string ScipSubnode
        {
            get { return m_ScpiSubnodeName; }
        }
        /// <summary>
        /// Null until assigned; the constructors never set it.
        /// </summary>
        public string ScpiCommand
        {
            get { return m_ScpiCommand; }
            set { m_ScpiCommand = value; }
        }
        public object Key
        {
            get { return m_Key; }
        }
        public bool HasScpiSetCommand
        {
            get { return m_HasScpiSetCmd; }
        }
        public bool HasScpiQueryCommand
        {
            get { return m_HasScpiQueryCmd; }
        }
        public bool ReceiveBroadcastSettings
        {
            get { return m_RecieveBroadcastSettings; }
            set { m_RecieveBroadcastSettings = value; }
        }
        public string DebugName
        {
            get { return m_DebugName; }
            set { m_DebugName = value; }
        }
    }
}
