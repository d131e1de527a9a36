using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.AppCommon;
using System.Runtime.Versioning;

namespace Keysight.SA.Data
{
    /// <summary>
    /// The :UPPer setting will really be stored as a :gainrange on the hardware
    /// This parameter is used by [:SENSe]:VOLTage:IQ[:I[n]:RANGe[:UPPer] and
    /// [:SENSe]:POWer:IQ[:I[n]:RANGe[:UPPer]
    /// </summary>
    [DesignerCategory("")]
    public class BBIQGainRangeParameter : EnumParameter<BbiqGainRange>, ISetParameter
    {
        /// <summary>
        /// Control debug output from BBIQGainRangeParameter instances
        /// </summary>
        /// <example>
        /// m_debug.TraceError()
        /// </example>
        protected static System.Diagnostics.TraceSwitch m_debug = new DiagTraceSwitch("BBIQGainRangeParameter", "Control debug output from BBIQGainRangeParameter instances");

        /// <summary>
        /// Command paths are built as base + ":I" or ":Q" + ":RANGe[:UPPer]", for example
        /// "[:SENSe]:POWer:IQ:Q:RANGe[:UPPer]".
        /// </summary>
        public const string ScpiVoltsBase = "[:SENSe]:VOLTage:IQ";
        public const string ScpiPowerBase = "[:SENSe]:POWer:IQ";

        public const string ScpiParmName = ":RANGe[:UPPer]";
        public const string ScpiIName = ":I";
        public const string ScpiQName = ":Q";

        // map of paramters managed by this parameter, used as a target for class-specific code

        private const string m_DefaultKey = "Default";
        private const string m_VoltsKey = "Volts";
        private const string m_PowerKey = "Power";
        /// <summary>
        /// Maps "Default", "Power" and "Volts" to the enum mirror and the two unit views. GetKeys
        /// exposes exactly these three keys.
        /// </summary>
        private Dictionary<string, IParameter> m_ParmTable;
        
        // The enum based on the setting BbiqGainRange
        private EnumParameter m_EnumValueParameter;

        // The volt based gain range voltage
        private BBIQGainRangeVoltParameter m_VoltParameter;

        // The Dbm-based gain range voltage
        private BBIQGainRangeDBmParameter m_PowerParameter;

        //I or Q?
        private bool m_IsI;

        //debug name
        private string m_DebugName;

        /// <summary>
        /// Shared by all instances. It is prefixed to each debug name so instances can be told
        /// apart, and it stops at Int32.MaxValue instead of wrapping.
        /// </summary>
        private static int m_InstanceNumber = 0;

        /// <summary>
        /// Value is set before m_EnumValueParameter is created and before This_ValueChanged is
        /// subscribed. Subscribing first would make the handler read a null mirror.
        /// </summary>
        public BBIQGainRangeParameter(bool isI, string debugName)
            : base(true, null)
        {
            m_IsI = isI;
            m_DebugName = m_InstanceNumber.ToString() + ":" + debugName;
            if (m_InstanceNumber < Int32.MaxValue)
                m_InstanceNumber++;

            //first set the value

            Value = BbiqGainRange.G1_0;

            //now set up components

            m_EnumValueParameter = new EnumParameter<BbiqGainRange>(true, null);
            // The mirror always holds the same value as this parameter, which is what
            // GetDataValues saves. Saving the mirror too would store the value twice.
            m_EnumValueParameter.SaveRecallType = SaveRecallTypes.None;            // should never save
            m_EnumValueParameter.Value = BbiqGainRange.G1_0;                       // default to max.
            // Together with This_ValueChanged, this keeps this parameter and the mirror equal
            // whichever one is set first.
            m_EnumValueParameter.ValueChanged += new EventHandler(m_EnumValueParameter_ValueChanged);                //bind to me
            m_EnumValueParameter.DefaultValueChanged += new EventHandler(m_EnumValueParameter_DefaultValueChanged);  //bind to me

            // and them bind to myself

            this.ValueChanged += new EventHandler(This_ValueChanged);
            this.DefaultValueChanged += new EventHandler(This_DefaultValueChanged);

            // Create the Volts settings

            m_VoltParameter = new BBIQGainRangeVoltParameter(this);
            m_VoltParameter.DebugName = m_DebugName + ":Volts";

            // Create the Power settings

            m_PowerParameter = new BBIQGainRangeDBmParameter(this);
            m_PowerParameter.DebugName = m_DebugName + ":Power";

            // Add result to the map

            m_ParmTable = new Dictionary<string, IParameter>();
            // The Volts and Power views read and write this parameter itself. Only the "Default"
            // entry goes through the separate enum mirror.
            m_ParmTable.Add(m_DefaultKey, m_EnumValueParameter);
            m_ParmTable.Add(m_PowerKey, m_PowerParameter);
            m_ParmTable.Add(m_VoltsKey, m_VoltParameter);
            // The children's keys are derived from Key only when Key changes. Until then they keep
            // the keys they were created with.
            KeyChanged += new EventHandler(This_KeyChanged);
        }

