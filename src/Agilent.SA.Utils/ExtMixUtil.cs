/*
 * Keeps the external mixer setup shown on screen in step with the physics layer and with the UI
 * parameters held in an IDataDictionary. InitialMixerSetup must run before the other setup
 * methods: it creates the shared setup objects, publishes the on-screen one under "MixerSetup"
 * and, when the external mixer is licensed, builds the physics request and loads its first answer
 * into the parameters. After that, GetNewUIMixerSetup uses NeedNewMixerSetup to compare the
 * parameters with the cached setup. When they differ, FillMixerSetup builds a fresh setup and
 * GetNewMixerSetupFromPhysics previews it, reports any problem and records the latest result.
 * LoadNewMixerSetupIntoUI then writes harmonic, doubler, frequency limits and span back. The
 * remaining methods map UI enums to physics enums, build display text for the chosen mixer and
 * post settings-conflict messages, all sharing static state that StaticReset clears.
 */
using System;
using System.Collections;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SAPhysics.ExternalMixing;
using Agilent.Physics;
using Agilent.SAPhysics;
using Agilent.SA.SystemInternal;

using Keysight.SA.Data;
using Keysight.Ccl.Api;
using Agilent.SA.Application.ResourceCatalog;
using Agilent.SA.Application;

namespace Agilent.SA.Utils
{
    using Common = Agilent.SA.Application.ResourceCatalog.files.Common;
    public static class ExtMixUtil
    {
        //Physics stuff
        static MixerSetupRequest m_mixerSetupReq = null;
        /// <summary>
        /// Null until InitialMixerSetup runs and again after StaticReset; the getters and
        /// LoadNewMixerSetupIntoUI dereference it without a check.
        /// </summary>
        static MixerSetup m_mixerSetup = null;	//mixer setup currently on the screen
        /// <summary>
        /// Assigned only in InitialMixerSetup, from the platform database entry "MaxFreqDifIFType",
        /// and only on the licensed path; GetNewUIMixerSetupFromPhysics sends it with every
        /// UI-driven request.
        /// </summary>
        static IFTypes m_UIIFType;				//IFType currently on the screen
        /// <summary>
        /// Set by every GetNewMixerSetupFromPhysics call, including calls made with another IF type
        /// than the UI one.
        /// </summary>
        static IFTypes m_latestIFType;			//latest IFType returned from physics
        /// <summary>
        /// GetNewMixerSetupFromPhysics fills this object in place with DeepCopy, so the instance
        /// made in InitialMixerSetup is kept and callers holding it see later results.
        /// </summary>
        static MixerSetup m_latestMixerSetup;	//latest mixer setup returned from physics

