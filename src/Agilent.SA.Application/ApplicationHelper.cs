/*
 * Looks up display text and resource managers for the application. String keys go through the
 * "Application" ISAResourceManager, which is fetched from InstrumentServiceProvider on every call.
 * Enum keys go through GuiStatusSystem instead, and any exception there is logged and turned into
 * an empty string. The nested key classes build the dotted resource-key strings that callers pass
 * into the string-keyed lookups. The only shared state is a ResourceManager built once when the
 * type initializes, and it is handed out only for enums whose type name starts with "Common".
 */
using System;
using System.Globalization;
using System.Resources;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Keysight.Ccl.Api.UI.Gui;
using AssertUtil = Agilent.SA.Utils.AssertUtil;

namespace Agilent.SA.Application
{
    /// <summary>
    /// All members are static, so there is no instance state and nothing needs initializing before
    /// any lookup is called.
    /// </summary>
    public class ApplicationResourceHelper
    {
        /// <summary>
        /// Each key is "Softpanel." plus a suffix, so AvgBurst holds "Softpanel.AvgBurst". Lookups
        /// match on that string, not on the field name. Renaming a field is harmless, but changing
        /// a suffix changes which resource entry is read. Several suffixes differ from their field
        /// names, so copy the string, not the name, when adding resource entries.
        /// </summary>
        public class SoftpanelKeys
        {
            /// <summary>
            /// Because Root is a const, every initializer below can read it no matter where it is
            /// declared, so all keys are fully formed once the type initializes.
            /// </summary>
            private const string Root = "Softpanel";
            /// <summary>
            /// The keys are static readonly rather than const. They are fixed at type
            /// initialization but cannot be used where C# needs a constant expression, such as
            /// switch case labels or attribute arguments.
            /// </summary>
            public static readonly string AvgBurst = Root + ".AvgBurst";
            public static readonly string AvgMode = Root + ".AvgMode";
            public static readonly string BurstSync = Root + ".BurstSync";
            public static readonly string Limits = Root + ".Limits";
            public static readonly string DroopComp = Root + ".DroopComp";
            public static readonly string XScale = Root + ".XScale";
            public static readonly string Left = Root + ".Left";
            public static readonly string Center = Root + ".Center";
            public static readonly string Right = Root + ".Right";
            public static readonly string RefPos = Root + ".RefPos";
            public static readonly string Span = Root + ".Span";
            public static readonly string IfGain = Root + ".IfGain";
            public static readonly string Autorange = Root + ".Autorange";
            public static readonly string LowGain = Root + ".LowGain";
            public static readonly string HighGain = Root + ".HighGain";
            public static readonly string IfGainOnRestart = Root + ".IfGainOnRestart";
            public static readonly string IfGainLargeSig1 = Root + ".IfGainLargeSig1";
            public static readonly string IfGainLargeSig2 = Root + ".IfGainLargeSig2";
            public static readonly string IfGainNoiseLevel = Root + ".IfGainNoiseLevel";
            /// <summary>
            /// This suffix is spelled ".IFGainOffset" with a capital F, unlike the field name and
            /// the neighbouring IfGain keys. The resource entry must match this exact spelling.
            /// </summary>
            public static readonly string IfGainOffset = Root + ".IFGainOffset";
            public static readonly string IfGainAutoRange1 = Root + ".IfGainAutoRange1";
            /// <summary>
            /// This suffix is ".IFGainAutoRange2", while IfGainAutoRange1 uses ".IfGainAutoRange1".
            /// The two entries must be spelled differently in the resources.
            /// </summary>
            public static readonly string IfGainAutoRange2 = Root + ".IFGainAutoRange2";
            public static readonly string FreqErrTol = Root + ".FreqErrTol";
            public static readonly string Range = Root + ".Range";
            public static readonly string PolarModAlign = Root + ".PolarModAlign";
            public static readonly string MeasPreset = Root + ".MeasPreset";
            public static readonly string MeasSetup = Root + ".MeasSetup";
            public static readonly string AvgType = Root + ".AvgType";
            public static readonly string PwrAvg = Root + ".PwrAvg";
            public static readonly string Rms = Root + ".Rms";
            public static readonly string Auto = Root + ".Auto";
            public static readonly string MeasTime = Root + ".MeasTime";
            public static readonly string LimitMask = Root + ".LimitMask";
            public static readonly string Timeslot = Root + ".Timeslot";
            public static readonly string Length = Root + ".Length";
            public static readonly string Std = Root + ".Std";
            public static readonly string Custm = Root + ".Custm";
            public static readonly string LimitTest = Root + ".LimitTest";
            public static readonly string On = Root + ".On";
            public static readonly string Off = Root + ".Off";
            public static readonly string Exp = Root + ".Exp";
            public static readonly string Repeat = Root + ".Repeat";
            public static readonly string LogPwrAvg = Root + ".LogPwrAvg";
            public static readonly string Video = Root + ".Video";
            public static readonly string VoltAvg = Root + ".VoltAvg";
            public static readonly string None = Root + ".None";
            public static readonly string RfAmptd = Root + ".RfAmptd";
            public static readonly string TrainingSeq = Root + ".TrainingSeq";
            public static readonly string Slots = Root + ".Slots";
            public static readonly string Slot = Root + ".Slot";
            public static readonly string SymbNotEven = Root + ".SymbNotEven";
            public static readonly string SymbEven = Root + ".SymbEven";
            public static readonly string All = Root + ".All";
            public static readonly string MeasType = Root + ".MeasType";
            public static readonly string ModAndSwitch = Root + ".ModAndSwitch";
            public static readonly string Modulation = Root + ".Modulation";
            public static readonly string Switching = Root + ".Switching";
            public static readonly string FullFrameMod = Root + ".FullFrameMod";
            /// <summary>
            /// The field is named Fast, but the key it produces is "Softpanel.FastCapitalizedSupp".
            /// </summary>
            public static readonly string Fast = Root + ".FastCapitalizedSupp";
            public static readonly string MeasMethod = Root + ".MeasMethod";
            public static readonly string MultiOffset = Root + ".MultiOffset";
            public static readonly string SingleOffset = Root + ".SingleOffset";
            public static readonly string Examine = Root + ".Examine";
            public static readonly string Swept = Root + ".Swept";
            public static readonly string SweepCtrl = Root + ".SweepCtrl";
            public static readonly string Pause = Root + ".Pause";
            public static readonly string Resume = Root + ".Resume";
            public static readonly string FreqList = Root + ".FreqList";
            /// <summary>
            /// The field is named OffsetFreqList, but the key it produces is
            /// "Softpanel.OfstFreqList".
            /// </summary>
            public static readonly string OffsetFreqList = Root + ".OfstFreqList";
            public static readonly string Standard = Root + ".Standard";
            public static readonly string Short = Root + ".Short";
            public static readonly string Custom = Root + ".Custom";
            public static readonly string CenterFreq = Root + ".CenterFreq";
            public static readonly string CFStep = Root + ".CFStep";
            public static readonly string Frequency = Root + ".Frequency";
            public static readonly string Freq = Root + ".Freq";
            public static readonly string Wideband = Root + ".Wideband";
            public static readonly string Noise = Root + ".Noise";
            public static readonly string FastAvg = Root + ".FastAvg";
            public static readonly string Advanced = Root + ".Advanced";
            public static readonly string MinFreqUsing = Root + ".MinFreqUsing";
            public static readonly string DirectTime = Root + ".DirectTime";
            public static readonly string FastPeakDet = Root + ".FastPeakDet";
            public static readonly string RefPwrAvg = Root + ".RefPwrAvg";
            public static readonly string Man = Root + ".Man";
            public static readonly string ModAvg = Root + ".ModAvg";
            public static readonly string AdcDither = Root + ".AdcDither";
            public static readonly string IFFlatness = Root + ".IFFlatness";
            public static readonly string Bw = Root + ".BW";
            public static readonly string InfoBw = Root + ".InfoBw";
            public static readonly string DigitalIFBw = Root + ".DigitalIFBw";
            public static readonly string SampleRate = Root + ".SampleRate";
            public static readonly string Flattop = Root + ".Flattop";
            /// <summary>
            /// The field is spelled Gaussaian, but the key it produces is "Softpanel.Gaussian".
            /// </summary>
            public static readonly string Gaussaian = Root + ".Gaussian";
            public static readonly string RootString = Root + ".RootString";
            public static readonly string ShortNyquist = Root + ".ShortNyquist";
            public static readonly string RtShortNyquist = Root + ".RtShortNyquist";
            public static readonly string RaisedCosine = Root + ".RaisedCosine";
            public static readonly string RtRaisedCosine = Root + ".RtRaisedCosine";
            public static readonly string IFPath = Root + ".IFPath";
            public static readonly string IFPathSelection1 = Root + ".IFPathSelection1";
            public static readonly string IFPathSelection2 = Root + ".IFPathSelection2";
            public static readonly string FilterAlpha = Root + ".FilterAlpha";
            public static readonly string FilterType = Root + ".FilterType";
            public static readonly string FilterBandwidth = Root + ".FilterBandwidth";
            public static readonly string MeasBw = Root + ".MeasBw";
            public static readonly string ModBw = Root + ".ModBw";
            public static readonly string SwitchBw = Root + ".SwitchBw";
            public static readonly string CarrierRbw = Root + ".CarrierRbw";
            public static readonly string LessThan1800Khz = Root + ".LessThan1800Khz";
            public static readonly string MoreThan1800Khz = Root + ".MoreThan1800Khz";
            public static readonly string OffsetRbw = Root + ".OffsetRbw";
            public static readonly string OffsetAndLimits = Root + ".OffsetAndLimits";
            public static readonly string ModOffsAndLim = Root + ".ModOffsAndLim";
            public static readonly string SwOffsAndLim = Root + ".SwOffsAndLim";
            public static readonly string Offset = Root + ".Offset";
            public static readonly string OffsetFreq = Root + ".OffsetFreq";
            public static readonly string ResBw = Root + ".ResBw";
            public static readonly string RelLimitLevel = Root + ".RelLimitLevel";
            public static readonly string AbsLimitLevel = Root + ".AbsLimitLevel";
            public static readonly string ApplyLevel = Root + ".ApplyLevel";
            public static readonly string RfEnvelope = Root + ".RfEnvelope";
            public static readonly string SwpSpectrum = Root + ".SwpSpectrum";
            public static readonly string Limit = Root + ".Limit";
            public static readonly string Midamble = Root + ".Midamble";
            public static readonly string UsefulPart = Root + ".UsefulPart";
            public static readonly string Estimated = Root + ".Estimated";
            public static readonly string RefPower = Root + ".RefPower";
            public static readonly string RefPwrType = Root + ".RefPwrType";
            public static readonly string RefPwrOffset = Root + ".RefPwrOffset";
            public static readonly string Tailbits = Root + ".Tailbits";
            public static readonly string ModeSetup = Root + ".ModeSetup";
            public static readonly string PhNoiseOpt = Root + ".PhNoiseOpt";
            public static readonly string PhNoiseOpt_CloseIn = Root + ".PhNoiseOpt_CloseIn";
            public static readonly string PhNoiseOpt_WideOffset = Root + ".PhNoiseOpt_WideOffset";
            public static readonly string PhNoiseOpt_FastTuning = Root + ".PhNoiseOpt_FastTuning";
            public static readonly string OpenShortCal = Root + ".OpenShortCal";
            public static readonly string More = Root + ".More";
            public static readonly string ApplyCustom = Root + ".ApplyCustom";
            public static readonly string Mask = Root + ".Mask";
            public static readonly string Position = Root + ".Position";
            public static readonly string ColorAdjust = Root + ".ColorAdjust";
            public static readonly string ColorAdjustRefHue = Root + ".ColorAdjustRefHue";
            public static readonly string ColorAdjustBottomHue = Root + ".ColorAdjustBottomHue";
            public static readonly string Infinity = Root + ".Infinity";
            public static readonly string SymbolTimeAdjustAuto = Root + ".SymbolTimeAdjustAuto";
        }