        public static TraceSwitch BbiqRangeDebug
        {
            get { return m_debug; }
        }


        /// <summary>
        /// Given a shortened class name and a parameter name, create a string
        /// suitable for dropping into a TraceSwitch's TraceError/TraceWarning/
        /// TraceInfo/TraceVerbose method's category args.
        /// </summary>
        /// <param name="shortenedClassName">Just the class name part of Type.FullName</param>
        /// <param name="parmDebugName">The parameter debug name</param>
        /// <returns>"category" suitable for TraceSwitch methods</returns>
        public static string GetDebugCategory(string shortenedClassName, string parmDebugName)
        {
            // Example: "Foo" becomes "Foo," followed by 16 spaces and then the debug name. A name
            // of 20 or more characters after the comma is not padded.
            StringBuilder debugCategory = new StringBuilder();

            debugCategory.Append(shortenedClassName);
            debugCategory.Append(",");

            // Use min threshold of 20, because some class names are wide.
            if (debugCategory.Length < 20)
            {
                debugCategory.Append(' ', 20 - debugCategory.Length);
            }

            debugCategory.Append(parmDebugName);
            return debugCategory.ToString();
        }



        public string DebugName { get { return m_DebugName; } }

        /// <summary>
        /// The first check pushes this value to the mirror. If the mirror ends up holding something
        /// else, the second check adopts the mirror's value. Both checks compare before setting, so
        /// the two handlers stop calling each other once the values match.
        /// </summary>
        private void This_ValueChanged(object sender, EventArgs e)
        {
            // useful for debugging
            if (Value != ((BbiqGainRange)m_EnumValueParameter.Value))
            {
                m_EnumValueParameter.Value = Value;
            }

            if (Value != ((BbiqGainRange)m_EnumValueParameter.Value))
            {
                Value = (BbiqGainRange)m_EnumValueParameter.Value;
            }
        }

        /// <summary>
        /// Mirror image of This_ValueChanged: the mirror's value is taken first, and pushed back
        /// only if this parameter would not hold it.
        /// </summary>
        private void m_EnumValueParameter_ValueChanged(object sender, EventArgs e)
        {
            // useful for debugging
            if (Value != ((BbiqGainRange)m_EnumValueParameter.Value))
            {
                Value = (BbiqGainRange)m_EnumValueParameter.Value;
            }

            if (Value != ((BbiqGainRange)m_EnumValueParameter.Value))
            {
                m_EnumValueParameter.Value = Value;
            }
        }

        /// <summary>
        /// Default values are mirrored in both directions. The inequality test ends the round trip
        /// between the two handlers.
        /// </summary>
        private void This_DefaultValueChanged(object sender, EventArgs e)
        {
            if (DefaultValue != ((BbiqGainRange)m_EnumValueParameter.DefaultValue))
            {
                m_EnumValueParameter.DefaultValue = DefaultValue;
            }
        }