        /// <summary>
        /// Maps the UI mixer choice to the physics mixer ID one case at a time; any value without a
        /// case maps to MixerUnknown.
        /// </summary>
        public static MixerSelection ToPhysics(ExtMixSelection mixerSelection)
        {
            switch (mixerSelection)
            {
                case ExtMixSelection.Custom: return MixerSelection.MixerCustom;
                case ExtMixSelection.Agilent_V_8_75_11p0_GHz: return MixerSelection.Mixer_V_8p75_to_11;
                case ExtMixSelection.Agilent_W_10_17p1_GHz: return MixerSelection.Mixer_W_10_to_17p1;
                case ExtMixSelection.Agilent_D_13p75_21p0_GHz: return MixerSelection.Mixer_D_13p75_to_21;
                case ExtMixSelection.Agilent_Q_16p5_26p6_GHz: return MixerSelection.Mixer_Q_16p5_to_24p6litedoubler;
                case ExtMixSelection.Agilent_Q_33_50p0_GHz: return MixerSelection.Mixer_Q_33_to_50;
                case ExtMixSelection.Agilent_W_60_87_GHz: return MixerSelection.Mixer_W_60_to_87;
                case ExtMixSelection.Agilent_W_75_110_GHz: return MixerSelection.Mixer_W_75_to_110;
                case ExtMixSelection.Agilent_F_90_140_GHz: return MixerSelection.Mixer_F_90_to_140;
                case ExtMixSelection.Agilent_D_110_170_GHz: return MixerSelection.Mixer_D_110_to_170;
                case ExtMixSelection.Agilent_D_140_220_GHz: return MixerSelection.Mixer_D_140_to_220;
                case ExtMixSelection.Agilent_G_170_260_GHz: return MixerSelection.Mixer_G_170_to_260;
                case ExtMixSelection.Agilent_Y_220_325_GHz: return MixerSelection.Mixer_Y_220_to_325;
                case ExtMixSelection.Agilent_M_325_500_GHz: return MixerSelection.Mixer_M_325_to_500;
                case ExtMixSelection.Agilent_Z_500_750_GHz: return MixerSelection.Mixer_Z_500_to_750;
                case ExtMixSelection.Agilent_CartWG_75_110_GHz: return MixerSelection.Mixer_CartWG_75_to_110;
                case ExtMixSelection.Agilent_CartWG_110_170_GHz: return MixerSelection.Mixer_CartWG_110_to_170;
                case ExtMixSelection.Agilent_CartWG_140_220_GHz: return MixerSelection.Mixer_CartWG_140_to_220;
                case ExtMixSelection.Agilent_CartWG_90_140_GHz: return MixerSelection.Mixer_CartWG_90_to_140;
                case ExtMixSelection.Agilent_E_60_90_GHz: return MixerSelection.Mixer_E_60_to_90;
                case ExtMixSelection.Agilent_G_21p9_34p1_GHz: return MixerSelection.Mixer_G_21p7_to_34p1litedoubler;
                case ExtMixSelection.Agilent_F_26p44_39p0_GHz: return MixerSelection.Mixer_F_26p44_to_39;
                case ExtMixSelection.Agilent_H_32_48p9_GHz: return MixerSelection.Mixer_H_32_to_48p9;
                case ExtMixSelection.Agilent_A_30p8_50p0_GHz: return MixerSelection.Mixer_A_30p8_to_50;
                case ExtMixSelection.Agilent_J_37p6_52p0_GHz: return MixerSelection.Mixer_J_37p6_to_52;
                case ExtMixSelection.Agilent_U_39p6_50p2_GHz: return MixerSelection.Mixer_U_39p6_to_50p2doubler;
                case ExtMixSelection.Agilent_U_48_65_GHz: return MixerSelection.Mixer_U_48_to_65;
                case ExtMixSelection.Agilent_V_50_75_GHz: return MixerSelection.Mixer_V_50_to_75;
                case ExtMixSelection.Agilent_R_19_32p9_GHz: return MixerSelection.Mixer_R_19_to_32p9;
                case ExtMixSelection.MixerPath_D_110_170_GHz: return MixerSelection.Mixer_MixerPath_D_110_to_170;
                case ExtMixSelection.MixerPath_D_140_220_GHz: return MixerSelection.Mixer_MixerPath_D_140_to_220;
                case ExtMixSelection.MixerPath_G_170_260_GHz: return MixerSelection.Mixer_MixerPath_G_170_to_260;

                // The MMS_ selections map to the physics USB_ identifiers; IsUsbMixer and the text
                // builders below test the same nine selections.
                case ExtMixSelection.MMS_V_2p9_4_75_GHz: return MixerSelection.USB_V_2p9_to_4p7GHz;
                case ExtMixSelection.MMS_2_8V_750p0_2p2GHz: return MixerSelection.USB_MMS_2_8V_750p0_2p2GHz;
                case ExtMixSelection.MMS_V_2p9_4_75_Coaxial_GHz: return MixerSelection.USB_V_2p9_to_4p7CoaxialGHz;
                case ExtMixSelection.MMS_W_10_17p1_GHz: return MixerSelection.USB_W_10_to_17_1GHz;
                case ExtMixSelection.MMS_E_60_90_GHz: return MixerSelection.USB_E_60_to_90_GHz;
                case ExtMixSelection.MMS_E_60_90_Dual_GHz: return MixerSelection.USB_E_60_to_90_DualGHz;
                case ExtMixSelection.MMS_V_2p9_4_75_Dual_GHz: return MixerSelection.USB_V_2p9_to_4p7_DualGHz;
                case ExtMixSelection.MMS_W_10_17p1_Dual_GHz: return MixerSelection.USB_W_10_to_17_1_DualGHz;
                case ExtMixSelection.MMS_C_3p4_to_4p2GHz: return MixerSelection.USB_C_3p4_to_4p2GHz;

                case ExtMixSelection.Mixer42: return MixerSelection.Mixer42;
                case ExtMixSelection.Mixer43: return MixerSelection.Mixer43;
                case ExtMixSelection.Mixer44: return MixerSelection.Mixer44;

                default: return MixerSelection.MixerUnknown;
            }
        }

        /// <summary>
        /// Dual_IF selects the physics IF2 path and Diplex_IF the IF1 path; any other value falls
        /// back to the single IF path.
        /// </summary>
        public static ExternalMixerIFPath ToPhysics(MixerIFPath mixerIfPath)
        {
            switch (mixerIfPath)
            {
                case MixerIFPath.Single_IF:	return ExternalMixerIFPath.MIXER_SINGLE_IF;
                case MixerIFPath.Dual_IF:	return ExternalMixerIFPath.MIXER_DUAL_IF_IF2;
                case MixerIFPath.Diplex_IF:return ExternalMixerIFPath.MIXER_DUAL_IF_IF1;
                default:					return ExternalMixerIFPath.MIXER_SINGLE_IF;
            }
        }

        /// <summary>
        /// Moves a frequency parameter's limits so that min never exceeds max between the two
        /// writes. Example: limits 50 to 75 GHz moving to 10 to 17 GHz: the current min 50 is above
        /// the new max 17, so min is lowered first; moving to 90 to 140 GHz, max is raised first.
        /// Returns the old value minus the new value, which is zero unless the parameter's value
        /// changed while its limits moved.
        /// </summary>
        public static double SafeMinMaxUpdater(IFrequencyParameter parm, double newMax, double newMin)
        {
            double before = parm.Value;
            // Writing the new max first here would put it below the current min.
            if (parm.MinValue > newMax)
            {
                parm.MinValue = newMin;
                parm.MaxValue = newMax;
            }
            else
            {
                parm.MaxValue = newMax;
                parm.MinValue = newMin;
            }
            return (before - parm.Value);
        }

        // Returns the mixerSetup stored in this class without requesting new ones from Physics
        public static MixerSetup GetUIMixerSetup()
        {
            // Returns the cached object itself, not a copy, and makes no physics call.
            return m_mixerSetup;
        }

        /// <summary>
        /// IF type used for setups built from the UI parameters.
        /// </summary>
        public static IFTypes UIIFType
        {
            get { return m_UIIFType; }
        }