        /// <summary>
        /// Unlike SoftpanelKeys, Root here is a public static readonly field, so callers can read
        /// the prefix itself. Static initializers run in textual order, so Root must stay above
        /// Headline and Description. If it were moved below them, Root would still be null when
        /// they run, and they would become ".Headline" and ".Description".
        /// </summary>
        public class SaveScreenImageGuideKeys
        {
            public static readonly string Root = "SaveScreenImageGuide";

            public static readonly string Headline = Root + ".Headline";
            public static readonly string Description = Root + ".Description";
        }

        /// <summary>
        /// This manager is created once, from the resources tied to the CommonResources type, and
        /// every caller shares it. Only the enum overload of GetResourceManager returns it. The
        /// string-keyed lookups never use it.
        /// </summary>
        private static ResourceManager _appResourceMgr = new ResourceManager(typeof(ResourceCatalog.files.Common.CommonResources));

        /// <summary>
        /// The factory and the "Application" manager are fetched again on every call, with no
        /// caching, so each lookup depends on the service being registered at that moment. The
        /// current culture is not passed here; unlike GetEnglishMessage, which passes en-US, this
        /// leaves culture choice to the manager.
        /// </summary>
        public static string GetMessage(string theKey)
        {
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetMessage(theKey);
        }

        /// <summary>
        /// The arguments in list go to the manager unchanged as the format arguments for the
        /// looked-up text. A call with only a key binds to the overload above rather than this one.
        /// </summary>
        public static string GetMessage(string theKey, params object[] list)
        {
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetMessage(theKey, list);
        }