        private void m_EnumValueParameter_DefaultValueChanged(object sender, EventArgs e)
        {
            if (DefaultValue != ((BbiqGainRange)m_EnumValueParameter.DefaultValue))
            {
                DefaultValue = (BbiqGainRange)m_EnumValueParameter.DefaultValue;
            }
        }

        private void This_KeyChanged(object sender, EventArgs e)
        {
            // Each child gets the parent key plus a fixed suffix, so the three children never
            // share a key with each other or with this parameter.
            m_EnumValueParameter.Key = Key + ":AsEnum";
            m_PowerParameter.Key = Key + ":AsPower";
            m_VoltParameter.Key = Key + ":AsVolts";
        }

        /// <summary>
        /// Only the Volts and Power views get SCPI nodes, with the same path for command and query.
        /// The enum mirror has none.
        /// </summary>
        public void CreateScpi(ScpiExtender scpiExtender)
        {
            // Volts Command
            StringBuilder voltsScpiCMBuilder = new StringBuilder();
            voltsScpiCMBuilder.Append(ScpiVoltsBase);
            voltsScpiCMBuilder.Append(m_IsI ? ScpiIName : ScpiQName);
            voltsScpiCMBuilder.Append(ScpiParmName);
            scpiExtender.SetScpiCommand(m_VoltParameter, voltsScpiCMBuilder.ToString());

            // Volts Qurey
            StringBuilder voltsScpiQuBuilder = new StringBuilder();
            voltsScpiQuBuilder.Append(ScpiVoltsBase);
            voltsScpiQuBuilder.Append(m_IsI ? ScpiIName : ScpiQName);
            voltsScpiQuBuilder.Append(ScpiParmName);
            scpiExtender.SetScpiQuery(m_VoltParameter, voltsScpiQuBuilder.ToString());

            // Power Command
            StringBuilder PowerScpiCMBuilder = new StringBuilder();
            PowerScpiCMBuilder.Append(ScpiPowerBase);
            PowerScpiCMBuilder.Append(m_IsI ? ScpiIName : ScpiQName);
            PowerScpiCMBuilder.Append(ScpiParmName);
            scpiExtender.SetScpiCommand(m_PowerParameter, PowerScpiCMBuilder.ToString());

            // Power Query
            StringBuilder PowerScpiQuBuilder = new StringBuilder();
            PowerScpiQuBuilder.Append(ScpiPowerBase);
            PowerScpiQuBuilder.Append(m_IsI ? ScpiIName : ScpiQName);
            PowerScpiQuBuilder.Append(ScpiParmName);
            scpiExtender.SetScpiQuery(m_PowerParameter, PowerScpiQuBuilder.ToString());

            // For I parameter, add the volts/power aliases

            if (m_IsI)
            {
                // Aliases for Volts
                StringBuilder voltsScpiAliasBuilder = new StringBuilder();
                voltsScpiAliasBuilder.Append(ScpiVoltsBase);
                voltsScpiAliasBuilder.Append(ScpiParmName);
                scpiExtender.SetScpiAlias(m_VoltParameter, voltsScpiAliasBuilder.ToString(), true, true);

                // Aliases for power
                StringBuilder powerScpiAliasBuilder = new StringBuilder();
                powerScpiAliasBuilder.Append(ScpiPowerBase);
                powerScpiAliasBuilder.Append(ScpiParmName);
                scpiExtender.SetScpiAlias(m_PowerParameter, powerScpiAliasBuilder.ToString(), true, true);
            }
        }

        public ISetParameter CreateClone()
        {
            // The clone builds its own mirror and Volts and Power children. Only the state below
            // is copied; event subscribers are not.
            BBIQGainRangeParameter newClone = new BBIQGainRangeParameter(m_IsI, "Clone:" + m_DebugName);

            newClone.DefaultValue = DefaultValue;
            newClone.Value = Value;
            // Key is assigned after the clone's children exist, so This_KeyChanged has children to
            // rename.
            newClone.Key = Key;
            newClone.DisplayName = DisplayName;
            newClone.DisplayNameGetMethod = DisplayNameGetMethod;

            return newClone;
        }

