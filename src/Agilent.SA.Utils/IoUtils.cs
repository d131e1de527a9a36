using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using Agilent.SA.InstInterfaces;
using Keysight.SA.Data;
using Agilent.SA.Types;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Utils
{
	#region IoUtils Class

	/// <summary> Utility class used by I/O classes.</summary>
	public class IoUtils
	{
		///<summary>
		///Debug level switch.  0 for normal output and 4 for verbose.
		///</summary>
		private static TraceSwitch m_debug = new DiagTraceSwitch("IoUtils", "Control debug output verbosity for IoUtils");
		
		/// <summary>
		///     Gets the debug switch object for this class.
		/// </summary>
		public static TraceSwitch DebugSwitch { get { return IoUtils.m_debug; } }

		#region public state members

		public static readonly string UnidentifiedProbeName = "Unidentified Probe";
		/// <summary>
		/// The earliest time ConvertCalTime returns. Earlier or unparseable calibration times map
		/// to this value.
		/// </summary>
		public static readonly DateTime IQCalMinDateTime  = new DateTime(1970, 1, 1, 1, 1, 1);
		/// <summary>
		/// Equals 20·log10(2), about 6.02 dB, the dB value of a factor of two in voltage.
		/// </summary>
		public static readonly double IQRealOnlyAdjustment = 20 * Math.Log10(2);
		public static readonly float  IQRealOnlyAdjustment_F = (float)IQRealOnlyAdjustment;
		public static readonly double RF2_Impedance = 75; /* Ohm */

		#endregion

		
		#region private state members
		/// <summary>
		/// Lazily created singleton holding cached license answers, the platform database copy and
		/// the input-path parameters. Reset disposes it and clears the instance. The next access
		/// therefore builds a fresh state with ParametersLoaded false and every license timestamp
		/// back at its 1970 start.
		/// </summary>
		private class IoUtilsState : StaticResetBase
		{
			/// <summary>  For creating instance of singleton object </summary>
			private static IoUtils.IoUtilsState _instance = null;
			/// <summary>  For creating instance of singleton object </summary>
			private static object _stateLock = new object();
			private EventBindingManager _eventManager = new EventBindingManager();
			private const string ValueChangedEvent = "ValueChanged";
			public static IoUtils.IoUtilsState Instance
			{
				get
				{
					// Creation and Reset take the same lock, so Instance cannot hand out an
					// instance while Reset is disposing it.
					lock (_stateLock)
					{
						if (_instance == null)
							_instance = new IoUtils.IoUtilsState();

						return _instance;
					}
				}
			}

			public IoUtilsState() : base() {}
			protected override StaticResetDelegate StaticStateResetMethod { get { return Reset; } }
			protected override bool ResetOnLastDispose { get { return false; } }
			private static void Reset()
			{
				lock (_stateLock)
				{
					if (_instance == null)
						return;

					_instance.Dispose();
					_instance = null;
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && _eventManager != null)
				{
					// Unbinding detaches the ValueChanged handlers, so a disposed state no longer
					// receives parameter changes.
					_eventManager.Unbind();
					_eventManager.Dispose();
				}

				base.Dispose(disposing);
			}

			/// <summary>
			/// Binds the four input-path parameters and runs each handler once right away. This
			/// makes the cached *Value fields hold current values rather than type defaults. Every
			/// key must exist with the expected parameter type, because a null from the "as" cast
			/// makes the seeding handler throw. ExtFreqRefLockBW is not bound, so its value is
			/// always read live.
			/// </summary>
			public void GetInputOutputParameters()
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				SignalInputParam = dataService["Input Port"] as IEnumParameter;
				_eventManager.Add(new EventBindingManager.EventBindingInfo(this.SignalInputParam, new EventHandler(OnSignalInputParam_ValueChanged), ValueChangedEvent), true);
				OnSignalInputParam_ValueChanged(null, EventArgs.Empty);

				RfInputPortParam = dataService["RF Input Port"] as IEnumParameter;
				_eventManager.Add(new EventBindingManager.EventBindingInfo(this.RfInputPortParam, new EventHandler(OnRfInputPortParam_ValueChanged), ValueChangedEvent), true);
				OnRfInputPortParam_ValueChanged(null, EventArgs.Empty);

				BbiqInputParam = dataService["BBIQ SignalInput"] as IEnumParameter;
				_eventManager.Add(new EventBindingManager.EventBindingInfo(this.BbiqInputParam, new EventHandler(OnBbiqInputParam_ValueChanged), ValueChangedEvent), true);
				OnBbiqInputParam_ValueChanged(null, EventArgs.Empty);

				BbiqRefImpedance = dataService["BBIQ RefImpedance"] as IImpedanceParameter;
				_eventManager.Add(new EventBindingManager.EventBindingInfo(this.BbiqRefImpedance, new EventHandler(OnBbiqRefImpedance_ValueChanged), ValueChangedEvent), true);
				OnBbiqRefImpedance_ValueChanged(null, EventArgs.Empty);

				ExtFreqRefLockBW = dataService["ExtFreqRefLockBW"] as IEnumParameter;

				// Set last, so the flag becomes true only after all four bindings and initial
				// reads have completed.
				ParametersLoaded = true;
			}

			private void OnBbiqRefImpedance_ValueChanged(object sender, EventArgs e)
			{
				BbiqRefImpedanceValue = BbiqRefImpedance.Value;
			}

			private void OnBbiqInputParam_ValueChanged(object sender, EventArgs e)
			{
				BbiqInputParamValue = (BbiqSignalInput)BbiqInputParam.Value;
			}

			private void OnRfInputPortParam_ValueChanged(object sender, EventArgs e)
			{
				RfInputPortParamValue = (RfInputPort)RfInputPortParam.Value;
			}

			private void OnSignalInputParam_ValueChanged(object sender, EventArgs e)
			{
				SignalInputParamValue = (SignalInput)SignalInputParam.Value;
			}

			/// <summary> For checking external source licenses </summary>
			public DateTime EpnLastLicenseCheck = new DateTime(1970, 1, 1);
			/// <summary> ParametersLoaded flag, used for lazy init </summary>
			public bool ParametersLoaded = false;
			public bool EpnIsAvailable = false;

			/// <summary> For checking analog out licenses </summary>
			public DateTime AnalogOutLastLicenseCheck = new DateTime(1970, 1, 1);
			/// <summary>
			/// The 1970 start values of the *LastLicenseCheck fields lie more than 60 seconds in
			/// the past, so the first availability query always refreshes.
			/// </summary>
			public bool AnalogOutIsAvailable = false;
			public bool LogVideoIsAvailable = false;
			public bool LinVideoIsAvailable = false;
			public bool DemodAudioIsAvailable = false;

			/// <summary> For checking DC Out licenses </summary>
			public DateTime AuxIFOutLastLicenseCheck = new DateTime(1970, 1, 1);
			public bool AuxIFOutIsAvailable = false;
			public bool SecondIFOutIsAvailable = false;
			public bool ArbIFOutIsAvailable = false;
			public bool FastLogVideoIsAvailable = false;

			/// <summary> For accessing acquisition input path parameters </summary>
			public IEnumParameter SignalInputParam = null;
			public IEnumParameter RfInputPortParam = null;
			public IEnumParameter BbiqInputParam = null;
			public IImpedanceParameter BbiqRefImpedance = null;
			public IEnumParameter ExtFreqRefLockBW = null;

			public SignalInput SignalInputParamValue;
			public RfInputPort RfInputPortParamValue;
			public BbiqSignalInput BbiqInputParamValue;
			public double BbiqRefImpedanceValue;

			/// <summary> For checking BBIQ licenses </summary>
			public DateTime BbiqLastLicenseCheck = new DateTime(1970, 1, 1);
			/// <summary> Stores BBIQ license state </summary>
			public bool BbiqIsLicensed = false;

			/// <summary> Stores cached External Mixing license state </summary>
			public bool ExtMixerIsLicensed = false;

			public bool MpAdapterIsLicensed = false;

			public bool AudioInputIsLicensed = false;

			/// <summary> For holding a local copy of the Platform Database Hashtable </summary>
			public Hashtable PlatformDatabase = null;
			public bool PlatformDbViaISD = false;


		}  // end of IoUtilsState private class

		private static IoUtilsState State	{ get	{ return IoUtilsState.Instance; } }
		#endregion

		#region Platform Database Hashtable
		/// <summary> 
		/// Platform Database Hashtable Set Accessor, Get accessor will try ISD before local copy.
		/// Each I/O manager (SA/XA) should populate this at startup with a platform database
		///	XML file.
		/// </summary>
		public static Hashtable SystemPlatformDatabase
		{
			get { return IoUtils.GetSystemPlatformDB(true); }
			// The setter reads the system data dictionary first, and a table found there takes
			// precedence. The supplied value is stored only when no database is held yet. The
			// first database set therefore wins and later assignments are ignored.
			set
			{
				GetSystemPlatformDB(true);		// called for the side effect of reading from the ISD (if there)
				if (IoUtils.State.PlatformDatabase == null)
					IoUtils.State.PlatformDatabase = value;
			}
		}

		/// <summary>
		/// Get the system platform database, SA Task Bar App will use this
		/// </summary>
		/// <returns>
		///	Hashtable containing keys to/from platform database information
		/// </returns>
		private static Hashtable GetSystemPlatformDB()
		{
			// Once the dictionary copy has been found, it is returned as is and the dictionary is
			// not consulted again.
			if (IoUtils.State.PlatformDbViaISD)
			{
				return IoUtils.State.PlatformDatabase;
			}

			// will do null OK, return null if ISD (or dictionary) is not ready yet
			// and also not throw any exceptions (so GUI remains responsive)
			return IoUtils.GetSystemPlatformDB(false);
		}

		/// <summary>
		///	Get the system platform database. wntaskbar will use this
		/// </summary>
		/// <param name="nullOK"> true if (using synchronized ISD) should return null, false if exceptions are OK. </param>
		/// <returns>
		///	Hashtable containing keys to/from platform database information
		/// </returns>
		private static Hashtable GetSystemPlatformDB(bool nullOK)
		{
			// Until the dictionary supplies a table, every call reads it again. With no service or
			// no entry, the locally set copy is returned, which may be null.
			if (!IoUtils.State.PlatformDbViaISD)
			{
				{
					// this runs inside multiple threads all at once, and there might be race conditions!
					ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();

					if (dataService == null)
						return IoUtils.State.PlatformDatabase;

					Hashtable tempPdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");

					if (tempPdb != null)
					{
						// Latching the flag keeps the dictionary table for the life of this state,
						// until a static reset.
						IoUtils.State.PlatformDbViaISD = true;
						IoUtils.State.PlatformDatabase = tempPdb;
					}
				}
			}

			return IoUtils.State.PlatformDatabase;
		}

		/// <summary>
		/// Inquire whether hardware has zero span capability. e.g. some product and option combination 
		/// might not provide this capability - do not band switch for zero span acquisition.
		/// Retrieves from local copy only
		/// </summary>
		/// <returns>
		///	true if zero span hardware is available, false otherwise.
		/// </returns>
		public static bool ZeroSpanAvailable()
		{
			// Direct indexing needs the platform database set and holding the key, since a missing
			// key unboxes null and throws. The same applies to the other direct casts from
			// PlatformDatabase in this class.
			return (bool)IoUtils.State.PlatformDatabase["ZeroSpanAvailable"];
		}
		#endregion Platform Database Hashtable
		
		#region Spec Features and Options
		public static bool HwRxCFreqAndPwrRangeSettable()
		{
			// Only X-Series reports the receiver frequency and power range as not settable.
			bool hwRxCFreqAndPwrRangeSettable = true;
			if (LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.X_Series)
			{
				hwRxCFreqAndPwrRangeSettable = false;
			}
			return hwRxCFreqAndPwrRangeSettable;
		}

		/// <summary>
		/// When the platform cannot use fractional sample rates, the requested rate is replaced by
		/// a fixed rate chosen by fsindex. Any index other than Narrow or Wider uses the default
		/// rate. Otherwise val is returned unchanged.
		/// </summary>
		public static double DetermineHwDefaultFs(double val, NonFractionFsIndex fsindex)
		{
			double measFs = val;
			if (!(bool)IoUtils.State.PlatformDatabase["FsFractionAvailable"])
			{
				if (fsindex == NonFractionFsIndex.Narrow)
				{
					measFs = (double)IoUtils.State.PlatformDatabase["FixedFsNarrow"];
				}
				else if (fsindex == NonFractionFsIndex.Wider)
				{
					measFs = (double)IoUtils.State.PlatformDatabase["FixedFsWider"];
				}
				else	// NonFractionFsIndex.Default
				{
					measFs = (double)IoUtils.State.PlatformDatabase["FixedFsDefault"];
				}
			}
			return measFs;
		}

		private static ILogicalLicenseInfo GetPreselectorLicense()
		{
			return LicenseUtil.GetLicenseInfo("PreSelectorBypass");
		}

		/// <summary>
		/// Inquire whether option to access stored display pre-selector bandpass filter
		/// calibration data is installed. This does not determine whether the analyzer 
		/// has preselector bandpass filters. Normally this license option is installed 
		/// on all preselector bandpass filter-equipped instruments rather than being 
		/// restricted to a few discrete models. The Preselector Calibration (B7C) 
		/// option is selected by default for all factory supplied instruments so that
		/// display pre-selector calibration remains available if it is installed at a 
		/// later date.
		/// </summary>
		/// <returns>
		/// true if analyzer band pass filter calibration is supported, false otherwise.
		/// </returns>
		public static bool PreselectorBypassIsLicensed()
		{
			return LicenseUtil.IsFeatureLicensed("PreSelectorBypass");
		}

		/// <summary>
		/// Inquire whether frequency range of instrument is within range of pre-selector 
		/// bandpass filters. 
		/// </summary>
		/// <returns>
		/// true if preselector is applicable for current frequency range and therefore 
		/// [SENS:]POWer:GAIN:SBYPass can be used, false otherwise.
		/// </returns>
		public static bool PreselectorBypassIsAvailable(int bandLock, double startFreq, double stopFreq)
		{
			ILogicalLicenseInfo licenseInfo = GetPreselectorLicense();
			bool bypassIsLicensed = false;
			bool bypassIsAvailable = false;

			if (licenseInfo != null && licenseInfo.State)
			{
				bypassIsAvailable = bypassIsLicensed = true;
			}

			return (bypassIsLicensed & bypassIsAvailable);
		}

		public static void ConnectPreselectorLicenseEvent(EventHandler method)
		{
			ILicenseHandler handler = Agilent.SA.LicenseHandlerInterfaces.LicenseHandlerHelper.GetLicenseHandler();
			handler.Subscribe("PreSelectorBypass", method);
		}

		/// <summary>
		/// Inquire whether current product and option has pre-selector hardware.
		/// Retrieves from local copy only
		/// </summary>
		/// <returns>
		///	true if pre-selector hardware is available, false otherwise.
		/// </returns>
		public static bool PreselectorAvailable()
		{
			return (bool)IoUtils.State.PlatformDatabase["PreselHwExists"];
		}

		/// <summary>
		///	Inquire whether product can be ordered with a pre-selector.
		/// </summary>
		/// <returns>
		///	true if pre-selector hardware can be added, false otherwise.
		/// </returns>
		public static bool PreselScpiAvailable               { get { return PreselectorAvailable() || PreselectorUpgradable(); } }
		public static bool PreselectorUpgradable()
		{
			return (bool)IoUtils.State.PlatformDatabase["PreselHwCanBeAdded"];
		}

		/// <summary>
		/// Inquire whether current product and option has FE Gain capabilities.
		/// Retrieves from local copy only
		/// </summary>
		/// <returns>
		///	true if Fe Gain is available, false otherwise.
		/// </returns>
		public static bool FeGainAvailable()
		{
			return (bool)IoUtils.State.PlatformDatabase["FeGainModeExisted"] || (bool)IoUtils.State.PlatformDatabase["ManualFeGainModeAvailable"];
		}

		public static bool AutoFeGainAvailable()
		{
			return (bool)IoUtils.State.PlatformDatabase["FeGainModeExisted"];
		}

		/// <summary>
		/// Inquire whether current product and option has pre-amp hardware.
		/// Retrieves from local copy only
		/// Navigate the Platform Database in this order to figure  out whether preamp is available
		/// SR-pdbEfProductPathUse -> IqProductID -> pdbFileName -> InstrumentMode
		/// Then get all keys that are effected by the change of this key ->get their +
		/// RF Input Flatness, Amp Mode (same as Flatness),FrontEndGain ->FrontEnd.AttenuatorAvailable Key = 0
		/// FrequencyEfficiencyCorrection
		/// </summary>
		/// <returns>
		/// true if Atten is available, false otherwise.
		/// </returns>
		public static bool AttenIsAvailable       { get { return IoUtils.State.PlatformDatabase.SafeGet<bool>("AttenAvailable"); } }
		/// <summary>
		/// Internal preamp availability is reported from the attenuator flag.
		/// </summary>
		public static bool InternalPreampAvailable { get { return IoUtils.AttenIsAvailable; } }

		public static bool RFInputPowerRangingAvailable { get { return IoUtils.State.PlatformDatabase.SafeGet<bool>("RFInputPowerRangingExists", false, false); } }

		/// <summary>
		/// Inquire whether current product and option has automatic RF range enabled capability.
		/// Retrieves from local copy only
		/// </summary>
		/// <returns>
		///	true if automatic RF range enabled capability is available, false otherwise.
		/// </returns>
		public static bool AutoRFRangeAvailable()
		{
			return (bool)IoUtils.State.PlatformDatabase["AutoRFRangeExists"];
		}

		/// <summary>
		///	Inquire whether current product and option has IF gain capabilites.
		/// </summary>
		/// <returns>
		/// true if IF gain is available, false otherwise.
		/// </returns>
		public static bool IFGainIsAvailable
		{
			get
			{
				double max = IoUtils.State.PlatformDatabase.SafeGet<double>("MaxIfGainInDb");
				double min = IoUtils.State.PlatformDatabase.SafeGet<double>("MinIfGainInDb");
				// Both limits at zero mean no IF gain range. A non-zero value in either limit
				// counts as available.
				if (max == 0 && min == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		///	Determine the if gain
		/// </summary>
		///	<param name="val"> The if gain value </param>
		///	<returns>
		///	The If gain, adjusted if necessary (e.g. 0.0 for USB preamp)
		/// </returns>
		public static double DetermineIfGain(double val)
		{
			double ifGain = val;
			IUsbPreampService usbPreampService = InstrumentServiceProvider.GetService<IUsbPreampService>();
			// A connected USB preamp forces IF gain to 0 whatever val is. With no preamp service,
			// val passes through.
			if (usbPreampService != null && usbPreampService.UsbPreampConnected)
				ifGain = 0;
			return ifGain;
		}

		/* Analog Out */
		public static bool AnalogOutIsAvailable
		{
			get
			{
				CheckAnalogOutAvailability();
				return IoUtils.State.AnalogOutIsAvailable;
			}
		}

		/// <summary>
		/// Results are cached for 60 seconds of wall-clock time. The timestamp is stamped and every
		/// flag cleared before any query, so if a license or database lookup throws, the flags stay
		/// false until the next refresh.
		/// </summary>
		private static void CheckAnalogOutAvailability()
		{
			TimeSpan span = DateTime.Now - IoUtils.State.AnalogOutLastLicenseCheck;
			if (span.TotalSeconds < 60)  // cache for one minute to speed up user interface response
				return;
			IoUtils.State.AnalogOutLastLicenseCheck = DateTime.Now;

			IoUtils.State.AnalogOutIsAvailable = false;
			IoUtils.State.LogVideoIsAvailable = false;
			IoUtils.State.LinVideoIsAvailable = false;
			IoUtils.State.DemodAudioIsAvailable = false;

			/* Query license first */
			bool screenVideoIsLicensed = LicenseUtil.IsFeatureLicensed("YAxisScreenVideo");
			bool yAxisVideoOutIsLicensed = LicenseUtil.IsFeatureLicensed("YAxisVideoOut");
			// Screen video alone enables the analog output, but log and lin video also need the
			// Y-axis video out license.
			bool videoOutIsLicensed = screenVideoIsLicensed || yAxisVideoOutIsLicensed;
			bool logVideoIsLicensed = yAxisVideoOutIsLicensed;
			bool linVideoIsLicensed = yAxisVideoOutIsLicensed;

			bool demodAudioIsLicensed = LicenseUtil.IsAnyFeatureLicensed("ADEMOD", "EMC");
			// Demod audio needs either listed license plus the analog out hardware flag that
			// DemodAudioHwIsAvailable shares with AnalogOutHwIsAvailable.
			IoUtils.State.DemodAudioIsAvailable = demodAudioIsLicensed && IoUtils.DemodAudioHwIsAvailable;

			/* Then query hardware */
			IoUtils.State.AnalogOutIsAvailable = videoOutIsLicensed && IoUtils.AnalogOutHwIsAvailable;
			IoUtils.State.LogVideoIsAvailable = logVideoIsLicensed && IoUtils.LogVideoHwIsAvailable;
			IoUtils.State.LinVideoIsAvailable = linVideoIsLicensed && IoUtils.LinVideoHwIsAvailable;
		}

		public static bool AnalogOutHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("AnalogOutAvailable")))
					return false;

				return (bool)pdb["AnalogOutAvailable"];
			}
		}

		public static bool LogVideoIsAvailable
		{
			get
			{
				CheckAnalogOutAvailability();
				return IoUtils.State.LogVideoIsAvailable;
			}
		}

		public static bool LogVideoHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("AnalogOutSVideoOnly")))
					return false;

				// Log and lin video hardware exist unless the platform reports S-video only. A
				// missing key or database counts as absent.
				bool sVideoOnly = (bool)pdb["AnalogOutSVideoOnly"];
				return !sVideoOnly;
			}
		}

		public static bool LinVideoIsAvailable
		{
			get
			{
				CheckAnalogOutAvailability();
				return IoUtils.State.LinVideoIsAvailable;
			}
		}

		public static bool LinVideoHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("AnalogOutSVideoOnly")))
					return false;

				bool sVideoOnly = (bool)pdb["AnalogOutSVideoOnly"];
				return !sVideoOnly;
			}
		}

		public static bool DemodAudioIsAvailable
		{
			get
			{
				CheckAnalogOutAvailability();
				return IoUtils.State.DemodAudioIsAvailable;
			}
		}

		public static bool DemodAudioHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("AnalogOutAvailable")))
					return false;

				return (bool)pdb["AnalogOutAvailable"];
			}
		}

		/* AuxIF Out */
		public static bool AuxIFOutIsAvailable
		{
			get
			{
				CheckAuxIFOutAvailability();
				return IoUtils.State.AuxIFOutIsAvailable;
			}
		}

		public static bool AuxIFOutHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("AuxIFOutAvailable")))
					return false;

				return (bool)pdb["AuxIFOutAvailable"];
			}
		}

		/* ExtIF Out */
		public static bool ExtIFOutIsAvailable
		{
			get { return LicenseUtil.IsFeatureLicensed("ExtIfOut") && IoUtils.ExtIFOutHwIsAvailable; }
		}

		public static bool ExtIFOutHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("ExtIFOutAvailable")))
					return false;

				return (bool)pdb["ExtIFOutAvailable"];
			}
		}

		/* IF2 Out */
		public static bool IF2OutIsAvailable
		{
			get { return LicenseUtil.IsFeatureLicensed("IF2Out") && IoUtils.IF2OutHwIsAvailable; }
		}

		public static bool IF2OutHwIsAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("IF2OutAvailable")))
					return false;

				return (bool)pdb["IF2OutAvailable"];
			}
		}

		/// <summary>
		/// Returns the second IF frequency in MHz. It tries, in order, the bandwidth-indexed
		/// IFFreqList of the current active IF path, then that path's single IFFreq entry, then a
		/// constant chosen by the IF path selection parameter.
		/// </summary>
		public static double AuxIFOutSecondIFFreq(IDataDictionary data)
		{
			ActiveIFDatabase activeIfDatabase = data["ActiveIFDB"] as ActiveIFDatabase;
			IEnumParameter<IFPathSelection> ifPathSelection = data.SafeGetIfExists<IEnumParameter<IFPathSelection>>("IFPathSelection");

			double currentSecondIfFreq = 0;

			Hashtable curActiveIfPath = (activeIfDatabase == null) ? null : activeIfDatabase.CurrentPath;

			if (curActiveIfPath != null)
			{
				IFrequencyParameter ifBwParameter = FindIfbwParameter(data);
				// The list lookup needs an IF bandwidth parameter and both keys. If any is
				// missing, only the single IFFreq entry is tried.
				if (ifBwParameter != null
					&& curActiveIfPath.ContainsKey("IFFreqList")
					&& curActiveIfPath.ContainsKey("MaxIFBw"))
				{
					double[] ifFreqList = curActiveIfPath.SafeGet<double[]>("IFFreqList");
					double maxIFBw = curActiveIfPath.SafeGet<double>("MaxIFBw");
					// Splits the path's maximum IF bandwidth into equal bands, one for each
					// IFFreqList entry, and picks the first band whose upper edge is at or above
					// the current IF bandwidth. With MaxIFBw of 40 MHz and four entries the edges
					// are 10, 20, 30 and 40 MHz, so 25 MHz selects entry 2. The list holds Hz and
					// the result is in MHz.
					double stepIfBw = maxIFBw / ifFreqList.Length;
					double ifBwStart = 0;
					for (int i = 0; i < ifFreqList.Length; ++i)
					{
						ifBwStart += stepIfBw;
						if (ifBwParameter.Value <= ifBwStart)  // less than or equal to
						{
							currentSecondIfFreq = ifFreqList[i] / 1e6;
							if (IoUtils.DebugSwitch.TraceVerbose)
								Trace.WriteLine(String.Format("AuxIFOutSecondIFFreq() using current DIF IFFreqList[{0}] value {1} MHz", i, currentSecondIfFreq), IoUtils.DebugSwitch.DisplayName);
							break;
						}
					}
					// A bandwidth above MaxIFBw matches no band and falls back to the last entry,
					// so IFFreqList must hold at least one entry. A list entry of exactly 0 cannot
					// be told apart from no match here.
					if (currentSecondIfFreq == 0)
					{
						currentSecondIfFreq = ifFreqList[ifFreqList.Length - 1] / 1e6;
						if (IoUtils.DebugSwitch.TraceVerbose)
							Trace.WriteLine(String.Format("AuxIFOutSecondIFFreq() using current DIF IFFreqList[max={0}] value {1} MHz", ifFreqList.Length, currentSecondIfFreq), IoUtils.DebugSwitch.DisplayName);
					}
				}
				else
					if (curActiveIfPath.ContainsKey("IFFreq"))
					{
						currentSecondIfFreq = (double)curActiveIfPath["IFFreq"] / 1e6;
						if (IoUtils.DebugSwitch.TraceVerbose)
							Trace.WriteLine(String.Format("AuxIFOutSecondIFFreq() using current DIF IFFreq value {0} MHz", currentSecondIfFreq), IoUtils.DebugSwitch.DisplayName);
					}
			}
			// Zero means the active IF path gave no usable value. A fixed frequency chosen by IF
			// path selection is used instead, and 322.5 MHz when no selection parameter exists.
			if (currentSecondIfFreq == 0)
			{
				if (ifPathSelection == null)
				{
					currentSecondIfFreq = 322.5;
					if (IoUtils.DebugSwitch.TraceVerbose)
						Trace.WriteLine("AuxIFOutSecondIFFreq() No IF Path selection parameter available, using default 322.5 MHz", IoUtils.DebugSwitch.DisplayName);
				}
				else
				{
					switch (ifPathSelection.Value)
					{
						case IFPathSelection.Half:
						case IFPathSelection.Normal30:
							currentSecondIfFreq = 300;
							break;
						case IFPathSelection.Combined:
						case IFPathSelection.Combine10:
							currentSecondIfFreq = 250;
							break;
						default:
							currentSecondIfFreq = 322.5;
							break;
					}
					if (IoUtils.DebugSwitch.TraceVerbose)
						Trace.WriteLine(String.Format("AuxIFOutSecondIFFreq() IF Path selection {0}, using {1} MHz", ifPathSelection.Value, currentSecondIfFreq), IoUtils.DebugSwitch.DisplayName);
				}
			}

			return currentSecondIfFreq;
		}

		/// <summary>
		/// Returns the first IF bandwidth parameter found under a fixed list of keys, or null if
		/// none is present. When several keys exist, the earlier one wins. Reordering the list
		/// changes which bandwidth AuxIFOutSecondIFFreq uses to pick an IF.
		/// </summary>
		public static IFrequencyParameter FindIfbwParameter(IDataDictionary data)
		{
			IFrequencyParameter ifBwParameter = null;

			ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("SPEC_Pre-FFT BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("WAV_InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("IQCommon_InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("InfoBandwidth");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("ActualInfoBandwidth");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("RequestInfoBandwidth");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("CdpIfBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Cgsm InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("RhoIfBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Cwlan InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Pfer InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("LPS_InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("PVT_InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("ResActualAcqIfBandwidth");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("TIM_InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("SetupInfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("IFBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Info BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Wlan SF InfoBw");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("IF Span");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("ActualIFBW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic IQ Data Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower None Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower GsmEdge Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower WcdmaHspa Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower Cdma2000 Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower OnexEvdo Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic TxPower Tdscdma Digital IF BW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("Basic Evm Digital IFBW");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("freq");

			if (ifBwParameter == null)
				ifBwParameter = data.SafeGetIfExists<IFrequencyParameter>("SampleInterval");

			if (IoUtils.DebugSwitch.TraceVerbose)
				if (ifBwParameter == null)
					Trace.WriteLine("TryFindIfbwParameter() did not find an IF BW parameter", IoUtils.DebugSwitch.DisplayName);
				else
					Trace.WriteLine(String.Format("TryFindIfbwParameter() found IF BW parameter with Key='{0}' and Value={1}", ifBwParameter.Key, ifBwParameter.FormattedValue), IoUtils.DebugSwitch.DisplayName);


			return ifBwParameter;
		}

		/// <summary>
		/// Figure out the value in the current Active IF DB, and convert it to a string in proper format for Screen Display.
		/// </summary>
		public static string AuxIFOutSecondIFFreqText(IDataDictionary data)
		{
			StringBuilder sb = new StringBuilder();
			double ifFreq = IoUtils.AuxIFOutSecondIFFreq(data);
			double ifFreqFraction = ifFreq - Math.Floor(ifFreq);
			// A fraction within 0.1 of a whole number prints as an integer, so 300.05 gives "300
			// MHz" and 299.95 rounds to "300 MHz". Above 800 MHz up to seven decimals are kept,
			// otherwise one, so 322.5 gives "322.5 MHz".
			if ((ifFreqFraction < 0.1) || (ifFreqFraction > 0.9))  // assume integer if closer than 100 kHz
				sb.Append(ifFreq.ToString("0"));
			else if (ifFreq > 800)  // Masks may simplified into only 2 digits after 0
				sb.Append(ifFreq.ToString("0.0######"));
			else
				sb.Append(ifFreq.ToString("0.0"));
			sb.Append(" MHz");
			return sb.ToString();
		}


		/// <summary> RF Preselector Avail  </summary>
		public static bool RFPreselectorHwAvailable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				if ((pdb == null) || (!pdb.Contains("RF Preselector Avail")))
					return false;

				return (bool)pdb["RF Preselector Avail"];
			}
		}

		/// <summary>
		/// Uses the same 60-second cache as analog out. The three license flags are queried only
		/// when aux IF hardware exists. Without it they stay false for the whole cache period.
		/// </summary>
		private static void CheckAuxIFOutAvailability()
		{
			if ((DateTime.Now - IoUtils.State.AuxIFOutLastLicenseCheck).TotalSeconds < 60)
				return;
			IoUtils.State.AuxIFOutLastLicenseCheck = DateTime.Now;

			IoUtils.State.AuxIFOutIsAvailable = false;
			IoUtils.State.SecondIFOutIsAvailable = false;
			IoUtils.State.ArbIFOutIsAvailable = false;
			IoUtils.State.FastLogVideoIsAvailable = false;

			IoUtils.State.AuxIFOutIsAvailable = IoUtils.AuxIFOutHwIsAvailable;
			if (!IoUtils.State.AuxIFOutIsAvailable)
				return;

			IoUtils.State.SecondIFOutIsAvailable = LicenseUtil.IsFeatureLicensed("SecondIFOutput");
			IoUtils.State.ArbIFOutIsAvailable = LicenseUtil.IsFeatureLicensed("ArbitraryIfOut");
			IoUtils.State.FastLogVideoIsAvailable = LicenseUtil.IsFeatureLicensed("FastLogVideoOutput");
		}

		public static bool AuxIfOutSelectionIsAvailable(AuxIFOutMode auxIfOutSelection)
		{
			// DcOut is answered before the cache refresh, so asking for it never triggers license
			// queries. YFactor, CookedYFactor and values not listed are always unavailable.
			if (auxIfOutSelection == AuxIFOutMode.DcOut)
				return true;

			CheckAuxIFOutAvailability();

			switch (auxIfOutSelection)
			{
				case AuxIFOutMode.DcOut:
					return true;
				case AuxIFOutMode.SecondIfOut:
					return IoUtils.State.SecondIFOutIsAvailable;
				case AuxIFOutMode.ArbitraryIfOut:
					return IoUtils.State.ArbIFOutIsAvailable;
				case AuxIFOutMode.FastLogVideoOut:
					return IoUtils.State.FastLogVideoIsAvailable;
				case AuxIFOutMode.YFactor:
				case AuxIFOutMode.CookedYFactor:
					return false;
				default:
					return false;
			}
		}
		#endregion Spec Features and Options

		#region Analyzer Calibrator (R3) module
		/// <summary>
		/// Inquire whether the Analyzer Calibrator is available.
		/// </summary>
		/// <returns>
		///	true if available, false if not
		/// </returns>
		public static bool RFCalibratorIsAvailable
		{
			get { return IoUtils.State.PlatformDatabase.SafeGet<bool>("RFCalibratorAvailable", true, true); }
		}
		#endregion Analyzer Calibrators (R3) module

		#region Amplitude Correction (B78) Option
		public static bool AmpCorrectionAvailable
		{
			get	// Check for option presence and ASHF Option
			{
				// X-Series never offers amplitude correction, whatever the license says.
				if ((LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.X_Series) ||
					(!LicenseUtil.IsFeatureLicensed("AmpCorLicense")))

					return false;

				return true;
			}
		}
		#endregion

		#region External Reference Lock Bandwidth Setting
		/// <summary>
		/// Retrieves whether option is enabled. This is wrapped in state though so
		/// that extra logic can easily be added for interlocks.
		/// </summary>
		/// <returns>
		///	true is option is on, false otherwise.
		/// </returns>
		public static bool ExternalRefLockBwIsAvailable
		{
			get
			{
				// Within 60 seconds of the last check, the cached answer is returned before the
				// platform database is even fetched.
				if ((DateTime.Now - IoUtils.State.EpnLastLicenseCheck).TotalSeconds < 60)  // cache for one minute to speed up user interface response
				{
					return IoUtils.State.EpnIsAvailable;
				}

				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				return IoUtils.GetExternalRefLockBwAvailability(pdb);
			}
		}

		public static bool GetExternalRefLockBwAvailability(Hashtable pdb)
		{
			if ((DateTime.Now - IoUtils.State.EpnLastLicenseCheck).TotalSeconds < 60)  // cache for one minute to speed up user interface response
			{
				return IoUtils.State.EpnIsAvailable;
			}
			// A null database returns false without stamping the check time, so the next call
			// retries at once.
			if (pdb == null)
				return false;
			IoUtils.State.EpnLastLicenseCheck = DateTime.Now;

			// The flag is cleared before the key checks. A platform lacking the wide-path key, or
			// reporting IF I/O as RF I/O, therefore has false cached for the next 60 seconds.
			// IsIfioAsRfio must be present whenever the wide-path key is.
			IoUtils.State.EpnIsAvailable = false;
			{
				if (!pdb.Contains("ExtRefLockBWPathWideAvailable"))  // only Ensemble platforms support the EPN option
					return false;

				if ((bool)pdb["IsIfioAsRfio"])	// MXE and possibly other platforms do not support EPN option
					return false;

				IoUtils.State.EpnIsAvailable = (bool)pdb["ExtRefLockBWPathWideAvailable"];

				return IoUtils.State.EpnIsAvailable;
			}
		}

		public static IEnumParameter ExtRefLockBW
		{
			get
			{
				// The parameter accessors share this lazy load, so the first one read binds all
				// input-path parameters.
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				return IoUtils.State.ExtFreqRefLockBW;
			}
		}

		public static ExtRefLockBwType ExtRefLockBwValue
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				// Requires the ExtFreqRefLockBW entry to exist. No cached copy is kept for it, so
				// each access reads the parameter live.
				return (ExtRefLockBwType)IoUtils.State.ExtFreqRefLockBW.Value;
			}
		}
		#endregion

		#region Frequency Reference Sources
		public static bool FreqRefControllable
		{
			get
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				// The short-circuit keeps a null database from being indexed. When a database
				// exists, it must contain the key.
				return (pdb != null) && (bool)pdb["FreqRefSourcesAvail"];
			}
		}
		#endregion

		#region BBIQ (Option B25) information
		/// <summary>Checks whether Baseband IQ inputs are licensed</summary>
		/// <returns>
		///	bool specifying whether BBIQ inputs are licensed
		/// </returns>
		public static bool BbiqIsLicensed
		{
			get
			{
				// Use a cache to speed up user interface response
				if ((DateTime.Now - IoUtils.State.BbiqLastLicenseCheck).TotalSeconds < 60)
				{
					return IoUtils.State.BbiqIsLicensed;
				}

				IoUtils.State.BbiqLastLicenseCheck = DateTime.Now;
				IoUtils.State.BbiqIsLicensed = LicenseUtil.IsFeatureLicensed("BaseBandIQInputs");
				return IoUtils.State.BbiqIsLicensed;
			}
		}

		/// <summary>
		/// Gets the BBIQ signal input parameter
		/// - or -
		/// Sets the analyzer BBIQ signal input
		/// to LowBand (0) or HighBand (1)
		/// </summary>
		/// <returns>
		///	Parameter specifying the current BbiqImmediateInput.
		/// </returns>
		public static IEnumParameter BbiqSignalInput
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				return IoUtils.State.BbiqInputParam;
			}
		}

		/// <summary>
		/// Determines the state of the BBIQ immediate input
		/// </summary>
		/// <returns>
		///   LowBand (0) or HighBand (1)
		/// </returns>
		public static BbiqSignalInput BbiqSignalInputValue
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				return (BbiqSignalInput)IoUtils.State.BbiqInputParam.Value;
			}
		}

		/// <summary>
		/// Gets the reference impedance parameter
		/// - or -
		/// Sets the BBIQ channel's reference impedance to
		/// Ohm50 (50), Ohm75 (75), Ohm600 (600), Ohm1000 (1000).
		/// </summary>
		/// <returns>
		///	Parameter specifying the current BbiqRefImpedance.
		///   Ohm50 (50), Ohm75 (75), Ohm600 (600), Ohm1000 (1000).
		/// </returns>
		public static IImpedanceParameter BbiqRefImpedance
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				return IoUtils.State.BbiqRefImpedance;
			}
		}

		/// <summary>
		/// Determines the state of the BBIQ reference impedance
		/// </summary>
		/// <returns>
		///   Ohm50 (50), Ohm75 (75), Ohm600 (600), Ohm1000 (1000).
		/// </returns>
		public static double BbiqRefImpedanceValue
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();

				return IoUtils.State.BbiqRefImpedanceValue;
			}
		}
		#endregion BBIQ (Option B25) information

		#region External Mixer (Option B21) information
		/// <summary>Checks whether External Mixing is licensed</summary>
		/// <returns>
		///	bool specifying whether External Mixing is licensed
		/// </returns>
		public static bool ExtMixerIsLicensed
		{
			get
			{
				// The license is queried on every read, and the State field only records the last
				// answer. With the data service present, the platform database must exist and
				// contain ExtMixAvailable. Without the service, the license alone decides.
				IoUtils.State.ExtMixerIsLicensed = LicenseUtil.IsFeatureLicensed("ExternalMixing");
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					return ((bool)pdb["ExtMixAvailable"] && IoUtils.State.ExtMixerIsLicensed);
				}
				else
					return IoUtils.State.ExtMixerIsLicensed;
			}
		}
		#endregion External Mixer (Option B21) information

		#region Fast Capture (Option B22) information
		/// <summary>Checks whether Fast Capture is licensed</summary>
		/// <returns>
		///	bool specifying whether Fast Capture is licensed
		/// </returns>
		public static bool FastCaptureIsLicensed
		{
			get
			{
				return true;
			}
		}
		#endregion Fast Capture (Option B22) information

		#region Display pre-selector (Option B7C) information
		/// <summary>Checks the maximum number of IQ data points that an SA firmware could produce</summary>
		/// <returns>
		///	int specifying wide IQ bandwidth
		/// </returns>
		public static int MaxIQPoints
		{
			get
			{
				// The default of 8,000,000 points applies when there is no system application,
				// when the model name matches the listed one, or when the data service is absent.
				// Otherwise the platform database must hold MaxIQPoints as an int.
				int maxPoints = 8000000;
				ISystemApplication sysApp = InstrumentServiceProvider.GetService<ISystemApplication>();
				if ((sysApp != null) && !sysApp.ModelName.Equals("WiNet Test Set"))
				{
					ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
					if (dataService != null)
					{
						Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
						maxPoints = (int)pdb["MaxIQPoints"];
					}
				}
				return maxPoints;
			}
		}

		/// <summary>Checks whether F Series Multiport Test Adapter is licensed</summary>
		/// <returns>
		///	bool specifying whether Multiport Test Adapter is licensed
		/// </returns>
		public static bool MPAdapterIsLicensed
		{
			get
			{
				// Queried on every read like ExtMixerIsLicensed. With the data service present,
				// MPAdapterAvailable must be in the platform database.
				IoUtils.State.MpAdapterIsLicensed = false;
				IoUtils.State.MpAdapterIsLicensed = LicenseUtil.IsFeatureLicensed("MultiportAdapter");
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					return ((bool)pdb["MPAdapterAvailable"] && IoUtils.State.MpAdapterIsLicensed);
				}
				else
					return IoUtils.State.MpAdapterIsLicensed;
			}
		}

		/// <summary>Checks whether Multiport Test Adapter is embedded</summary>
		/// <returns>
		///	bool specifying whether Multiport Test Adapter is embedded
		/// </returns>
		public static bool IsEmbeddedMpa
		{
			get
			{
				bool rfIoIsLicensed = LicenseUtil.IsFeatureLicensed("RFIO");
				// Embedded means the multiport adapter is usable while RFIO is not licensed.
				return (!rfIoIsLicensed && IoUtils.MPAdapterIsLicensed);
			}
		}

		/// <summary>Checks whether IF I/O ports are used as RF I/O ports</summary>
		/// <returns>
		///	bool specifying whether IF I/O ports are used as RF I/O ports
		/// </returns>
		
		public static bool IsIfioAsRfio
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					return (bool)pdb["IsIfioAsRfio"];
				}
				else
					return false;
			}
		}

		/// <summary>Checks whether input is FE, LF, HDDx or FD</summary>
		/// <returns>
		///	bool specifying whether input is FE, LF, HDDx or FD
		/// </returns>
		/// 
		public static bool IsAmpCorrRfPortAvailable(RfCorrectionPort ampCorrPort)
		{
			bool rfIoIsLicensed = LicenseUtil.IsFeatureLicensed("RFIO");

			// Starts available and applies each rule in turn. A rule can only clear the flag, so
			// the result is true only when no rule excludes the port.
			bool ampCorrIsAvailable = true;

			if (!rfIoIsLicensed)
			{
				// with computed RF_INPUT assume that (older?) RF_INPUT1 is implied
				if (ampCorrPort == RfCorrectionPort.RF_INPUT2 || ampCorrPort == RfCorrectionPort.RF_INPUT3)
					ampCorrIsAvailable = false;
			}

			if (!IoUtils.IsEmbeddedMpa)
			if (ampCorrPort == RfCorrectionPort.RF_INPUT4)
				ampCorrIsAvailable = false;

			Hashtable pdb = IoUtils.GetSystemPlatformDB();

			// With no platform database, RF_OUTPUT3 and RF_OUTPUT4 are both excluded. When a
			// database exists, both RFIO keys must be present.
			if ((pdb == null) || ((bool)pdb["RFIOFDAvailable"] == false))
				if (ampCorrPort == RfCorrectionPort.RF_OUTPUT4)
					ampCorrIsAvailable = false;

			if ((pdb == null) || ((bool)pdb["RFIOHDAvailable"] == false))
				if (ampCorrPort == RfCorrectionPort.RF_OUTPUT3)
					ampCorrIsAvailable = false;

			// Exactly one pair of RF_INPUT_OUTPUT ports is always excluded: 3 and 4 without four
			// full-duplex ports, 1 and 2 with them.
			if (!IoUtils.FourFullDuplexRFIOAvailable(pdb))
			{
				// if both ports available, with computed port assume * RF_INPUT_OUTPUT1 is implied
				if (ampCorrPort == RfCorrectionPort.RF_INPUT_OUTPUT3 || ampCorrPort == RfCorrectionPort.RF_INPUT_OUTPUT4)
					ampCorrIsAvailable = false;
			}
			else
			{
				// if only second port is availably, with computed port assume * RF_INPUT_OUTPUT3 is implied
				if (ampCorrPort == RfCorrectionPort.RF_INPUT_OUTPUT1 || ampCorrPort == RfCorrectionPort.RF_INPUT_OUTPUT2)
					ampCorrIsAvailable = false;
			}

			return ampCorrIsAvailable;
		}

		#endregion Display pre-selector (Option B7C) information

		#region Input path and Input port information

		public static IEnumParameter InputPort
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();
				return IoUtils.State.SignalInputParam;
			}
		}

		public static SignalInput InputPortValue
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();
				return (SignalInput)IoUtils.State.SignalInputParam.Value;
			}
		}

		public static IEnumParameter RFInputPort
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();
				return IoUtils.State.RfInputPortParam;
			}
		}

		public static RfInputPort RFInputPortValue
		{
			get
			{
				if (!IoUtils.State.ParametersLoaded)
					IoUtils.State.GetInputOutputParameters();
				return (RfInputPort)IoUtils.State.RfInputPortParam.Value;
			}
		}
		
		public static bool SignalInputIsLicensed(SignalInput si)
		{
			switch (si)
			{
				// Rf and Ifio need no license. Input values not listed report unlicensed.
				case SignalInput.Rf:
				case SignalInput.Ifio:
					return true;
				case SignalInput.Bbiq:
					{
						return IoUtils.BbiqIsLicensed;
					}
				case SignalInput.ExtMixer:
					{
						return IoUtils.ExtMixerIsLicensed;
					}
				case SignalInput.BbAudio:
				case SignalInput.AmDemodInput:
					{
						return IoUtils.AudioInputIsLicensed;
					}
				default:
					return false;
			}
		}

		public static bool HalfDuplexRFIOAvailable(Hashtable pdb)
		{
			bool available = pdb.SafeGet<bool>("TwoHalfDuplexRFIOAvailable", false, false);
			return available;
		}

		public static bool IFInputOutputAvailable(Hashtable pdb)
		{
			bool available = pdb.SafeGet<bool>("IFInputOutputAvailable", false, false);
			return available;
		}

		public static bool FourFullDuplexRFIOAvailable(Hashtable pdb)
		{
			bool available = pdb.SafeGet<bool>("FourFullDuplexRFIOAvailable", false, false);
			return available;
		}

		public static void SubscribeToSignalPathValueChanges(EventHandler inputChangedHandler)
		{
			if (!IoUtils.State.ParametersLoaded)
				IoUtils.State.GetInputOutputParameters();

			// One handler is attached to all three parameters, so it fires when any of them
			// changes. Subscribing twice attaches it twice, and unsubscribing must pass the same
			// delegate.
			IoUtils.State.SignalInputParam.ValueChanged += inputChangedHandler;
			IoUtils.State.RfInputPortParam.ValueChanged += inputChangedHandler;
			IoUtils.State.BbiqInputParam.ValueChanged += inputChangedHandler;
		}

		public static void UnsubscribeToSignalPathValueChanges(EventHandler inputChangedHandler)
		{
			if (!IoUtils.State.ParametersLoaded)
				IoUtils.State.GetInputOutputParameters();

			IoUtils.State.SignalInputParam.ValueChanged -= inputChangedHandler;
			IoUtils.State.RfInputPortParam.ValueChanged -= inputChangedHandler;
			IoUtils.State.BbiqInputParam.ValueChanged -= inputChangedHandler;
		}
		#endregion Input path and Input port information

		#region 2mm Waveguide information

		public static bool RFInput2mmWaveAvailable
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					return (bool)pdb["RFInput2mmWaveAvailable"];
				}
				else
					return false;
			}
		}

		/// <summary> Both RF1 and RF2 are available and RF2 is selected </summary>
		public static bool RF2Selected
		{
			get
			{
				// RF2 counts as selected only when the signal input is also RF. RF2_Coupled left
				// as the port while another input is active reports false.
				if ((IoUtils.RFInputPortValue != RfInputPort.RF2_Coupled) || (IoUtils.InputPortValue != SignalInput.Rf))
					return false;

				return true;
			}
		}

		/// <summary> Both RF1 and RF2 are available and RF2 is selected </summary>
		public static bool RFInput2mmWaveAvailableAndRF2Selected
		{
			get
			{
				if (!IoUtils.RFInput2mmWaveAvailable || (IoUtils.RFInputPortValue != RfInputPort.RF2_Coupled) || (IoUtils.InputPortValue != SignalInput.Rf))
					return false;

				return true;
			}
		}

		public static bool RFInputPortIFIOPortSelected
		{
			get
			{
				return ((IoUtils.RFInputPortValue == RfInputPort.IfioInput1) || (IoUtils.RFInputPortValue == RfInputPort.IfioInput2)) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadA1PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadA1Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadA2PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadA2Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadA3PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadA3Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadB1PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadB1Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadB2PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadB2Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFInputPortRFHeadB3PortSelected
		{
			get
			{
				return (IoUtils.RFInputPortValue == RfInputPort.RfHeadB3Port) && (IoUtils.InputPortValue == SignalInput.Rf);
			}
		}

		public static bool RFHalfDuplexBankAOccupiedByInput
		{
			get
			{
				// Unlike the single-port properties above, the bank checks ignore which signal
				// input is selected.
				return ((IoUtils.RFInputPortValue == RfInputPort.RfHeadA1Port) ||
					    (IoUtils.RFInputPortValue == RfInputPort.RfHeadA2Port) || 
						(IoUtils.RFInputPortValue == RfInputPort.RfHeadA3Port));
			}
		}

		public static bool RFHalfDuplexBankBOccupiedByInput
		{
			get
			{
				return ((IoUtils.RFInputPortValue == RfInputPort.RfHeadB1Port) || 
					    (IoUtils.RFInputPortValue == RfInputPort.RfHeadB2Port) || 
						(IoUtils.RFInputPortValue == RfInputPort.RfHeadB3Port));
			}
		}

		public static double RFInputPortRFHeadA1PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA1MinFreq"))
						return (double)pdb["RFInputHeadA1MinFreq"];
				}
				// An infinite bound leaves the range open on that side when the key or the data
				// service is missing. The same holds for every min and max property below.
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadA1PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA1MaxFreq"))
						return (double)pdb["RFInputHeadA1MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadA2PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA2MinFreq"))
						return (double)pdb["RFInputHeadA2MinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadA2PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA2MaxFreq"))
						return (double)pdb["RFInputHeadA2MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadA3PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA3MinFreq"))
						return (double)pdb["RFInputHeadA3MinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadA3PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadA3MaxFreq"))
						return (double)pdb["RFInputHeadA3MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB1PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB1MinFreq"))
						return (double)pdb["RFInputHeadB1MinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB1PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB1MaxFreq"))
						return (double)pdb["RFInputHeadB1MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB2PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB2MinFreq"))
						return (double)pdb["RFInputHeadB2MinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB2PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB2MaxFreq"))
						return (double)pdb["RFInputHeadB2MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB3PortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB3MinFreq"))
						return (double)pdb["RFInputHeadB3MinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortRFHeadB3PortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("RFInputHeadB3MaxFreq"))
						return (double)pdb["RFInputHeadB3MaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortIFIOPortMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("IFInputOutputMinFreq"))
						return (double)pdb["IFInputOutputMinFreq"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortIFIOPortMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("IFInputOutputMaxFreq"))
						return (double)pdb["IFInputOutputMaxFreq"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}

		public static double RFInputPortDefaultMinFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("FreqMin"))
						return (double)pdb["FreqMin"];
				}
				return Double.NegativeInfinity;  // should never happen
			}
		}

		public static double RFInputPortDefaultMaxFreq
		{
			get
			{
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					if (pdb.Contains("FreqMax"))
						return (double)pdb["FreqMax"];
				}
				return Double.PositiveInfinity;  // should never happen
			}
		}
		
		public static double GetMaxFreq4RFInputPort(RfInputPort port)
		{
			switch (port)
			{
				case RfInputPort.IfioInput1:
				case RfInputPort.IfioInput2:	return IoUtils.RFInputPortIFIOPortMaxFreq;
				case RfInputPort.RfHeadA1Port:	return IoUtils.RFInputPortRFHeadA1PortMaxFreq;
				case RfInputPort.RfHeadA2Port:	return IoUtils.RFInputPortRFHeadA2PortMaxFreq;
				case RfInputPort.RfHeadA3Port:	return IoUtils.RFInputPortRFHeadA3PortMaxFreq;
				case RfInputPort.RfHeadB1Port:	return IoUtils.RFInputPortRFHeadB1PortMaxFreq;
				case RfInputPort.RfHeadB2Port:	return IoUtils.RFInputPortRFHeadB2PortMaxFreq;
				case RfInputPort.RfHeadB3Port:	return IoUtils.RFInputPortRFHeadB3PortMaxFreq;
				// Ports not listed here fall back to the platform's overall FreqMin and FreqMax.
				default:						return IoUtils.RFInputPortDefaultMaxFreq;
			}
		}

		public static double GetMinFreq4RFInputPort(RfInputPort port)
		{
			switch (port)
			{
				case RfInputPort.IfioInput1:
				case RfInputPort.IfioInput2:	return IoUtils.RFInputPortIFIOPortMinFreq;
				case RfInputPort.RfHeadA1Port:	return IoUtils.RFInputPortRFHeadA1PortMinFreq;
				case RfInputPort.RfHeadA2Port:	return IoUtils.RFInputPortRFHeadA2PortMinFreq;
				case RfInputPort.RfHeadA3Port:	return IoUtils.RFInputPortRFHeadA3PortMinFreq;
				case RfInputPort.RfHeadB1Port:	return IoUtils.RFInputPortRFHeadB1PortMinFreq;
				case RfInputPort.RfHeadB2Port:	return IoUtils.RFInputPortRFHeadB2PortMinFreq;
				case RfInputPort.RfHeadB3Port:	return IoUtils.RFInputPortRFHeadB3PortMinFreq;
				default:						return IoUtils.RFInputPortDefaultMinFreq;
			}
		}
	
		public static string ConvertInputPortValueToMaxFreqPdbKey(RfInputPort rfInputPort)
		{
			// Returns null for ports without a dedicated key. Callers must handle null before
			// indexing the database with it.
			string maxkey = null;
			switch (rfInputPort)
			{
				case RfInputPort.IfioInput1:
				case RfInputPort.IfioInput2:	maxkey = "IFInputOutput1MaxFreq"; break;
				case RfInputPort.RfHeadA1Port:	maxkey = "RFInputHeadA1MaxFreq";  break;
				case RfInputPort.RfHeadA2Port:	maxkey = "RFInputHeadA2MaxFreq";  break;
				case RfInputPort.RfHeadA3Port:	maxkey = "RFInputHeadA3MaxFreq";  break;
				case RfInputPort.RfHeadB1Port:	maxkey = "RFInputHeadB1MaxFreq";  break;
				case RfInputPort.RfHeadB2Port:	maxkey = "RFInputHeadB2MaxFreq";  break;
				case RfInputPort.RfHeadB3Port:	maxkey = "RFInputHeadB3MaxFreq";  break;
				default: break;
			}
			return maxkey;
		}
	
		public static string ConvertPortValueToHwAvailablePdbKey(RfInputPort rfInputPort)
		{
			string availableKey = null;
			switch (rfInputPort)
			{
				case RfInputPort.IfioInput1:
				case RfInputPort.IfioInput2:	availableKey = "IFInputOutputAvailable"; break;
				case RfInputPort.RfHeadA1Port:	availableKey = "RFInputHeadA1Available"; break;
				case RfInputPort.RfHeadA2Port:	availableKey = "RFInputHeadA2Available"; break;
				case RfInputPort.RfHeadA3Port:	availableKey = "RFInputHeadA3Available"; break;
				case RfInputPort.RfHeadB1Port:	availableKey = "RFInputHeadB1Available"; break;
				case RfInputPort.RfHeadB2Port:	availableKey = "RFInputHeadB2Available"; break;
				case RfInputPort.RfHeadB3Port:	availableKey = "RFInputHeadB3Available"; break;
				default: break;
			}
			return availableKey;
		}
	
		public static string ConvertInputPortValueToMinFreqPdbKey(RfInputPort rfInputPort)
		{
			string minkey = null;
			switch (rfInputPort)
			{
				case RfInputPort.IfioInput1:
				case RfInputPort.IfioInput2:	minkey = "IFInputOutput1MinFreq"; break;
				case RfInputPort.RfHeadA1Port:	minkey = "RFInputHeadA1MinFreq";  break;
				case RfInputPort.RfHeadA2Port:	minkey = "RFInputHeadA2MinFreq";  break;
				case RfInputPort.RfHeadA3Port:	minkey = "RFInputHeadA3MinFreq";  break;
				case RfInputPort.RfHeadB1Port:	minkey = "RFInputHeadB1MinFreq";  break;
				case RfInputPort.RfHeadB2Port:	minkey = "RFInputHeadB2MinFreq";  break;
				case RfInputPort.RfHeadB3Port:	minkey = "RFInputHeadB3MinFreq";  break;
				default: break;
			}
			return minkey;
		}

		public static string ConvertOutputPortValueToMaxFreqPdbKey(RfOutputPort rfOutputPort)
		{
			switch (rfOutputPort)
			{
				case RfOutputPort.RfHeadA1Port:	return "RFOutputHeadA1MaxFreq";
				case RfOutputPort.RfHeadA2Port:	return "RFOutputHeadA2MaxFreq";
				case RfOutputPort.RfHeadA3Port:	return "RFOutputHeadA3MaxFreq";
				case RfOutputPort.RfHeadB1Port:	return "RFOutputHeadB1MaxFreq";
				case RfOutputPort.RfHeadB2Port:	return "RFOutputHeadB2MaxFreq";
				case RfOutputPort.RfHeadB3Port:	return "RFOutputHeadB3MaxFreq";
				case RfOutputPort.IfioOutput1:
				case RfOutputPort.IfioOutput2:  return "IFInputOutputMaxFreq";
				default: break;
			}
			return null;
		}

		public static bool SyncPXIeSupported
		{
			get
			{
				bool pxieSyncExists = false;
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					pxieSyncExists = pdb.SafeGet<bool>("SyncPXIeSupported", false, false);
				}
				return pxieSyncExists;
			}
		}

		public static bool SyncMultipleChassisSupported
		{
			get
			{
				bool syncMultiChassisExists = false;
				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				if (dataService != null)
				{
					Hashtable pdb = dataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
					syncMultiChassisExists = pdb.SafeGet<bool>("SyncMultipleChassisSupported", false, false);
				}
				return syncMultiChassisExists;
			}
		}


		#endregion 2mm Waveguide information

		public static bool DirectTestModeIsLicensed()
		{
			bool directTestModeIsLicensed = false;
			directTestModeIsLicensed = LicenseUtil.IsFeatureLicensed("DirectTestMode");

			return directTestModeIsLicensed;
		}

		#region input calculation utils

		public static float GetVoltsSqToDbmForInputAsFloat()
		{
			// These conversions read the cached input-path values. They hold type defaults until
			// some accessor has triggered GetInputOutputParameters.
			return IoUtilsCalcs.GetVoltsSqToDbmForInputAsFloat(
					State.SignalInputParamValue, State.RfInputPortParamValue, State.BbiqInputParamValue, State.BbiqRefImpedanceValue);
		}

		public static double GetVoltsSqToDbmForInput()
		{
			return IoUtilsCalcs.GetVoltsSqToDbmForInput(
					State.SignalInputParamValue, State.RfInputPortParamValue, State.BbiqInputParamValue, State.BbiqRefImpedanceValue);
		}

		public static double GetVoltsSqToDbmForInput(SignalInput input, RfInputPort port)
		{
			// Only the signal input and RF port are taken from the arguments. The BBIQ band and
			// reference impedance still come from the cached state.
			return IoUtilsCalcs.GetVoltsSqToDbmForInput(input, port, State.BbiqInputParamValue, State.BbiqRefImpedanceValue);
		}

		public static bool InputRequiresImpedanceCorrection
		{
			get
			{
				return IoUtilsCalcs.GetInputRequiresImpedanceCorrection(
					State.SignalInputParamValue);
			}
		}

		public static double GetRFInputVoltageCorrectionFactor(double impedance)
		{
			// Scales voltage relative to a 50 ohm reference, so 75 ohm gives sqrt(1.5), about
			// 1.2247. The factor is 1 at exactly 50 ohm or when the input needs no impedance
			// correction.
			if (IoUtils.InputRequiresImpedanceCorrection && (impedance != 50.0))
				return Math.Sqrt(impedance / 50.0);
			return 1.0;
		}

		#endregion input calculation utils

		/// <summary>
		/// Decodes a calibration time packed into a double as yyyymmdd.hhmmss. Each field is taken
		/// by flooring and subtracting. The fraction is then shifted two digits left for each time
		/// field, so a fraction of .143005 gives hour 14, minute 30 and second 5. The 1e-8 nudge
		/// keeps a fraction stored just below its decimal value from flooring the seconds one too
		/// low. Fields outside their range are clamped. A result before IQCalMinDateTime, or one
		/// DateTime still rejects, becomes IQCalMinDateTime.
		/// </summary>
		public static DateTime ConvertCalTime(double calTime)
		{
			double calTimeTemp = calTime;
			// put a tiny amount into the pot so that rounding error doesn't get us
			calTimeTemp += 1e-8;

			double year = Math.Floor(calTimeTemp / 10000);
			// The remainder is taken with the unclamped year, so clamping cannot disturb the month
			// and day digits left in calTimeTemp. Every later field follows the same
			// subtract-then-clamp order.
			calTimeTemp -= year * 10000;
			if (year < 1) year = 1;
			if (year > 9999) year = 9999;

			double month = Math.Floor(calTimeTemp / 100);
			calTimeTemp -= month * 100;
			if (month < 1) month = 1;
			if (month > 12) month = 12;

			double day = Math.Floor(calTimeTemp);
			calTimeTemp -= day;
			calTimeTemp *= 100;
			if (day < 1) day = 1;

			// The day is clamped only once year and month are final, because the month's length
			// depends on both. Day 31 in month 4 becomes 30.
			int daysInMonth = DateTime.DaysInMonth((int)year, (int)month);
			if (day > daysInMonth) day = daysInMonth;

			double hour = Math.Floor(calTimeTemp);
			calTimeTemp -= hour;
			calTimeTemp *= 100;
			if (hour < 0) hour = 0;
			if (hour > 23) hour = 23;

			double minute = Math.Floor(calTimeTemp);
			calTimeTemp -= minute;
			calTimeTemp *= 100;
			if (minute < 0) minute = 0;
			if (minute > 59) minute = 59;

			double second = Math.Floor(calTimeTemp);
			if (second < 0) second = 0;
			if (second > 59) second = 59;

			DateTime dt;

			try
			{
				dt = new DateTime((int)year, (int)month, (int)day, (int)hour, (int)minute, (int)second);
				// don't let them set it older than our start date, so the rest of the ui doesn't freak
				if (DateTime.Compare(dt, IoUtils.IQCalMinDateTime) < 0)
					dt = IoUtils.IQCalMinDateTime;
			}
			catch (Exception)
			{
				// make sure the next part of the ui doesn't freak
				dt = IoUtils.IQCalMinDateTime;
			}

			return dt;
		}

		#region Properties for Limited Atten

		public static bool SingleLimitedAttenIsAvailable
		{
			get	{ return IoUtils.State.PlatformDatabase.SafeGet<bool>("SingleLimitedAttenuator"); }
		}

		#endregion Properties for Limited Atten

		#region Stepped Buckets
		/// <summary>
		/// Inquire whether stepped buckets functionality is applicable in terms of hardware and/or perfomance
		/// requirement.
		/// </summary>
		/// <returns>
		///	true if stepped buckets is applicable, false otherwise. If it is false, SteppedBuckets check box should
		///	be disabled.
		/// </returns>
		public static bool IsSteppedBucketsAvailable
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("SteppedBucketsAvailable");
			}
		}

		/// <summary>
		/// Inquire whether stepped buckets is allowed to use for measurement that requires spectral content.
		/// </summary>
		/// <returns>
		///	true it is supported false otherwise. If it is false, do nothing related to stepped buckets
		/// </returns>
		public static bool IsMeasSupportSteppedBuckets
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("SteppedBucketsAvailable");
			}
		}

		/// <summary>
		/// Inquire whether stepped buckets is going to be force enabled despite of MXE scan time.
		/// </summary>
		/// <returns>
		///	true it is supported false otherwise. If it is true, turn on stepped buckets.
		/// </returns>
		public static bool IsSteppedBucketsForceEnabled
		{
			get
			{
				// Forced enabling also requires stepped buckets to be available.
				return IoUtils.IsSteppedBucketsAvailable && IoUtils.State.PlatformDatabase.SafeGet<bool>("SteppedBucketsForceEnabled", false, false);
			}
		}

		/// <summary>
		/// Inquire whether stepped buckets is valid per instrument-measurement combination scenario.
		/// </summary>
		/// <returns>
		///	true it is supported false otherwise. If it is true, turn on stepped buckets.
		/// </returns>
		public static bool IsLOCanSweep
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("LOCanSweep");
			}
		}

		/// <summary>
		/// Inquire whether Image Protection is applicable in terms of hardware and/or perfomance
		/// requirement.
		/// </summary>
		/// <returns>
		///	true if Image Protection is supported, false otherwise, if false, Image Protection should be off.
		/// </returns>
		public static bool IsImageProtectionAvailable
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("ImageProtectionAvailable");
			}
		}

		public static bool IsIfDitheringAvailable
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("IfDitheringAvailable");
			}
		}

		public static bool IsFrequencyCountAvailable
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("FrequencyCountAvailable");
			}
		}

		public static bool IsSteppedBucketsPreviewDisabled
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("SteppedBucketsPreviewDisabled", false, false);
			}
		}
	
		public static bool IsSwappedBucketsPreviewDisabled
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("SwappedBucketsPreviewDisabled", false, false);
			}
		}

		public static bool IsExternalDeviceDetectionDisabled
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("ExternalDeviceDetectionDisabled", false, false);
			}
		}

		public static bool IsArbitrarySampleRateSupported
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("ArbitrarySampleRateSupported", false, false);
			}
		}

		public static bool IsPlatformNoHwFpgaSupport
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("PlatformNoHwFpgaSupport", false, false);
			}
		}

		public static bool IsRemoteTraceStorageDisabled
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("RemoteTraceStorageDisabled", false, false);
			}
		}

		public static bool IsCapturePlaybackDisabled
		{
			get
			{
				return IoUtils.State.PlatformDatabase.SafeGet<bool>("CapturePlaybackDisabled", false, false);
			}
		}
		#endregion
		
		public static bool CorrectionGroupIsAvailable
		{
			get	
			{
				Hashtable pdb = IoUtils.GetSystemPlatformDB();
				// Needs both hardware support and the Enabled state of the AmpcorGroupState
				// parameter. Without a data service the result is false. When the service exists,
				// the platform database and that parameter must both exist.
				bool hwSupport = pdb.SafeGet<bool>("EMCSupportAvail");

				ISystemDataService dataService = InstrumentServiceProvider.GetService<ISystemDataService>();
				bool hasLicense = false;
				if (dataService != null)
				{
					IBooleanParameter amcorIsOn = dataService.DataDictionary.SafeGet<IBooleanParameter>("AmpcorGroupState");
					hasLicense = amcorIsOn.Enabled;
				}

				return (hwSupport & hasLicense);
			}
		}

		public static bool AudioInputIsLicensed
		{
			get
			{
				// Queried on every read, and the State field only records the last answer.
				IoUtils.State.AudioInputIsLicensed = LicenseUtil.IsFeatureLicensed("AudioInput");
				return IoUtils.State.AudioInputIsLicensed;
			}
		}
	}
	#endregion IoUtils Class
}
