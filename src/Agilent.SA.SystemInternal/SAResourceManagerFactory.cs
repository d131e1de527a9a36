using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// Instrument service which creates and hands out named <see cref="SAResourceManager"/> instances.
    /// </summary>
    public class SAResourceManagerFactory : ISAResourceManagerFactory, IInstrumentService
    {
        private IDiagRuntimeData m_diagStats;
        private string m_name;

        // Resource managers created so far, by name.
        private Dictionary<string, SAResourceManager> m_SAResourceManagers = new Dictionary<string, SAResourceManager>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SAResourceManagerFactory"/> class.
        /// </summary>
        public SAResourceManagerFactory()
        {
            // The diagnostics service is fetched once and may be null. Every use below checks for
            // that.
            m_diagStats = InstrumentServiceProvider.GetService<IDiagRuntimeData>();
            m_name = "SAResourceManagerFactoryService";
        }

        /// <summary>
        /// Creates a resource manager for the given resource file and registers it under the given name.
        /// An existing resource manager with the same name is replaced.
        /// </summary>
        /// <param name="name">The name to register the resource manager under.</param>
        /// <param name="resourceFileName">Path of the assembly holding the resources.</param>
        /// <returns>The new resource manager.</returns>
        public ISAResourceManager CreateResourceManager(string name, string resourceFileName)
        {
            SAResourceManager manager;

            // The lock object is static, so creation is serialized across all factory instances,
            // not just this one.
            lock (m_lock)
            {
                // The timer starts before the manager is built, so the recorded interval includes
                // loading the resource file.
                DiagRuntimeIntervalTimer timer = new DiagRuntimeIntervalTimer("SAResourceManager.CreateResourceManager",
                    DiagRuntimeCategory.ResourcesInit,
                    SAResourceManager.DebugSwitch.TraceInfo ? TraceLevel.Info : TraceLevel.Verbose,
                    name);

                try
                {
                    manager = new SAResourceManager(resourceFileName);

                    if (m_diagStats != null)
                    {
                        m_diagStats.AddCodeMarkerIf(manager == null, DiagRuntimeCategory.Error,
                            timer.CodeSegmentName + " - could not find " + timer.DefaultParamInfo + " at: " + resourceFileName);
                    }
                }
                catch (Exception ex)
                {
                    // The failure reason goes on the timer before rethrowing. The dictionary is
                    // untouched, so an earlier manager under this name stays registered.
                    timer.Stop(ex.GetType().Name + " - " + ex.Message);
                    // A bare throw keeps the original stack trace.
                    throw;
                }

                // Dictionary.Add throws on a duplicate key, so an existing entry is removed first
                // and the new one wins. Callers holding the old manager keep their reference.
                if (m_SAResourceManagers.ContainsKey(name))
                {
                    if (m_diagStats != null)
                    {
                        m_diagStats.AddCodeMarkerIf(SAResourceManager.DebugSwitch.TraceWarning, DiagRuntimeCategory.Error,
                            timer.CodeSegmentName + " - replacing " + timer.DefaultParamInfo);
                    }
                    m_SAResourceManagers.Remove(name);
                }

                m_SAResourceManagers.Add(name, manager);
                // The timer is stopped only after registration, so the interval also covers the
                // dictionary update.
                timer.Stop();
            }

            return manager;
        }

        /// <summary>
        /// Gets the resource manager registered under the given name.
        /// </summary>
        /// <param name="name">The name the resource manager was registered under.</param>
        /// <returns>The resource manager, or null if none is registered under that name.</returns>
        public ISAResourceManager GetResourceManager(string name)
        {
            SAResourceManager manager;

            // Only the lookup is locked. Diagnostic logging happens outside the lock.
            lock (m_lock)
            {
                // TryGetValue leaves manager null when the name is absent. A null name throws
                // ArgumentNullException.
                m_SAResourceManagers.TryGetValue(name, out manager);
            }

            if (m_diagStats != null)
            {
                // A miss is always logged. A hit is logged only when verbose tracing is on.
                m_diagStats.AddCodeMarkerIf(manager == null || SAResourceManager.DebugSwitch.TraceVerbose, DiagRuntimeCategory.Resources,
                    string.Format("SAResourceManager.GetResourceManager({0}) {1}", name, manager == null ? "not found" : "found"));
            }

            return manager;
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        private static object m_lock = new object();
    }
}