        /// <summary>
        /// The key is typed object rather than string and is forwarded unchanged to the manager's
        /// GetMessageWithEnum, along with the format arguments.
        /// </summary>
        public static string GetMessageWithEnum(object theKey, params object[] list)
        {
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetMessageWithEnum(theKey, list);
        }

        /// <summary>
        /// A new en-US CultureInfo is built on each call and passed to the manager. The text
        /// therefore comes back in US English whatever the thread's UI culture is.
        /// </summary>
        public static string GetEnglishMessage(string theKey)
        {
            CultureInfo enUs = new CultureInfo("en-US");
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetMessage(theKey, enUs);
        }

        /// <summary>
        /// The culture is passed before the argument list, so the manager's overload that takes
        /// key, culture and arguments is the one used.
        /// </summary>
        public static string GetEnglishMessage(string theKey, params object[] list)
        {
            CultureInfo enUs = new CultureInfo("en-US");
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetMessage(theKey, enUs, list);
        }


        /// <summary>
        /// Here theKey selects a ResourceManager from the "Application" manager; it is not a
        /// message key, and no message text is read.
        /// </summary>
        public static ResourceManager GetResourceManager(string theKey)
        {
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager mgr = factory.GetResourceManager("Application");
            return mgr.GetResourceManager(theKey);
        }
        

