using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using Keysight.Ccl.Api.UI;

using Keysight.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent_SA_InstInterfaces = Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
    #region FrequencySetParameter Class
    /// <summary>
    /// A generic frequency parameter that stands for one of several child parameters chosen by key.
    /// Value, limits and default follow the selected child. Display settings set on the generic are
    /// broadcast to children flagged ReceiveBroadcastSettings. The child array must not be empty,
    /// because every lookup falls back to its first item.
    /// </summary>
    [System.ComponentModel.DesignerCategory("")]
    public abstract class FrequencySetParameter : FrequencyParameter, ISetParameter
    {
        #region Public Properties
        /// <summary>
        /// Gets the selected frequency parameter.
        /// </summary>
        public virtual IFrequencyParameter SelectedFreqParm
        {
            get
            {
                SetItemInfo<IFrequencyParameter> selectedItem = (SetItemInfo<IFrequencyParameter>)m_ParmTable[this.SelectedKey];
                // The Hashtable indexer returns null for a missing key, so a selected key that is
                // not in the table reads as the first item.
                if (selectedItem == null) selectedItem = m_ParmArray[0];

                return selectedItem.TypedParm;
            }
        }

        /// <summary>
        /// Gets or sets the value of the selected key.  Changing the selected key automatically copies
        /// the list information from the selected item into this list.
        /// </summary>
        public virtual object SelectedKey
        {
            get
            {
                return m_SelectedKey;
            }
            set
            {
                // An unknown key selects the default item, or the first item if the default is
                // also missing, rather than throwing.
                object validSelectedKey = CheckKey(value);
                SetItemInfo<IFrequencyParameter> selectedItem = (SetItemInfo<IFrequencyParameter>)m_ParmTable[validSelectedKey];
                if (selectedItem == null) selectedItem = m_ParmArray[0];
                // Selecting the current key again copies nothing; Refresh forces the copy.
                // m_SelectedKey starts null, so the first assignment in the constructor always
                // copies.
                if (m_SelectedKey == selectedItem.Key) return;

                m_SelectedKey = selectedItem.Key;

                // The selected child's bounds, default, value and step providers are copied into
                // the generic, which then mirrors that child until the key changes.
                CopySpecificDataToGeneric(selectedItem);
            }
        }

        /// <summary>
        /// The key to indicate the default selection.
        /// </summary>
        public virtual object DefaultKey
        {
            get
            {
                return m_DefaultKey;
            }
            set
            {
                object validSelectedKey = CheckKey(value);
                SetItemInfo<IFrequencyParameter> item = (SetItemInfo<IFrequencyParameter>)m_ParmTable[validSelectedKey];
                // An unknown key leaves the default unchanged while the current default is in the
                // table. Otherwise the first item becomes the default.
                m_DefaultKey = item.Key;
            }
        }

        /// <summary>
        /// Gets all the frequency subparameters.
        /// </summary>
        public SetItemInfo<IFrequencyParameter>[] ParamArray
        {
            get
            {
                return m_ParmArray;
            }
        }

        /// <summary>
        /// Makes public the SCPI generic command.
        /// </summary>
        public string ScpiGenericCommand
        {
            get
            {
                return m_ScpiGenericCommand;
            }
        }

        /// <summary>
        /// Makes public the debug name.
        /// </summary>
        public string DebugName
        {
            get
            {
                return m_DebugName;
            }
        }

        /// <summary>
        /// Indicates whether the construction process has completed.
        /// </summary>
        protected bool ConstructionComplete
        {
            get
            {
                return m_ConstructionComplete;
            }
        }
        #endregion

        #region Virtual Public Broadcasting Properties
        /// <summary>
        /// Gets or sets a value indicating the units of resolution of the associated <see cref="AcpParameter"/>.
        /// </summary>
        /// <remarks>
        /// Means essentially how many decimal places should be displayed.
        /// </remarks>
        /// <returns>A value indicating the unit of resolution.</returns>
        /// <value>A value indicating the unit of resolution.</value>
        public override Accuracy Accuracy
        {
            get
            {
                return base.Accuracy;
            }
            set
            {
                base.Accuracy = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    // Only children flagged ReceiveBroadcastSettings take the generic setting; the
                    // others keep their own.
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.Accuracy = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the format string for this <see cref="NumericParameter"/>.
        /// </summary>
        /// <remarks>
        /// The format string is a string of the form <i>D,W.P</i> as described at
        /// <see cref="NumericParameter"/>.
        /// <para>
        /// The property <see cref="Accuracy"/> overrides the <see cref="FormatString"/>.
        /// That means if <see cref="Accuracy"/> is set, it will override the <see cref="FormatString"/>,
        /// and will recalculate a new <see cref="FormatString"/> to reflect the new <see cref="Accuracy"/>.
        /// Conversely, setting the <see cref="FormatString"/> will clear the <see cref="Accuracy"/>
        /// because the <see cref="FormatString"/> overrides the <see cref="Accuracy"/>.
        /// </para>
        /// </remarks>
        /// <returns>The format string.</returns>
        /// <value>The format string.</value>
        public override string FormatString
        {
            get
            {
                return base.FormatString;
            }
            set
            {
                base.FormatString = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.FormatString = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the suffix used in the Formatted value.
        /// </summary>
        public override string FormattedValueSuffix
        {
            get
            {
                return base.FormattedValueSuffix;
            }
            set
            {
                base.FormattedValueSuffix = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.FormattedValueSuffix = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this  <see cref="FloatingPointParameter"/> is allowed
        /// to have a value of <see langword="double.NaN"/>.
        /// If this property is <see langword="false"/> (i.e. NaNs are not allowed),
        /// and the value is ever set to NaN, then the new <see cref="Value"/> is set to the current
        /// <see cref="MinValue"/>.
        /// </summary>
        public override bool NanAllowed
        {
            get
            {
                return base.NanAllowed;
            }
            set
            {
                base.NanAllowed = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.NanAllowed = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the object which provides step size values for this control.
        /// </summary>
        public override INumericStepProvider RpgProvider
        {
            get
            {
                return base.RpgProvider;
            }
            set
            {
                base.RpgProvider = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.RpgProvider = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of RPG ticks per revolution.
        /// </summary>
        public override int RpgTicksPerRevolution
        {
            get
            {
                return base.RpgTicksPerRevolution;
            }
            set
            {
                base.RpgTicksPerRevolution = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.RpgTicksPerRevolution = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the object which provides step size values for this control.
        /// </summary>
        public override INumericStepProvider StepProvider
        {
            get
            {
                return base.StepProvider;
            }
            set
            {
                base.StepProvider = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.StepProvider = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the parameter is enabled.
        /// </summary>
        /// <value>True if enabled, false otherwise.</value>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                if (m_ParmArray == null) return;

                for (int i = 0; i < m_ParmArray.Length; i++)
                {
                    if (m_ParmArray[i].ReceiveBroadcastSettings)
                    {
                        m_ParmArray[i].TypedParm.Enabled = value;
                    }
                }
            }
        }
        #endregion

        #region Non-broadcasting Public Properties
        /// <summary>
        /// Gets or sets The value of the parameter.
        /// </summary>
        public override double Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Value, MaxValue and MinValue are not broadcast. They go to the selected child
                // only, and the generic takes the child's result.
                SetGenericValue(value);
            }
        }

        /// <inheritdoc/>>
        public override double MaxValue
        {
            get
            {
                return base.MaxValue;
            }
            set
            {
                SetGenericMaxValue(value);
            }
        }

        /// <inheritdoc/>>
        public override double MinValue
        {
            get
            {
                return base.MinValue;
            }
            set
            {
                SetGenericMinValue(value);
            }
        }
        #endregion

        #region ISetParameter Interface
        /// <summary>
        /// Creates a deep-copy clone of this parameter
        /// </summary>
        /// <returns></returns>
        public abstract ISetParameter CreateClone();
        #endregion

        #region Platform Frequency Limits
        /// <summary>
        /// Gets the platform minimum frequency for the given key.
        /// </summary>
        public abstract double GetPlatformMinFrequency(object key, Hashtable platformDatabase);

        /// <summary>
        /// Gets the platform minimum frequency for the given key, using the given data.
        /// </summary>
        public abstract double GetPlatformMinFrequency(object key, Hashtable platformDatabase, Agilent_SA_InstInterfaces.IDataDictionary data);

        /// <summary>
        /// Gets the platform minimum frequency for the given key from the active IF database.
        /// </summary>
        public abstract double GetPlatformMinFrequency(object key, ActiveIFDatabase activeIfDb);

        /// <summary>
        /// Gets the platform maximum frequency for the given key.
        /// </summary>
        public abstract double GetPlatformMaxFrequency(object key, Hashtable platformDatabase);

        /// <summary>
        /// Gets the platform maximum frequency for the given key, using the given data.
        /// </summary>
        public abstract double GetPlatformMaxFrequency(object key, Hashtable platformDatabase, Agilent_SA_InstInterfaces.IDataDictionary data);

        /// <summary>
        /// Gets the platform maximum frequency for the given key from the active IF database.
        /// </summary>
        public abstract double GetPlatformMaxFrequency(object key, ActiveIFDatabase activeIfDb);
        #endregion

        #region ISetParameter Methods (generic implementations)
        ///// <summary>
        ///// Creates the SCPI for this parameter.
        ///// </summary>
        ///// <param name="scpiExtender">The scpi extender responsible for generating all SCPI functionality.</param>
        public virtual void CreateScpi(ScpiExtender scpiExtender)
        {
            // A base node or parameter name shorter than two characters, such as a bare ":", turns
            // off all SCPI for this set and its children.
            if (m_ScpiBaseNode == null || m_ScpiBaseNode.Length < 2) return;
            if (m_ScpiParmName == null || m_ScpiParmName.Length < 2) return;

            // SCPI for FrequencySetParameter itself
            scpiExtender.SetScpiCommand(this, m_ScpiGenericCommand);
            scpiExtender.SetScpiQuery(this, m_ScpiGenericCommand);

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                SetItemInfo<IFrequencyParameter> parmInfo = m_ParmArray[i];
                // Items without a subnode get no SCPI of their own.
                if (parmInfo.ScipSubnode != null)
                {
                    ISetParameter freqAsSet = parmInfo.TypedParm as ISetParameter;
                    if (freqAsSet != null)
                    {
                        // A nested set builds its commands from its own base node and parameter
                        // name; this set's names are not applied to it.
                        freqAsSet.CreateScpi(scpiExtender);
                    }
                    else if (parmInfo.HasScpiSetCommand || parmInfo.HasScpiQueryCommand)
                    {
                        // The command is a plain concatenation, so base ":A", subnode ":B" and
                        // name ":C" give ":A:B:C". The result is also stored on the item.
                        parmInfo.ScpiCommand = m_ScpiBaseNode + parmInfo.ScipSubnode + m_ScpiParmName;
                        if (parmInfo.HasScpiSetCommand)
                        {
                            scpiExtender.SetScpiCommand(parmInfo.TypedParm, parmInfo.ScpiCommand);
                        }
                        if (parmInfo.HasScpiQueryCommand)
                        {
                            scpiExtender.SetScpiQuery(parmInfo.TypedParm, parmInfo.ScpiCommand);
                        }
                    }
                }
            }
        }

        ///// <summary>
        ///// Gets the parameter to which to save and recall.
        ///// </summary>
        ///// <returns></returns>
        public virtual IParameter GetParameter()
        {
            return this;
        }

        /// <summary>
        /// Gets the parameter for a specific key to which to save and recall.
        /// </summary>
        /// <param name="key">The key to which to save and recall.</param>
        /// <returns></returns>
        public virtual IParameter GetParameter(object key)
        {
            return GetFreqParm(key);
        }

        /// <summary>
        /// Gets the keys in this object.
        /// </summary>
        /// <returns>The keys in this object.</returns>
        public virtual ICollection GetKeys()
        {
            // This is the Hashtable's live key collection, in hash order rather than m_ParmArray
            // order.
            return m_ParmTable.Keys;
        }

        /// <summary>
        /// Gets the default sub-parameter key.
        /// </summary>
        /// <returns>The default sub-parameter.</returns>
        public virtual IParameter GetDefaultParameter()
        {
            SetItemInfo<IFrequencyParameter> defaultParmInfo = (SetItemInfo<IFrequencyParameter>)m_ParmTable[m_DefaultKey];
            // A missing default falls back to the first item.
            if (defaultParmInfo == null) defaultParmInfo = m_ParmArray[0];
            return defaultParmInfo.TypedParm;
        }

        /// <summary>
        /// Gets the default sub-parameter key.
        /// </summary>
        /// <returns>The default sub-parameter key.</returns>
        public virtual object GetDefaultKey()
        {
            return m_DefaultKey;
        }

        /// <summary>
        /// Disables save/recall for this object and all its subobjects.
        /// </summary>
        public virtual void DisableSaveRecall()
        {
            int saveRecallNone = SaveRecallTypes.None;

            this.SaveRecallType = saveRecallNone;

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                IFrequencyParameter parm = (IFrequencyParameter)m_ParmArray[i].TypedParm;

                ISetParameter setParm = parm as ISetParameter;
                // A nested set disables its own children recursively; other children are switched
                // off directly.
                if (setParm != null)
                {
                    setParm.DisableSaveRecall();
                }
                else
                {
                    parm.SaveRecallType = saveRecallNone;
                }
            }
        }

        /// <summary>
        /// Removes this object from the given SCPI table.
        /// </summary>
        /// <param name="scpiTable">The table to check.</param>
        public virtual void RemoveFromScpiTable(Hashtable scpiTable)
        {
            if (scpiTable.Contains(this)) scpiTable.Remove(this);

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                IFrequencyParameter parm = m_ParmArray[i].TypedParm;

                ISetParameter setParm = parm as ISetParameter;
                if (setParm != null)
                {
                    // A nested set removes itself and its own children recursively.
                    setParm.RemoveFromScpiTable(scpiTable);
                }
                else
                {
                    if (scpiTable.Contains(parm)) scpiTable.Remove(parm);
                }
            }
        }
        #endregion

        #region SetParameter Methods
        /// <summary>
        /// Gets all the values of all sub-parameters along with their keys.
        /// </summary>
        /// <returns>The values.  The format of this array is an array of name/value pairs,
        /// so the stored data might look something like this:
        /// {
        ///     {"Key1", value1},
        ///     {"Key2", value2}
        /// }
        /// </returns>
        public virtual object[] GetDataValues()
        {
            object[] result = new object[m_ParmArray.Length];

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                // Keys are stored through KeyToNativeObject and mapped back on recall with
                // NativeObjectToKey, so the two overrides must be inverses for a save/recall round
                // trip.
                object saveDataKey = KeyToNativeObject(m_ParmArray[i].Key);
                object saveDataVal = m_ParmArray[i].TypedParm.Value;

                // Each element is itself an object[2] of key and value, the form that
                // RecallParameterItem(object[], ...) reads back.
                result[i] = new object[] { saveDataKey, saveDataVal };
            }

            return result;
        }

        /// <summary>
        /// Sets all values based on the given array.
        /// </summary>
        /// <param name="values">The array of values - see the comments in GetValues for the general format,
        /// but this method also accepts the format used by SetValue(double value).</param>
        public virtual void SetDataValues(object values)
        {
            // A null argument leaves every value unchanged. Any other input resets all keys it
            // does not supply to their defaults.
            if (values == null) return;

            /// Create a hashtable to track which values have been set.
            int i = 0;
            // Every key starts as not set. The last loop resets the entries still false to their
            // DefaultValue, so a partial list clears the missing entries rather than keeping them.
            Hashtable setKeySet = new Hashtable();
            for (i = 0; i < m_ParmArray.Length; i++)
            {
                /// Initialize all entries to false.
                setKeySet.Add(m_ParmArray[i].Key, false);
            }

            /// Cast the incoming data as an array of objects where each element is
            /// either an object[2] holding the key in element 0 and the value in element 1,
            /// a FrequencySetParameter.SaveRecallEntry, or something that can be converted to double
            /// which must be the value for the default key
            object[] items = values as object[];
            if (items != null)
            {
                for (i = 0; i < items.Length; i++)
                {
                    if (items[i] is FrequencySetParameter.SaveRecallEntry)
                    {
                        FrequencySetParameter.SaveRecallEntry entry = items[i] as FrequencySetParameter.SaveRecallEntry;
                        RecallParameterItem(entry, setKeySet);
                    }
                    else if (items[i] is Object[])
                    {
                        object[] item = items[i] as object[];
                        RecallParameterItem(item, setKeySet);
                    }
                }
            }
            else
            {
                // A scalar is treated as the value of the default key. If it cannot be converted
                // to double, the exception is swallowed and every entry is reset to its default.
                try
                {
                    object result = System.Convert.ChangeType(values, typeof(double));
                    if (result != null)
                    {
                        IFrequencyParameter defParm = this.GetDefaultParameter() as IFrequencyParameter;

                        defParm.Value = (double)result;
                        setKeySet[m_DefaultKey] = true;
                    }
                }
                catch (Exception)
                { }
            }

            /// Set all the values which were not actually in the values
            /// array but will be in the m_ParmTable, to the FreqParm's
            /// default values.
            for (i = 0; i < m_ParmArray.Length; i++)
            {
                SetItemInfo<IFrequencyParameter> parmInfo = m_ParmArray[i];
                // The cast holds because every key of m_ParmArray was entered above.
                bool entrySetValue = (bool)setKeySet[parmInfo.Key];
                if (!entrySetValue)
                {
                    parmInfo.TypedParm.Value = parmInfo.TypedParm.DefaultValue;
                }
            }
        }

        /// <summary>
        /// Stores an entry into a FrequencySetParameter
        /// </summary>
        [Serializable()]
        internal class SaveRecallEntry
        {
            /// <summary>
            /// Holds one key/value pair. It is marked Serializable so it can be stored and read
            /// back as an object.
            /// </summary>
            public SaveRecallEntry(Object key, double value)
            {
                m_Key = key;
                m_Value = value;
            }

            public Object Key { get { return m_Key; } }
            public double Value { get { return m_Value; } }

            private Object m_Key;
            private double m_Value;
        }

        /// <summary>
        /// Recalls a single entry by loading a SaveRecallEntry object
        /// </summary>
        /// <param name="entry">SaveRecallEntry to recall</param>
        /// <param name="entrySet">Existing entry tracker</param>
        /// <remarks>This version is needed for entries created by older software</remarks>
        private void RecallParameterItem(SaveRecallEntry entry, Hashtable entrySet)
        {
            if (null != entry)
            {
                // An entry whose key is not in this set is ignored, and its slot is later reset to
                // its default.
                if ( m_ParmTable.Contains(entry.Key) )
                {
                    SetItemInfo<IFrequencyParameter> parmInfo = (SetItemInfo<IFrequencyParameter>)m_ParmTable[entry.Key];
                    parmInfo.TypedParm.Value = entry.Value;
                    entrySet[parmInfo.Key] = true;
                }
            }
        }

        /// <summary>
        /// Recalls a single entry that is encoded in an object[]
        /// </summary>
        /// <param name="savedData">object[] containing saved data</param>
        /// <param name="entrySet">Existing entry tracker</param>
        /// <remarks>This version is needed for new instruments that cannot store objects</remarks>
        /// savedData should contain:
        ///     [0] = Key name (string)
        ///     [1] = Key value (double
        private void RecallParameterItem(object[] savedData, Hashtable entrySet)
        {
            bool entryRecalled = false;
            // Only a two-element array whose second element is a boxed double is accepted. A boxed
            // int or float, or an unknown key, is not recalled and produces the warning below.
            if (savedData.Length == 2)
            {
                if (savedData[1] is double)
                {
                    try
                    {
                        object key = NativeObjectToKey(savedData[0]);
                        if (m_ParmTable.Contains(key))
                        {
                            SetItemInfo<IFrequencyParameter> parmInfo = (SetItemInfo<IFrequencyParameter>)m_ParmTable[key];
                            parmInfo.TypedParm.Value = (double)savedData[1];
                            entrySet[parmInfo.Key] = true;
                            entryRecalled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from key conversion or from the child's setter is logged
                        // here and then also reported as a failed recall.
                        string exMsg = String.Format("{0} recalling data for FrequencySetParameter.Key={1}", ex.GetType().Name, this.Key);
                        MessageLogger.Instance.PublishException(exMsg, ex);                       
                    }
                }
            }
            if (!entryRecalled)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("Cannot recall '");
                for (int i = 0; i < savedData.Length; i++ )
                {
                    if (i!= 0)
                    {
                        sb.Append("; ");
                    }
                    // Each element is written as type=value, so {"K", 5} logs "Cannot recall
                    // 'String=K; Int32=5'". A null element prints as "=".
                    sb.AppendFormat("{0}={1}", savedData[i]?.GetType().Name, savedData[i]);
                }
                sb.Append("'");
                MessageLogger.Instance.PublishData(sb.ToString(), EventLogEntryType.Warning);
            }
        }

        protected abstract object KeyToNativeObject(object key);

        protected abstract object NativeObjectToKey(object savedKey);
        #endregion

        #region Instance Methods

        /// <summary>
        /// Refreshes the value of the displayed frequency parameter
        /// </summary>
        public virtual void Refresh()
        {
            object validSelectedKey = CheckKey(m_SelectedKey);
            SetItemInfo<IFrequencyParameter> selectedItem = (SetItemInfo<IFrequencyParameter>)m_ParmTable[validSelectedKey];
            if (selectedItem == null) selectedItem = m_ParmArray[0];

            /// Copy to the generic the values of the selected item.  Note that unlike when switching keys,
            /// we don't test to see if the keys are equal before copying.  We always want this parameter's
            /// values updated to those of the item.
            this.CopySpecificDataToGeneric(selectedItem);
        }

        /// <summary>
        /// Gets the parameter indexed by this key.
        /// </summary>
        /// <param name="key">The key whose parameter to get.</param>
        /// <returns>The subparameter or null if none exists with the given key.</returns>
        public IFrequencyParameter GetFreqParm(object key)
        {
            object validSelectedKey = CheckKey(key);
            SetItemInfo<IFrequencyParameter> parmInfo = (SetItemInfo<IFrequencyParameter>)m_ParmTable[validSelectedKey];
            if (parmInfo == null) parmInfo = m_ParmArray[0];
            return parmInfo.TypedParm;
        }

        /// <summary>
        /// Gets the parameter info indexed by this key.
        /// </summary>
        /// <param name="key">The key whose parameter to get.</param>
        /// <returns>The subparameter or null if none exists with the given key.</returns>
        public SetItemInfo<IFrequencyParameter> GetFreqItemInfo(object key)
        {
            object validSelectedKey = CheckKey(key);
            SetItemInfo<IFrequencyParameter> parmInfo = (SetItemInfo<IFrequencyParameter>)m_ParmTable[validSelectedKey];
            // Never null while the array is non-empty: a key that is not in the table gives the
            // default or the first item.
            if (parmInfo == null) parmInfo = m_ParmArray[0];
            return parmInfo;
        }

        /// <summary>
        /// Sets the tree of values from one FrequencySetParameter to this FrequencySetParameter
        /// </summary>
        /// <param name="srcParam">Source parameter to get values from</param>
        protected void SetTreeOfValues(FrequencySetParameter srcParam)
        {
            // Keys come from the source. A key that this set lacks resolves through GetFreqParm to
            // this set's default or first item, which then receives that source value.
            foreach (object key in srcParam.GetKeys())
            {
                IFrequencyParameter srcChild = srcParam.GetFreqParm(key);
                IFrequencyParameter dstChild = this.GetFreqParm(key);
                if (null != srcChild || null != dstChild)
                {
                    // Nested sets are copied key by key recursively rather than through Value, so
                    // their unselected children are copied as well.
                    if ((srcChild is FrequencySetParameter) && (dstChild is FrequencySetParameter))
                    {
                        FrequencySetParameter dstChildSet = (FrequencySetParameter)dstChild;
                        dstChildSet.SetTreeOfValues(srcChild as FrequencySetParameter);
                    }
                    else
                    {
                        // Writing only on a difference avoids raising ValueChanged for children
                        // that already match.
                        if (dstChild.Value != srcChild.Value)
                        {
                            dstChild.Value = srcChild.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the DefaultValueChanged event received from any specific parameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the default value should
        /// only track the selected value's default and not the other item's default.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_DefaultValueChanged(object sender, EventArgs e)
        {
            IFrequencyParameter specificParm = SenderToFreqParam(sender);
            if (!SenderIsSelected(specificParm)) return;

            /// If the local set is in process, then don't try to set the generic to
            /// this value because this value must have been copied from the generic.
            if (m_LocalSetInProcess) return;
            m_LocalSetInProcess = true;

            this.DefaultValue = specificParm.DefaultValue;

            m_LocalSetInProcess = false;
        }

        /// <summary>
        /// Handles the MinValueChanged event received from any specific parameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the default value should
        /// only track the selected value's default and not the other item's default.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a <see cref="FrequencySubParameter"/>.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_MinChanged(object sender, EventArgs e)
        {
            IFrequencyParameter specificParm = SenderToFreqParam(sender);
            if (!SenderIsSelected(specificParm)) return;

            /// If the local set is in process, then don't try to set the generic to
            /// this value because this value must have been copied from the generic.
            if (m_LocalSetInProcess) return;
            m_LocalSetInProcess = true;

            this.MinValue = specificParm.MinValue;

            m_LocalSetInProcess = false;
        }

        /// <summary>
        /// Handles the MaxValueChanged event received from any specific parameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the default value should
        /// only track the selected value's default and not the other item's default.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a <see cref="FrequencySubParameter"/>.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_MaxChanged(object sender, EventArgs e)
        {
            IFrequencyParameter specificParm = SenderToFreqParam(sender);
            if (!SenderIsSelected(specificParm)) return;

            /// If the local set is in process, then don't try to set the generic to
            /// this value because this value must have been copied from the generic.
            if (m_LocalSetInProcess) return;
            m_LocalSetInProcess = true;

            this.MaxValue = specificParm.MaxValue;

            m_LocalSetInProcess = false;
        }

        /// <summary>
        /// Handles the StepProviderChanged event received from any specific parameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the default value should
        /// only track the selected value's default and not the other item's default.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a <see cref="FrequencySubParameter"/>.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_StepProviderChanged(object sender, EventArgs e)
        {
            IFrequencyParameter specificParm = SenderToFreqParam(sender);
            if (!SenderIsSelected(specificParm)) return;

            /// If the local set is in process, then don't try to set the generic to
            /// this value because this value must have been copied from the generic.
            if (m_LocalSetInProcess) return;
            m_LocalSetInProcess = true;

            // Both providers follow the selected child, although only StepProviderChanged is
            // subscribed.
            this.StepProvider = specificParm.StepProvider;
            this.RpgProvider = specificParm.RpgProvider;

            m_LocalSetInProcess = false;
        }

        /// <summary>
        /// Handles the ValueChanged event received from any specific FrequencyParameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the generic value should
        /// only track the selected value of the specifics.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_ValueChanged(object sender, EventArgs e)
        {
            IFrequencyParameter specificParm = SenderToFreqParam(sender);
            // A change in a non-selected child does not touch the generic. It is reported through
            // UnselectedValueChanged instead, with this set as the sender.
            if (!SenderIsSelected(specificParm))
            {
                if (null != UnselectedValueChanged)
                {
                    UnselectedValueChanged(this, EventArgs.Empty);
                }
                return;
            }

            /// If the local set is in process, then don't try to set the generic to
            /// this value because this value must have been copied from the generic.
            if (m_LocalSetInProcess)
            {
                return;
            }
            // The flag is set before writing the generic. The child's own ValueChanged, raised
            // when SetGenericValue writes back to it, then returns at the check above instead of
            // recursing.
            m_LocalSetInProcess = true;

            // oldValue records the child value before the generic is written, so a change made to
            // the child by that write can be detected below.
            double oldValue = specificParm.Value;
            this.Value = specificParm.Value;
            /// It's possible that the generic value can not match the specific value because
            /// of min/max limits and such.  However, we still want the specific members to match
            /// so if the generic is different, change the specific
            if (!(oldValue.Equals(specificParm.Value)))
            {
                if (!(this.Value.Equals(specificParm.Value)))
                {
                    this.Value = specificParm.Value;
                }
            }

            m_LocalSetInProcess = false;

        }

        /// <summary>
        /// Handles the UnselectedValueChanged event received from any specific FrequencySetParameter.  This method only responds if
        /// <paramref name="sender"/> is the selected parameter, most notably because the generic value should
        /// only track the selected value of the specifics.
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnSpecificParm_UnselectedValueChanged(object sender, EventArgs e)
        {
            if (null != UnselectedValueChanged)
            {
                UnselectedValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the DisplayNameChanged event received from this instance (the generic).
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnGenericParm_DisplayNameChanged(object sender, EventArgs e)
        {
            if (m_ParmArray == null) return;

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                if (m_ParmArray[i].ReceiveBroadcastSettings)
                {
                    // Only children with ReceiveBroadcastSettings follow the generic; the others
                    // keep their own display name.
                    m_ParmArray[i].TypedParm.DisplayName = this.DisplayName;
                }
            }
        }

        /// <summary>
        /// Handles the DisplayNameGetMethodChanged event received from this instance (the generic).
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnGenericParm_DisplayNameGetMethodChanged(object sender, EventArgs e)
        {
            if (m_ParmArray == null) return;

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                if (m_ParmArray[i].ReceiveBroadcastSettings)
                {
                    m_ParmArray[i].TypedParm.DisplayNameGetMethod = this.DisplayNameGetMethod;
                }
            }
        }

        /// <summary>
        /// Handles the KeyChanged event received from this instance (the generic).
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnGenericParm_KeyChanged(object sender, EventArgs e)
        {
            if (m_ParmArray == null) return;

            for (int i = 0; i < m_ParmArray.Length; i++)
            {
                if (m_ParmArray[i].ReceiveBroadcastSettings)
                {
                    // A child's key is this key followed by the item's SCPI subnode, so renaming
                    // the generic renames every broadcasting child.
                    m_ParmArray[i].TypedParm.Key = this.Key + m_ParmArray[i].ScipSubnode;
                }
            }
        }

        /// <summary>
        /// Handles the ValueChanged event received from this instance (the generic).
        /// </summary>
        /// <param name="sender">The object for which the property was changed, must be a FrequencyParameter.</param>
        /// <param name="e">Additional information on the event.</param>
        protected virtual void OnGenericParm_ValueChanged(object sender, EventArgs e)
        {
            // Pushes the generic value back down to the selected child. Re-entry through
            // SetGenericValue finds both values equal and stops.
            this.SetGenericValue(this.Value);
        }
        #endregion

        #region Event Subscription Methods
        /// <summary>
        /// Subscribes to relevant change events from this instance (the generic).
        /// </summary>
        protected virtual void SubscribeToGenericParmChangeEvents()
        {
            this.ValueChanged += OnGenericParm_ValueChanged;
            this.DisplayNameChanged += OnGenericParm_DisplayNameChanged;
            this.DisplayNameGetMethodChanged += OnGenericParm_DisplayNameGetMethodChanged;
            this.KeyChanged += OnGenericParm_KeyChanged;
        }

        /// <summary>
        /// Subscribes to relevant change events from a specific parameter.
        /// </summary>
        protected virtual void SubscribeToSpecificParmChangeEvents(
            SetItemInfo<IFrequencyParameter> curItem
        )
        {
            IFrequencyParameter parm = curItem.TypedParm;

            parm.ValueChanged += OnSpecificParm_ValueChanged;
            parm.MaxValueChanged += OnSpecificParm_MaxChanged;
            parm.MinValueChanged += OnSpecificParm_MinChanged;
            parm.StepProviderChanged += OnSpecificParm_StepProviderChanged;
            parm.DefaultValueChanged += OnSpecificParm_DefaultValueChanged;
            FrequencySetParameter freqSetParm = parm as FrequencySetParameter;
            if (null != freqSetParm)
            {
                // UnselectedValueChanged from a nested set is re-raised from this set, whichever
                // child is selected.
                freqSetParm.UnselectedValueChanged += OnSpecificParm_UnselectedValueChanged;
            }
        }

        /// <summary>
        /// Subscribes to changes in the selection criteria.
        /// </summary>
        /// <remarks><para>
        /// This method must be aware of the debug name, for error messages and get it right from the instance.
        /// </para></remarks>
        protected abstract void OnSelectionCriteriaChange(object sender, EventArgs e);

        /// <summary>
        /// Subscribes to the Selection Criteria.  Subscriptions are not automatically
        /// removed since this object the source of the criteria should never disappear.
        /// </summary>
        protected abstract void SubscribeToSelectionCriteria();
        #endregion

        #region Parameter Limit methods
        /// <summary>
        /// Copies the values of the minimum and maximum bounds as well as the default value for the given parameter
        /// to this parameter.  This method does not copy the current value, only the endpoint bounds of the current
        /// accepted values.
        /// </summary>
        /// <param name="selectedParm">The limit source.</param>
        public void CopyMinMaxDefVal(IFrequencyParameter selectedParm)
        {
            // Copies into the generic itself and raises no limit events.
            CopyMinMaxDefVal(selectedParm, this);
        }

        /// <summary>
        /// This version serves a similar purpose as the base method, however it also takes a key to denote which FreqParm should
        /// receive the limits.  Includes an option to broadcast a change notification to the EventHandler(s) for the FreqLimitsChanging
        /// and FreqLimitsChanged events.
        /// </summary>
        /// <param name="selectedParm"></param>
        /// <param name="key"></param>
        /// <param name="broadcast">True if sending a change notification.  Note that when true, this will cause the values to copy twice as it will be copied by the
        /// initial broadcast of the changing event, and then it follows suit after the changed event.</param>
        public void CopyMinMaxDefVal(IFrequencyParameter selectedParm, object key, bool broadcast)
        {
            IFrequencyParameter parm = this.GetFreqParm(key);
            // m_broadcast is an instance flag rather than a parameter. It stays set for the whole
            // copy, including any copy on this instance that a limit-event handler starts, and is
            // cleared once the copy returns.
            m_broadcast = broadcast;
            CopyMinMaxDefVal(selectedParm, parm);
            m_broadcast = false;
        }

        /// <summary>
        /// Primary method responsible for changing between parameters.
        /// </summary>
        /// <param name="selectedParm"></param>
        /// <param name="destination"></param>
        void CopyMinMaxDefVal(IFrequencyParameter selectedParm, IFrequencyParameter destination)
        {
            // FreqLimitsChanging and FreqLimitsChanged are raised only while m_broadcast is set by
            // the three-argument overload. Both pass null as the event arguments, so handlers must
            // not dereference e.
            if (m_broadcast && FreqLimitsChanging != null)
            {
                FreqLimitsChanging(this, null);   //  could trigger itself
            }
            // Bounds that widen are applied before Value and bounds that narrow are applied after
            // it. This keeps Value from being clipped by a stale limit and keeps Min from passing
            // Max along the way. For example, moving from 10..100 to 200..300 with value 250 first
            // sets Max to 300 (10..300), then Value to 250, then Min to 200. Setting Min first
            // would give 200..100.
            bool maxIncrease = destination.MaxValue > selectedParm.MaxValue;
            bool minDecrease = destination.MinValue < selectedParm.MinValue;

            /// When we apply a New SelectedParm over one that is bigger, we could inadvertently
            /// cache the values wrongly.  So we must leave the Max unchanged if it will result in 
            /// an increase in the MaxValue.
            if (!maxIncrease)
                destination.MaxValue = selectedParm.MaxValue;
            if (!minDecrease)
                destination.MinValue = selectedParm.MinValue;
            destination.DefaultValue = selectedParm.DefaultValue;
            destination.Value = selectedParm.Value;
            /// Try to redo the bounds so that the freq parameter doesn't have
            /// to clip at a max higher than our current max - it could be that
            /// the above .Value sets are bumping against the edge.
            if ( minDecrease )
                destination.MinValue = selectedParm.MinValue;
            if ( maxIncrease )
                destination.MaxValue = selectedParm.MaxValue;

            if (m_broadcast && FreqLimitsChanged != null)
            {
                FreqLimitsChanged(this, null);  //  could trigger itself
            }
        }

        /// <summary>
        /// Copies the key/rpgstepmode/stepprovider from the incoming item to this one.
        /// </summary>
        /// <param name="newSelectedItem">The new item</param>
        protected virtual void CopySpecificDataToGeneric(SetItemInfo<IFrequencyParameter> newSelectedItem)
        {
            IFrequencyParameter newSelectedParm = newSelectedItem.TypedParm;

            CopyMinMaxDefVal(newSelectedParm);

            // Providers are compared by reference and assigned only when different, because each
            // assignment is broadcast to the flagged children.
            if (this.StepProvider != newSelectedParm.StepProvider)
            {
                this.StepProvider = newSelectedParm.StepProvider;
            }

            if (this.RpgProvider != newSelectedParm.RpgProvider)
            {
                this.RpgProvider = newSelectedParm.RpgProvider;
            }
        }

        /// <summary>
        /// Finds the key given in the hashtable or returns null.
        /// </summary>
        /// <param name="key">The key to search for.</param>
        /// <returns>The key if found or a default key if not (or null).</returns>
        protected virtual object CheckKey(object key)
        {
            // Hashtable.Contains throws ArgumentNullException for a null key, so the key must not
            // be null. An unknown key falls back to the default key, then to the first item's key.
            if (m_ParmTable.Contains(key)) return key;
            if (m_ParmTable.Contains(m_DefaultKey)) return m_DefaultKey;
            return m_ParmArray[0].Key;
        }

        /// <summary>
        /// Copies one FrequencyParameter to another.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dst">The destination</param>
        protected void CloneFreqParmData(IFrequencyParameter src, IFrequencyParameter dst)
        {
            // This method copies all the readable and writable public properties from a given instance.
            PropertyInfo[] properties = typeof(FrequencyParameter).GetProperties();
            // GetProperties returns properties in no particular order, so no copied property may
            // depend on another being set first. Writing into a FrequencySetParameter runs its
            // overriding setters, which route or broadcast the value.
            foreach (PropertyInfo prop in properties)
            {
                if ( prop.CanRead && prop.CanWrite )
                {
                    if (prop.Name != "FormattedValue")
                    {
                        if (( src.ParameterArray == null) || (prop.Name != "SaveRecallType") )
                        {
                            prop.SetValue(dst, prop.GetValue(src, null), null);
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the value of the genericly defined value.  This method does NOT have to worry about
        /// any broadcasting of the parameter limits since all sub-parameters should behave within any limits.
        /// </summary>
        /// <param name="value">The value to set.</param>
        private void SetGenericValue(double value)
        {
            // m_ParmArray is null until a constructor stores it. Sets made before then, for
            // example by CloneFreqParmData in the copy constructor, reach only the base.
            if (m_ParmArray != null)
            {
                IFrequencyParameter specificParm = this.SelectedFreqParm;
                if (specificParm.Value != value)
                {
                    // The selected child receives the value first, and the generic then takes
                    // whatever the child ended up holding. Any adjustment the child makes is
                    // mirrored rather than overwritten.
                    specificParm.Value = value;
                }

                // Setting base.Value raises ValueChanged, whose handler calls SetGenericValue
                // again. The inequality checks make that second pass write nothing, which ends the
                // cycle.
                if (base.Value != specificParm.Value)
                {
                    base.Value = specificParm.Value;
                }
            }
            else
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// Sets the value of the genericly defined MaxValue.
        /// </summary>
        /// <param name="value">The value to set.</param>
        private void SetGenericMaxValue(double value)
        {
            if (m_ParmArray != null)
            {
                IFrequencyParameter specificParm = this.SelectedFreqParm;
                if (specificParm.MaxValue != value)
                {
                    specificParm.MaxValue = value;
                }

                if (base.MaxValue != specificParm.MaxValue)
                {
                    base.MaxValue = specificParm.MaxValue;
                }
            }
            else
            {
                base.MaxValue = value;
            }
        }

        /// <summary>
        /// Sets the value of the genericly defined MinValue.
        /// </summary>
        /// <param name="value">The value to set.</param>
        private void SetGenericMinValue(double value)
        {
            if (m_ParmArray != null)
            {
                IFrequencyParameter specificParm = this.SelectedFreqParm;
                if (specificParm.MinValue != value)
                {
                    specificParm.MinValue = value;
                }

                if (base.MinValue != specificParm.MinValue)
                {
                    base.MinValue = specificParm.MinValue;
                }
            }
            else
            {
                base.MinValue = value;
            }
        }
        #endregion

        #region Protected and Public utilities
        /// <summary>
        /// Primarily used by the event handlers of the sub-data object of this instance, this method returns an IFrequencyParameter in
        /// only one of two cases - the sender is an IFrequencyParameter or a sub-parameter of the sender object matches the sender.  This method
        /// note that the sender is likely a SAQuantityDataElement, and not the specific freqparameter.
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private IFrequencyParameter SenderToFreqParam(object sender)
        {
            IFrequencyParameter parm = sender as IFrequencyParameter;
            if ( (null == parm) && (sender is SAQuantityDataElement) )
            {
                // A sender that is a data element is matched to the child that owns it. If nothing
                // matches, null is returned and the caller ignores the event.
                foreach (SetItemInfo<IFrequencyParameter> setItem in this.m_ParmArray)
                {
                    if (setItem.TypedParm.DataElement== sender)
                    {
                        parm = setItem.TypedParm;
                        break;
                    }
                }
            }
            return parm;
        }

        /// <summary>
        /// Determines if the given parameter is the selected parameter.  Adds a method independent of debug name to do this, based
        /// on identity.  If the <paramref name="sender"/> is null, false is returned.  This method requires that the base type of the
        /// sender is a reference type (i.e. 'class') which doesn't override the Equals method.  If this is not true, then this method will
        /// not work.
        /// </summary>
        /// <param name="sender">The object to check if the selected parameter.</param>
        /// <returns>True if the sender matches the selected parameter (note that only reference equality is checked - value equality is not).</returns>
        protected bool SenderIsSelected(IFrequencyParameter sender)
        {
            if (null == sender) return false;
            // Identity, not equality, decides selection, so two children holding equal data are
            // never confused.
            return (Object.ReferenceEquals(sender, this.SelectedFreqParm));
        }

        /// <summary>
        /// Gets a debug header for a given method.
        /// </summary>
        /// <param name="methodName">The name of the method for display in the debug header.</param>
        /// <returns>A very brief, single-line identification of the source method and debug name of that method.</returns>
        protected string GetDebugHeader(string methodName)
        {
            // "hh" is the 12-hour clock with no AM/PM marker, for example "03:04:05.006 Refresh
            // for 7:Name".
            return DateTime.Now.ToString("hh:mm:ss.fff") + " " + methodName + " for " + m_DebugName;
        }
        #endregion

        #region FrequencySetParameter Constructors
        /// <summary>
        /// Deep clone constructor
        /// </summary>
        /// <param name="copyFrom">FrequencySetParameter to be cloned</param>
        protected FrequencySetParameter(FrequencySetParameter copyFrom)
        {
            // m_LocalSetInProcess stays true while data is cloned, so any OnSpecificParm_ handler
            // reached during that time returns early.
            m_LocalSetInProcess = true;
            // The debug name takes the shared instance number before it is incremented.
            this.m_DebugName = m_InstanceNumber.ToString() + ":Copy:" + copyFrom.m_DebugName; 
            // Clone all of the base class data
            CloneFreqParmData(copyFrom, this);

            // Increment the instance number (ignoring range checking)
            if (m_InstanceNumber < Int32.MaxValue) m_InstanceNumber++;

            /// Create temporary space for the new set items.
            SetItemInfo<IFrequencyParameter>[] newParmArray = new SetItemInfo<IFrequencyParameter>[copyFrom.m_ParmArray.Length];
            SetItemInfo<IFrequencyParameter> newItem;
            int i = 0;

            /// Iterate through all the old set items by making a copy of each.
            for (i = 0; i < newParmArray.Length; i++ )
            {
                SetItemInfo<IFrequencyParameter> srcItem = copyFrom.m_ParmArray[i];

                /// If the TypedParm is another ISetParameter, then get a clone of it.
                /// Else, just carry over the current TypedParm (since basically everything
                /// else is copied).
                ISetParameter srcAsSet = srcItem.TypedParm as ISetParameter;
                IFrequencyParameter newFreqParm;
                if ( null == srcAsSet )
                {
                    // Plain children are not shared with the source. A new FrequencyParameter is
                    // created and given the source child's public read/write properties.
                    newFreqParm = new FrequencyParameter();

                    if (srcItem.TypedParm != null)
                    {
                        this.CloneFreqParmData(srcItem.TypedParm, newFreqParm);
                    }
                    else
                    {
                        AssertUtil.DebugAssert(this.GetType().Name + " copy Constructor", false,
                            String.Format("Failed to cast srcItem.TypedParm ({0}) as a IFrequencyParameter",
                                    (srcItem.TypedParm == null) ? "<null>" : srcItem.TypedParm.GetType().Name),
                            "", null);
                    }
                    
                }
                else
                {
                    // Nested sets are cloned through CreateClone, so the clone holds none of the
                    // source's nested child objects.
                    newFreqParm = srcAsSet.CreateClone().GetParameter() as IFrequencyParameter;
                }
                
                newItem = new SetItemInfo<IFrequencyParameter>(newFreqParm, srcItem.ScipSubnode, srcItem.Key, srcItem.HasScpiSetCommand, srcItem.HasScpiQueryCommand);
                newItem.ReceiveBroadcastSettings = srcItem.ReceiveBroadcastSettings;

                newItem.DebugName = m_DebugName + ":" + newItem.Key.ToString();

                newParmArray[i] = newItem;
            }
            m_LocalSetInProcess = false;
            /// Copy other things
            this.m_ScpiBaseNode = copyFrom.m_ScpiBaseNode;
            this.m_ScpiGenericCommand = copyFrom.m_ScpiGenericCommand;
            this.m_ScpiParmName = copyFrom.m_ScpiParmName;
            this.m_DefaultKey = copyFrom.m_DefaultKey;
            // The selected key is copied without CopySpecificDataToGeneric; the generic's bounds
            // and value came from CloneFreqParmData above.
            this.m_SelectedKey = copyFrom.m_SelectedKey;

            /// Store new items
            m_ParmArray = newParmArray;

            /// Create new table
            m_ParmTable = new Hashtable();

            for (i = 0; i < newParmArray.Length; i++)
            {
                newItem = newParmArray[i];
                m_ParmTable.Add(newItem.Key, newItem);
                // Subscribing to the cloned children ties the clone's generic to its own children
                // rather than to the source's.
                SubscribeToSpecificParmChangeEvents(newItem);
            }

            /// Subscribe to builder events
            SubscribeToGenericParmChangeEvents();
            SubscribeToSelectionCriteria();

            m_ConstructionComplete = true;
        }

        /// <summary>
        /// Sets up this instance as the broadcaster and the implementer of 
        /// some of the subparameter requests.
        /// </summary>
        /// <param name="parmArray">All the subparameters.</param>
        /// <param name="scpiBaseNode">The base node of the generic SCPI command.</param>
        /// <param name="scpiParmName">The parameter name of the generci SCPI command.</param>
        /// <param name="debugName">A debug string to print when there are problems.</param>
        public FrequencySetParameter(
            SetItemInfo<IFrequencyParameter>[] parmArray,
            string scpiBaseNode, string scpiParmName,
            string debugName)
        {
            m_DebugName = m_InstanceNumber.ToString() + ":" + debugName;
            // Increment the instance number (ignoring range checking)
            if (m_InstanceNumber < Int32.MaxValue) m_InstanceNumber++;

            /// Store the incoming subparameters.
            m_ParmArray = parmArray;

            /// Create a hash for easy searching.  Also subscribe to the
            /// specific parameter events for change tracking.
            m_ParmTable = new Hashtable();
            // Keys must be unique and not null: Hashtable.Add throws ArgumentException for a
            // duplicate and ArgumentNullException for null.
            for (int i = 0; i < parmArray.Length; i++)
            {
                SetItemInfo<IFrequencyParameter> info = parmArray[i];
                m_ParmTable.Add(info.Key, info);
                info.DebugName = m_DebugName + ":" + info.Key.ToString();
                /// Subscribe to the events
                SubscribeToSpecificParmChangeEvents(info);
            }

            // The first item becomes the default. SelectedKey is set only after m_ParmTable is
            // filled and the children are subscribed, because its setter looks the key up and
            // copies that child's data into the generic.
            m_DefaultKey = m_ParmArray[0].Key;
            this.SelectedKey = m_DefaultKey;

            /// Handle the SCPI names - add a default colon to
            /// the beginning of a name if it's not already there.
            if (scpiBaseNode.StartsWith(":") || scpiBaseNode.StartsWith("[:"))
            {
                m_ScpiBaseNode = scpiBaseNode;
            }
            else
            {
                m_ScpiBaseNode = ":" + scpiBaseNode;
            }

            if (scpiParmName.StartsWith(":") || scpiParmName.StartsWith("[:"))
            {
                m_ScpiParmName = scpiParmName;
            }
            else
            {
                m_ScpiParmName = ":" + scpiParmName;
            }

            // Base ":A" and name ":B" give ":A:B".
            m_ScpiGenericCommand = m_ScpiBaseNode + m_ScpiParmName;

            /// Subscribe to the builder events
            SubscribeToGenericParmChangeEvents();
            SubscribeToSelectionCriteria();

            m_ConstructionComplete = true;
        }
        #endregion


        #region Public Events
        /// <summary>
        /// occurs when FreqLimit changing
        /// </summary>
        public event EventHandler FreqLimitsChanging;

        /// <summary>
        /// occurs when FreqLimit changed
        /// </summary>
        public event EventHandler FreqLimitsChanged;
        /// <summary>
        /// Occurs when a value other than the selected one changes.
        /// </summary>
        public EventHandler UnselectedValueChanged;
        #endregion

        #region Instance Variables
        /// <summary>
        /// Shared by all instances. It stops incrementing at Int32.MaxValue, so every later
        /// instance reuses that number.
        /// </summary>
        private static int m_InstanceNumber = 0;
        #endregion

        #region Protected Data
        /// <summary>
        /// A name for this object for debug purposes.
        /// </summary>
        protected string m_DebugName;

        /// <summary>
        /// The hashtable of entries, with keys being Keys and value SetParamInfo.
        /// </summary>
        protected Hashtable m_ParmTable;

        /// <summary>
        /// The array of entries.
        /// </summary>
        protected SetItemInfo<IFrequencyParameter>[] m_ParmArray;

        #region Control debug output
        protected static TraceSwitch m_debug =
           new DiagTraceSwitch("FrequencySetParameter", "Control debug output from FrequencySetParameter instances");
        #endregion
        #endregion

        #region Private Data
        /// <summary>
        /// The SCPI base command for this list.
        /// </summary>
        private string m_ScpiBaseNode = null;

        /// <summary>
        /// The SCPI parameter name for this list.
        /// </summary>
        private string m_ScpiParmName = null;

        /// <summary>
        /// The SCPI generic command for this list i.e. Base+ParmName.
        /// </summary>
        private string m_ScpiGenericCommand = null;

        /// <summary>
        /// The selected item of the list.
        /// </summary>
        private object m_SelectedKey = null;

        /// <summary>
        /// Indicates the construction process has completed
        /// </summary>
        private bool m_ConstructionComplete = false;

        /// <summary>
        /// Indicates if a local set is in process, in which case the OnSpecificParm_ValueChanged
        /// be sure NOT to set the generic value.  This prevents a set-->get-->set stack.
        /// </summary>
        protected bool m_LocalSetInProcess = false;
        #endregion
        /// <summary>
        /// The key to indicate the default selection.
        /// </summary>
        protected object m_DefaultKey;
        protected bool m_broadcast;

    }
    #endregion
}
