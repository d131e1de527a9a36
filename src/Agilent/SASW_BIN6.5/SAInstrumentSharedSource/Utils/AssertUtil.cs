using System;
using Agilent.SA.SystemInternal;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.SA.WindowsAPI;
using Agilent.SA.Utils;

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
                messageLoggerClient.Publish(key + ": %1", System.Diagnostics.EventLogEntryType.Error, message + ". " + detailedMessage + Environment.NewLine + Environment.StackTrace);
            }
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message)
        {
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, int skipFrames)
        {
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, int skipFrames, bool logToEventLog)
        {
        }

        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, StackTrace stackTrace, bool displayPartialTrace)
        {
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, Exception ex)
        {
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, Exception ex)
        {
        }
        [Conditional("DEBUG")]
        public static void DebugAssertWarning(string key, bool condition, string message, Exception ex, int skipFrames, bool logToEventLog)
        {
        }
        [Conditional("DEBUG")]
        internal static void DebugAssertWarning(bool condition, AssertWarningEntry warning)
        {
            if (condition)
                return;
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
        }

        public static int DebugAssertWarningCount
        {
            get
            {
                int result = 0;
                return result;
            }
        }

        public static string GetDebugAssertWarnings()
        {
            string result = string.Empty;
            return result;
        }

        public static void ClearDebugAssertWarningHistory()
        {
        }
    }
}
