using System;
using System.Collections;

using Agilent.Physics;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
	/// <summary>
	/// CF that works as central freq value proxy pointing to one of freqParameterBasket contents, based on what input port is selected in "Input Port" parameter.
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class InputFreqSetParameter : FrequencySetParameter
	{
		/// <summary>
		/// Set lazily by SubscribeToSelectionCriteria. While it stays null, SelectedKey and Refresh
		/// retry the lookup on every call once construction is complete.
		/// </summary>
		private IEnumParameter<SignalInput> m_inputPort;

		/// <summary>
		/// Copy--only called by CreateClone()
		/// </summary>
		/// <param name="copyFrom"></param>
		protected InputFreqSetParameter(InputFreqSetParameter copyFrom)
			: base(copyFrom)
		{ }	  // don't even need an FP member

		/// <summary>
		/// All "initial value" details get populated in the calling function
		/// </summary>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="freqParmInfo"></param>
		/// <param name="debugName"></param>		
		protected InputFreqSetParameter(SetItemInfo<IFrequencyParameter>[] freqParmInfo, string scpiBaseNode, string scpiParmName, string debugName)
			: base(freqParmInfo, scpiBaseNode, scpiParmName, debugName)
		{
		}

		/// <summary>
		/// Intended to be only called by DesignTimeSerialization. Assigns srcParam's all values to current.
		/// </summary>
		public void SetAllValues(InputFreqSetParameter srcParam)
		{
			SetTreeOfValues(srcParam);
		}

		/// <summary>
		/// Does nothing once m_inputPort is found, so repeated calls from SelectedKey and Refresh
		/// subscribe to ValueChanged only once. If the system data service or the "Input Port"
		/// parameter is missing, nothing is cached and a later call tries again.
		/// </summary>
		protected override void SubscribeToSelectionCriteria()
		{
			if (m_inputPort == null)
			{
				ISystemDataService sysData = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (sysData != null)
				{
					// find the input port param
					m_inputPort = sysData["Input Port"] as IEnumParameter<SignalInput>;

					// subscribe to a value change
					if (m_inputPort != null)
					{
						// get the input port and update this key first.
						SelectedKey = m_inputPort.Value;

						// subscribe to the input port change
						// can not listen to m_inputPort.PostValueChanged ----this.m_inputPort.PostSetValue will be called in PortSwitching in SystemData.cs.
						m_inputPort.ValueChanged += OnSelectionCriteriaChange;
					}
				}
			}
		}

		/// <summary>
		/// The saved form of a key is its SignalInput cast to int; NativeObjectToKey must accept
		/// exactly this shape.
		/// </summary>
		protected override object KeyToNativeObject(object key)
		{
			SignalInput si = (SignalInput)key;
			return ((int)si);
		}

		protected override object NativeObjectToKey(object savedKey)
		{
			// Only a boxed int is accepted; any other saved type, including other integer types,
			// throws instead of being converted.
			if (savedKey is int)
			{
				SignalInput theKey = (SignalInput)savedKey;
				return theKey;
			}
			else
				throw new InvalidParameterValueException("InputFreqSetParameter expected saved key to be an int but it isn't", savedKey);
		}

		public override ISetParameter CreateClone()
		{
			InputFreqSetParameter cloned = new InputFreqSetParameter(this);
			return cloned;
		}

		/// <summary>
		/// Checks if key is valid and returns a valid one.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		/// <remarks>
		/// This function assumes only IQ, RF, MXR key type is possible as a key type. 
		/// PreSelector input port will be rejected. 
		/// </remarks>
		protected override object CheckKey(object key)
		{
			// A null key, or one that is not exactly a SignalInput, is treated as RF. Ports
			// without their own entry are redirected: PRESEL_THEN_RF to RF, EMIXER_VIDEO to BBIQ,
			// anything else to RF. base.CheckKey then has the final word.
			SignalInput checkedKey = SignalInput.RF;
			SignalInput castedKey = SignalInput.RF;

			if ((key != null) && key.GetType().Equals(typeof(SignalInput)))
				castedKey = (SignalInput)key;

			switch (castedKey)
			{
				case SignalInput.RF:
				case SignalInput.IQ:
				case SignalInput.EMIXER:
				case SignalInput.BBIQ:
					checkedKey = castedKey;
					break;
					
				case SignalInput.PRESEL_THEN_RF:
					checkedKey = SignalInput.RF;
					break;

				case SignalInput.EMIXER_VIDEO:
					checkedKey = SignalInput.BBIQ;
					 break;
				default:
					checkedKey = SignalInput.RF;
					break;
			}
			return base.CheckKey(checkedKey);
		}

		public override object SelectedKey
		{
			get
			{
				// Subscription is deferred until ConstructionComplete; before that the key is read
				// and written without contacting the system data service.
				if (ConstructionComplete && m_inputPort == null)
				{
					SubscribeToSelectionCriteria();
				}
				return base.SelectedKey;
			}
			set
			{
				if (ConstructionComplete && m_inputPort == null)
				{
					SubscribeToSelectionCriteria();
				}
				base.SelectedKey = value;
			}
		}

		public override void Refresh()
		{
			if (ConstructionComplete && m_inputPort == null)
			{
				SubscribeToSelectionCriteria();
			}
			// Brings the key back in line with the port if they drifted apart, for example after a
			// port change made before subscribing. This runs before base.Refresh so the base
			// refreshes the entry for the current port. With PRESEL_THEN_RF selected, the stored
			// key is RF, so this comparison differs and the handler runs on every Refresh.
			if (m_inputPort != null && (SignalInput)(base.SelectedKey) != m_inputPort.Value)
			{
				OnSelectionCriteriaChange(this, EventArgs.Empty);
			}
			base.Refresh();
		}

		/// <summary>
		/// Gets the lower limit of selected frequency source. 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="platformDatabase"></param>
		/// <returns></returns>
		/// <remarks> This is often called by UI layer. Because the limit can be changed by other settings or conditions, 
		/// your using it should watch out when it is gotten and where it is displayed. </remarks>
		/// <date>6/10/2008</date>
		public override double GetPlatformMinFrequency(object key, Hashtable platformDatabase)
		{
			// The key goes through CheckKey first, so PRESEL_THEN_RF and unknown keys both return
			// the RF limit.
			return LookupPlatformMinFrequency((SignalInput)CheckKey(key), null, platformDatabase, null);
		}

		/// <summary>
		/// Gets the lower limit of selected frequency source. 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="platformDatabase"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <remarks> This is often called by UI layer. Because the limit can be changed by other settings or conditions, 
		/// your using it should watch out when it is gotten and where it is displayed. </remarks>
		/// <date>10/16/2009</date>
		public override double GetPlatformMinFrequency(object key, Hashtable platformDatabase, IDataDictionary data)
		{
			return LookupPlatformMinFrequency((SignalInput)CheckKey(key), null, platformDatabase, data);
		}

		/// <summary>
		/// Gets the lower limit of selected frequency source. 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="activeIfDb"></param>
		/// <returns></returns>
		/// <remarks> This is often called by UI layer. Because the limit can be changed by other settings or conditions, 
		/// your using it should watch out when it is gotten and where it is displayed. </remarks>
		/// <date>08/10/2010</date>
		public override double GetPlatformMinFrequency(object key, ActiveIFDatabase activeIfDb)
		{
			// activeIfDb must not be null; its PDB serves as the platform database.
			return LookupPlatformMinFrequency((SignalInput)CheckKey(key), activeIfDb, activeIfDb.PDB, null);
		}

		/// <summary>
		/// Gets the upper limit of selected frequency source.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="platformDatabase"></param>
		/// <returns></returns>
		/// <remarks> This is often called by UI layer. Because the limit can be changed by other settings or conditions, 
		/// your using it should watch out when it is gotten and where it is displayed. </remarks>
		/// <date>6/10/2008</date>
		public override double GetPlatformMaxFrequency(object key, Hashtable platformDatabase)
		{
			return LookupPlatformMaxFrequency((SignalInput)CheckKey(key), null, platformDatabase, null);
		}

		public override double GetPlatformMaxFrequency(object key, Hashtable platformDatabase, IDataDictionary data)
		{
			return LookupPlatformMaxFrequency((SignalInput)CheckKey(key), null, platformDatabase, data);
		}
		
		public override double GetPlatformMaxFrequency(object key, ActiveIFDatabase activeIfDb)
		{
			return LookupPlatformMaxFrequency((SignalInput)CheckKey(key), activeIfDb, activeIfDb.PDB, null);
		}

		protected override void OnSelectionCriteriaChange(object sender, EventArgs e)
		{
			// Only reached with m_inputPort set, since this is the ValueChanged handler and
			// Refresh calls it only after a null check.
			SignalInput input = m_inputPort.Value;

			//  the prof PCL says we should pass on RF WB to CentfFreq since it is coupled to
            //  the TrkGen output.  This may have to be revisited in the future if a unique screen
            //  is designed for the Centaurus FE.
            if (input == SignalInput.PRESEL_THEN_RF)
            {
                input = SignalInput.RF;
            }
			// m_broadcast is true only while this one assignment runs and is cleared right after
			// it.
			m_broadcast = true;
			SelectedKey = input;
			m_broadcast = false;
		}

		#region Static methods for creating Freq values and getting min/max bounds
		/// <summary>
		/// All overloads end in the seven-argument factory; this one passes no active IF database
		/// and disables save/recall.
		/// </summary>
		public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName, Hashtable platformDatabase, string debugName)
		{
			return CreateInputFreqSetParameter(scpiBaseNode, scpiParmName, null, null,
				platformDatabase, Agilent.SA.Serialize.SaveRecallType.NoRecall, debugName);
		}

		/// <summary>
		/// Creates a central frequency parameter.
		/// </summary>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="activeIfDb"></param>
		/// <param name="debugName"></param>
		/// <returns></returns>
		/// <remarks>
		/// This function calculates max/min freq using active database, which is currently used only for RF and IQ.
		/// </remarks>
		/// <date>11/10/2010</date>
		public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName,
			ActiveIFDatabase activeIfDb, string debugName)
		{
			return CreateInputFreqSetParameter(scpiBaseNode, scpiParmName, activeIfDb, null,
				activeIfDb.PDB, Agilent.SA.Serialize.SaveRecallType.NoRecall, debugName);
		}

        public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName,
            Hashtable platformDatabase, SaveRecallType saveRecallType, string debugName)
        {
            return CreateInputFreqSetParameter(scpiBaseNode, scpiParmName, null, null, platformDatabase, saveRecallType, debugName);
        }

        public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName, 
			IDataDictionary dataDictionary, SaveRecallType saveRecallType, string debugName)
		{
			Hashtable platformDatabase = dataDictionary.SafeGet<Hashtable>("PlatformDatabase");
			return CreateInputFreqSetParameter(scpiBaseNode, scpiParmName, null, dataDictionary,
				platformDatabase, saveRecallType, debugName);
		}

		/// <summary>
		/// Creates a central frequency parameter.
		/// </summary>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="activeIfDb"></param>
		/// <param name="platformDatabase"></param>
		/// <param name="saveRecallType"></param>
		/// <param name="debugName"></param>
		/// <returns></returns>
		/// <remarks>
		/// This function calculates max/min freq using active database, which is currently used only for RF and IQ.
		/// </remarks>
		/// <date>11/10/2010</date>
		public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName,
			ActiveIFDatabase activeIfDb, Hashtable platformDatabase, SaveRecallType saveRecallType, string debugName)
		{
			return CreateInputFreqSetParameter(scpiBaseNode, scpiParmName, activeIfDb, null,
				platformDatabase, saveRecallType, debugName);
		}

		/// <summary>
		/// Creates a central frequency parameter.
		/// </summary>
		/// <param name="scpiBaseNode"></param>
		/// <param name="scpiParmName"></param>
		/// <param name="activeIfDb"></param>
		/// <param name="data"></param>
		/// <param name="platformDatabase"></param>
		/// <param name="saveRecallType"></param>
		/// <param name="debugName"></param>
		/// <returns></returns>
		/// <remarks>
		/// This function calculates max/min freq using active database, which is currently used only for RF and IQ.
		/// </remarks>
		/// <date>10/16/2009</date>
		public static InputFreqSetParameter CreateInputFreqSetParameter(string scpiBaseNode, string scpiParmName, 
			ActiveIFDatabase activeIfDb, IDataDictionary data, Hashtable platformDatabase, SaveRecallType saveRecallType, string debugName)
		{	
			// The licence state is read once here and fixed into the IQ and EMIXER entries at
			// creation.
			bool bbiqLicensed = IoUtils.BbiqIsLicensed;
			bool emixerLicensed = IoUtils.ExtMixerIsLicensed;

			// create the RF frequency parameter
			FrequencyParameter rfFP = new FrequencyParameter();
			// With an active IF database, the RF and IQ limits come from it and its PDB rather
			// than from platformDatabase. platformDatabase then only decides whether limits apply
			// at all. Without it the limits stay open at double.MinValue to double.MaxValue.
			if (activeIfDb != null)
			{
				rfFP.MaxValue = platformDatabase == null ? double.MaxValue : LookupPlatformMaxFrequency(SignalInput.RF, activeIfDb);
				rfFP.MinValue = platformDatabase == null ? double.MinValue : LookupPlatformMinFrequency(SignalInput.RF, activeIfDb);
			}
			else
			{
				rfFP.MaxValue = (platformDatabase == null) ? double.MaxValue : LookupPlatformMaxFrequency(SignalInput.RF, platformDatabase);
				rfFP.MinValue = (platformDatabase == null) ? double.MinValue : LookupPlatformMinFrequency(SignalInput.RF, platformDatabase);
			}
			rfFP.SaveRecallType = (int)saveRecallType;

			// create the Wideband IQ frequency parameter
			// Minimum value could be either dependent on BBIQ card or First SA card.
			FrequencyParameter widebandIqFP = new FrequencyParameter();
			if (activeIfDb != null)
			{
				widebandIqFP.MaxValue = platformDatabase == null ? double.MaxValue : LookupPlatformMaxFrequency(SignalInput.IQ, activeIfDb);
				widebandIqFP.MinValue = platformDatabase == null ? double.MinValue : LookupPlatformMinFrequency(SignalInput.IQ, activeIfDb);
			}
			else
			{
				widebandIqFP.MaxValue = (platformDatabase == null) ? double.MaxValue : LookupPlatformMaxFrequency(SignalInput.IQ, platformDatabase);
				widebandIqFP.MinValue = (platformDatabase == null) ? double.MinValue : LookupPlatformMinFrequency(SignalInput.IQ, platformDatabase);
			}
			widebandIqFP.SaveRecallType = (int)saveRecallType;

			// create the EMIXER frequency parameter
			FrequencyParameter eMixerFP = new FrequencyParameter();
			// EMIXER limits always come from platformDatabase, even when activeIfDb is given.
			eMixerFP.MaxValue = (platformDatabase == null) ? double.MaxValue : LookupPlatformMaxFrequency(SignalInput.EMIXER, platformDatabase);
			eMixerFP.MinValue = (platformDatabase == null) ? double.MinValue : LookupPlatformMinFrequency(SignalInput.EMIXER, platformDatabase);

			// update the default value to be in range
			double confgUiMax = 0;
			double confgUiMin = 0;
			// If IActiveDatabase is unavailable, both bounds stay 0 and the default becomes 0.
			IActiveDatabase actDatabase = InstrumentServiceProvider.GetService<IActiveDatabase>();
			if (actDatabase != null)
			{
				confgUiMax = (double)actDatabase["ExmCfUiMax"];
				confgUiMin = (double)actDatabase["ExmCfUiMin"];
			}
			if (platformDatabase != null)
			{
				// Midpoint of the UI range; for example, min 10 and max 50 give (50 - 10) / 2 + 10
				// = 30.
				eMixerFP.DefaultValue = (confgUiMax - confgUiMin) / 2d + confgUiMin;
			}
			else
			{
				eMixerFP.DefaultValue = 0d;
			}
			eMixerFP.SaveRecallType = (int)saveRecallType;

			// Initialization
			SetItemInfo<IFrequencyParameter> rfInfo = new SetItemInfo<IFrequencyParameter>(rfFP, ":RF", SignalInput.RF, true, true);
			SetItemInfo<IFrequencyParameter> widebandIqInfo = new SetItemInfo<IFrequencyParameter>(widebandIqFP, ":IQ", SignalInput.IQ, bbiqLicensed, bbiqLicensed);
			SetItemInfo<IFrequencyParameter> eMixerInfo = new SetItemInfo<IFrequencyParameter>(eMixerFP, ":EMIXer", SignalInput.EMIXER, emixerLicensed, emixerLicensed);
			SetItemInfo<IFrequencyParameter>[] freqParmInfo = new SetItemInfo<IFrequencyParameter>[] { rfInfo, widebandIqInfo, eMixerInfo };

			InputFreqSetParameter centFreqParm = new InputFreqSetParameter(freqParmInfo, scpiBaseNode, scpiParmName, debugName);
			// RF as the default key matches CheckKey's fallback.
			centFreqParm.DefaultKey = SignalInput.RF;
            centFreqParm.SaveRecallType = (int)saveRecallType;
			return centFreqParm;
		}

		/// <summary>
		/// Gets a lower limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="platformDatabase"></param>
		/// <returns></returns>
		public static double LookupPlatformMinFrequency(SignalInput inputPort, Hashtable platformDatabase)
		{
			return LookupPlatformMinFrequency(inputPort, null, platformDatabase, null);
		}

		/// <summary>
		/// Gets a lower limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="activeIfDb"></param>
		/// <returns></returns>
		/// <date>100/13/2010</date>
		public static double LookupPlatformMinFrequency(SignalInput inputPort, ActiveIFDatabase activeIfDb)
		{
			// activeIfDb must be non-null because its PDB is dereferenced.
			return LookupPlatformMinFrequency(inputPort, activeIfDb, activeIfDb.PDB, null);
		}

		/// <summary>
		/// Gets a lower limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <date>10/16/2009</date>
		public static double LookupPlatformMinFrequency(IDataDictionary data)
		{
			// Uses the port's raw value without CheckKey; the lookup switch handles PRESEL_THEN_RF
			// itself. ActiveIFDB is read with "as", so a missing or differently typed entry makes
			// RF fall back to the hardware clip value.
			IEnumParameter<SignalInput> inputPort = data.SafeGet<IEnumParameter<SignalInput>>("Input Port");
			Hashtable platformDatabase = data.SafeGet<Hashtable>("PlatformDatabase");
			ActiveIFDatabase activeIfDb = data["ActiveIFDB"] as ActiveIFDatabase;

			return LookupPlatformMinFrequency(inputPort.Value, activeIfDb, platformDatabase, data);
		}

		/// <summary>
		/// Gets the absolute lower limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <date>08/31/2011</date>
		public static double LookupPlatformAbsMinFrequency(IDataDictionary data)
		{
			// Starts at double.MaxValue so the first port's value always replaces it. Every
			// SignalInput value is visited, and values without a case read "FreqMin", so the
			// platform database must hold every key read by the lookup. With no active IF
			// database, RF uses RfCfHwClipMin.
			double retMinFrequency = double.MaxValue;

			Hashtable platformDatabase = data.SafeGet<Hashtable>("PlatformDatabase");
			foreach (SignalInput signalInput in Enum.GetValues(typeof(SignalInput)))
			{
				double theMin = LookupPlatformMinFrequency(signalInput, null, platformDatabase, data);
				if (theMin < retMinFrequency)
					retMinFrequency = theMin;
			}
			return retMinFrequency;
		}

		/// <summary>
		/// Each key read here must exist: a missing entry yields null, and the (double) unboxing
		/// cast then throws. IQ, BBIQ and EMIXER_VIDEO read the platform database; RF and EMIXER
		/// read the active database service.
		/// </summary>
		private static double LookupPlatformMinFrequency(SignalInput inputPort, ActiveIFDatabase activeIfDb,
			Hashtable platformDatabase, IDataDictionary data)
		{
			double retVal = 0.0;
			IActiveDatabase actDatabase = InstrumentServiceProvider.GetService<IActiveDatabase>();

			switch (inputPort)
			{
				case SignalInput.IQ:
					retVal = (double)platformDatabase["BbiqFreqMin"];
					break;

				case SignalInput.EMIXER_VIDEO:
				case SignalInput.BBIQ:
					retVal = (double)platformDatabase["AudioFreqMin"];
					break;

				case SignalInput.RF:
				case SignalInput.PRESEL_THEN_RF:
					// There is no need of database test, because it should exist.
					if (activeIfDb != null && activeIfDb.CurrentPath != null)
					{
						// When an active IF database with a current path is given, that path's
						// minimum centre frequency takes precedence over the hardware clip.
						retVal = (double)activeIfDb.CurrentPath["MinCenterFrequency"];
					}
					else
					{
						retVal = (double)actDatabase["RfCfHwClipMin"];
					}
					break;

				case SignalInput.EMIXER:
					retVal = (double)actDatabase["ExmCfHwClipMin"];
					break;

				default:
					retVal = (double)platformDatabase["FreqMin"];
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Gets an upper limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="platformDatabase"></param>
		/// <returns></returns>
		public static double LookupPlatformMaxFrequency(SignalInput inputPort, Hashtable platformDatabase)
		{
			return LookupPlatformMaxFrequency(inputPort, null, platformDatabase, null);
		}

		/// <summary>
		/// Gets an upper limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="activeIfDb"></param>
		/// <returns></returns>
		/// <date>100/13/2010</date>
		public static double LookupPlatformMaxFrequency(SignalInput inputPort, ActiveIFDatabase activeIfDb)
		{
			return LookupPlatformMaxFrequency(inputPort, activeIfDb, activeIfDb.PDB, null);
		}

		private static double LookupPlatformMaxFrequency(SignalInput inputPort, ActiveIFDatabase activeIfDb, Hashtable platformDatabase)
		{
			return (LookupPlatformMaxFrequency(inputPort, activeIfDb, platformDatabase, null));
		}

		/// <summary>
		/// Gets an upper limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <date>10/16/2009</date>
		public static double LookupPlatformMaxFrequency(IDataDictionary data)
		{
			IEnumParameter<SignalInput> inputPort = data.SafeGet<IEnumParameter<SignalInput>>("Input Port");
			Hashtable platformDatabase = data.SafeGet<Hashtable>("PlatformDatabase");
			ActiveIFDatabase activeIfDb = data["ActiveIFDB"] as ActiveIFDatabase;

			return LookupPlatformMaxFrequency(inputPort.Value, activeIfDb, platformDatabase, data);
		}

		/// <summary>
		/// Gets the absolute upper limit of RF frequency based on platform database.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <remarks> This function checks the parameters of all inputs and returns the max frequency. </remarks>
		/// <date>09/08/2009</date>
		public static double LookupPlatformAbsMaxFrequency(IDataDictionary data)
		{
			// Mirror of the absolute minimum: starts at double.MinValue and keeps the largest
			// limit over every SignalInput value.
			double retMaxFrequency = double.MinValue;

			Hashtable platformDatabase = data.SafeGet<Hashtable>("PlatformDatabase");
			foreach (SignalInput signalInput in Enum.GetValues(typeof(SignalInput)))
			{
				double theMax = LookupPlatformMaxFrequency(signalInput, null, platformDatabase, data);
				if (theMax > retMaxFrequency)
					retMaxFrequency = theMax;
			}
			return retMaxFrequency;
		}

		/// <summary>
		/// Unlike the minimum lookup, RF here always uses RfCfHwClipMax, so activeIfDb never
		/// changes the upper limit.
		/// </summary>
		private static double LookupPlatformMaxFrequency(SignalInput inputPort, ActiveIFDatabase activeIfDb, Hashtable platformDatabase, IDataDictionary data)
		{
			double retVal = 0.0;
			IActiveDatabase actDatabase = InstrumentServiceProvider.GetService<IActiveDatabase>();

			switch (inputPort)
			{
				case SignalInput.IQ:
					retVal = (double)platformDatabase["BbiqFreqMax"];
					break;

				case SignalInput.EMIXER_VIDEO:
				case SignalInput.BBIQ:
					retVal = (double)platformDatabase["AudioFreqMax"];
					break;

				case SignalInput.RF:
				case SignalInput.PRESEL_THEN_RF:
					retVal = (double)actDatabase["RfCfHwClipMax"];
					break;

				case SignalInput.EMIXER:
					retVal = (double)actDatabase["ExmCfHwClipMax"];
					break;

				default:
					retVal = (double)platformDatabase["FreqMax"];
					break;
			}

			return retVal;
		}
		#endregion
	}
}
