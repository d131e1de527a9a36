using System;

namespace Agilent.SA.Instrument.Shared
{
    /// <summary>
    /// Class that implements the Dispose Pattern
    /// </summary>
    public abstract class DisposableUserControlBase : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DisposableUserControlBase()
        {
        }

        /// <summary>
        /// Called by user code at the end. Call implemented Dispose(true) 
        /// and supress GC finalization.
        /// </summary>
        public void Dispose()
        {
            // UserControl has no Dispose of its own, so this is the entry point: derived cleanup
            // first, then finalization suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Override with code to dispose managed resources.
        /// </summary>
        /// <param name="disposing">true if intended to dispose managed resources</param>
        protected virtual void Dispose(bool disposing)
        {           
        }
    }
}
