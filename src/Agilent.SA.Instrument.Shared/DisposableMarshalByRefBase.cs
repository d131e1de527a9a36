using System;

namespace Agilent.SA.Instrument.Shared
{
    /// <summary>
    /// Class that implemements the Dispose pattern for MarshalByRefObjects.
    /// This pattern allows an object to be freed by explicitly
    /// calling the Dispose() method.
    /// </summary>
    public abstract class DisposableMarshalByRefBase : System.MarshalByRefObject, IDisposable
    {
        #region IDisposable Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public DisposableMarshalByRefBase ()
        {
        }

        /// <summary>
        /// Returns null so that the remoting lease of this object never expires.
        /// </summary>
        /// <returns>Always null</returns>
        public override object InitializeLifetimeService ()
        {
            // A null lease gives the remoted object an unlimited lifetime, so it is not collected
            // while clients still hold proxies to it.
            return (null);
        }

        /// <summary>
        /// calls the virtual method Dispose()
        /// </summary>
        public virtual void Dispose ()
        {
            // Virtual, so a derived override that does not call the base version also skips
            // Dispose(true) and SuppressFinalize.
            Dispose (true);
            System.GC.SuppressFinalize (this);
        }
        #endregion

        /// <summary>
        /// releases unmanaged resources and performs other cleanup operations.
        /// Should be overridden to free the memory.
        /// </summary>
        /// <param name="disposing">True for explicit call of Dispose()</param>
        protected virtual void Dispose (bool disposing)
        {
        }
    }
}
