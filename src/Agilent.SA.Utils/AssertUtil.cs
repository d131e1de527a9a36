/*
 * Reports failed checks to the shared MessageLogger and gathers debug-build warnings in
 * AssertWarningForm. DebugAssert is present in every build; on a false condition it sets
 * MessageLogger's error-report flag and publishes an error entry with the message, detail, any
 * exception text and the current stack trace. The DebugAssertWarning overloads carry
 * Conditional("DEBUG"), so in other builds their calls, argument evaluation included, are removed;
 * each wraps its arguments in an AssertWarningEntry and forwards to the internal overload, which
 * may also log a warning before adding the entry to the form. The remaining members pass straight
 * through to AssertWarningForm.
 */
using System;
using Agilent.SA.SystemInternal;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.SA.WindowsAPI;

namespace Agilent.SA.Utils
{
    public class AssertUtil
    {
        public static void DebugAssert(string key, bool condition, string message = "", string detailedMessage = "", Exception ex = null)
        {
            if (!condition)
            {
                var messageLoggerClient = MessageLogger.Instance;
                if (ex != null)
                {
                    detailedMessage += Environment.NewLine + MessageLogger.ExceptionToFormattedString(ex);
                }
                MessageLogger._errGenReport = true;
                // The combined text fills %1, with message and detail joined by ". "; key "X",
                // message "Bad" and an empty detail give "Bad. " followed by a new line and the
                // stack trace.
                messageLoggerClient.Publish(key + ": %1", System.Diagnostics.EventLogEntryType.Error, message + ". " + detailedMessage + Environment.NewLine + Environment.StackTrace);
            }
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message));
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, int skipFrames)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message, skipFrames));
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, int skipFrames, bool logToEventLog)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message, null, skipFrames, logToEventLog));
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, StackTrace stackTrace, bool displayPartialTrace)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message, stackTrace, displayPartialTrace));
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, Exception ex)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, ex));
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, Exception ex)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message, ex));
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, Exception ex, int skipFrames, bool logToEventLog)
        {
            DebugAssertWarning(condition, new AssertWarningEntry(key, message, ex, skipFrames, logToEventLog));
        }
        [Conditional("DEBUG")]
        internal static void DebugAssertWarning(bool condition, AssertWarningEntry warning)
        {
            // A true condition returns at once, so no entry is built into the log or the form.
            if (condition)
                return;
            // Any exception from logging or from the form is swallowed, so recording a warning
            // never stops the caller.
            try
            {
                if (warning.LogToEventLog)
                {
                    MessageLogger.Instance.Publish(warning.Category + ": %1", System.Diagnostics.EventLogEntryType.Warning, warning.Message + Environment.NewLine + warning.StackTrace);
                }

                AssertWarningForm.AddWarning(warning);
            }
            catch (Exception)
            {
                // do not throw
            }
        }

        public static void DebugAssertWarningFormToFront()
        {
            AssertWarningForm.FormToFront();
        }

        public static int DebugAssertWarningCount
        {
            get
            {
                return AssertWarningForm.WarningCount;
            }
        }

        public static string GetDebugAssertWarnings()
        {
            return AssertWarningForm.WriteWarnings();
        }

        public static void ClearDebugAssertWarningHistory()
        {
            AssertWarningForm.Clear();
        }
    }
}
