using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// A counter that allows setting and getting as well as starting and stopping as a timing mechanism.
    /// <remarks>Sending a pair of Start and Stop messages results in a value there of the count of the
    /// time elapsed.  The Get method resets the values to zero allowing this to act as a timing mechanism.
    /// NumberOfOperations counters will always return the number of events that have occurred since they
    /// were created.  If you ever need a counter value just for the last period, then get the value and
    /// then reset the counter.</remarks>
    /// </summary>
    internal class DurationCounter : IDisposable
    {
        /// <summary>
        /// One counter definition. Each thread name or given instance name shows up as a separate
        /// instance of it.
        /// </summary>
        CounterCreationData m_creationData;
        PerformanceCounter m_counter;
        string m_category;
        /// <summary>
        /// This count is shared by every DurationCounter. After more than 5 consecutive failures,
        /// creation is no longer attempted.
        /// </summary>
        static int m_createFailureCount;

        [Conditional("DEBUG")]
        internal static void PrintException(Exception e)
        {
            Console.WriteLine(
                "DurationCounter failed " +
                e.GetType() + " " + 
                e.Message +
                Environment.NewLine +
                e.StackTrace);
        }

        internal static string CreateNiceName(string name, int i)
        {
            // For example, name "Sweep" with i 3 gives "3 : Sweep".
            return i.ToString() + " : " + name;
        }

        /// <summary>
        /// This container allows managing the starttimes temps that will be stored on a per thread basis.  The starttimes will appear as instances in the counter.
        /// </summary>
        Dictionary<string, long> m_startTimes = new Dictionary<string, long>();

        internal DurationCounter(
                CounterCreationDataCollection counters,
                PerformanceCounterType type,
                string category,
                int i,
                string name,
                string help)
        {
            m_category = category;
            m_creationData = new CounterCreationData();
            m_creationData.CounterName = CreateNiceName(name, i);
            m_creationData.CounterHelp = help;
            m_creationData.CounterType = type;
            // Only the definition is registered here. The counter itself is created lazily on the
            // first Stop.
            counters.Add(m_creationData);
        }

        static string CleanThreadName()
        {
            string name = System.Threading.Thread.CurrentThread.Name;
            if (name != null)
            {
                // slashes aren't allowed 
                for (;name.IndexOf('/') != -1; name = name.Replace("/", "-")) ;
                return name;
            }
         // All unnamed threads share the instance "?", so their start times overwrite each other.
         return "?";       
        }

        static bool IsAdministrator()
        {
            using (System.Security.Principal.WindowsIdentity identity =
                    System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                System.Security.Principal.WindowsPrincipal principal =
                        new System.Security.Principal.WindowsPrincipal(identity);
                return principal.IsInRole(
                    System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Indicates that CreateCounter has failed a number of times.  The original counterCreationData might have been invalid
        /// and each instance will have similar problems.
        /// </summary>
        internal static bool CreationFailed
        {
            get
            {
                return m_createFailureCount > 5;
            }
        }

        /// <summary>
        /// This method creates one counter that can handle the counts of each thread as different instance counts.
        /// </summary>
        internal void CreateCounter()
        {
            if (m_createFailureCount > 5)
            {
                return;
            }
            // Without administrator rights the failure count is not increased, so creation is
            // retried on every Stop.
            if (!IsAdministrator())
            {
                return;
            }
            string instanceName = CleanThreadName();
            try
            {
                // The instance name here is only the initial one. Stop sets InstanceName again on
                // every call.
                m_counter = new PerformanceCounter(m_category, m_creationData.CounterName, instanceName);
                m_counter.MachineName = ".";
                m_counter.ReadOnly = false;
                m_counter.RawValue = 0;
                // A success resets the shared count, so only consecutive failures add up.
                System.Threading.Interlocked.Exchange(ref m_createFailureCount, 0);
            }
            catch (InvalidOperationException)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (ArgumentNullException)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (Win32Exception)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (PlatformNotSupportedException)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (UnauthorizedAccessException)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (System.Security.SecurityException)
            {
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
            catch (Exception)
            {
                // Every failure leaves m_counter null, so a later Stop tries again.
                System.Threading.Interlocked.Increment(ref m_createFailureCount);
            }
        }

        /// <summary>
        /// Start the thread instance in this counter measuring elaspse time or number of times called.
        /// The first Start/Stop pair sets the numberOfOperations counter.
        /// </summary>
        internal void StartThreadedCounter()
        {
            lock (m_startTimes)
            {
                m_startTimes[CleanThreadName()] = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// Start the thread instance in this counter measuring elaspse time or number of times called.
        /// The first Start/Stop pair sets the numberOfOperations counter.
        /// </summary>
        internal void StartInstanceCounter(string instanceName)
        {
            lock (m_startTimes)
            {
                m_startTimes[instanceName] = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// Stop the thread instance in this counter measuring elaspse time or number of times called.
        /// The first Start/Stop pair sets the numberOfOperations counter.
        /// </summary>
        internal void StopThreadedCounter()
        {
            // The thread name is both the key and the instance, so Start and Stop must run on the
            // same thread, or on threads with the same name.
            Stop(CleanThreadName(), CleanThreadName());
        }

        internal void StopInstanceCounter(string instanceName)
        {
            Stop(instanceName, instanceName);
        }

        private void Stop(string instanceName, string key)
        {
            lock (m_startTimes)
            {
                // Creation happens under the lock, so concurrent Stops cannot create the counter
                // twice.
                if (m_counter == null)
                {
                    CreateCounter();
                }

                long stopTime = Stopwatch.GetTimestamp();

                if (m_counter != null)
                {
                    m_counter.InstanceName = instanceName;
                    // short circuit the computation
                    if (m_counter.CounterType == PerformanceCounterType.ElapsedTime)
                    {
                        m_counter.RawValue = stopTime;
                        return;
                    }
                    long startTime = stopTime;
                    // A Stop without a matching Start records 0.
                    if (!m_startTimes.TryGetValue(key, out startTime))
                    {
                        startTime = stopTime;
                    }
                    // Converts ticks to microseconds. With Frequency 10,000,000, 25,000 ticks
                    // gives 2,500. The start entry is kept, so a second Stop measures from the
                    // same start.
                    long elapseMicroseconds = (long)(1000000.0 * (stopTime - startTime) / Stopwatch.Frequency);
                    m_counter.RawValue = elapseMicroseconds;
                }
            }
        }

        /// <summary>
        /// Remove the start time and the instance for the current thread.
        /// </summary>
        internal void RemoveThreadedCounterInstance()
        {
            if (!IsAdministrator())
            {
                return;
            }
            lock (m_startTimes)
            {
                if (m_counter != null)
                {
                    m_counter.InstanceName = CleanThreadName();
                    try
                    {
                        // Failures to remove the instance are ignored, and the start time is still
                        // removed.
                        m_counter.RemoveInstance();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (Win32Exception)
                    {
                    }
                    catch (PlatformNotSupportedException)
                    {
                    }
                    catch (System.Security.SecurityException)
                    {
                    }

                    m_startTimes.Remove(CleanThreadName());
                }
            }
        }

        /// <summary>
        /// Remove the start time and the instance for the given instance name.
        /// </summary>
        internal void RemoveInstanceCounterInstance(string instanceName)
        {
            if (!IsAdministrator())
            {
                return;
            }
            lock (m_startTimes)
            {
                if (m_counter != null)
                {
                    m_counter.InstanceName = instanceName;
                    try
                    {
                        m_counter.RemoveInstance();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (Win32Exception)
                    {
                    }
                    catch (PlatformNotSupportedException)
                    {
                    }
                    catch (System.Security.SecurityException)
                    {
                    }
                    m_startTimes.Remove(instanceName);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases m_counter. The finalizer path does not touch it.
            if (disposing && m_counter != null)
            {
                m_counter.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DurationCounter()
        {
            Dispose(false);
        }
    }
}
