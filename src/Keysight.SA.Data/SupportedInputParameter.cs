using System;
using System.Collections;
using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A boolean parameter which indicates the availability of the BBIQ input, depending on the
    /// User Hardware configuration and License
    /// </summary>
    /// <include file='$(XMLPATH)$(XMLFILE)'
    /// path='//instrument[@xmlns=$(XMLNAMESPACE)]//*[contains(@type,"Agilent.SA.Data.SupportedInputParameter")]/*'/>
    [DesignerCategory("")]
    public class SupportedInputParameter : BooleanParameter, ISupportedInputParameter
    {
        string m_debugName;
        // all Input Ports that are supported in the "base" software
        public static readonly SignalInput[] RfInputSet = new SignalInput[]
        {
            SignalInput.Rf,
            SignalInput.Rf2
        };

        // the "base" Input Ports plus the baseband I/Q input
        public static readonly SignalInput[] RfAndBbInputSet = new SignalInput[]
        {
            SignalInput.Rf,
            SignalInput.Rf2,
            SignalInput.BBIQ
        };

        // the "base" Input Ports plus the baseband I/Q and external mixer inputs
        public static readonly SignalInput[] RfAndBbAndEmInputSet = new SignalInput[]
        {
            SignalInput.Rf,
            SignalInput.Rf2,
            SignalInput.BBIQ,
            SignalInput.External_Mixer
        };

        /// <summary>
        /// Maps SignalInput to bool. A missing key and false both mean "not supported".
        /// m_inputLicensed only ever holds true entries.
        /// </summary>
        Hashtable m_supportedInputs;
        Hashtable m_inputLicensed;
        EnumParameter m_signalInput;
        /// <summary>
        /// Assigning Value raises ValueChanged, which calls UpdateForCurrentInputPort again. This
        /// flag ends that recursion.
        /// </summary>
        bool m_localSetInProcess;

        /// <summary>
        /// Constructor, defines supported inputs
        /// </summary>
        public SupportedInputParameter() : this(RfInputSet, null) { }

        /// <summary>
        /// Constructor, defines supported inputs
        /// </summary>
        /// <param name="supportedInputs">an array of SignalInput types to be supported.  This array will be modified by this parameter</param>
        public SupportedInputParameter(SignalInput[] supportedInputs) : this(supportedInputs, null) { }

        /// <summary>
        /// Constructor, defines supported inputsd
        /// </summary>
        public SupportedInputParameter(SignalInput[] supportedInputs, String debugName)
        {
            m_debugName = debugName;
            m_localSetInProcess = false;
            m_supportedInputs = new Hashtable();
            // Hashtable.Add throws if the same input appears twice in supportedInputs.
            foreach (SignalInput si in supportedInputs)
            {
                m_supportedInputs.Add(si, true);
            }
            Key = "SupportedInputs";
            this.SaveRecallType = SaveRecallType = SaveRecall.HardwareConfig;
            this.ValueChanged += new EventHandler(UpdateForCurrentInputPort);

            // An ISystemDataService holding an "Input Port" EnumParameter must exist before
            // construction. Otherwise the subscription below throws.
            ISystemDataService system = InstrumentServiceProvider.GetService<ISystemDataService>();
            m_signalInput = system["Input Port"] as Keysight.SA.Data.EnumParameter;
            m_signalInput.ValueChanged += new EventHandler(UpdateForCurrentInputPort);

            m_inputLicensed = new Hashtable();
            // The RF inputs count as licensed whatever the license state.
            foreach (SignalInput si in RfInputSet)
            {
                m_inputLicensed.Add(si, true);
            }

            // An unlicensed input stays in the table but is forced to false. AddInputSupport
            // checks m_inputLicensed, so it can't turn that input back on.
            if (IoUtils.BbiqIsLicensed)
            {
                m_inputLicensed.Add(SignalInput.BBIQ, true);
            }
            else if (m_supportedInputs.Contains(SignalInput.BBIQ))
            {
                m_supportedInputs[SignalInput.BBIQ] = false;
            }

            if (IoUtils.ExtMixerIsLicensed)
            {
                m_inputLicensed.Add(SignalInput.External_Mixer, true);
            }
            else if (m_supportedInputs.Contains(SignalInput.External_Mixer))
            {
                m_supportedInputs[SignalInput.External_Mixer] = false;
            }

            if (IoUtils.AudioInputIsLicensed)
            {
                m_inputLicensed.Add(SignalInput.Mic, true);
                m_inputLicensed.Add(SignalInput.Line, true);
            }
            else if (m_supportedInputs.Contains(SignalInput.Mic))  // force 'not supported'
            {
                m_supportedInputs[SignalInput.Mic] = false; 
                m_supportedInputs[SignalInput.Line] = false;
            }
             
            // Syncs Value with the current input port once, before any event has fired.
            UpdateForCurrentInputPort(this, null);
        }

        /// <summary>
        /// Value always mirrors whether the current input port is supported. This handler also runs
        /// on this parameter's own ValueChanged, so an outside assignment to Value is recomputed
        /// and overwritten.
        /// </summary>
        private void UpdateForCurrentInputPort(object sender, EventArgs e)
        {
            if (m_localSetInProcess)
            {
                return;
            }
            else
            {
                m_localSetInProcess = true;
                bool thisSupported = SupportsInput((SignalInput)m_signalInput.Value);
                if (this.Value != thisSupported)
                {
                    this.Value = thisSupported;
                }
                m_localSetInProcess = false;
            }
        }

        /// <summary>
        /// Indicates whether an Input Port is supported
        /// </summary>
        /// <param name="si">type SignalInput for the Rf Signal Input path</param>
        /// <returns>true if the Input Port is supported, false otherwise</returns>
        public bool SupportsInput(SignalInput si)
        {
            // The Hashtable indexer gives null for a missing key, and unboxing null to bool would
            // throw.
            if (!m_supportedInputs.Contains(si))
            {
                return false;
            }
            return ((bool)m_supportedInputs[si]);
        }

        /// <summary>
        /// Indicates whether the BBIQ input is supported
        /// </summary>
        public bool SupportsBBIQ
        {
            get
            {
                return SupportsInput(SignalInput.BBIQ);
            }
        }

        /// <summary>
        /// Indicates whether the Ext Mixer input is supported
        /// </summary>
        public bool SupportsExtMixer
        {
            get
            {
                return SupportsInput(SignalInput.External_Mixer);
            }
        }

        /// <summary>
        /// Add input supported, if the license permits
        /// </summary>
        public void AddInputSupport(SignalInput si)
        {
            // Does nothing for inputs without a license.
            if (!m_inputLicensed.Contains(si) || !(bool)m_inputLicensed[si])
            {
                return;
            }
            m_supportedInputs[si] = (true);
            UpdateForCurrentInputPort(this, null);
        }

        /// <summary>
        /// Remove support for an input
        /// </summary>
        public void RemoveInputSupport(SignalInput si)
        {
            // There is no license check here. An absent key is added as false.
            m_supportedInputs[si] = (false);
            UpdateForCurrentInputPort(this, null);
        }

        /// <summary>
        /// Debug name.
        /// </summary>
        public String DebugName
        {
            get { return m_debugName; }
            set { m_debugName = value; }
        }
    }
}