        /// <summary>
        /// IF type passed with the most recent physics request, whether it came from the UI or from
        /// another caller.
        /// </summary>
        public static IFTypes LatestIFType
        {
            get { return m_latestIFType; }
        }

        /// <summary>
        /// Holds a deep copy of the last result, separate from the on-screen setup that
        /// GetNewUIMixerSetup replaces.
        /// </summary>
        public static MixerSetup GetLatestMixerSetup()
        {
            return m_latestMixerSetup;
        }

        static ExtMixUtil()
        {
            // Registers StaticReset so the shared static state can be cleared through
            // StaticResetHandler.
            StaticResetHandler.Register( typeof( ExtMixUtil ), new StaticResetDelegate( StaticReset ) );
        }

        private static void StaticReset()
        {
            // Clears the request and both setups; InitialMixerSetup has to run again before the
            // setup getters are used. The two IF type fields keep their values.
            m_mixerSetupReq = null;
            m_mixerSetup = null;
            m_latestMixerSetup = null;
        }

        public static void InitialMixerSetup(PhysicsRequestFactory physics, IDataDictionary data)
        {
            // Both objects are created whether or not the external mixer is licensed, so the
            // getters and DeepCopy have something to work on.
            m_mixerSetup = new MixerSetup();
            m_latestMixerSetup = new MixerSetup();
            data.Add("MixerSetup", m_mixerSetup);

            Boolean extMixerIsLicensed = IoUtils.ExtMixerIsLicensed;

            // Without the license the request stays null and the UI parameters are left as they
            // are.
            if (extMixerIsLicensed)
            {
                m_mixerSetupReq = (MixerSetupRequest)physics.ConstructRequest("MixerSetup");
                Hashtable pdb = data.SafeGet<Hashtable>("PlatformDatabase");
                m_UIIFType = (IFTypes)pdb["MaxFreqDifIFType"];

                // Forcing the request skips NeedNewMixerSetup, whose comparison against a fresh
                // blank setup could otherwise decide nothing needs fetching.
                GetNewUIMixerSetup(data, true);
                LoadNewMixerSetupIntoUI(data);
            }
        }
        /// <summary>
        /// Returns false only when the cached setup matches every listed UI parameter; otherwise a
        /// new physics setup is needed. Only the first entries of Harmonic and LODoubler are
        /// compared, and floating values must be exactly equal.
        /// </summary>
        public static Boolean NeedNewMixerSetup(IDataDictionary data)
        {
            IEnumParameter extMixerSelection = data.SafeGet<IEnumParameter>("ExtMixBand");
            ExtMixSelection extMixerValue = (ExtMixSelection)extMixerSelection.Value;
            IIntParameter harmonicNumber = data.SafeGet<IIntParameter>("Harmonic");
            IBooleanParameter loDoubler = data.SafeGet<IBooleanParameter>("LoDoubler");

            IDoubleParameter mixerBias = data.SafeGet<IDoubleParameter>("ExtMixBias");
            IBooleanParameter mixerBiasEnabled = data.SafeGet<IBooleanParameter>("ExtMixBiasState");
            IRelativeAmplitudeParameter cableOffset = data.SafeGet<IRelativeAmplitudeParameter>("ExtMixCableIFLoss");
            IEnumParameter mixerPath = data.SafeGet<IEnumParameter>("ExternalMixerIFPath");
            IFrequencyParameter auxIFFrequency = data.SafeGet<IFrequencyParameter>("ExternalMixerUserIFFreq");

            if ( m_mixerSetup.MixerID == ToPhysics(extMixerValue) &&
                 m_mixerSetup.Harmonic[0] == harmonicNumber.Value &&
                 m_mixerSetup.LODoubler[0] == loDoubler.Value &&
                 m_mixerSetup.CableIFLoss == cableOffset.Value &&
                 m_mixerSetup.IFPath == ToPhysics((MixerIFPath)mixerPath.Value) &&
                 m_mixerSetup.AuxIFFrequency == auxIFFrequency.Value )
            {
                // Mirrors FillMixerSetup, which stores zero bias when bias is off. Example: bias
                // disabled with a UI bias of 5 and a cached bias of 0 still matches; bias enabled
                // at 5 against a cached 0 does not.
                if( (m_mixerSetup.MixerBias == mixerBias.Value && mixerBiasEnabled.Value) ||
                    (m_mixerSetup.MixerBias == 0        && !mixerBiasEnabled.Value) )
                {
                     return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the cached setup into the UI: first harmonic and doubler, then the frequency
        /// limits, their centre and the span. Limits are moved before the centre value and the span
        /// maximum before the span, so each value is written against bounds that already fit it.
        /// </summary>
        public static void LoadNewMixerSetupIntoUI(IDataDictionary data)
        {
            IIntParameter harmonicNumber = data.SafeGet<IIntParameter>("Harmonic");
            harmonicNumber.Value = m_mixerSetup.Harmonic[0];

            IBooleanParameter  loDoubler = data.SafeGet<IBooleanParameter >("LoDoubler");
            loDoubler.Value = m_mixerSetup.LODoubler[0];

            // update the frequency limits to the newly returned limits from physics
            IFrequencyParameter rangeLimits = data.SafeGet<IFrequencyParameter>("ExtMixFreqLimits");
            IFrequencyParameter span = data.SafeGet<IFrequencyParameter>("ExtMixSpan");
            double mixerSpan;

            double newMax = m_mixerSetup.ClipMaxFreq;
            // Uses the min-frequency rule that lets the E-band mixer fall back to its first band
            // start.
            double newMin = GetCurrentMixerMinFreq();
            double newStart = m_mixerSetup.MinFreq[0];
            double newStop; 
            
            // Packaged mixers are sent with zero bands, so the stop comes from the first entry.
            // With two bands the stop is MaxFreq[1].
            if ( m_mixerSetup.NumBands > 0 )
            {
                newStop = m_mixerSetup.MaxFreq[ m_mixerSetup.NumBands - 1 ];
            }
            else
            {
                newStop = m_mixerSetup.MaxFreq[ 0 ];
            }
            
            // A zero clip max leaves the current limits in place instead of collapsing the range
            // to zero.
            if ( m_mixerSetup.ClipMaxFreq == 0 )
            {
                newMax = rangeLimits.MaxValue;
                newMin = rangeLimits.MinValue;
            }

            mixerSpan = newStop - newStart;

            // update range and span (order is important to avoid exceptions)
            ExtMixUtil.SafeMinMaxUpdater(rangeLimits, newMax, newMin);
            // Centre is halfway between start and stop. Example: start 60 GHz, stop 90 GHz gives a
            // centre of 75 GHz and a span of 30 GHz.
            double extMixCenFreqValue = newStart + (newStop - newStart)/2;
            rangeLimits.Value        = extMixCenFreqValue;
            rangeLimits.DefaultValue = extMixCenFreqValue;
            // Span may reach the full clip range, which can be wider than the first-to-last band
            // span written next.
            span.MaxValue            = newMax - newMin;
            span.Value               = mixerSpan;

            // Republishes the cached setup, because GetNewUIMixerSetup may have replaced the
            // object that InitialMixerSetup added.
            data["MixerSetup"] = m_mixerSetup;
        }

        // Calls the physics to get a new mixerSetup if a setup already exists.
        public static MixerSetup GetNewUIMixerSetup(IDataDictionary data)
        {
            // Unforced, so an unchanged UI returns the cached setup without a physics call.
            return GetNewUIMixerSetup(data, false);
        }

        /// <summary>
        /// Returns the cached setup when nothing changed and the call is not forced; otherwise it
        /// asks physics for a new one built from the UI and caches it.
        /// </summary>
        public static MixerSetup GetNewUIMixerSetup(IDataDictionary data, bool forceMixerSetup)
        {
            if ((!NeedNewMixerSetup(data)) && (forceMixerSetup == false))
                return m_mixerSetup;

            // Replaces the cached object; the "MixerSetup" entry in the data dictionary keeps the
            // old one until LoadNewMixerSetupIntoUI stores it again.
            m_mixerSetup = GetNewUIMixerSetupFromPhysics(data);

            return m_mixerSetup;
        }

        public static MixerSetup GetNewUIMixerSetupFromPhysics(IDataDictionary data)
        {
            // A fresh object, so entries FillMixerSetup leaves unset keep their MixerSetup
            // defaults.
            MixerSetup mixerSetup = new MixerSetup();

            FillMixerSetup(ref mixerSetup, data);
            // Passes the dictionary so a non-contiguous band answer can switch the UI harmonic
            // table type.
            return GetNewMixerSetupFromPhysics(mixerSetup, m_UIIFType, data);
        }

        public static MixerSetup GetNewMixerSetupFromPhysics(MixerSetup mixerSetup, IFTypes physicsIFType)
        {
            // Without a dictionary, a non-contiguous band answer still retries and posts the
            // message, but the harmonic table type is not changed.
            return GetNewMixerSetupFromPhysics(mixerSetup, physicsIFType, null);
        }

        /// <summary>
        /// Previews the setup through the shared request and returns physics' version when it
        /// supplies one, otherwise the setup passed in. In both cases the IF type and a deep copy
        /// of the returned setup are recorded as the latest.
        /// </summary>
        public static MixerSetup GetNewMixerSetupFromPhysics(MixerSetup mixerSetup, IFTypes physicsIFType, IDataDictionary data)
        {
            CompleteEventArgs cea = null;

            if (m_mixerSetupReq != null)
            {
                m_mixerSetupReq.IFType = physicsIFType;
                m_mixerSetupReq.MixerSetup = mixerSetup;

                cea = m_mixerSetupReq.PreviewSettings();

                // Only the first result entry is examined, and every branch ends in break, so the
                // body runs at most once per call.
                while (cea.ResultInformation.Length != 0)
                {
                    // Retries as a single band, switches the UI to single-harmonic tables and
                    // posts the contiguous-bands message; the retry's own results are not checked.
                    if (cea.ResultInformation[0].OptionalText.Contains("Frequency Bands Not Contiguous"))
                    {
                        m_mixerSetupReq.MixerSetup.NumBands = 1;
                        cea = m_mixerSetupReq.PreviewSettings();

                        if (data != null)
                        {
                            IEnumParameter extMixerHarmonicsType = data.SafeGet<IEnumParameter>("HarmonicTableType");
                            extMixerHarmonicsType.Value = HarmonicTableType.SingleHarm;
                        }
                        PostErrorMsg_FreqBandsMustBeContiguous();
                        break;
                    }
                    else if (cea.ResultInformation[0].OptionalText.Contains("Min Frequency >= Max Frequency"))
                    {
                        // Frequency-limit problems are logged as errors; any other text is logged
                        // as a warning.
                        MessageLogger.Instance.Publish("ExtMixUtils: " + "Min Frequency >= Max Frequency", System.Diagnostics.EventLogEntryType.Error);
                        break;
                    }
                    else if (cea.ResultInformation[0].OptionalText.Contains("Invalid Min & Max Frequencies"))
                    {
                        MessageLogger.Instance.Publish("ExtMixUtils: " + "Invalid Min & Max Frequencies", System.Diagnostics.EventLogEntryType.Error);
                        break;
                    }
                    else if (cea.ResultInformation[0].OptionalText.Contains("Invalid Min Frequency"))
                    {
                        MessageLogger.Instance.Publish("ExtMixUtils: " + "Invalid Min Frequency", System.Diagnostics.EventLogEntryType.Error);
                        break;
                    }
                    else if (cea.ResultInformation[0].OptionalText.Contains("Invalid Max Frequency"))
                    {
                        MessageLogger.Instance.Publish("ExtMixUtils: " + "Invalid Max Frequency", System.Diagnostics.EventLogEntryType.Error);
                        break;
                    }
                    MessageLogger.Instance.Publish("ExtMixUtils: " + cea.ResultInformation[0].OptionalText, System.Diagnostics.EventLogEntryType.Warning);
                    break;
                }

                // Keeps the setup that was sent when the preview returns no setup.
                if (cea.MixerSetup != null)
                    mixerSetup = cea.MixerSetup;
            }
            m_latestIFType = physicsIFType;

            // Fails if InitialMixerSetup has not created the target object.
            m_latestMixerSetup.DeepCopy(mixerSetup);
            return mixerSetup;
        }

        /// <summary>
        /// Writes UI values into the given setup's fields; the reference itself is never
        /// reassigned. Custom mixers get one band for single-harmonic tables and two otherwise; any
        /// other mixer ID is sent with zero bands.
        /// </summary>
        public static void FillMixerSetup(ref MixerSetup mixerSetup, IDataDictionary data)
        {
            IEnumParameter extMixerSelection = data.SafeGet<IEnumParameter>("ExtMixBand");
            ExtMixSelection extMixerValue = (ExtMixSelection)extMixerSelection.Value;
            IEnumParameter extMixerHarmonicsType = data.SafeGet<IEnumParameter>("HarmonicTableType");

            mixerSetup.MixerID = ToPhysics(extMixerValue);

            if (mixerSetup.MixerID == MixerSelection.MixerCustom)
            {
                if (extMixerHarmonicsType.Value.Equals(HarmonicTableType.SingleHarm))
                    mixerSetup.NumBands = 1;
                else
                    mixerSetup.NumBands = 2;
            }
            else
                mixerSetup.NumBands = 0;	//mixerSetup.NumBands is invalid for MixerUnknown and packaged mixers in the physics.

            IIntParameter harmonic = data.SafeGet<IIntParameter>("Harmonic");
            IBooleanParameter loDoubler = data.SafeGet<IBooleanParameter>("LoDoubler");

            if (extMixerHarmonicsType.Value.Equals(HarmonicTableType.BlockHarm))
            {
                mixerSetup.Harmonic[0] = harmonic.Value;
                // Block tables place the second band two harmonics further from zero. Example:
                // harmonic 6 gives 8, and harmonic -6 gives -8.
                mixerSetup.Harmonic[1] = (harmonic.Value < 0) ? (harmonic.Value - 2) : (harmonic.Value + 2);
                mixerSetup.LODoubler[0] = loDoubler.Value;
                mixerSetup.LODoubler[1] = loDoubler.Value;

            }
            else if (extMixerHarmonicsType.Value.Equals(HarmonicTableType.DiplexHarm))
            {
                // Diplex tables use the same harmonic for both bands, with the doubler off on the
                // first and on for the second.
                mixerSetup.Harmonic[0] = harmonic.Value;
                mixerSetup.Harmonic[1] = harmonic.Value;
                mixerSetup.LODoubler[0] = false;
                mixerSetup.LODoubler[1] = true;
            }
            else
            {
                // Single-harmonic tables set only the first band; second-band entries keep what
                // the setup already held.
                mixerSetup.Harmonic[0] = harmonic.Value;
                mixerSetup.LODoubler[0] = loDoubler.Value;
            }

            IDoubleParameter mixerBias = data.SafeGet<IDoubleParameter>("ExtMixBias");
            IBooleanParameter mixerBiasEnabled = data.SafeGet<IBooleanParameter>("ExtMixBiasState");

            // Zero bias stands for bias off, which NeedNewMixerSetup relies on when it compares.
            if (mixerBiasEnabled.Value)
            {
                mixerSetup.MixerBias = mixerBias.Value;
            }
            else
            {
                mixerSetup.MixerBias = 0.0;
            }

            IRelativeAmplitudeParameter cableOffset = data.SafeGet<IRelativeAmplitudeParameter>("ExtMixCableIFLoss");
            mixerSetup.CableIFLoss = cableOffset.Value;

            IEnumParameter mixerPath = data.SafeGet<IEnumParameter>("ExternalMixerIFPath");
            mixerSetup.IFPath = ToPhysics((MixerIFPath)mixerPath.Value);

            IFrequencyParameter auxIFFrequency = data.SafeGet<IFrequencyParameter>("ExternalMixerUserIFFreq");
            mixerSetup.AuxIFFrequency = auxIFFrequency.Value;
        }

        /// <summary>
        /// Reads the max of the frequency-limits parameter and falls back to 6e12 when that max is
        /// zero or negative.
        /// </summary>
        public static double GetCurrentMixerMaxFreq(Hashtable pdb, IDataDictionary data)
        {
            IEnumParameter extMixerSelection = data.SafeGet<IEnumParameter>("ExtMixBand");
            double extMixerMaxFreq;

            IFrequencyParameter rangeLimits = data.SafeGet<IFrequencyParameter>("ExtMixFreqLimits");
            extMixerMaxFreq = rangeLimits.MaxValue;

            if (extMixerMaxFreq > 0)
                return extMixerMaxFreq;
            else
                return 6e12;
        }

        public static double GetCurrentMixerMaxFreq()
        {
            // Reads the cached setup's clip max without calling physics; zero when physics
            // reported none.
            return m_mixerSetup.ClipMaxFreq;
        }

        /// <summary>
        /// Returns the cached clip min, except for the Mixer_E_60_to_90 ID when the clip min lies
        /// above the first band start. Example: clip min 61 GHz and first band start 60 GHz give 60
        /// GHz for that ID, but 61 GHz for the USB E-band ID.
        /// </summary>
        public static double GetCurrentMixerMinFreq()
        {
            double mixerMinFreq = m_mixerSetup.ClipMinFreq;

            if (m_mixerSetup.ClipMinFreq > m_mixerSetup.MinFreq[0])  // this really happens in E-band mixer setup with opt B1X installed
            {
                if (m_mixerSetup.MixerID == MixerSelection.Mixer_E_60_to_90) // this hack doesn't apply to E9071EM - break it out explicitly
                    mixerMinFreq = m_mixerSetup.MinFreq[0];
            }

            return mixerMinFreq;
        }

        public static double GetCurrentMixerMinFreq(IDataDictionary data)
        {
            // May call physics first, so the rule below is applied to a setup that matches the
            // current UI parameters.
            GetNewUIMixerSetup(data);

            double mixerMinFreq = m_mixerSetup.ClipMinFreq;

            if (m_mixerSetup.ClipMinFreq > m_mixerSetup.MinFreq[0])  // this really happens in E-band mixer setup with opt B1X installed
            {
                if (m_mixerSetup.MixerID == MixerSelection.Mixer_E_60_to_90) // this hack doesn't apply to E9071EM - break it out explicitly
                    mixerMinFreq = m_mixerSetup.MinFreq[0];
            }

            return mixerMinFreq;
        }

        public static double GetCurrentMixerStartFreq()  
        {
            // Start of the first band of the cached setup.
            return m_mixerSetup.MinFreq[0];
        }
        public static double GetCurrentMixerStopFreq()  
        {
            // Math.Max keeps the index at zero when NumBands is zero. Example: NumBands 2 reads
            // MaxFreq[1], and NumBands 0 reads MaxFreq[0].
            return (m_mixerSetup.MaxFreq[Math.Max(m_mixerSetup.NumBands-1, 0)]);
        }

        public static double GetCurrentMixerMinFreq(Hashtable pdb, IDataDictionary data)
        {
            IEnumParameter extMixerSelection = data.SafeGet<IEnumParameter>("ExtMixBand");
            double extMixerMinFreq;

            IFrequencyParameter rangeLimits = data.SafeGet<IFrequencyParameter>("ExtMixFreqLimits");
            // Reads the limits parameter directly, with no physics call and no fallback value.
            extMixerMinFreq = rangeLimits.MinValue;
            return extMixerMinFreq;
        }

        /// <summary>
        /// Builds a label for the selected mixer: the bracketed short form when isSoftkey is true,
        /// a longer text otherwise. The selection is sorted into prefixed display names, Custom,
        /// USB mixers, single harmonic with doubler and multiple harmonic; anything else keeps the
        /// single-harmonic, no-doubler label.
        /// </summary>
        public static string GetSelectedMixerSupplementalText(IDataDictionary data, bool isSoftkey)
        {
            string mixerString;
            IEnumParameter extMixSelection = data["ExtMixBand"] as IEnumParameter;
            ExtMixSelection extMixBand = (ExtMixSelection)( extMixSelection.Value );

            EnumMemberInfo extMixList = extMixSelection.GetEnumMemberInfo(extMixBand);

            if (extMixList.DisplayName.Contains("Agilent"))
            {
                mixerString = "[" + extMixList.DisplayName + "]";
                if (!isSoftkey)
                    mixerString = extMixList.DisplayName;

                // Drops the tested prefix and its following space from both forms.
                mixerString = mixerString.Replace("Agilent ", "");
            }
            else if (extMixBand.Equals(ExtMixSelection.Custom))
            {
                mixerString = "[" + extMixList.DisplayName + "]";
                if (!isSoftkey)
                    mixerString = "Custom";

            }
            else
            {
                mixerString = SoftpanelResources.SnglharmLOx1WithBrackets;
                if (!isSoftkey)
                    mixerString = extMixList.DisplayName + " Single Harmonic No Doubler";

                if (extMixBand.Equals(ExtMixSelection.MMS_2_8V_750p0_2p2GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_W_10_17p1_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_E_60_90_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_E_60_90_Dual_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_C_3p4_to_4p2GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_Dual_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_W_10_17p1_Dual_GHz) ||
                    extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_Coaxial_GHz)
                    )
                {
                    mixerString = SoftpanelResources.USBMixerWithBrackets;
                    if (!isSoftkey)
                    {
                        // The long USB text follows the cached physics mixer ID, not the UI
                        // selection; if the two disagree the default text reports the cached ID.
                        MixerSetup mixerSetup = ExtMixUtil.GetUIMixerSetup();

                        switch (mixerSetup.MixerID)
                        {
                            case MixerSelection.USB_MMS_2_8V_750p0_2p2GHz: mixerString = "USB - M1970V-001 V-Band"; break;
                            case MixerSelection.USB_V_2p9_to_4p7GHz: mixerString = "USB - M1970V-002 Extended V-Band"; break;
                            case MixerSelection.USB_V_2p9_to_4p7CoaxialGHz: mixerString = "USB - M1970V-003 Coaxial V-Band"; break;
                            case MixerSelection.USB_W_10_to_17_1GHz: mixerString = "USB - M1970W W-Band"; break;
                            case MixerSelection.USB_E_60_to_90_GHz: mixerString = "USB - M1970E E-Band"; break;
                            case MixerSelection.USB_E_60_to_90_DualGHz: mixerString = "USB - M1971E E-Band"; break;
                            case MixerSelection.USB_V_2p9_to_4p7_DualGHz: mixerString = "USB - M1971V V-Band"; break;
                            case MixerSelection.USB_W_10_to_17_1_DualGHz: mixerString = "USB - M1971W W-Band"; break;
                            case MixerSelection.USB_C_3p4_to_4p2GHz: mixerString = "USB - M1970C Coaxial"; break;
                            default: mixerString = "Error! Current selected Mixer is " + mixerSetup.MixerID; break;
                        }
                    }
                }
                else if (extMixBand.Equals(ExtMixSelection.Agilent_E_60_90_GHz) || extMixBand.Equals(ExtMixSelection.Agilent_R_19_32p9_GHz) ||
                             extMixBand.Equals(ExtMixSelection.Agilent_G_21p9_34p1_GHz) ||
                             extMixBand.Equals(ExtMixSelection.Agilent_F_26p44_39p0_GHz) || extMixBand.Equals(ExtMixSelection.Agilent_H_32_48p9_GHz) ||
                             extMixBand.Equals(ExtMixSelection.Agilent_A_30p8_50p0_GHz) || extMixBand.Equals(ExtMixSelection.Agilent_J_37p6_52p0_GHz) ||
                             extMixBand.Equals(ExtMixSelection.Agilent_U_39p6_50p2_GHz) || extMixBand.Equals(ExtMixSelection.Agilent_U_48_65_GHz) ||
                             extMixBand.Equals(ExtMixSelection.Agilent_V_50_75_GHz))
                {
                    mixerString = SoftpanelResources.SnglharmLOx2WithBrackets;
                    if (!isSoftkey)
                    {
                        // This band gets fixed wording instead of its display name.
                        if (extMixBand.Equals(ExtMixSelection.Agilent_R_19_32p9_GHz))
                            mixerString = "Extended Single Harmonic With Doubler";
                        else
                            mixerString = extMixList.DisplayName + " Single Harmonic With Doubler";
                    }
                }
                else if(extMixBand.Equals(ExtMixSelection.MixerPath_D_110_170_GHz) ||
                        extMixBand.Equals(ExtMixSelection.MixerPath_D_140_220_GHz) ||
                        extMixBand.Equals(ExtMixSelection.MixerPath_G_170_260_GHz))
                {
                    mixerString = SoftpanelResources.MultiharmWithBrackets;
                    if (!isSoftkey)
                    {
                        mixerString = extMixList.DisplayName + " Multiple Harmonic";
                    }
                }
            }

            return mixerString;
        }

        /// <summary>
        /// Returns an empty string for prefixed display names and Custom, otherwise the display
        /// name in brackets.
        /// </summary>
        public static string GetSelectedMixerSupplementalText2(IDataDictionary data)
        {
            string mixerString;
            IEnumParameter extMixSelection = data["ExtMixBand"] as IEnumParameter;
            ExtMixSelection extMixBand = (ExtMixSelection)(extMixSelection.Value);

            EnumMemberInfo extMixList = extMixSelection.GetEnumMemberInfo(extMixBand);

            if (extMixList.DisplayName.Contains("Agilent") || extMixBand.Equals(ExtMixSelection.Custom))
            {
                mixerString = "";
            }
            else
            {
                mixerString = "[" + extMixList.DisplayName + "]";
            }
            return mixerString;
        }

        /// <summary>
        /// Joins a fixed prefix, the model, a mixer type from the cached setup's ID and the serial
        /// with single spaces. A missing model or serial parameter becomes an empty string, so the
        /// spaces remain; an unlisted ID is shown by its enum name.
        /// </summary>
        public static string GetUSBMixerConnectionText(IDataDictionary data)
        {
            String connStr;
            IStringParameter extMixModel = data["USB Ext Mix Model"] as IStringParameter;
            IStringParameter extMixSerial = data["USB Ext Mix Serial"] as IStringParameter;
            MixerSetup mixerSetup = ExtMixUtil.GetUIMixerSetup();

            String mixModel = extMixModel == null ? "" : extMixModel.Value;
            String mixSerial = extMixSerial == null ? "" : extMixSerial.Value;
            String mixType;

            switch (mixerSetup.MixerID)
            {
                case MixerSelection.USB_MMS_2_8V_750p0_2p2GHz: mixType = "V-Band Mixer"; break;
                case MixerSelection.USB_V_2p9_to_4p7GHz: mixType = "Extended V-Band Mixer"; break;
                case MixerSelection.USB_V_2p9_to_4p7CoaxialGHz: mixType = "Coaxial V-Band Mixer"; break;
                case MixerSelection.USB_W_10_to_17_1GHz: mixType = "W-Band Mixer"; break;
                case MixerSelection.USB_E_60_to_90_GHz: mixType = "E-Band Mixer"; break;
                case MixerSelection.USB_E_60_to_90_DualGHz: mixType = "E-Band Dual Mixer"; break;
                case MixerSelection.USB_V_2p9_to_4p7_DualGHz: mixType = "V-Band Dual Mixer"; break;
                case MixerSelection.USB_W_10_to_17_1_DualGHz: mixType = "W-Band Dual Mixer"; break;
                case MixerSelection.USB_C_3p4_to_4p2GHz: mixType = "Coaxial Mixer"; break;
                default: mixType = mixerSetup.MixerID.ToString(); break;
            }

            connStr = "Keysight " + mixModel + " " + mixType + " " + mixSerial;

            return connStr;
        }

        /// <summary>
        /// True for the same nine MMS selections that ToPhysics maps to USB_ identifiers.
        /// </summary>
        public static bool IsUsbMixer(IDataDictionary data)
        {
            IEnumParameter extMixSelection = data["ExtMixBand"] as IEnumParameter;
            ExtMixSelection extMixBand = (ExtMixSelection)(extMixSelection.Value);

            return (	extMixBand.Equals(ExtMixSelection.MMS_2_8V_750p0_2p2GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_W_10_17p1_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_E_60_90_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_E_60_90_Dual_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_Coaxial_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_V_2p9_4_75_Dual_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_W_10_17p1_Dual_GHz) ||
                            extMixBand.Equals(ExtMixSelection.MMS_C_3p4_to_4p2GHz) );
        }
        /// <summary>
        /// Each PostErrorMsg_ method with a flag posts its settings-conflict message only when the
        /// flag is true.
        /// </summary>
        public static void PostErrorMsg_MixerBiasNotAvailable(Boolean bError)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.MixerBiasOptionNotAvailable);
            }
        }