        #region ISetParameter Members

        /// <summary>
        /// GetParameter() and GetDefaultParameter() return this parameter, while
        /// GetParameter("Default") returns the mirror. The ValueChanged handlers keep the two
        /// equal.
        /// </summary>
        public IParameter GetParameter()
        {
            return this;
        }

        /// <summary>
        /// A non-string key gives null. A string that is not one of the three table keys throws
        /// KeyNotFoundException from the Dictionary indexer.
        /// </summary>
        public IParameter GetParameter(object keyAsObj)
        {
            string key = keyAsObj as string;
            if (key == null)
            {
                return null;
            }

            return m_ParmTable[key];
        }

        public System.Collections.ICollection GetKeys()
        {
            return m_ParmTable.Keys;
        }

        public IParameter GetDefaultParameter()
        {
            return this;
        }

        public object GetDefaultKey()
        {
            return m_DefaultKey;
        }

        #endregion


        #region IChildSaveRecall Members

        // disables Save/Recalling of this parameter and all children. Called
        // when this parameter is in a Choice.
        public void DisableSaveRecall()
        {
            // The mirror and the Volts view already set themselves to None in their constructors.
            this.SaveRecallType = SaveRecallTypes.None;
        }

        // Be ready to delete this from a scpi table if necessary
        public void RemoveFromScpiTable(System.Collections.Hashtable scpiTable)
        {
            // CreateScpi registers only the Volts and Power views, so the enum mirror is not
            // looked for here.
            if (scpiTable.Contains(this))
            {
                scpiTable.Remove(this);
            }

            if (scpiTable.Contains(m_VoltParameter))
            {
                scpiTable.Remove(m_VoltParameter);
            }

            if (scpiTable.Contains(m_PowerParameter))
            {
                scpiTable.Remove(m_PowerParameter);
            }

        }

        #endregion

        #region IDataValues Members

        // return an object containing the timestamps and datavalues of
        // the parameter
        public object[] GetDataValues()
        {
            // Saved as a one-element array holding the int value. SetDataValues accepts either
            // this int or the enum itself.
            BbiqGainRange myEnum = this.Value;

            int myInt = (int)myEnum;

            return new object[] { myInt };
        }

        // set parameter with values retrieved from GetValues()
        public void SetDataValues(object values)
        {
            // Null input and input that is not an object[] leave the value unchanged. An element 0
            // of any other type also keeps the current value.
            if (values == null)
                return;

            object[] valueArray = values as object[];

            if (valueArray != null)
            {
                BbiqGainRange myEnum = this.Value;
                // An empty array throws IndexOutOfRangeException on element 0. The catch below
                // absorbs it, and the current value is assigned back unchanged.
                try
                {
                    if (valueArray[0] is BbiqGainRange)
                    {
                        myEnum = (BbiqGainRange)valueArray[0];
                    }
                    else if (valueArray[0] is int)
                    {
                        int valueInt = (int)valueArray[0];
                        myEnum = (BbiqGainRange)valueInt;
                    }
                }
                catch (Exception)
                {
                    // just error - if enum range doesn't match we'll stay where we are
                }
                this.Value = myEnum;
            }
        }

        #endregion

        #region IRefresh Members

        /// <summary>
        /// Nothing to refresh: the children follow this parameter through its change events.
        /// </summary>
        public void Refresh()
        {
        }

        #endregion

        #region ISimilarParameterCreatable Members

        /// <summary>
        /// All arguments are ignored; the result is always a full clone with value and default
        /// copied.
        /// </summary>
        public override IEnumParameter CreateSimilarEnumParameter(bool cloneValues = true, bool autoGenerateMembers = false, EnumDisplayNameDelegate displayNameGetMethod = null)
        {
            return CreateClone() as IEnumParameter;
        }

        #endregion
    }
}
