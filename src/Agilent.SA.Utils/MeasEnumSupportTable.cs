using System.Collections;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Support information for a given measurement-level enum value, for
    /// use when generating the measurement-level smart table.
    /// </summary>
    public class MeasEnumSupportEntry
    {
        private MeasEnumSupportLevel m_supportLevel;

        ///<summary>
        /// If the support state changes, hooks should be updated  
        ///</summary>
        public System.EventHandler SupportChanged;

        /// <summary>
        /// Constructor for enum support entry
        /// </summary>
        /// <param name="supportLevel">enum support type</param>
        public MeasEnumSupportEntry(MeasEnumSupportLevel supportLevel)
        {
            m_supportLevel = supportLevel;
        }

        ///<summary>
        /// Current level of support for this entry.  Set value to update.
        ///</summary>
        public MeasEnumSupportLevel SupportLevel
        {
            get { return m_supportLevel; }
            set 
            {
                // Assigning the current level is a no-op, so SupportChanged fires only on an
                // actual change.
                if (m_supportLevel == value)
                {
                    return;
                }
                m_supportLevel = value;
                // Handlers run synchronously after the new level is stored, so they see the
                // updated Enabled, Visible and ConflictExists values.
                if (SupportChanged != null)
                {
                    SupportChanged(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// true if there is a measurement selection conflict with this item
        /// </summary>
        public bool ConflictExists
        {
            get
            {
                switch (m_supportLevel)
                {
                    case MeasEnumSupportLevel.ConflictNoWarning:
                    case MeasEnumSupportLevel.ConflictWithWarning:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True if this button should be enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                switch (m_supportLevel)
                {
                    case MeasEnumSupportLevel.FullSupport:
                    case MeasEnumSupportLevel.ConflictNoWarning:
                    case MeasEnumSupportLevel.ConflictWithWarning:
                        return true;
                    case MeasEnumSupportLevel.DisabledButVisible:
                    case MeasEnumSupportLevel.DisabledAndInvisible:
                        return false;
                    // Any level not listed above counts as enabled, the same as FullSupport.
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Whether selecting this button should cause a warning to appear
        /// </summary>
        public bool RequiresWarning
        {
            get
            {
                return (MeasEnumSupportLevel.ConflictWithWarning == m_supportLevel);
            }
        }

        /// <summary>
        /// Whether the button is visible in the UI
        /// </summary>
        public bool Visible
        {
            get
            {
                // Only DisabledAndInvisible hides the button. DisabledButVisible stays shown, but
                // Enabled returns false for it.
                return (MeasEnumSupportLevel.DisabledAndInvisible != m_supportLevel);
            }
        }

    }

    /// <summary>
    /// Measurement-level enum support table.  Specifies whether a given AMPTD
    /// setup is supported with the instrument in a given mode.
    /// </summary>
    /// <typeparam name="T">The measurement-level enum type that this support
    /// table is for.</typeparam>
    public class MeasEnumSupportTable<T>
    {
        /// <summary>
        /// This level is used only when the indexer first creates an entry. Entries that already
        /// exist keep their own level.
        /// </summary>
        private MeasEnumSupportLevel m_defaultSupportLevel;

        /// <summary>
        /// Default constructor for measurement enum support table
        /// </summary>
        public MeasEnumSupportTable()
            : this(MeasEnumSupportLevel.FullSupport)
        {
        }

        /// <summary>
        /// Keys are boxed T values. Enum values compare by value, so each value maps to exactly one
        /// entry.
        /// </summary>
        private Hashtable m_enumSupportTable = new Hashtable();

        /// <summary>
        /// Constructor for measurement enum support table with default support level
        /// for table entries that aren't specified.
        /// </summary>
        /// <param name="defaultSupport">Default enum support level</param>
        public MeasEnumSupportTable(MeasEnumSupportLevel defaultSupport)
        {
            m_defaultSupportLevel = defaultSupport;
        }

        /// <summary>
        /// Lookup function for the support entries for the measurement-level enum.
        /// </summary>
        /// <param name="enumValue">The measurement-level enum value to lookup
        /// for information.</param>
        /// <returns>Support entry for the requested measurement-level enum</returns>
        public MeasEnumSupportEntry this[T enumValue]
        {
            get
            {
                // Hashtable.Contains throws ArgumentNullException on a null key. A null enumValue
                // is possible only when T is a reference or nullable type.
                if (m_enumSupportTable.Contains(enumValue))
                {
                    return (MeasEnumSupportEntry)m_enumSupportTable[enumValue];
                }
                else
                {
                    // A missing key gets a new entry at the default level, and that entry is
                    // stored. Reading the indexer therefore changes the table. Later lookups
                    // return this same instance, so SupportChanged handlers and level changes made
                    // through it are kept.
                    MeasEnumSupportEntry ret = new MeasEnumSupportEntry(m_defaultSupportLevel);
                    m_enumSupportTable.Add(enumValue, ret);
                    return ret;
                }
            }
        }
    }
}
