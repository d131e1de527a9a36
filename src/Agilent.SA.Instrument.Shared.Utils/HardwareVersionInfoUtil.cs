/*
 * Fetches hardware board version data and FPGA assembly data through two physics requests, caches
 * the results in static fields, and formats them as text. Each request is a lazily created
 * singleton derived from ConfigPhysRequestBase. Its completion handler stores the event's payload
 * in ConfigData, and TryGetData hands that payload back to the public getters. Both singletons
 * share one creation lock. They register with StaticResetHandler, which can dispose them so that a
 * later Instance access builds a new one. The public getters set timeout flags that callers can
 * read after a failed fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Agilent.SA.SystemInternal;
using Agilent.SAPhysics.AssemblyUpdate;
using Agilent.SAPhysics.VersionInformation;
using VersionInformation = Agilent.SAPhysics.VersionInformation;
using AssemblyUpdate = Agilent.SAPhysics.AssemblyUpdate;

namespace Agilent.SA.Instrument.Shared.Utils
{
    public static class HardwareVersionInfoUtil
    {
        #region private and static


        /// <summary>
        /// Singleton request that asks for VersionInformation and keeps the returned hardware
        /// assembly list as its ArrayList data.
        /// </summary>
        class VersionInfoRequest : ConfigPhysRequestBase<VersionInformationRequest, ArrayList>
        {
            private static VersionInfoRequest _instance;

            private VersionInformation.CompleteHandler _completeHandler;



            /// <summary>
            /// Runs once per type, so the reset hook is registered before the first instance is
            /// created.
            /// </summary>
            static VersionInfoRequest()
            {
                InstInterfaces.StaticResetHandler.Register(typeof(VersionInfoRequest), ResetStatics);

            }
            public static VersionInfoRequest Instance
            {
                get
                {
                    // Uses the outer class's shared lock, so this class and AssemblyInfoRequest
                    // never create or reset an instance at the same time.
                    lock (_instanceCreateLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VersionInfoRequest();
                        }
                    }
                    return _instance;
                }
            }

            /// <summary>
            /// Disposes the current instance and clears it, so the next Instance access creates and
            /// subscribes a fresh request.
            /// </summary>
            private static void ResetStatics()
            {
                lock (_instanceCreateLock)
                {
                    if (_instance != null)
                    {
                        _instance.Dispose();
                        _instance = null;
                    }
                }
            }

            protected override string RequestName
            {
                get { return "VersionInformation"; }
            }

            protected override void SubscribeToRequestCompleteEvent()
            {
                // The shim-wrapped handler is kept in a field so that unsubscribing removes the
                // same delegate that was added.
                _completeHandler = VersionInformationShim.Create(OnRequestCompleted);
                if (Request != null)
                    Request.Complete += _completeHandler;
            }

            protected override void UnsubscribeFromRequestCompleteEvent()
            {
                if (_completeHandler != null)
                    Request.Complete -= _completeHandler;
            }

            protected override void ProcessCompleteEventArgs(object args)
            {
                // The cast is outside the try, so a wrong argument type is not caught or logged
                // here.
                var completeEventArgs = (VersionInformation.CompleteEventArgs)args;

                try
                {
                    MessageLogger.ReportPhysicsErrorInfo(completeEventArgs.ResultInformation,
                                        "HardwareVersionInfoUtil.OnCompletedVersionInfo()");
                    // If logging or the assignment throws, ConfigData keeps whatever value it had
                    // before.
                    ConfigData = completeEventArgs.HardwareAssemblies;
                }
                catch (Exception ex)
                {
                    // Something weird (happened once)
                    // ConfigData == null
                    MessageLogger.Instance.PublishException("HardwareVersionInfoUtil.OnCompletedVersionInfo() Failed", ex);
                }
            }
        }



        class AssemblyInfoRequest : ConfigPhysRequestBase<AssemblyUpdateRequest, List<TargetAssembly>>
        {
            private static AssemblyInfoRequest _instance;
            private AssemblyUpdate.CompleteHandler _completeHandler;



            static AssemblyInfoRequest()
            {
                InstInterfaces.StaticResetHandler.Register(typeof(AssemblyInfoRequest), ResetStatics);

            }
            public static AssemblyInfoRequest Instance
            {
                get
                {
                    lock (_instanceCreateLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AssemblyInfoRequest();
                        }
                    }
                    return _instance;
                }
            }

            private static void ResetStatics()
            {
                lock (_instanceCreateLock)
                {
                    if (_instance != null)
                    {
                        _instance.Dispose();
                        _instance = null;
                    }
                }
            }
            protected override string RequestName
            {
                get { return "AssemblyUpdate"; }
            }

            protected override void SubscribeToRequestCompleteEvent()
            {
                _completeHandler = AssemblyUpdateShim.Create(OnRequestCompleted);
                if (Request != null)
                    Request.Complete += _completeHandler;
            }

            protected override void UnsubscribeFromRequestCompleteEvent()
            {
                if (_completeHandler != null)
                    Request.Complete -= _completeHandler;
            }

            protected override void ProcessCompleteEventArgs(object args)
            {
                var completeEventArgs = (AssemblyUpdate.CompleteEventArgs)args;
                // Clearing the outer m_hwFPGAs cache makes GetHardwareFPGAInformation see it as
                // empty, and request a refresh, until TryGetData assigns it again.
                m_hwFPGAs = new List<TargetAssembly>();
                try
                {
                    // When there are no assemblies, or the completed command was not
                    // QueryAssemblies, this call leaves ConfigData unchanged.
                    if (completeEventArgs.TargetAssemblies == null)
                        return;
                    if (completeEventArgs.CommandExecuted != AssemblyUpdate.CommandEnum.QueryAssemblies)
                        return;

                    MessageLogger.ReportPhysicsErrorInfo(completeEventArgs.ResultInformation,
                            "HardwareVersionInfoUtil.OnCompletedUpdateRequest()");

                    List<TargetAssembly> fpgas = new List<TargetAssembly>();

                    // Copies each assembly into a new list, so ConfigData does not hold the
                    // event's own collection.
                    foreach (TargetAssembly targetAssembly in completeEventArgs.TargetAssemblies)
                    {

                        fpgas.Add(targetAssembly);
                    }

                    ConfigData = fpgas;
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.PublishException(
                        "HardwareVersionInfoUtil.OnCompletedUpdateRequest() Failed",
                        ex);
                }
            }
        }

        /// <summary>
        /// Shared by both nested request classes for creating and resetting their singletons.
        /// </summary>
        private static object _instanceCreateLock = new object();
        #endregion

        private static ArrayList m_hwBoards = null;
        private static bool m_hwBoardsUpdated = false;

        /// <summary>
        /// GetHardwareInformation sets this after a successful fetch. Setting it to false makes the
        /// next call send a new request instead of reusing cached data.
        /// </summary>
        public static bool HwBoardsUpdated
        {
            get { return HardwareVersionInfoUtil.m_hwBoardsUpdated; }
            set { HardwareVersionInfoUtil.m_hwBoardsUpdated = value; }
        }
        public static bool HwRequestTimeout = false;
        public static bool FPGARequestTimeout = false;

        private static List<TargetAssembly> m_hwFPGAs;

        /// <summary>
        /// Sends a refresh only when no successful fetch has happened since the flag was last
        /// cleared, then waits for data with 15000 passed as the limit. On failure it sets
        /// HwRequestTimeout and returns null. The previous m_hwBoards value is overwritten by the
        /// out argument.
        /// </summary>
        public static ArrayList GetHardwareInformation()
        {
            if (!m_hwBoardsUpdated)
            {
                VersionInfoRequest.Instance.RefreshData();
            }

            if (! VersionInfoRequest.Instance.TryGetData(15000, out m_hwBoards)) 
            {
                HwRequestTimeout = true;
                return null;
            }

            HwRequestTimeout = false;
            
            m_hwBoardsUpdated = true;

            return m_hwBoards;
        }

        /// <summary>
        /// Builds one text block per board that passes HwAssemblyHasStdHeader, and returns null
        /// when the fetch failed. The comma-split header needs at least seven fields. For example,
        /// the header "A,B,C,D,E,F,G" gives Name G, Part# C, Serial# D, Mat Rev E, Bd Rev B, OF Rev
        /// F and HW Id A.
        /// </summary>
        public static StringBuilder GetHardwareInformationString()
        {
            m_hwBoards = GetHardwareInformation();

            if (m_hwBoards != null)
            {
                int i = 0;
                StringBuilder hardwareInformationString = new StringBuilder();
                foreach (var board in m_hwBoards)
                {
                    var hwVersionInformation = board as VersionInformation.HardwareAssembly;
                    if (!HwAssemblyHasStdHeader(hwVersionInformation))
                    {
                        continue;
                    }

                    // "Split" some of the version information and catch AssembylIdentificationInformation
                    string[] version;
                    VersionInformation.AssemblyIdentificationInformation identificationInfo = hwVersionInformation.IdentificationInformation;
                    version = identificationInfo.HeaderString.Split(',');
                    
                    hardwareInformationString.Append("\nName: ") ;
                    hardwareInformationString.Append(version[6]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("Part#: ");
                    hardwareInformationString.Append(version[2]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("Serial#: ");
                    hardwareInformationString.Append(version[3]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("Mat Rev: ");
                    hardwareInformationString.Append(version[4]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("Bd Rev: ");
                    hardwareInformationString.Append(version[1]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("OF Rev: ");
                    hardwareInformationString.Append(version[5]);
                    hardwareInformationString.Append("\n");
                    hardwareInformationString.Append("HW Id: ");
                    hardwareInformationString.Append(version[0]);
                    hardwareInformationString.Append("\n");

                    // The block ends with a "Misc:" label and no text after it.
                    hardwareInformationString.Append("Misc:\n");
                
                    i++;
                }

                return hardwareInformationString;
            }

            return null;
        }

        /// <summary>
        /// Only boards located on a serial bus, PCI bus or USB are treated as having the standard
        /// comma-separated header. Any other location type returns false.
        /// </summary>
        public static bool HwAssemblyHasStdHeader(VersionInformation.HardwareAssembly hwAssembly)
        {
            if ((hwAssembly.LocationInformation is VersionInformation.SerialBusLocation) ||
                (hwAssembly.LocationInformation is VersionInformation.PciBusLocation) ||
                (hwAssembly.LocationInformation is VersionInformation.UsbLocation))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends a refresh only when the cache is null or empty, then waits with 5000 passed as the
        /// limit. On failure it sets FPGARequestTimeout and returns null.
        /// </summary>
        public static List<TargetAssembly> GetHardwareFPGAInformation()
        {

            if (m_hwFPGAs == null || m_hwFPGAs.Count == 0)
            {
                AssemblyInfoRequest.Instance.RefreshData();
            }
            if (!AssemblyInfoRequest.Instance.TryGetData(5000, out m_hwFPGAs))
            {
                FPGARequestTimeout = true;
                return null;
            }

            FPGARequestTimeout = false;
            return m_hwFPGAs;
        }

        /// <summary>
        /// Writes one line per assembly in the form "Specifier; Revision: Description (HwIdRev)".
        /// For example, specifier X, revision 2, description D and hardware id rev R give "X; 2: D
        /// (R)". It returns null when the fetch failed.
        /// </summary>
        public static StringBuilder GetHardwareFPGAInformationString()
        {

            m_hwFPGAs = GetHardwareFPGAInformation();
            if (m_hwFPGAs != null)
            {

                StringBuilder hardwareInformationString = new StringBuilder();
                foreach (var targetAssembly in m_hwFPGAs)
                {
                    hardwareInformationString.Append(targetAssembly.TargetSpecifier);
                    hardwareInformationString.Append("; ");

                    hardwareInformationString.Append(targetAssembly.TargetRevision);
                    hardwareInformationString.Append(": ");

                    hardwareInformationString.Append(targetAssembly.TargetDescription);
                    hardwareInformationString.Append(" (");

                    hardwareInformationString.Append(targetAssembly.TargetHardwareIdRev);
                    hardwareInformationString.Append(")");
                    // AppendLine uses Environment.NewLine, whereas the board text uses "\n".
                    hardwareInformationString.AppendLine("");
                }
                
                return hardwareInformationString;
            }
            
            return null;
        }
    }
}
