using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Agilent.SA.Utils;

namespace Agilent.SA.Instrument.Shared
{
    /// <summary>
    /// Being a struct, every copy has its own flags, so keep it in a field and call through that
    /// field, or updates land on a copy. Create it with the constructor: a default value has a null
    /// type and skip list.
    /// </summary>
    public struct DisposePatternChecker
    {
        #region Development Settings

        private string _allocationStackTrace;
        public string AllocationStackTrace {
            get { return _allocationStackTrace; }
            private set {_allocationStackTrace =value;}
        }

        #endregion

        // normal state: Disposing = VirtualDisposeWasCalled =FinalizeWasCalled = false
        private bool _virtualDisposeWasCalled;
        private bool _disposing;
        private bool _finalizeWasCalled;

        private Type _disposableBaseType;
        private string[] _typeNamesToSkip;
        const string _eventSource = "SA";

        /// <summary>
        /// Returns true if the object has not been disposed (through virtual or non-virtual dispose), and finalize is not being called.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Any one flag ends the active state. Only FinalizeDisposeCheck clears a flag, and
                // it also sets FinalizeWasCalled, so an inactive checker never becomes active
                // again.
                return !_disposing && !_finalizeWasCalled && !_virtualDisposeWasCalled;
            }
        }

        /// <summary>
        /// True in case that the object was disposed through virtual dispose.
        /// </summary>
        public bool VirtualDisposeWasCalled
        {
            get { return _virtualDisposeWasCalled; }
            private set { _virtualDisposeWasCalled = value; }
        }
        
        /// <summary>
        /// true if object was disposed through non virtual dispose.
        /// </summary>
        public bool Disposing
        {
            get { return _disposing; }
            private set { _disposing = value; }
        }

        /// <summary>
        /// true if finalize was called. This was detected at the first call to finalize method. 
        /// </summary>
        public bool FinalizeWasCalled
        {
            get { return _finalizeWasCalled; }
            private set { _finalizeWasCalled = value; }
        }

        /// <summary>
        /// The type of the class which this checker is watching for proper dispose pattern. 
        /// </summary>
        public Type DisposableType
        {
            get { return _disposableBaseType; }
            private set { _disposableBaseType = value; }
        }

        /// <summary>
        /// Constructor for the dispose checker
        /// </summary>
        /// <param name="disposableBase">The base class to check for properpty disposal of its derived classes</param>
        public DisposePatternChecker(Type disposableBase)
        {
            _virtualDisposeWasCalled = false;
            _disposing = false;
            _finalizeWasCalled = false;
            _disposableBaseType = disposableBase;
            _typeNamesToSkip = new string[] { "Agilent.SA.MAC.FFT.FftConductor" };
            // The creator is captured once, at construction, so reports can show where the object
            // was allocated.
            _allocationStackTrace = StackUtil.GetCreator(disposableBase);
        }

        /// <summary>
        /// Call this method from Finalizer in class exercising virtual dispose pattern with disposable base class,
        /// in place of "//FinalizeVirtualDisposeCheck"
        /// </summary>
        public void FinalizeDisposeCheck() 
        {
            // certain types are not relevant for this test, such as FftConductor

            var needToSkip = _typeNamesToSkip.Contains(DisposableType.FullName);
            
            // After this the state reads FinalizeWasCalled=Y, Disposing=N, so IsActive stays false
            // even though Disposing is cleared.
            FinalizeWasCalled = true;
            Disposing = false; // i.e. reset
        }

        /// <summary>
        /// Call this method from finalizer in class exercising non virtual dispose pattern with the disposable base class,
        /// in place of  "//FinalizeDissposeCheck" 
        /// </summary>
        public void FinalizeVirtualDisposeCheck()
        {
        }

        /// <summary>
        /// Call this method from non virtual dispose method (i.e. Dispose()) in class using dispose pattern with the 
        /// virtual dispose method in its disposable base class, instead of the place denotated by "//DisposeFinalzeCheck"
        /// </summary>
        public void DisposeFinalizeCheck()
        {
            // Marks an explicit Dispose(); IsActive is false from here on.
            Disposing = true;
        }
        /// <summary>
        /// Call this method from non virtual dispose method (i.e. Dispose()) in class using dispose pattern with the 
        /// virtual dispose method in its disposable base class, place the call in place of "// Dispose(disposing)" statement
        /// </summary>
        public void DisposeVirtualFinalizeCheck()
        {
        }        

        /// <summary>
        /// Call this method in virtual dispose method of a disposable derived class, in place
        /// of where //CheckVirtualDispose(disposing statement is.
        /// </summary>
        public void VirtualDisposeCheck(bool disposing)
        {
            // Records only that the virtual dispose ran, for either value of disposing.
            VirtualDisposeWasCalled = true;
        }

        /// <summary>
        /// For example, after an explicit Dispose alone this gives "Disposing=Y,
        /// VirtualDisposeWasCalled=N, FinalizeWasCalled=N"; while active it gives just "Active".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (IsActive)
                sb.Append("Active");
            else
            {
                string isDisposing = (Disposing) ? "Y" : "N";
                string wasVirtualDispose = (VirtualDisposeWasCalled) ? "Y" : "N";
                string wasfinalized = (FinalizeWasCalled) ? "Y" : "N";

                sb.AppendFormat("Disposing={0}, VirtualDisposeWasCalled={1}, FinalizeWasCalled={2}",
                    isDisposing, wasVirtualDispose, wasfinalized);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed from builds
        /// without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugEventLog(string format, params object[] args)
        {
            EventLog.WriteEntry(_eventSource, string.Format(format, args), EventLogEntryType.Warning);
        }

    }
}