        /// <summary>
        /// Only the enum's type name is tested, not its namespace. An enum type named CommonErrors
        /// gets the shared _appResourceMgr, while an enum named GuiErrors falls through to the
        /// assertion. A null enumId throws NullReferenceException at GetType. StartsWith(string)
        /// compares using the current culture.
        /// </summary>
        public static ResourceManager GetResourceManager(Enum enumId)
        {
            if (enumId.GetType().Name.StartsWith("Common"))
                return _appResourceMgr;

            // For any enum whose type name does not start with "Common", the assertion is raised
            // with a false condition. Where execution continues past it, null is returned, so
            // callers must handle a null manager.
            AssertUtil.DebugAssert("Agilent.SA.Instrument.Shared.ApplicationHelper.GetResourceManager()", false);
            return null;
        }

        /// <summary>
        /// This overload does not use the "Application" manager that the string overloads use. It
        /// asks GuiStatusSystem for the enum's status message in the current UI culture.
        /// </summary>
        public static string GetMessage(Enum enumId)
        {
            // Starting from an empty string means a failed lookup still returns a value. As a
            // result, callers cannot tell a failure apart from a message that is really empty.
            string theMessage = "";

            try
            {
                // Any exception from the lookup is published to MessageLogger and not rethrown, so
                // a bad enum never escapes to the caller.
                theMessage = GuiStatusSystem.LookupStatusMessage(enumId, CultureInfo.CurrentUICulture);
            }
            catch (Exception ex) { MessageLogger.Instance.PublishException(ex); }
    
            return theMessage;
        }

        /// <summary>
        /// This matches GetMessage(Enum) except that en-US is passed, so the status text is in US
        /// English whatever the UI culture is.
        /// </summary>
        public static string GetEnglishMessage(Enum enumId)
        {
            CultureInfo enUs = new CultureInfo("en-US");
            // As in GetMessage(Enum), the empty default is what comes back when the lookup throws
            // and the exception is logged.
            string theMessage = "";
        
            try
            {
                theMessage = GuiStatusSystem.LookupStatusMessage(enumId, enUs);
            }
            catch (Exception ex) { MessageLogger.Instance.PublishException(ex); }

            return theMessage;
        }
    }

}
