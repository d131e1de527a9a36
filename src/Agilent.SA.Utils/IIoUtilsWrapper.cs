using System;
using System.Collections;

using Agilent.SA.Types;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Utils
{
    // Avoid any reliance on the actual IoUtils code or types because of circular DLL dependencies.
    // To configure the IoUtils, use the associated Wrapper implementation in a special Application directory.
    public interface IIoUtilsWrapper
    {
#region from SystemPDB_IO.Rec
        /// <summary>
        /// A non-generic Hashtable, so keys and values are untyped and readers must cast the
        /// entries.
        /// </summary>
        Hashtable SystemPlatformDatabase { get; set; }

        bool AttenIsAvailable { get; }
        bool RFInputPowerRangingAvailable { get; }
        bool IFGainIsAvailable { get; }

        /// <summary>
        /// Most outputs have two flags, IsAvailable and HwIsAvailable. Each is its own property, so
        /// check the one the caller actually needs.
        /// </summary>
        bool AnalogOutIsAvailable { get; }
        bool AnalogOutHwIsAvailable { get; }

        bool LogVideoIsAvailable { get; }
        bool LogVideoHwIsAvailable { get; }

        bool LinVideoIsAvailable { get; }
        bool LinVideoHwIsAvailable { get; }

        bool DemodAudioIsAvailable { get; }
        bool DemodAudioHwIsAvailable { get; }

        bool AuxIFOutIsAvailable { get; }
        bool AuxIFOutHwIsAvailable { get; }
        /// <summary>
        /// Unlike the flags above, these take an IDataDictionary to compute from.
        /// </summary>
        double AuxIFOutSecondIFFreq(IDataDictionary data);
        string AuxIFOutSecondIFFreqText(IDataDictionary data);

        bool ExtIFOutIsAvailable { get; }
        bool ExtIFOutHwIsAvailable { get; }

        bool IF2OutIsAvailable { get; }
        bool IF2OutHwIsAvailable { get; }

        bool RFPreselectorHwAvailable { get; }

        /// <summary>
        /// True if the calibrator is an option on the instrument.
        /// False if the calibrator is builtin to the instrument.
        /// </summary>
        bool RFCalibratorIsAvailable { get; }

        bool ExternalRefLockBwIsAvailable { get; }
        /// <summary>
        /// Paired members: the parameter object plus a typed Value. BbiqSignalInput,
        /// BbiqRefImpedance, InputPort and RFInputPort use the same pairing.
        /// </summary>
        Keysight.SA.Data.IEnumParameter ExtRefLockBW { get; }
        ExtRefLockBwType ExtRefLockBwValue { get; }
#endregion from SystemPDB_IO.Rec

        /// <summary>
        /// License flags are separate properties from the availability flags above.
        /// </summary>
        bool BbiqIsLicensed { get; }
        bool AudioInputIsLicensed { get; }
        Keysight.SA.Data.IEnumParameter BbiqSignalInput { get; }
        BbiqSignalInput BbiqSignalInputValue { get; }
        Keysight.SA.Data.IImpedanceParameter BbiqRefImpedance { get; }
        double BbiqRefImpedanceValue { get; }

        int MaxIQPoints { get; }

        bool ExtMixerIsLicensed { get; }
        bool FastCaptureIsLicensed { get; }

        bool MPAdapterIsLicensed { get; }
        /// <summary>
        /// True if there is a (possibly licensed) MPA embedded on and controlled by the instrument itself.
        /// False for either external (no HW support) MPAs or if there is no MPA.
        /// </summary>
        bool IsEmbeddedMpa { get; }

#region from SystemPDB_SignalPath.Rec
        /// <summary>
        /// Returns the InputPort settings
        /// </summary>
        Keysight.SA.Data.IEnumParameter InputPort { get; }

        /// <summary>
        /// Returns the InputPort selection. This will be ExtMixer, BBIQ, or RF.
        /// </summary>
        SignalInput InputPortValue { get; }

        /// <summary>
        /// Returns the RFInputPort settings
        /// </summary>
        Keysight.SA.Data.IEnumParameter RFInputPort { get; }

        /// <summary>
        /// Returns the RFInputPort selection.
        /// </summary>
        RfInputPort RFInputPortValue { get; }


        /// <summary>
        /// Returns TRUE if the input connector receptacle needs impedance correction.
        /// </summary>
        bool InputRequiresImpedanceCorrection { get; }

        bool IsIfioAsRfio { get; }
#endregion from SystemPDB_SignalPath.Rec

        bool PreselectorBypassIsLicensed();
        /// <summary>
        /// The answer depends on the band lock and the start and stop frequencies, so it can change
        /// with the span.
        /// </summary>
        bool PreselectorBypassIsAvailable(int bandLock, double startFreq, double stopFreq);
        void ConnectPreselectorLicenseEvent(EventHandler method);
        bool PreselectorAvailable();

        bool FeGainAvailable();
        bool AutoFeGainAvailable();
        bool AutoRFRangeAvailable();
        bool AuxIfOutSelectionIsAvailable(AuxIFOutMode auxIfOutSelection);
        /// <summary>
        /// Takes a platform database as an argument instead of reading SystemPlatformDatabase, so
        /// it can check a table passed by the caller.
        /// </summary>
        bool GetExternalRefLockBwAvailability(Hashtable pdb);
        bool IsAmpCorrRfPortAvailable(RfCorrectionPort ampCorrPort);

        /// <summary>
        /// Returns true if the given SignalInput is licensed, false otherwise.
        ///    000 Standard instrument
        ///    01B Enable the AF/Mod input hardware (AUDIO, MOD INPUT path select)
        ///    089 Baseband I/Q hardware
        ///    
        /// </summary>
        bool SignalInputIsLicensed(SignalInput si);

        #region InputChanged Subscription
        /// <summary>
        /// To stop notifications, unsubscribe with the same handler instance that was subscribed.
        /// </summary>
        void SubscribeToSignalPathValueChanges(EventHandler inputChangedHandler);
        void UnsubscribeToSignalPathValueChanges(EventHandler inputChangedHandler);
        #endregion

        /// <summary>
        /// Returns value based on preamp state and used for predefined units such as dBm.
        /// Note this needs to be in sync with the SWEEPERS!
        /// </summary>
        float GetVoltsSqToDbmForInputAsFloat();

        // Input Dependency Interface
        double GetVoltsSqToDbmForInput();

        // Refactorizon for Demod... soon to be retired.
        double GetVoltsSqToDbmForInput(SignalInput input, RfInputPort port);

        /// <summary>
        ///  Retrieves the exponential factor defined in cal tables based on connector impedance setting.
        /// </summary>
        double GetRFInputVoltageCorrectionFactor(double impedance);

        DateTime ConvertCalTime(double calTime);

    }
}
