using System;
using System.Collections.Generic;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.InstInterfaces;
using Xsa.InstConfiguration;

namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// Filter Physics errors so we can take special action where needed.
    /// </summary>
    /// 
    internal class PhysicsErrorFilter
    {
        // There are a few select error that we don't want to bubble up on normal occaisons
            // List default values here.. other may be added when SA starts up
        List<int> _noReportPhysicsErrorFilter = new List<int>(); // Don't send to the error log
            
        // Physics team doesn't like to throws eceptions back durring scanning 
        //  until they provide a method to cancel the scanning pass, this filter can be used
        //  to just drop the exceptions on simulated data.
        List<int> _totallyIgnorePhysicsErrorFilter = new List<int>(); // Don't show to the user based on "Simulate" flag
            
        public PhysicsErrorFilter()
        {
            // Initialize clears both lists first, so each instance starts from the defaults. Later
            // additions last for the life of this instance only.
            Initialize();
        }

            /// <summary>
            /// Determines if an error should be sent to the error log.
            /// </summary>
            /// <param name="errorNumber">Physics error number.</param>
            /// <returns>Returns a true value if the error should be ignored.</returns>
            public bool IsErrorNotToReport(int errorNumber)
        {
            // This list is separate from the totally-ignore list. A number may be in either, both
            // or neither.
            return _noReportPhysicsErrorFilter.Contains(errorNumber);
        }

            /// <summary>
            /// Determines if an error should be ignored.
            /// </summary>
            /// <param name="errorNumber">Physics error number.</param>
            /// Physics team doesn't like to throws exceptions back (durring scanning (OptimumFreqAcqCorr)).
            /// Until they provide a method to cancel the scanning pass, this filter can be used
            /// to complete suppress some errors returned while simulating.  
            /// They are commented as dev-only return codes.
            /// <returns>Returns a true value if the error should be ignored.</returns>
            public bool IsErrorToTotallyIgnore(int errorNumber)
        {
            return _totallyIgnorePhysicsErrorFilter.Contains(errorNumber);
        }

            /// <summary>
            /// Add an error that should not be sent to the error log.
            /// </summary>
            /// <param name="errorNumber">Physics error number.</param>
            public void AddNoReportPhysicsError(int errorNumber)
        {
            // The Contains check keeps the list free of duplicates. A repeated add does nothing.
            if (!_noReportPhysicsErrorFilter.Contains(errorNumber))
                _noReportPhysicsErrorFilter.Add(errorNumber);
        }

            /// <summary>
            /// Adds an error to ignore.
            /// </summary>
            /// <param name="errorNumber">Physics error number.</param>
            public void AddTotallyIgnorePhysicsError(int errorNumber)
        {
            // The Contains check keeps the list free of duplicates. A repeated add does nothing.
            if (!_totallyIgnorePhysicsErrorFilter.Contains(errorNumber))
                _totallyIgnorePhysicsErrorFilter.Add(errorNumber);
        }

            private void Initialize()
        {
            // Code could get complex here.. but not now
            _noReportPhysicsErrorFilter.Clear();
            _noReportPhysicsErrorFilter.Add(6);               // Clear all limits! Trigger sources don't match"
            _noReportPhysicsErrorFilter.Add(11);              // No selection setup!
            _noReportPhysicsErrorFilter.Add(26);              // Cal Sweep. Cal has not been run.


            // Physics team doesn't like to throws exceptions back (durring scanning (OptimumFreqAcqCorr)).
            // Until they provide a method to cancel the scanning pass, this filter can be used
            // to complete suppress some errors returned while simulating.  
            // They are commented as dev-only return codes.
            
            _totallyIgnorePhysicsErrorFilter.Clear();

            // False is passed as the fallback value, so simulate-only suppression stays off unless
            // the setting says otherwise.
            bool simulate = false;
            // The flag is read only here, at construction. Changing the setting later does not
            // change this instance's ignore list.
            RegHelper.TryGetKeyValue(RegistryKeys.InstSimulate, "Simulate", out simulate, simulate);
            // Outside simulation this list stays empty, so IsErrorToTotallyIgnore is false for
            // every number.
            if (simulate)
            {
                _totallyIgnorePhysicsErrorFilter.Add(10);        //" OSC Not Calibrated: No selection setup!" Returned at SA Calibration Start // SA Scan Set scanning
                _totallyIgnorePhysicsErrorFilter.Add(24);        //" OSC Not Calibrated last time: Reset SetupChanged and try again!" OptimumFreqCorr.FreqSweepTraceCorrection // SA Scan Set scanning

            }
        }
    }
}