        public static void PostErrorMsg_MixerPresetsNotAvailable(Boolean bError)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.MixerPresetsNotAvailable);
            }
        }

        public static void PostErrorMsg_HarmonicTableEditorNotAvailable(Boolean bError)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.HarmonicTableEditorNotAvailable);
            }
        }

        public static void PostErrorMsg_LODoublerNotAvailable(Boolean bError)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.LODoublerNotAvailable);
            }
        }

        public static void PostErrorMsg_HarmonicSwitchingLimit(Boolean bError, String minMax, String limit)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                // Formats the harmonic-switching message with the min/max word and the limit text,
                // through the resource manager that owns that resource.
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, ApplicationResourceHelper.GetResourceManager(Common.CommonResources.ValueLimitedForHarmonicSwitching), Common.CommonResources.ValueLimitedForHarmonicSwitching, minMax, limit);
            }
        }

        /// <summary>
        /// Posts unconditionally; GetNewMixerSetupFromPhysics calls it after falling back to a
        /// single band.
        /// </summary>
        public static void PostErrorMsg_FreqBandsMustBeContiguous()
        {
            IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
            messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.FreqBandsMustBeContiguous);
        }

        public static void PostErrorMsg_MixerPathNotAvailable(Boolean bError)
        {
            if (bError)
            {
                IMessageService messageSvc = InstrumentServiceProvider.GetService<IMessageService>();
                messageSvc.PostErrorMsg(ScpiStatusNumber.SettingsConflict, Common.CommonResources.MixerPathCoaxOpticonNotAvailable);
            }
        }

        public static Int32 SetSaveRecallType(Boolean usbMixerPresent)
        {
            // Returns 4 when a USB mixer is present and 68 otherwise.
            return usbMixerPresent ? 4 : 68;
        }

        public static Boolean IsMixerPathAux(IDataDictionary data)
        {
            IEnumParameter inputPort = data.SafeGet<IEnumParameter>("Input Port");
            IBooleanParameter extMixerReady = data.SafeGet<IBooleanParameter>("External Mixer Ready");
            IEnumParameter extMixSelection = data.SafeGet<IEnumParameter>("ExtMixBand");
            IEnumParameter mixerPath = data.SafeGet<IEnumParameter>("ExternalMixerIFPath");

            // Requires all of these: external mixer input, mixer ready, one of the three dual USB
            // selections, and the diplex IF path.
            bool mixerPathIsAux = (((SignalInput)inputPort.Value).Equals(SignalInput.EXM_ExternalMixer) && extMixerReady.Value &&
                (((ExtMixSelection)extMixSelection.Value).Equals(ExtMixSelection.MMS_E_60_90_Dual_GHz) ||
                 ((ExtMixSelection)extMixSelection.Value).Equals(ExtMixSelection.MMS_V_2p9_4_75_Dual_GHz) ||
                 ((ExtMixSelection)extMixSelection.Value).Equals(ExtMixSelection.MMS_W_10_17p1_Dual_GHz))) &&
                ((MixerIFPath)mixerPath.Value).Equals(MixerIFPath.Diplex_IF);

            return mixerPathIsAux;
        }
    }
}
