namespace Keysight.SA.Data
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Diagnostics;
	using System.Text;
	using Agilent.SA.Utils;
	using Agilent.SA.Serialize;
	using Agilent.SA.InstInterfaces;
	using Agilent.SA.Types;
	using Keysight.SA.AppCommon;
	using Agilent.SA.SystemInternal;

	/// <summary>
	/// Trigger source set parameter, with one trigger source per signal input
	/// </summary>
	[DesignerCategory("")]	// prevents VS from thinking that this is a Windows Form Component
    public class TriggerSourceSetParameter : EnumParameter<TriggerSource>, ISetParameter
    {
		#region data
		/// <summary>
		/// inputPort dependency
		/// </summary>
		private EnumParameter m_inputPort = null;

		/// <summary>
		/// used to keep track of multiple TriggerSourceSetParameters in a debugging trace.
		/// </summary>
		protected string						m_DebugName;
		/// <summary>
		/// This counter is shared by every instance and used only for debug names. It stops at
		/// int.MaxValue instead of wrapping to a negative number.
		/// </summary>
		private static int						m_InstanceNumber = 0;

		/// <summary>
		/// m_ParmTable maps each item's Key to its SetItemInfo. m_ParmArray keeps item order, and
		/// its element 0 is the fallback for any unknown key.
		/// </summary>
		private Hashtable						m_ParmTable;
		private SetItemInfo<IEnumParameter<TriggerSource>>[]		m_ParmArray;
		private string							m_ScpiBaseNode;
		private string							m_ScpiParmName;
		private string							m_ScpiGenericCommand;

		/// <summary>
		/// debug for instr prefs
		/// </summary>
		protected static TraceSwitch m_debug = new DiagTraceSwitch("TriggerSourceSetParameter", "Control debug output from TriggerSourceSetParameter instances");

		private object							m_SelectedKey;
		/// <summary>
		/// Use to prevent infinite loop in calculations
		/// </summary>
		protected bool							m_LocalSetInProcess;

		/// <summary>
		/// in the middle of changing the selected key, so don't execute
		/// 
		/// </summary>
		protected bool							m_SelectedKeyChangeInProcess;

		/// <summary>
		/// key identifying the default parameter
		/// 
		/// </summary>
		protected object						m_DefaultKey;

		#endregion

		#region CloningConstructor
		/// <summary>
		/// This constructor causes a deep clone
		/// </summary>
		protected TriggerSourceSetParameter(TriggerSourceSetParameter copyFrom) : base(true)
		{
			// prevent firing value changed events to simplify code
			m_SelectedKeyChangeInProcess = false;
			m_LocalSetInProcess = true;

			// clone the generic parameter data
			CloneTrigSrcParmData(copyFrom, this);
			m_DebugName = m_InstanceNumber.ToString() + ":Copy:" + copyFrom.m_DebugName;
			if (m_InstanceNumber < int.MaxValue)
			{
				m_InstanceNumber++;
			}

			// clone the parameter array
			var newArray = new SetItemInfo<IEnumParameter<TriggerSource>>[copyFrom.m_ParmArray.Length];
			for (int loop=0; loop<newArray.Length; loop++)
			{
				SetItemInfo<IEnumParameter<TriggerSource>> curItem = copyFrom.m_ParmArray[loop];
				var curISetParameter = curItem.TypedParm as ISetParameter;
				IEnumParameter<TriggerSource>				clonedItem;
				// A nested set clones itself and only its generic parameter is kept. That
				// parameter must be an IEnumParameter<TriggerSource>, or clonedItem ends up null.
				if (curISetParameter == null)
				{
					// if the current item is not a Set, make a deeper copy
					clonedItem = new EnumParameter<TriggerSource>(true);
					CloneTrigSrcParmData(curItem.TypedParm, clonedItem);
				}
				else
				{
					// if the current item is a Set, let it clone itself and take its generic parameter
					clonedItem = curISetParameter.CreateClone().GetParameter() as IEnumParameter<TriggerSource>;
				}
				SetItemInfo<IEnumParameter<TriggerSource>> newItem = new SetItemInfo<IEnumParameter<TriggerSource>>(clonedItem,
					curItem.ScipSubnode,
					curItem.Key,
					curItem.HasScpiSetCommand,
					curItem.HasScpiQueryCommand);

				// set ReceiveBroadcast
				newItem.ReceiveBroadcastSettings = curItem.ReceiveBroadcastSettings;
				// Debug names are rebuilt from this clone's name, not copied.
				newItem.DebugName = m_DebugName + ":" + newItem.Key.ToString();
				newArray[loop] = newItem;
			}
			m_LocalSetInProcess = false;

			// copy scpi strings
			m_ScpiBaseNode = copyFrom.m_ScpiBaseNode;
			m_ScpiGenericCommand = copyFrom.m_ScpiGenericCommand;
			m_ScpiParmName = copyFrom.m_ScpiParmName;

			// copy keys
			m_DefaultKey = copyFrom.m_DefaultKey;
			// The key is copied directly, skipping the SelectedKey setter, so no value copy
			// happens here. m_inputPort is still null in a clone, so SubscribeToSelectionCriteria
			// re-selects from the current Input Port when the service exists.
			m_SelectedKey = copyFrom.m_SelectedKey;

			// populate necessary data structures
			m_ParmArray = newArray;
			m_ParmTable = new Hashtable();
			for (int loop=0; loop<newArray.Length; loop++)
			{
				SetItemInfo<IEnumParameter<TriggerSource>> curItem = newArray[loop];
				// Hashtable.Add throws on a duplicate Key, so item keys must be unique.
				m_ParmTable.Add(curItem.Key, curItem);
				SubscribeToSpecificParmChangeEvents(curItem);
			}

			// do necessary event wiring
			SubscribeToGenericParmChangeEvents();
			SubscribeToSelectionCriteria();
		}
		#endregion

		#region Constructor
		// limited access to this
		/// <summary>
		/// limited access to constructor because you need to then call CreateScpi which Is not virtual.
		/// </summary>
		/// <param name="parmArray"></param>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="debugName"></param>
		protected TriggerSourceSetParameter(SetItemInfo<IEnumParameter<TriggerSource>>[] parmArray,
			string scpiBaseNode,
			string scpiParmName,
			string debugName) : base(true)
		{
			m_DebugName = m_InstanceNumber.ToString() + ":" + debugName;
			if (m_InstanceNumber < int.MaxValue)
			{
				m_InstanceNumber++;
			}
			// turn off some stuff so that fewer events are grabbed at constructor
			m_SelectedKeyChangeInProcess = false;

			// populate necessary data structures
			m_ParmArray = parmArray;
			m_ParmTable = new Hashtable();
			for (int loop=0; loop<parmArray.Length; loop++)
			{
				SetItemInfo<IEnumParameter<TriggerSource>> curItem = parmArray[loop];
				m_ParmTable.Add(curItem.Key, curItem);
				curItem.DebugName = m_DebugName + ":" + curItem.Key.ToString();

				SubscribeToSpecificParmChangeEvents(curItem);
			}

			// The first item is the default key, so parmArray must not be empty.
			m_DefaultKey = m_ParmArray[0].Key;
			// This runs before the generic events are wired, so the value copied from the selected
			// item is not pushed back to the items.
			SelectedKey = m_DefaultKey;

			// copy scpi strings one way or another
			if (scpiBaseNode.StartsWith(":") || scpiBaseNode.StartsWith("[:"))
			{
				m_ScpiBaseNode = scpiBaseNode;
			}
			else
			{
				m_ScpiBaseNode = ":" + scpiBaseNode;
			}

			// copy scpi strings one way or another
			if (scpiParmName.StartsWith(":") || scpiParmName.StartsWith("[:"))
			{
				m_ScpiParmName = scpiParmName;
			}
			else
			{
				m_ScpiParmName = ":" + scpiParmName;
			}
			m_ScpiGenericCommand = m_ScpiBaseNode + m_ScpiParmName;

			// do necessary event wiring
			SubscribeToGenericParmChangeEvents();
			SubscribeToSelectionCriteria();
		}
		#endregion

		#region CreateSetMethod
		/// <summary>
		/// create new TriggerSourceSetParameter
		/// </summary>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="dict"></param> 
		/// <returns></returns>
        public static TriggerSourceSetParameter CreateTriggerSourceSetParameter(string scpiBaseNode,  string scpiParmName, IDataDictionary dict)
		{
			// The IQ item always exists. It gets its SCPI set and query commands only when BBIQ is
			// licensed and "SupportedInputs" reports BBIQ support.
			bool by2ch = IoUtils.BbiqIsLicensed;
			// use SupportedInputParameter to see if the BBIQ input is supported
			SupportedInputParameter spBuff = dict["SupportedInputs"] as SupportedInputParameter;
			if (spBuff == null || !spBuff.SupportsBBIQ)
			{
				by2ch = false;
			}

			// Both items default to TRG_SEL_RF.
			IEnumParameter<TriggerSource>	rfwbRefDefn = new EnumParameter<TriggerSource>(true);
			rfwbRefDefn.DefaultValue = TriggerSource.TRG_SEL_RF;
			rfwbRefDefn.Value = rfwbRefDefn.DefaultValue;

			IEnumParameter<TriggerSource>	rfwbSingleChSweptRefDefn = new EnumParameter<TriggerSource>(true);
			rfwbSingleChSweptRefDefn.DefaultValue = TriggerSource.TRG_SEL_RF;
			rfwbSingleChSweptRefDefn.Value = rfwbSingleChSweptRefDefn.DefaultValue;

			// RF input value
			SetItemInfo<IEnumParameter<TriggerSource>> rfSingleChannelSubSet = new SetItemInfo<IEnumParameter<TriggerSource>>(
				rfwbRefDefn, 
				":RF", 
				SignalInput.RF, 
				true,
				true);	
			
			// IQ input value
			SetItemInfo<IEnumParameter<TriggerSource>> iqDualChannelSubSet = new SetItemInfo<IEnumParameter<TriggerSource>>(
				rfwbSingleChSweptRefDefn, 
				":IQ", 
				SignalInput.IQ, 
				by2ch,
				by2ch);	
			
			// create array
			var parmArray = new []
							{
								rfSingleChannelSubSet,
								iqDualChannelSubSet
							};

			// instantiate :  NOTE:  The set dictionary name is changed to append ":TrigSrc"
            var myInstance = new TriggerSourceSetParameter(
				parmArray, 
				scpiBaseNode, 
				scpiParmName, 
                ((ISaveRecallable)dict).Name + ":TrigSrc");
			
            // set default key
			myInstance.DefaultKey = SignalInput.RF;
			
            // dict must implement ISaveRecallable, or the cast for the debug name throws.
            return myInstance;
		}
		#endregion

		#region Properties

		/// <summary>
		/// get the currently selected trigger source parameter.  This data object's 
		/// value change events are routed through the selected parameter
		/// </summary>
		public IEnumParameter<TriggerSource> SelectedTrigSrcParm
		{
			get
			{
				// A selected key with no item falls back to element 0.
				var slctd = m_ParmTable[m_SelectedKey] as SetItemInfo<IEnumParameter<TriggerSource>>;
				if (slctd == null)
				{
					slctd = m_ParmArray[0];    
				}

				return slctd.TypedParm;
			}
		}
		/// <summary>
		/// get or set the object used to select from between the parameters
		/// </summary>
		public virtual object SelectedKey
		{
			get
			{
				return m_SelectedKey;
			}

			set
			{
				// Unknown keys go through CheckKey, so a key that exists in the table is always
				// selected.
				var slctd = m_ParmTable[CheckKey(value)] as SetItemInfo<IEnumParameter<TriggerSource>>;
				if (slctd == null) slctd = m_ParmArray[0];

				// Object == compares references, not enum values. It matches because m_SelectedKey
				// is taken from an item's Key.
				if (m_SelectedKey == slctd.Key) return;	// nothing changes

                m_SelectedKey = slctd.Key;
				// Copying into the generic raises ValueChanged, and SetGenericValue then finds the
				// selected item already equal.
				CopySpecificDataToGeneric(slctd);
			}
		}

		/// <summary>
		/// when true, the selected key is in the middle of changing so don't propagate any values as cleanly as possible
		/// 
		/// </summary>
		public virtual bool SelectedKeyChangeInProcess
		{
			get
			{
				return m_SelectedKeyChangeInProcess;
			}
		}

		/// <summary>
		/// get or set the object used to select what key is the default
		/// </summary>
		public virtual object DefaultKey
		{
			get
			{
				return m_DefaultKey;
			}

			set
			{
				// CheckKey only returns keys in the table, so slctd is never null here.
				var slctd = m_ParmTable[CheckKey(value)] as SetItemInfo<IEnumParameter<TriggerSource>>;
				m_DefaultKey = slctd.Key;
			}
		}

		/// <summary>
		/// get the ScpiCommand for setting and querying the trigger source
		/// </summary>
		public string ScpiGenericCommand
		{
			get
			{
				return m_ScpiGenericCommand;
			}
		}

		/// <summary>
		/// get the debug name for this instance
		/// </summary>
		public string DebugName
		{
			get
			{
				return m_DebugName;
			}
		}

		/// <summary>
		/// FormatString settor and gettor: Propogate wherever broadcast is true
		/// </summary>
		public override string FormatString
		{
			get
			{
				return base.FormatString;
			}
			set
			{
				base.FormatString = value;
				// m_ParmArray is null until a constructor assigns it. Before that, only the
				// generic is set.
				if (m_ParmArray == null) return;
				for (int loop=0; loop<m_ParmArray.Length; loop++)
				{
					if (m_ParmArray[loop].ReceiveBroadcastSettings)
					{
						m_ParmArray[loop].TypedParm.FormatString = value;
					}
				}
			}
		}
	  
		/// <summary>
		/// Enabled property settor and gettor: Propogate wherever broadcast is true
		/// </summary>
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
				for (int loop=0; loop<m_ParmArray.Length; loop++)
				{
					if (m_ParmArray[loop].ReceiveBroadcastSettings)
					{
						m_ParmArray[loop].TypedParm.Enabled = value;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// this method populates the Scpi info for all the parameters
		/// It must be called after the instance is created
		/// </summary>
		/// <param name="scpiExtender"></param>
		public void CreateScpi(ScpiExtender scpiExtender)
		{
			// Returns without registering anything when either SCPI string is missing or shorter
			// than two characters, for example a bare ":".
			if(	m_ScpiBaseNode == null  ||  m_ScpiBaseNode.Length < 2  ||
				m_ScpiParmName == null  ||  m_ScpiParmName.Length < 2) return;

			// set the generic instance first
			scpiExtender.SetScpiCommand((IParameter)this, m_ScpiGenericCommand);
			scpiExtender.SetScpiQuery((IParameter)this, m_ScpiGenericCommand);

			// then go through the set items setting things up appropriately   
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				SetItemInfo<IEnumParameter<TriggerSource>> curItem = m_ParmArray[loop];
				if (curItem.ScipSubnode != null)
				{
					var curISetParameter = curItem.TypedParm as ISetParameter;
					if (curISetParameter != null)
					{
						curISetParameter.CreateScpi(scpiExtender);
					}
					else if ( curItem.HasScpiSetCommand || curItem.HasScpiQueryCommand )
					{
						// The item command is base + subnode + parameter name. For example,
						// ":TRIG", ":RF" and ":SOUR" give ":TRIG:RF:SOUR".
						curItem.ScpiCommand = m_ScpiBaseNode + curItem.ScipSubnode + m_ScpiParmName;
						if (curItem.HasScpiSetCommand)
						{
							scpiExtender.SetScpiCommand(curItem.TypedParm, curItem.ScpiCommand);
						}
						if (curItem.HasScpiQueryCommand)
						{
							scpiExtender.SetScpiQuery(curItem.TypedParm, curItem.ScpiCommand);
						}
					}
				}
			}
		}

		#region ISetParameter Methods
		/// <summary>
		/// create a clone of this object
		/// </summary>
		/// <returns></returns>
        public virtual ISetParameter CreateClone()
		{
			var newInstance = new TriggerSourceSetParameter(this);
			return newInstance;
		}

		/// <summary>
		/// get the generic parameter with whatever value and propogation is currently set up
		/// </summary>
		/// <returns></returns>
		public virtual IParameter GetParameter()
		{
			return this;	// my genric instance
		}
		
		/// <summary>
		/// get the parameter which is specific for this key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public virtual IParameter GetParameter(object key)
		{
			// this method is needed to retrieve the specific parameter for a particular key.
			return this.GetTrigSrcParm(key);
		}

		/// <summary>
		/// get the keys availale through this scpiFactoryObject
		/// </summary>
		/// <returns></returns>
		public virtual ICollection GetKeys()
		{
			// This is the Hashtable's live key collection, not a copy.
			return m_ParmTable.Keys;
		}

		/// <summary>
		/// get the default parameter, used when the DefaultValue is accessed
		/// without first selecting a specific input.
		/// </summary>
		/// <returns></returns>
		public virtual IParameter GetDefaultParameter()
		{
			var slctd = m_ParmTable[m_DefaultKey] as SetItemInfo<IEnumParameter<TriggerSource>>;
			if (slctd == null)
			{
				slctd = m_ParmArray[0];
			}

			return slctd.TypedParm;
		}

		/// <summary>
		/// return the key to the default parameter.  this key will map back to the default parameter
		/// </summary>
		/// <returns></returns>
		public virtual object GetDefaultKey()
		{
			return m_DefaultKey;
		}

		/// <summary>
		/// don't store any of the parts of me for save recall
		/// </summary>
		public virtual void DisableSaveRecall()
		{
			ISetParameter curSr;
			// Nested sets are switched off recursively. Every plain item must implement ISetting,
			// or the cast throws.
			int noSaveRecall = (int)Agilent.SA.Serialize.SaveRecallType.NoSaveRecall;
			// turn off ours
			this.SaveRecallType = noSaveRecall;

			// iterate through turning off selected items
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				var cur = m_ParmArray[loop].TypedParm;
				curSr = cur as ISetParameter;
				if (curSr != null)
				{
					curSr.DisableSaveRecall();
				}
				else
				{
					((ISetting)cur).SaveRecallType = noSaveRecall;
				}
			}
		}

		/// <summary>
		/// remove my scpi stuff from the hashTable
		/// </summary>
		/// <param name="scpiTable"></param>
		public virtual void RemoveFromScpiTable(Hashtable scpiTable)
		{
			// remove ourselves
			if (scpiTable.Contains(this))
			{
				scpiTable.Remove(this);
			}

			// iterate through looking for list of parameters
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				var cur = m_ParmArray[loop].TypedParm;
				var curSetPrm = cur as ISetParameter;
				if (curSetPrm == null)
				{
					// cur object is not a composite.  Ask the hashtable if it contains it
					if (scpiTable.Contains(cur))
					{
						scpiTable.Remove(cur);
					}
				}
				else
				{
					// cur object is composite, ask it to remove itself
					curSetPrm.RemoveFromScpiTable(scpiTable);
				}
			}
		}
		#endregion

		#region Data array methods
		/// <summary>
		/// default implementation converts Key object to an int.
		/// if your key is NOT an int, then you will need to override 
		/// this with a conversion routine specific to your key type
		/// 
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual object KeyToNativeObject(object key)
		{
			// Saves the key as the int of its SignalInput. NativeObjectToKey reverses this,
			// because a boxed int unboxes to an int-based enum.
			var ch = (SignalInput)key;
			return (int) ch;
		}
    
		/// <summary>
		/// default implementation converts data back from int to SignalInput.
		/// if your key is NOT an int, then you will need to override 
		/// this with a conversion routine specific to your key type
		/// 
		/// </summary>
		/// <param name="savedKey"></param>
		/// <returns></returns>
		protected virtual object NativeObjectToKey(object savedKey)
		{
			// Any saved key that is not an int throws.
			if (savedKey is int)
			{
				var ch = (SignalInput)savedKey;
				return ch;
			}
			else
			{
				throw new InvalidParameterValueException("InputFreqSetParameter expected saved key to be an int but it isn't", savedKey);
			}
		}

		/// <summary>
		/// Save & Recall entry, that contains info about a single Parameter-type item
		/// (Key is the Parameter Key, value is the TriggerSource +current parameter value)
		/// </summary>
		[Serializable]
		internal class SaveRecallEntry
		{
			/// <summary>
			/// One saved item: the item key and its TriggerSource value.
			/// </summary>
			private object m_Key;
			private TriggerSource m_Value;

			public SaveRecallEntry(object key, TriggerSource value)
			{
				m_Key = key;
				m_Value = value;
			}

			public object Key { get { return m_Key; } }
			public TriggerSource Value { get { return m_Value; } }
		}

		/// <summary>
		/// Convert the items in this SetParameter into a clonable array-of-objects, suitable for passing to
		/// SetDataValues later.   The returned array has one element per associated parameter,
		/// and each element has 2 subelements - the key, and the current value. 
		/// </summary>
		/// <returns></returns>
		public virtual object[] GetDataValues()
		{
			// Each element is {int key, int value}, for example {(int)SignalInput.RF,
			// (int)TRG_SEL_RF}, in m_ParmArray order.
			var resultArray = new object[m_ParmArray.Length];
			for (int loop=0; loop<m_ParmArray.Length; ++loop)
			{
				var key = this.KeyToNativeObject(m_ParmArray[loop].Key);
				var val = (int) m_ParmArray[loop].TypedParm.Value;  // Convert the enum to an int

				resultArray[loop] = new [] {key, val};
				if (m_debug.TraceVerbose) Trace.WriteLine(m_DebugName + " [" + loop + "]: Key=" + key + ", Val=" + val);
			}
			return resultArray;
		}


		/// <summary>
		/// Update this SetParameter using the given data array.
		/// The array has the same format as that produced by GetDataValues.
		/// Entries that are not specified in the array are reset to their default values.
		/// </summary>
		/// <param name="values"></param>
		public virtual void SetDataValues(object values)
		{
			// Null leaves every item unchanged. Any other input resets the items it does not
			// restore to their defaults.
			if (values == null) return;

			// the instrument prefs file may have it's objects in any order, or missing some stuff.
			// So, we make a set of entries all unset to start out.
			// Then, we look through the data, and see whether it has one or more TriggerSourceSetParameter instances.
			// For each instance that's in the data, we set that instance into the map and mark it as set

			int loop;
			SetItemInfo<IEnumParameter<TriggerSource>> curItem;

			// Every item key starts as false and is set true only when that item is restored.
			var itemSetMap = new Hashtable();
			for (loop=0; loop < m_ParmArray.Length; loop++)
			{
				itemSetMap.Add( m_ParmArray[loop].Key, false);
			}
			var set = values as object[];
			if (set != null)
			{
				for (loop=0; loop < set.Length; loop++)
				{
					// Elements that are neither a SaveRecallEntry nor an object[] are ignored.
					if (set[loop] is SaveRecallEntry)
					{
						var entry = set[loop] as SaveRecallEntry;
						RecallParameterItem(entry, itemSetMap);
					}
					else if (set[loop] is object[])
					{
						var savedData = set[loop] as object[];
						RecallParameterItem(savedData, itemSetMap);
					}
				}
			}
			else
			{
				// data is an element, so instrPrefs was written under a previous version of 
				// app SW.  Instr data has no key, so just set value to saved element
				try
				{
					// This is an old saved instsetup file, which has a TriggerSource in the file,
					// rather than an entire TriggerSourceSetParameter. 

					if (values is int || values is TriggerSource)
                    {
                        var	trigsrc = (TriggerSource)values;
                        var	trigsrcParm = GetDefaultParameter()	as IEnumParameter<TriggerSource>;
                        trigsrcParm.Value = trigsrc;
                        itemSetMap[m_DefaultKey] = true;
                    }
				}
				catch (Exception)
				{ }
			}

			// Items in the ParmArray which were not recalled are reset to their default values.
			for (loop=0; loop < m_ParmArray.Length; loop++)
			{
				curItem = m_ParmArray[loop];
				// itemSetMap holds every item key, so this unboxing never sees null.
				var bval = (bool) itemSetMap[curItem.Key];
			    if (bval) continue;
			    curItem.TypedParm.Value = curItem.TypedParm.DefaultValue;
			}                  
		}
		
		/// <summary>
		/// Recall a single parameter item
		/// </summary>
		/// <param name="entry"></param>
		/// <param name="entrySet"></param>
		private void RecallParameterItem(SaveRecallEntry entry, Hashtable entrySet)
		{
			// Entries with unknown keys are ignored, so those items get reset to their defaults.
			if (entry != null && m_ParmTable.Contains(entry.Key))
			{
				// Got the Key and it exists in this parameter-set

				// Set the found value
				var curItem = m_ParmTable[entry.Key] as SetItemInfo<IEnumParameter<TriggerSource>>;
				curItem.TypedParm.Value = entry.Value;

				// indicate whether this item was set
				entrySet[curItem.Key] = true;
			}
		}

		/// <summary>
		/// Older method, which handles a raw ObjectArray = [Key, Value].  Use this to handle old saved instsetup files.
		/// </summary>
		/// <param name="savedData"></param>
		/// <param name="entrySet"></param>
		private void RecallParameterItem(object[] savedData, Hashtable entrySet)
		{
			SetItemInfo<IEnumParameter<TriggerSource>>	curItem;

			// data is an array to be parsed into key and nativeObject
			// convert native obj into the item
			bool	wasHandled = false;
			// Only {key, int value} pairs are accepted. An exception is logged, and because
			// wasHandled stays false the same data is also logged as a warning below.
			if (savedData.Length == 2 && savedData[1] is int)
			{
				try
				{
					var key = NativeObjectToKey(savedData[0]);
					if (m_ParmTable.Contains(key))
					{
						curItem = m_ParmTable[key] as SetItemInfo<IEnumParameter<TriggerSource>>;
						curItem.TypedParm.Value = (TriggerSource) savedData[1];

						// indicate whether this item was set
						entrySet[curItem.Key] = true;
						wasHandled = true;
					}
				}
				catch (System.Exception e)
				{
					var tmpMsg = string.Format("{0} recalling data for TriggerSourceSetParameter.Key={1}", e.GetType().Name, base.Key);
					MessageLogger.Instance.PublishException(tmpMsg, e);
				}
			}

			// A key that converts but has no item also reaches this warning.
			if (!wasHandled)
			{
				// Unexpected data type, or wrong array length, etc.  Don't crash.
				var tmpMsg = new StringBuilder();
				tmpMsg.Append("Cannot recall '");
				for(int i=0; i<savedData.Length; ++i)
				{
					if (i != 0) tmpMsg.Append("; ");
					tmpMsg.AppendFormat("{0}={1}", savedData[i]?.GetType().Name, savedData[i]);
				}
				tmpMsg.Append("'");
				MessageLogger.Instance.PublishData(tmpMsg.ToString(), EventLogEntryType.Warning);
			}
		}


		#endregion

		#region Refresh method
		/// <summary>
		/// refresh the generic parameter from the selected one
		/// </summary>
		public void Refresh()
		{
			// The selection is recomputed from Input Port first. The selected item is then copied
			// even if the key did not change, which the SelectedKey setter would skip.
			if (m_inputPort != null)
			{
				// force a re-compute based on the selection command firing
				OnSelectionCriteriaChange(this, EventArgs.Empty);
			}
			var slctd = m_ParmTable[CheckKey(m_SelectedKey)] as SetItemInfo<IEnumParameter<TriggerSource>>;
			if (slctd == null)
			{
				slctd = m_ParmArray[0];    
			}

			CopySpecificDataToGeneric(slctd);
		}
		#endregion

		#region Helper Methods
        
		/// <summary>
		/// helper method to get the trigger source parameter for a particular key
		/// </summary>
		public IEnumParameter<TriggerSource> GetTrigSrcParm(object key)
		{
			var slctd = m_ParmTable[CheckKey(key)] as SetItemInfo<IEnumParameter<TriggerSource>>;
			if (slctd == null)
			{
				slctd = m_ParmArray[0];    
			}

			return slctd.TypedParm;
		}

		/// <summary>
		/// used to get the item info of a single parameter in the set
		/// </summary>
		public SetItemInfo<IEnumParameter<TriggerSource>> GetTrigSrcItemInfo(object key)
		{
			var slctd = m_ParmTable[CheckKey(key)] as SetItemInfo<IEnumParameter<TriggerSource>>;
			if (slctd == null)
			{
				slctd = m_ParmArray[0];    
			}

			return slctd;
		}
		#endregion

		#region Events
		#region EventHandlers

		/// <summary>
		/// Do indirection when the user changes a specific parameter
		/// </summary>
		protected virtual void OnSpecificParm_DefaultValueChanged(object sender, EventArgs e)
		{
			// Only the selected item's changes reach the generic. The flag stops a change raised
			// during this update from coming back in.
			var s = this.SenderToEnumParam(sender);
			if (!this.SenderIsSelected(s)) return;
			if (m_LocalSetInProcess) return;
			m_LocalSetInProcess = true;
			this.DefaultValue = s.DefaultValue;
			m_LocalSetInProcess = false;
		}
		/// <summary>
		/// Do indirection when the user changes a specific parameter
		/// </summary>
		protected virtual void OnSpecificParm_ValueChanged(object sender, EventArgs e)
		{
			var s = this.SenderToEnumParam(sender);
			if (!this.SenderIsSelected(s)) return;
			if (m_LocalSetInProcess) return;
			m_LocalSetInProcess = true;
			this.Value = s.Value;
			m_LocalSetInProcess = false;
		}

		/// <summary>
		/// when a parameter from the main application or instrument changes its name,
		/// change all the owned items, so that it stays uptodate.
		/// </summary>
		protected virtual void OnGenericParm_DisplayNameChanged(object sender, EventArgs e)
		{
			if (m_ParmArray == null) return;
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				if (m_ParmArray[loop].ReceiveBroadcastSettings)
				{
					m_ParmArray[loop].TypedParm.DisplayName = this.DisplayName;
				}
			}
		}

		/// <summary>
		/// when a parameter from the main application or instrument changes its get method,
		/// change all the owned items, so that it stays uptodate.
		/// </summary>
		protected virtual void OnGenericParm_DisplayNameGetMethodChanged(object sender, EventArgs e)
		{
			if (m_ParmArray == null) return;
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				if (m_ParmArray[loop].ReceiveBroadcastSettings)
				{
					m_ParmArray[loop].TypedParm.DisplayNameGetMethod = this.DisplayNameGetMethod;
				}
			}
		}


		/// <summary>
		/// when a parameter from the main application or instrument changes its key,
		/// change all the owned items, so that it stays uptodate.
		/// </summary>
		protected virtual void OnGenericParm_KeyChanged(object sender, EventArgs e)
		{
			if (m_ParmArray == null) return;
			for (int loop=0; loop<m_ParmArray.Length; loop++)
			{
				if (m_ParmArray[loop].ReceiveBroadcastSettings)
				{
					// Each item's Key is the generic Key plus the item's subnode, for example
					// "Key:RF".
					m_ParmArray[loop].TypedParm.Key = this.Key + m_ParmArray[loop].ScipSubnode;
				}
			}
		}

		/// <summary>
		/// when a parameter from the main application or instrument changes its Value,
		/// change all the owned items, so that it stays uptodate.
		/// </summary>
		protected virtual void OnGenericParm_ValueChanged(object sender, EventArgs e)
		{
			SetGenericValue(this.Value);
		}

		/// <summary>
		/// used to change the selected parameter item
		/// </summary>
		protected virtual void OnSelectionCriteriaChange(object sender, EventArgs e)
		{
			// Marks the switch as in progress so that listeners can ignore the value copies it
			// causes.
			m_SelectedKeyChangeInProcess = true;

			// input port
			SignalInput tmpInputPort = (SignalInput)(object)m_inputPort.Value;

            // The calibration IQ inputs use the RF item. Any other input without an item falls
            // back to the default key through CheckKey.
            if (tmpInputPort == SignalInput.CalIQ1Ip || tmpInputPort == SignalInput.CalIQ2Ip)
            {
				tmpInputPort = SignalInput.RF;
			}

			SelectedKey = tmpInputPort;
			m_SelectedKeyChangeInProcess = false;
		}
		#endregion

		/// <summary>
		/// subscribe to the parameter change events for the 
		/// generic parameter and to indirect & route
		/// them to the specific parameter
		/// </summary>
		protected virtual void SubscribeToGenericParmChangeEvents()
		{
			this.ValueChanged += this.OnGenericParm_ValueChanged;
			this.DisplayNameChanged += this.OnGenericParm_DisplayNameChanged;
			this.DisplayNameGetMethodChanged += this.OnGenericParm_DisplayNameGetMethodChanged;
			this.KeyChanged += this.OnGenericParm_KeyChanged;
		}

		/// <summary>
		/// subscribe to the event that the specific parameter thinks is important
		/// </summary>
		/// <param name="curItem"></param>
		protected virtual void SubscribeToSpecificParmChangeEvents(SetItemInfo<IEnumParameter<TriggerSource>> curItem)
		{
			var param = curItem.TypedParm;
			param.ValueChanged += this.OnSpecificParm_ValueChanged;
			param.DefaultValueChanged += this.OnSpecificParm_DefaultValueChanged;
		}

		/// <summary>
		/// given a new item, copy the specific DefaultValue and Value to the GenericParm
		/// used when the selected key changes
		/// </summary>
		/// <param name="newSelectedItem"></param>
		protected virtual void CopySpecificDataToGeneric(SetItemInfo<IEnumParameter<TriggerSource>> newSelectedItem)
		{
			// The default is copied before the value.
			var param = newSelectedItem.TypedParm;
			this.DefaultValue = param.DefaultValue;
			Value = param.Value;
		}

		/// <summary>
		/// check the key which is incoming.  if not one of my keys, 
		/// switch it to one which is
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual object CheckKey(object key)
		{
			// check the hash table to see if it contains this
			if (m_ParmTable.Contains(key))
			{
				return (key);
			}
			// check the default key to see if it contains this
			if (m_ParmTable.Contains(m_DefaultKey))
			{
				return (m_DefaultKey);
			}
			// default to the first item in array
			return (m_ParmArray[0].Key);
		}

		#region Specific cloning code:

		/// <summary>
		/// called by copy constructor on each child object.
		/// </summary>
		/// <param name="src"></param>
		/// <param name="dst"></param>
		protected void CloneTrigSrcParmData(IEnumParameter<TriggerSource> src, IEnumParameter<TriggerSource> dst)
		{
			// for now, design clone to specifically cloning EnumParameter.  Could be generalized.

			// get all properties.  Conditions:  canRead, canWrite, SaveRecallType not copied for composite parm
			System.Reflection.PropertyInfo[] tmpParmInfoArray = typeof(EnumParameter<TriggerSource>).GetProperties();
			// Every public property that can be read and written is copied. GetProperties does not
			// guarantee an order, so setters run in whatever order reflection returns.
			foreach (System.Reflection.PropertyInfo curInfo in tmpParmInfoArray)
			{
				if ( ! curInfo.CanRead) continue;
				if ( ! curInfo.CanWrite) continue;
				if (curInfo.Name == "FormattedValue") continue;	// autoupdates... not usful to set

				if (src.ParameterArray != null)
				{
					// SaveRecallType is left unchanged on dst when src has a ParameterArray.
					if (curInfo.Name == "SaveRecallType") continue;	// skip this for composite parm
				}

				// Copy the data from the source instance to the destination instance.
				curInfo.SetValue(dst, curInfo.GetValue(src, null), index:null);
			}
		}
		#endregion

		/// <summary>
		/// sets the passed value for the generic IEnumParameter.  This data object's 
		/// value change events are routed through the selected parameter.  
		/// Send it's new values to the generic object
		/// </summary>
		private void SetGenericValue(TriggerSource value)
		{
			if (m_ParmArray != null)
			{
				// The value goes to the selected item first. The generic then takes whatever value
				// the item actually holds.
				var withInfo = SelectedTrigSrcParm;
				if (withInfo.Value != value)
				{
					withInfo.Value = value;
				}

				if (this.Value != withInfo.Value)
				{
					this.Value = withInfo.Value;
				}
			}
			else
			{
				this.Value = value;
			}
		}

		/// <summary>
		/// connect to the selection critaria for the object
		/// </summary>
		protected virtual void SubscribeToSelectionCriteria()
		{
			// the selected key follows the Input Port
			if (m_inputPort == null)
			{
				// Without the service, the selection never follows Input Port. With it, "Input
				// Port" must be an EnumParameter, or reading Value throws.
				var sysDataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (sysDataService != null)
				{
					m_inputPort = sysDataService["Input Port"]	as EnumParameter;
					SelectedKey = (SignalInput)(object)m_inputPort.Value;
				}
			}

			if (m_inputPort != null)
			{
				m_inputPort.ValueChanged +=	this.OnSelectionCriteriaChange;
			} 
		}
		#endregion

		#region Private methods
		private IEnumParameter<TriggerSource> SenderToEnumParam(object sender)
		{
			var result = sender as IEnumParameter<TriggerSource>;
			// A change raised by a data element is mapped by reference to the item that owns it.
			// An unmatched sender gives null and is ignored.
			if (result == null && sender is SAEnumDataElement)
			{
				// handle changes that are sent by the data element
				foreach(SetItemInfo<IEnumParameter<TriggerSource>> curChannelitemInfo in m_ParmArray)
				{
					if (curChannelitemInfo.TypedParm.DataElement == sender)
					{
						result = curChannelitemInfo.TypedParm;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Helper method returns true if the passed sender is the selected parm
		/// </summary>
		protected bool SenderIsSelected(IEnumParameter<TriggerSource> sender)
		{
			if (sender == null) return false;
			return sender == this.SelectedTrigSrcParm;
		}
		#endregion

		#region IEnumParameter Members

		/// <summary>
		/// returns a clone of this set parameter
		/// </summary>
		public override IEnumParameter CreateSimilarEnumParameter(bool cloneValues = true, bool autoGenerateMembers = false,
                                                                    EnumDisplayNameDelegate displayNameGetMethod = null)
        {
            // The arguments are ignored, and a full clone of the set is always returned.
            return this.CreateClone() as IEnumParameter;
		}

		#endregion
	}
}
