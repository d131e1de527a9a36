using System;
using System.Text;
using System.Threading;

using Agilent.Physics;
using SAPhysics = Agilent.SAPhysics;         // saves typing
using SAPhysicsAmpCor = Agilent.SAPhysics.ExternalAmpCorSetup;
using Diag = System.Diagnostics;
using System.Collections;

using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Keysight.SA.Data;
using System.Collections.Generic;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Contains methods for populating the phyics library's AmpCor setup request.
    /// </summary>
    public static class AmpcorPhysicsUtil
    {
        #region TraceSwitch
        //
        private static Diag.TraceSwitch m_debugSwitch = new DiagTraceSwitch("AmpcorPhysicsUtil",
                                                                       "Control debug output verbosity for synching app cor data with Physics",
                                                                       "2");
        /// <summary>
        /// The switch defaults to level 2 (Warning), so TraceInfo and TraceVerbose are false unless
        /// raised. Request timers and queue markers are then skipped.
        /// </summary>
        public static Diag.TraceSwitch DebugSwitch
        {
            get { return m_debugSwitch; }
        }
        #endregion

        #region Member data
        //

        private static IDiagRuntimeData m_diagStats = null;
        // Queue of requests to be serviced by the physics library
        private static Queue<RequestTracker> m_inProcessQueue = new Queue<RequestTracker>();
        /// <summary>
        /// -1 means no request has been completed or submitted yet; request IDs start at 1.
        /// </summary>
        private static int m_lastCompletedRequestId = -1;
        private static int m_lastSubmittedRequestId = -1;

        /// <summary>
        /// Guards the request queue, the shared setup request, both tables and each tracker's
        /// Complete flag. Completion waiters also wait on it.
        /// </summary>
        private static object m_stateLock = new object();  // controls access to our cached data

        /// <summary>
        /// One request object is shared by every caller. Its fields and the call to Process() must
        /// be set together under m_stateLock, or another thread can overwrite ID, data or mode
        /// before the request is sent.
        /// </summary>
        private static SAPhysicsAmpCor.ExternalAmpCorSetupRequest m_ampcorSetupReq = null;
        private static SAPhysicsAmpCor.CompleteEventHandler m_completeHandler;
        /// <summary>
        /// Keyed by ID string such as "SAAmpcor3". It holds this side's AmpcorInfo, whose GUID is
        /// sent with every request for that ID.
        /// </summary>
        private static Hashtable m_ampcorInfos;
        /// <summary>
        /// Replaced, not merged, by the table Physics returns with each completion.
        /// </summary>
        private static Hashtable m_physicsAmpcorInfos;


        //Number of corrections managed at once
        private static int m_defaultNumOfCorrections = 8;

        #endregion

        #region Public properties
        //
        /// <summary>
        /// Id (name) of AmpCor set as it should be reported by ExternalAmpCorSetupRequest.
        /// </summary>
        public const string AmpcorIDString = "SAAmpcor";
        #endregion

        /// <summary>
        /// Static constructor - intialization of key member variables.
        /// </summary>
        static AmpcorPhysicsUtil()
        {
            // Registering lets StaticReset restore this class's static state, since the static
            // constructor runs only once.
            StaticResetHandler.Register(typeof(AmpcorPhysicsUtil), new StaticResetDelegate(StaticReset));
        }

        /// <summary>
        /// Static resetter - intialization of key member variables.
        /// </summary>
        private static void StaticReset()
        {
            lock (m_stateLock)
            {
                m_diagStats = null;
                if (m_ampcorSetupReq != null)
                {
                    // The handler is detached before the request is dropped, so completions from
                    // the old request no longer reach this class and its cleared queue.
                    m_ampcorSetupReq.Complete -= m_completeHandler;
                    m_ampcorSetupReq = null;
                }
                m_ampcorInfos = null;
                m_physicsAmpcorInfos = null;
                m_inProcessQueue.Clear();
                m_lastCompletedRequestId = -1;
                m_lastSubmittedRequestId = -1;
            }
        }

        #region Initialization and General Utilities
        //
        /// <summary>
        /// Creates the AmpCor setup request used to interface with physics and which
        /// has the side effect of adding Ampcors. Refer to the tech design doc
        /// for C4D_UserPreCorrectionRequirements_v5.0 for more details.
        /// </summary>
        /// <param name="physics">The physics request factory.</param>
        public static void CreateAmpcorSetupRequest(PhysicsRequestFactory physics)
        {
            lock (m_stateLock)
            {
                m_ampcorSetupReq = (SAPhysicsAmpCor.ExternalAmpCorSetupRequest)physics.ConstructRequest("ExternalAmpCorSetup");
                // The wrapped handler is kept in m_completeHandler so StaticReset can unsubscribe
                // the same delegate instance.
                m_completeHandler = SAPhysicsAmpCor.EventShim.Create(new SAPhysicsAmpCor.CompleteEventHandler(OnAmpcorRequestComplete));
                m_ampcorSetupReq.Complete += m_completeHandler;

                // This is only an initial capacity, 25 with the default of 8. Hashtable grows past
                // it, so more entries are still accepted.
                m_ampcorInfos = new Hashtable(m_defaultNumOfCorrections + 16 + 1);
                m_physicsAmpcorInfos = new Hashtable(m_defaultNumOfCorrections + 16 + 1);
            }
        }

        /// <summary>
        /// Number of correction request by default (8)
        /// </summary>
        public static Int32 AmpcorDefaultNumber
        {
            get { return m_defaultNumOfCorrections; }
            set { m_defaultNumOfCorrections = value; }
        }

        /// <summary>
        /// Builds the Ampcor's ID string as used by the physics library from its number.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private static string GetAmpcorID(Int32 count)
        {
            // For example, 3 gives "SAAmpcor3". MPA and group entries pass already-shifted
            // numbers.
            return (AmpcorIDString + count.ToString());
        }

        /// <summary>
        /// Gets the Ampcor's index from the physics library's string representation.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetAmpcorIndex(string id)
        {
            // Everything after the first AmpcorIDString.Length characters is parsed, e.g.
            // "SAAmpcor12" gives 12; the prefix itself is not compared. A shorter string throws
            // ArgumentOutOfRangeException and a non-numeric rest throws FormatException.
            string adjId = id.Substring(AmpcorIDString.Length, (id.Length - AmpcorIDString.Length));
            return Convert.ToInt32(adjId);
        }
        #endregion

        #region Physics Interface Routines
        //
        /// <summary>
        /// Method to format context string and create tracking object before executing a request in Physics
        /// Must be called from within a lock (m_stateLock)
        /// </summary>
        /// <param name="context">Calling function and parameters, for traceability</param>
        /// <param name="index">Index of parameter being processed (-1 if index is not applicable)</param>
        private static RequestTracker SendRequestToPhysics(string context, ExtAmpCorRequestMode mode, Int32 index = -1)
        {
            // Taking m_stateLock again is harmless because Monitor locks are reentrant, so callers
            // may already hold it, as the load and remove methods do.
            lock (m_stateLock)
            {
                RequestTracker newRequest = new RequestTracker(context, mode, index);

                // The tracker is queued before Process() runs because the completion handler pairs
                // each completion with the oldest queued tracker. If completion fires during
                // Process(), the tracker must already be there. This pairing holds only while
                // Physics completes requests in the order they were submitted.
                m_inProcessQueue.Enqueue(newRequest);

                if (m_debugSwitch.TraceVerbose)
                {
                    if (m_diagStats == null)
                        m_diagStats = InstrumentServiceProvider.GetService<IDiagRuntimeData>();

                    if (m_diagStats != null)
                    {
                        if (m_inProcessQueue.Count > 1)
                            m_diagStats.AddCodeMarker(DiagRuntimeCategory.Timing, m_debugSwitch.DisplayName, "New queue count = " + m_inProcessQueue.Count.ToString());

                        StringBuilder reqDetail = new StringBuilder();
                        reqDetail.AppendLine();
                        reqDetail.AppendFormat("  Mode: {0}", m_ampcorSetupReq.RequestMode);
                        // In GetAmpCorIDStateDesc mode the ID, data and description still hold the
                        // previous request's values, so only the mode is logged.
                        if (newRequest.Mode != ExtAmpCorRequestMode.GetAmpCorIDStateDesc)
                        {
                            reqDetail.AppendFormat(", ID: {0}", m_ampcorSetupReq.ID);
                            if (m_ampcorSetupReq.Frequency != null)
                                reqDetail.AppendFormat(", X: Length = {0}", m_ampcorSetupReq.Frequency.Length);
                            else
                                reqDetail.Append(", X: <null>");
                            if (m_ampcorSetupReq.Amplitude != null)
                                reqDetail.AppendFormat(", Y: Length = {0}", m_ampcorSetupReq.Amplitude.Length);
                            else
                                reqDetail.Append(", Y: <null>");
                            if (!String.IsNullOrWhiteSpace(m_ampcorSetupReq.Description))
                            {
                                reqDetail.AppendLine();
                                reqDetail.AppendFormat("  Desc: {0}", m_ampcorSetupReq.Description);
                                reqDetail.AppendLine();
                            }
                        }
                        m_diagStats.AddCodeMarker(DiagRuntimeCategory.Timing,
                                                  string.Format("{0}; request #{1}, {2} sending request to physics:",
                                                                m_debugSwitch.DisplayName, newRequest.ID, newRequest.Context),
                                                  reqDetail.ToString());
                    }

                    m_lastSubmittedRequestId = newRequest.ID;
                }

                // Process() runs while m_stateLock is held. A completion raised on another thread
                // waits for the lock until this returns. One raised on this thread re-enters,
                // since Monitor locks are reentrant.
                m_ampcorSetupReq.Process();

                return newRequest;
            }
        }

        /// <summary>
        /// Event handler to take any action required after the physics library
        /// has completed an AmpCor processing request. It stores the AmpCor
        /// information reported by Physics and signals waiting threads.
        /// </summary>
        /// <param name="sender">The triggering object identity.</param>
        /// <param name="args">The information provided by Physics.</param>
        private static void OnAmpcorRequestComplete(object sender, object args)
        {
            SAPhysicsAmpCor.CompleteEventArgs ampCorArgs = (SAPhysicsAmpCor.CompleteEventArgs)args;
            RequestTracker reqTracker = null;

            lock (m_stateLock)
            {
                // The dequeued tracker is the oldest submitted request, taken to be the one
                // Physics just completed.
                if (m_inProcessQueue.Count > 0)
                    reqTracker = m_inProcessQueue.Dequeue();

                // The remaining count is logged only when other requests are still pending.
                if (m_debugSwitch.TraceVerbose && m_inProcessQueue.Count > 0)
                {
                    if (m_diagStats == null)
                        m_diagStats = InstrumentServiceProvider.GetService<IDiagRuntimeData>();

                    if (m_diagStats != null)
                        m_diagStats.AddCodeMarker(DiagRuntimeCategory.Timing, m_debugSwitch.DisplayName, "Remaining queue count = " + m_inProcessQueue.Count.ToString());
                }

                if (reqTracker != null)
                {
                    m_lastCompletedRequestId = reqTracker.ID;

                    if (reqTracker.DiagTimer != null)
                        reqTracker.DiagTimer.Stop("Ampcor request complete");
                }

                // Non-empty ResultInformation signals an error from Physics. It is logged with the
                // request number and caller context when a tracker was dequeued.
                if (ampCorArgs.ResultInformation.Length != 0)
                {
                    string senderContext = "AmpcorPhysicsUtil.OnAmpcorRequestComplete()";
                    string msgTxt = " can't find ID, " + ampCorArgs.ResultInformation.ToString();
                    if (reqTracker != null)
                    {
                        senderContext += " " + reqTracker.Context;
                        msgTxt = "request #" + reqTracker.ID.ToString() + " " + msgTxt;
                    }
                    MessageLogger.ReportPhysicsErrorInfo(ampCorArgs.ResultInformation, senderContext + ", " + msgTxt);
                }

                // The table from Physics is also stored on the tracker so the waiting caller gets
                // the result of its own request, even if later completions replace
                // m_physicsAmpcorInfos.
                m_physicsAmpcorInfos = ampCorArgs.AmpCorInfos;
                reqTracker.AmpCorInfos = m_physicsAmpcorInfos;
                reqTracker.Complete = true;

                // Each woken thread checks whether its own tracker is now complete and waits again
                // if not.
                Monitor.PulseAll(m_stateLock);  // Let threads wishing to synchronize know the request is done.
            }
        }

        /// <summary>
        /// Gets the AmpCor setup information from Physics and updates our instance of m_ampcorInfos[]. This method
        /// also returns a reference to m_ampcorInfos.
        /// </summary>
        /// <returns>The interfacedAmpCor information (Id, Description, State) requested from the Physics Library</returns>
        private static Hashtable GetAmpcorFromPhysics()
        {
            // No request exists before CreateAmpcorSetupRequest or after StaticReset; null then
            // propagates to GetONAmpcorFromPhysics.
            if (m_ampcorSetupReq == null)
                return null;

            RequestTracker reqTracker = null;

            lock (m_stateLock)
            {
                // The mode is set and the request sent in one lock so no other thread changes the
                // mode in between. The wait happens outside this block, and Monitor.Wait releases
                // the lock while waiting.
                m_ampcorSetupReq.RequestMode = ExtAmpCorRequestMode.GetAmpCorIDStateDesc;
                reqTracker = SendRequestToPhysics("GetAmpcorFromPhysics", ExtAmpCorRequestMode.GetAmpCorIDStateDesc);
            }

            WaitForRequestComplete(reqTracker);

            if (reqTracker != null)
                return (reqTracker.AmpCorInfos);  // cannot return 'm_physicsAmpcorInfos' as this might get change in other threads
            else
                return m_physicsAmpcorInfos;
        }

        private static void WaitForRequestComplete(RequestTracker reqTracker)
        {
            if (reqTracker == null)
                return;
            lock (m_stateLock)
            {
                // The loop re-checks this tracker's own flag because PulseAll wakes every waiter
                // on any completion. The flag is read under the lock, so a completion that lands
                // before Wait() is not missed. There is no timeout; this returns only after the
                // handler has marked this request complete.
                while (reqTracker.Complete == false)
                    Monitor.Wait(m_stateLock);
            }
        }

        /// <summary>
        /// Gets the AmpCor IDs (as strings) from Physics that physics has marked as on.
        /// </summary>
        /// <returns>The IDs of the Ampcors that are on.</returns>
        public static string[] GetONAmpcorFromPhysics()
        {
            Hashtable ampCorInfoIgnored = GetAmpcorFromPhysics(); // Just to force an update, results not used
            if (ampCorInfoIgnored == null)
                return null;

            Hashtable ampCorInfoClone = new Hashtable();
            lock (m_stateLock)
            {
                ampCorInfoClone = (Hashtable)m_physicsAmpcorInfos.Clone();  // just to make sure Physics is not updating this behind our backs during processing, but returns the lastest data
            }

            ArrayList ampCorIdList = new ArrayList();    // not using FxCop/Generic collection, so need to do casting
            foreach (string id in ampCorInfoClone.Keys)
            {
                // Descriptions sent by the load methods start with 'T' when the correction is on
                // and 'F' when it is off.
                if (((string)ampCorInfoClone[id]).StartsWith("T"))
                    ampCorIdList.Add(id);
            }
            return (string[])ampCorIdList.ToArray(typeof(string));
        }

        /// <summary>
        /// Checks the list of Ampcors in the input list to see if the
        /// ampcor at the the specified index is applied. If it is it returns
        /// 'true' otherwise it returns 'false'.
        /// </summary>
        /// <param name="ampcorOnInPhysics">A list of ampcor index values in string format.</param>
        /// <param name="index">The Ampcor index we're checking for.</param>
        /// <returns>'True' if the index is in the input list, false otherwise.</returns>
        public static bool AmpcorAppliedByPhysics(string[] ampcorOnInPhysics, Int32 index)
        {
            // A null list, as returned when no setup request exists, counts as not applied.
            if (ampcorOnInPhysics == null)
                return false;

            int i = 0;
            bool found = false;

            while (i < ampcorOnInPhysics.Length && found == false)
            {
                // IDs are compared by number, so MPA and group entries appear under their shifted
                // numbers, e.g. MPA index 1 as 9 with the default of 8.
                if (index == GetAmpcorIndex(ampcorOnInPhysics[i]))
                    found = true;
                i++;
            }

            return found;
        }
        #endregion

        #region Create or Update an AmpCor set
        //
        /// <summary>
        /// Method to easily return the default mode to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static bool LoadNewAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.LoadPhysicsLibrary;  // default call to this function so mode = 0
            return LoadAmpcorSetup(data, index, mode);
        }

        /// <summary>
        /// Method to easily return no state change to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static void LoadDataOnlyAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDataOnly; // No change so mode = 1
            LoadAmpcorSetup(data, index, mode);
        }

        /// <summary>
        /// Method to easily return id, state, and description only to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static void LoadDescOnlyAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDescOnly; // No change so mode = 2
            LoadAmpcorSetup(data, index, mode);
        }

        /// <summary>
        /// Method to easily return the default mode to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static bool LoadNewMPAAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.LoadPhysicsLibrary;  // default call to this function so mode = 0
            return LoadMPAAmpcorSetup(data, index, mode);
        }

        /// <summary>
        /// Method to easily return no state change to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static void LoadDataOnlyMPAAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDataOnly; // No change so mode = 1
            LoadMPAAmpcorSetup(data, index, mode);
        }

        /// <summary>
        /// Method to easily return id, state, and description only to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public static void LoadDescOnlyMPAAmpcorSetup(IDataDictionary data, Int32 index)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDescOnly; // No change so mode = 2
            LoadMPAAmpcorSetup(data, index, mode);
        }


        /// <summary>
        /// Method to easily return the default mode to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        public static bool LoadNewAmpcorGroupSetup(IDataDictionary data)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.LoadPhysicsLibrary;  // default call to this function so mode = 0
            return LoadAmpcorGroupSetup(data, mode);
        }

        /// <summary>
        /// Method to easily return no state change to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        public static void LoadDataOnlyAmpcorGroupSetup(IDataDictionary data)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDataOnly; // No change so mode = 1
            LoadAmpcorGroupSetup(data, mode);
        }

        /// <summary>
        /// Method to easily return id, state, and description only to this method
        /// Thread Safe
        /// </summary>
        /// <param name="data"></param>
        public static void LoadDescOnlyAmpcorGroupSetup(IDataDictionary data)
        {
            ExtAmpCorRequestMode mode = ExtAmpCorRequestMode.UpdateDescOnly; // No change so mode = 2
            LoadAmpcorGroupSetup(data, mode);
        }


        /// <summary>
        /// Method to send amplitude corrections to Physics library
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="mode"></param>
        ///
        /// <remarks>
        /// Thread safe; thread execution will block if the request can not be submitted (e.g. because
        /// another thread is using it).
        /// </remarks>
        private static bool LoadAmpcorSetup(IDataDictionary data, Int32 index, ExtAmpCorRequestMode mode)
        {
            if (m_ampcorInfos == null || m_ampcorSetupReq == null)
                return false;

            double[] ampx = null;
            double[] ampy = null;

            IListParameterArray xFreqArray = data.SafeGet<IListParameterArray>("AmpcorX");
            ampx = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)xFreqArray[index]).Value.ToArray();

            IListParameterArray ampAmplCorrArray = data.SafeGet<IListParameterArray>("AmpcorY");
            ampy = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)ampAmplCorrArray[index]).Value.ToArray();

            // The X list is read and checked even in UpdateDescOnly mode, so a correction with no
            // frequency points cannot have its description updated.
            if (ampx == null || ampx.Length == 0)
                return false;

            // Only LoadPhysicsLibrary and UpdateDataOnly send the point data; UpdateDescOnly sends
            // null arrays. The X/Y length check applies only when data is sent.
            if (mode != ExtAmpCorRequestMode.LoadPhysicsLibrary && mode != ExtAmpCorRequestMode.UpdateDataOnly)
            {
                ampx = null;
                ampy = null;
            }
            else if (ampx.Length != ampy.Length)
                return false;

            string desc = null;
            // The on/off state travels as the first character of the description: state on with
            // description "Cable" gives "TCable". GetONAmpcorFromPhysics relies on this 'T'
            // prefix.
            if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary || mode == ExtAmpCorRequestMode.UpdateDescOnly)
            {
                IListParameter ampCorDescriptionArray = data.SafeGet<IListParameter>("AmpcorDescription");
                bool state = ((IParameter<bool>)data.SafeGet<IBooleanParameterArray>("AmpcorState")[index]).Value;
                string onState = state ? "T" : "F";
                desc = onState + (string)((IParameter<Keysight.Ccl.Api.UI.ListValue>)ampCorDescriptionArray).Value[index];
            }

            string ampCorID = GetAmpcorID(index);

            lock (m_stateLock)
            {
                // A tracking entry, and with it a GUID, is created only in LoadPhysicsLibrary
                // mode. The other modes expect the ID to have been loaded earlier.
                if (!m_ampcorInfos.ContainsKey(ampCorID))
                {
                    if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary)
                        m_ampcorInfos[ampCorID] = new AmpcorInfo(desc);
                }
                else
                {
                    // In UpdateDataOnly mode desc is null, so the stored description is kept.
                    if (desc != null)
                    {
                        AmpcorInfo info = (AmpcorInfo)m_ampcorInfos[ampCorID];
                        info.Description = desc;
                    }
                }

                // All request fields are assigned inside the same lock as the send, so a
                // concurrent load or remove cannot mix its fields into this request.
                m_ampcorSetupReq.ID = ampCorID;
                m_ampcorSetupReq.Description = desc;
                m_ampcorSetupReq.GUID = ((AmpcorInfo)m_ampcorInfos[ampCorID]).Guid;
                m_ampcorSetupReq.Frequency = ampx;
                m_ampcorSetupReq.Amplitude = ampy;
                m_ampcorSetupReq.RequestMode = mode;

                // The completion is not waited for; true means the request was submitted, not that
                // Physics accepted it. Errors are logged by OnAmpcorRequestComplete.
                SendRequestToPhysics("LoadAmpcorSetup", mode, index);
            }

            return true;
        }

        /// <summary>
        /// Method to send amplitude corrections to Physics library for MPA
        /// Note: Added a different ampcor ID for MPA. MPA ampcor index starts after the regular ampcor indexes.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="mode"></param>
        ///
        /// <remarks>
        /// Thread safe; thread execution will block if the request can not be submitted (e.g. because
        /// another thread is using it).
        /// </remarks>
        private static bool LoadMPAAmpcorSetup(IDataDictionary data, Int32 index, ExtAmpCorRequestMode mode)
        {
            if (m_ampcorInfos == null || m_ampcorSetupReq == null)
                return false;

            double[] ampx = null;
            double[] ampy = null;

            IListParameterArray xFreqArray = data.SafeGet<IListParameterArray>("MPAdapterAmpcorX");
            ampx = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)xFreqArray[index]).Value.ToArray();

            IListParameterArray ampAmplCorrArray = data.SafeGet<IListParameterArray>("MPAdapterAmpcorY");
            ampy = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)ampAmplCorrArray[index]).Value.ToArray();

            if (ampx == null || ampx.Length == 0)
                return false;

            if (mode != ExtAmpCorRequestMode.LoadPhysicsLibrary && mode != ExtAmpCorRequestMode.UpdateDataOnly)
            {
                ampx = null;
                ampy = null;
            }
            else if (ampx.Length != ampy.Length)
                return false;

            string desc = null;
            if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary || mode == ExtAmpCorRequestMode.UpdateDescOnly)
            {
                IListParameter ampCorDescriptionArray = data.SafeGet<IListParameter>("MPAdapterAmpcorDescription");
                bool state = ((IParameter<bool>)data.SafeGet<IBooleanParameterArray>("MPAdapterAmpcorState")[index]).Value;
                string onState = state ? "T" : "F";
                desc = onState + (string)((IParameter<Keysight.Ccl.Api.UI.ListValue>)ampCorDescriptionArray).Value[index];
            }

            // With the default of 8, MPA index 0 maps to "SAAmpcor8" and index 7 to "SAAmpcor15".
            // Changing AmpcorDefaultNumber after loading moves these IDs, so existing entries in
            // m_ampcorInfos are no longer found under the new ones.
            string ampCorID = GetAmpcorID(index + AmpcorDefaultNumber);      //For MPA target correction AmpcorIndex start from count after ampCorCount

            lock (m_stateLock)
            {
                if (!m_ampcorInfos.ContainsKey(ampCorID))
                {
                    if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary)
                        m_ampcorInfos[ampCorID] = new AmpcorInfo(desc);
                }
                else
                {
                    if (desc != null)
                    {
                        AmpcorInfo info = (AmpcorInfo)m_ampcorInfos[ampCorID];
                        info.Description = desc;
                    }
                }

                m_ampcorSetupReq.ID = ampCorID;
                m_ampcorSetupReq.Description = desc;
                m_ampcorSetupReq.GUID = ((AmpcorInfo)m_ampcorInfos[ampCorID]).Guid;
                m_ampcorSetupReq.Frequency = ampx;
                m_ampcorSetupReq.Amplitude = ampy;
                m_ampcorSetupReq.RequestMode = mode;

                // The unshifted MPA index is passed here; it is used only in trace text.
                SendRequestToPhysics("LoadMPAAmpcorSetup", mode, index);
            }

            return true;
        }

        /// <summary>
        /// Method to send amplitude corrections to Physics library for a group
        /// </summary>
        /// <param name="data"></param>
        /// <param name="mode"></param>
        ///
        /// <remarks>
        /// Thread safe; thread execution will block if the request can not be submitted (e.g. because
        /// another thread is using it).
        /// </remarks>
        private static bool LoadAmpcorGroupSetup(IDataDictionary data, ExtAmpCorRequestMode mode)
        {
            if (m_ampcorInfos == null || m_ampcorSetupReq == null)
                return false;

            double[] ampx = null;
            double[] ampy = null;

            IListParameterArray xArray = data.SafeGet<IListParameterArray>("AmpcorGroupRangeCompositeX");
            IListParameterArray yArray = data.SafeGet<IListParameterArray>("AmpcorGroupRangeCompositeY");

            for (int i = 0; i < 10; i++)
            {
                ampx = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)xArray[i]).Value.ToArray();
                ampy = (double[])((IParameter<Keysight.Ccl.Api.UI.ListValue>)yArray[i]).Value.ToArray();

                // Returns on the first empty range. Ranges before it have already been submitted
                // and stay loaded in Physics.
                if (ampx == null || ampx.Length == 0)
                    return false;

                if (mode != ExtAmpCorRequestMode.LoadPhysicsLibrary && mode != ExtAmpCorRequestMode.UpdateDataOnly)
                {
                    ampx = null;
                    ampy = null;
                }
                else if (ampx.Length != ampy.Length)
                    return false;

                string desc = null;
                if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary || mode == ExtAmpCorRequestMode.UpdateDescOnly)
                {
                    // All ten ranges share one description and one state, taken from single
                    // parameters rather than per-range arrays.
                    IStringParameter ampCorDescriptionArray = data.SafeGet<IStringParameter>("AmpcorGroupDescription");
                    bool state = ((IParameter<bool>)data.SafeGet<IBooleanParameter>("AmpcorGroupState")).Value;
                    string onState = state ? "T" : "F";
                    desc = onState + ((IParameter<string>)ampCorDescriptionArray).Value;
                }

                // With the default of 8 this gives group numbers 24 to 33, that is "SAAmpcor24" to
                // "SAAmpcor33", past the regular IDs 0 to 7 and the MPA IDs 8 to 15.
                int AmpcorGroupNumber = AmpcorDefaultNumber + 16 + i;  // First 8 for Regular Ampcors AND First 8 for MPA Ampcors
                string ampCorID = GetAmpcorID(AmpcorGroupNumber);

                // The lock is taken per range, so requests from other threads can be interleaved
                // between the ranges of one group.
                lock (m_stateLock)
                {
                    if (!m_ampcorInfos.ContainsKey(ampCorID))
                    {
                        if (mode == ExtAmpCorRequestMode.LoadPhysicsLibrary)
                            m_ampcorInfos[ampCorID] = new AmpcorInfo(desc);
                    }
                    else
                    {
                        if (desc != null)
                        {
                            AmpcorInfo info = (AmpcorInfo)m_ampcorInfos[ampCorID];
                            info.Description = desc;
                        }
                    }

                    m_ampcorSetupReq.ID = ampCorID;
                    m_ampcorSetupReq.Description = desc;
                    m_ampcorSetupReq.GUID = ((AmpcorInfo)m_ampcorInfos[ampCorID]).Guid;
                    m_ampcorSetupReq.Frequency = ampx;
                    m_ampcorSetupReq.Amplitude = ampy;
                    m_ampcorSetupReq.RequestMode = mode;

                    SendRequestToPhysics("LoadAmpcorGroupSetup", mode, i);
                }
            }

            return true;
        }
        #endregion

        #region Remove an Ampcor Request
        /// <summary>
        /// Method to remove an ampcor entry.
        /// </summary>
        /// <param name="index">The index of the ampcor set to remove.</param>
        /// 
        /// <remarks>
        /// Thread safe; thread execution will block if the request can not be submitted (e.g. because
        /// another thread is using it).
        /// </remarks>
        public static void RemoveAmpcorSetup(Int32 index)
        {
            if (m_ampcorInfos != null && m_ampcorSetupReq != null)
            {
                // The index is used unshifted, so this addresses regular IDs. An MPA entry is
                // reached only by passing its shifted number, e.g. 8 for MPA index 0 with the
                // default of 8.
                string ampCorID = GetAmpcorID(index);

                lock (m_stateLock)
                {
                    if (!m_ampcorInfos.ContainsKey(ampCorID))
                        return;     // never loaded into physics
                    m_ampcorSetupReq.ID = ampCorID;
                    m_ampcorSetupReq.Description = null;
                    m_ampcorSetupReq.GUID = ((AmpcorInfo)m_ampcorInfos[ampCorID]).Guid;
                    m_ampcorSetupReq.Frequency = null;
                    m_ampcorSetupReq.Amplitude = null;
                    m_ampcorSetupReq.RequestMode = ExtAmpCorRequestMode.RemoveAmpCorSetup;
                    SendRequestToPhysics("RemoveAmpcorSetup", ExtAmpCorRequestMode.RemoveAmpCorSetup, index);

                    // The entry is dropped right after submitting, without waiting for completion,
                    // so a later load of the same index creates a new AmpcorInfo.
                    m_ampcorInfos.Remove(ampCorID);
                }
            }
        }

        public static void RemoveAmpcorGroupSetup()
        {
            if (m_ampcorInfos != null && m_ampcorSetupReq != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    // This must compute the same IDs as LoadAmpcorGroupSetup, 24 to 33 with the
                    // default of 8, or the ranges it loaded are not found.
                    int AmpcorGroupNumber = AmpcorDefaultNumber + 16 + i;  // First 8 for Regular Ampcors AND First 8 for MPA Ampcors
                    string ampCorID = GetAmpcorID(AmpcorGroupNumber);

                    lock (m_stateLock)
                    {
                        if (!m_ampcorInfos.ContainsKey(ampCorID))
                            continue;   // the group load stopped before this range
                        m_ampcorSetupReq.ID = ampCorID;
                        m_ampcorSetupReq.Description = null;
                        m_ampcorSetupReq.GUID = ((AmpcorInfo)m_ampcorInfos[ampCorID]).Guid;
                        m_ampcorSetupReq.Frequency = null;
                        m_ampcorSetupReq.Amplitude = null;
                        m_ampcorSetupReq.RequestMode = ExtAmpCorRequestMode.RemoveAmpCorSetup;
                        SendRequestToPhysics("RemoveAmpcorSetup", ExtAmpCorRequestMode.RemoveAmpCorSetup, i);

                        m_ampcorInfos.Remove(ampCorID);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Pairs one submitted request with its completion. SendRequestToPhysics queues it,
        /// OnAmpcorRequestComplete dequeues and completes it, and WaitForRequestComplete waits on
        /// it.
        /// </summary>
        private class RequestTracker
        {
            #region Member data
            //
            private static int m_requestCount = 0;

            private string m_context;
            private int m_requestId;
            private DiagRuntimeIntervalTimer m_diagTimer = null;
            private ExtAmpCorRequestMode m_mode;
            private Hashtable m_ampCorInfos;
            private bool m_complete;
            #endregion

            #region Constructor
            //
            public RequestTracker(string context, ExtAmpCorRequestMode mode, int index = -1)
            {
                // IDs start at 1 and are unique across threads, since Interlocked.Increment is
                // atomic. The outer class therefore uses -1 to mean no request yet.
                m_requestId = Interlocked.Increment(ref m_requestCount);
                m_context = context;
                m_mode = mode;
                m_diagTimer = null;
                // The timer exists only at Info level or above, which is why DiagTimer is checked
                // for null before it is stopped.
                if (m_debugSwitch.TraceInfo)  // Did we get +v on command line?
                {
                    string timerText = string.Format("{0}; request #{1}, {2}, mode={3}", m_debugSwitch.DisplayName, m_requestId, context, mode);
                    if (index >= 0)
                        timerText += ", index=" + index.ToString();
                    m_diagTimer = new DiagRuntimeIntervalTimer(timerText,
                                                               DiagRuntimeCategory.Timing,
                                                               Diag.TraceLevel.Verbose);
                }
            }
            #endregion

            #region Public properties
            //
            public int ID
            {
                get { return m_requestId; }
            }

            public string Context
            {
                get { return m_context; }
            }

            public DiagRuntimeIntervalTimer DiagTimer
            {
                get { return m_diagTimer; }
            }

            public ExtAmpCorRequestMode Mode
            {
                get { return m_mode; }
            }

            public Hashtable AmpCorInfos
            {
                get
                {
                    return m_ampCorInfos;
                }
                set
                {
                    m_ampCorInfos = value;
                }
            }

            /// <summary>
            /// Set by the completion handler under m_stateLock and read under it in
            /// WaitForRequestComplete.
            /// </summary>
            public bool Complete
            {
                get
                {
                    return m_complete;
                }
                set
                {
                    m_complete = value;
                }
            }
            #endregion
        }
    }
}
