/*
 * Builds one diagnostic record from a category, a message, an optional exception and a stack
 * trace. Identical records can be folded into one that keeps a count and a time span. The
 * constructors turn their inputs into a single message text and trace string, then call
 * InitializeEntry, which sets the count to 1 and both timestamps to the current time. A caller can
 * use GenerateContentKey to spot duplicates and Combine to merge one entry into another. Combine
 * adds the counts under a lock and widens the earliest and latest times. CompareTo orders entries,
 * and ToExpandedString and ToString render multi-line and one-line text.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Whether two entries count as duplicates comes from GenerateContentKey, not CompareTo.
    /// CompareTo includes timestamps, so two entries with the same content usually compare as
    /// unequal.
    /// </summary>
    class AssertWarningEntry : IComparable 
    {
        // constructors
        public AssertWarningEntry(
            string category, 
            string message) 
            : this(category, message, null, 0, false)
        {
        }

        /// <summary>
        /// skipFrames is added to the fixed count of innermost frames dropped from the captured
        /// trace. A wrapper method can pass 1 to leave its own frame out.
        /// </summary>
        public AssertWarningEntry(
            string category, 
            string message, 
            int skipFrames) 
            : this(category, message, null, skipFrames, false)
        {
        }

        /// <summary>
        /// The message is null here, so the stored text starts with the exception's type name and
        /// Message.
        /// </summary>
        public AssertWarningEntry(
            string category, 
            Exception ex)
            : this(category, null, ex, 0, false)
        {
        }

        public AssertWarningEntry(
            string category,
            string message,
            Exception ex)
            : this(category, message, ex, 0, false)
        {
        }

        public AssertWarningEntry(
            string category, 
            string message, 
            Exception ex, 
            int skipFrames) 
            : this(category, message, ex, skipFrames, false)
        {
        }

        /// <summary>
        /// Every other exception-aware constructor chains here. Example: message "Failed" and an
        /// exception of type InvalidOperationException with Message "bad" store "Failed", a
        /// newline, an empty line, then "InvalidOperationException.Message: bad".
        /// </summary>
        public AssertWarningEntry(
            string category, 
            string message, 
            Exception ex, 
            int skipFrames, 
            bool logToEventLog)
        {
            StringBuilder sb = new StringBuilder();

            // construct the full message
            if (!string.IsNullOrEmpty(message))
            {
                sb.Append(message);

                // the filter and log methods will print the 
                // message using Writeline; here we test
                // to see if the passed message terminates
                // in a newline, and add one only if it doesn't
                if (!message.EndsWith(Environment.NewLine))
                {
                    sb.AppendLine();
                }
            }
            if (ex != null)
            {
                // Adds an empty line between the message and the exception text. It is skipped
                // when there is no message, so the text then starts with the exception type name.
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }

                sb.Append(ex.GetType().Name);
                sb.Append(".Message: ");
                sb.Append(ex.Message);
            }

            // create the stack trace
            string stackTrace = ex == null ? string.Empty : ex.StackTrace;
            // An exception that was never thrown has an empty or null StackTrace. In that case, as
            // with no exception at all, the current call stack is captured instead. The true
            // argument asks for file and line information.
            if (string.IsNullOrEmpty(stackTrace))
            {
                // Drops the fixed number of innermost frames plus skipFrames. For example,
                // skipFrames of 2 skips 5 frames in all.
                stackTrace = new StackTrace(
                    MAGIC_NUMBER_ADJACENT_FRAMES_TO_IGNORE + skipFrames, 
                    true)
                    .ToString();
            }

            // initialize the object
            if (ex == null || ex.InnerException == null )
            {
                InitializeEntry
                (
                    category, 
                    sb.ToString(), 
                    stackTrace, 
                    null, 
                    null,
                    logToEventLog
                );
            }
            else
            {
                // Only the direct inner exception is recorded, as "TypeName: message", with its
                // own stack trace. Exceptions nested deeper than that are not included.
                string innerMessage = ex.InnerException.GetType().Name + ": " + ex.InnerException.Message;
                InitializeEntry
                (
                    category, 
                    sb.ToString(), 
                    stackTrace,
                    innerMessage,
                    ex.InnerException.StackTrace,
                    logToEventLog
                );
            }
        }

        /// <summary>
        /// Uses a stack trace supplied by the caller, and stackTrace must not be null. The message
        /// is stored exactly as given, without the newline handling of the other constructors, and
        /// no inner exception data is kept.
        /// </summary>
        public AssertWarningEntry(
            string category, 
            string message, 
            StackTrace stackTrace, 
            bool displayPartialTrace)
        {
            // build the trace
            string trace = stackTrace.ToString();

            // trim trace if partial trace requested
            if (displayPartialTrace)
            {
                StringBuilder sb = new StringBuilder();
                StackFrame[] frames = stackTrace.GetFrames();
                int validFramesEmitted = 0;

                // Walks the frames from innermost outward and keeps only frames that report a file
                // name. A trace of 10 frames where 3 have files gives 3 lines, and more than 5
                // such frames are cut to 5.
                for (int i = 0; i < frames.Length; i++)
                {
                    StackFrame frame = frames[i];
                    System.Reflection.MethodBase method = frame.GetMethod();

                    // skip any frames that have no file name
                    string fileName = frame.GetFileName();
                    int lineNumber = frame.GetFileLineNumber();
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Each kept frame becomes one line of the form "    at Method in File line
                        // N".
                        sb.AppendFormat(
                            "    at {0} in {1} line {2}",
                            method.ToString(),
                            fileName,
                            lineNumber);
                        sb.AppendLine();

                        // track frames with detailed information
                        validFramesEmitted++;
                    }

                    // if we reached the maximum requested partial frames
                    if (validFramesEmitted >= MAX_PARTIAL_TRACE_FRAMES)
                    {
                        break;
                    }
                }

                // replace stack trace with trimmed version
                trace = sb.ToString();
            }

            // initialize the object
            InitializeEntry(
                category,
                message,
                trace,
                null,
                null,
                false
            );
        }

        /// <summary>
        /// Both timestamps start equal, so FormattedTimeStamp shows a single time until Combine
        /// widens the range.
        /// </summary>
        private void InitializeEntry(
            string category, 
            string message, 
            string stackTrace, 
            string innerMessage,
            string innerStackTrace,
            bool logToEventLog)
        {
            // record time
            m_earliestTimestamp = DateTime.Now;
            m_latestTimestamp = m_earliestTimestamp;

            // store fields
            m_category = category;
            m_message = message;
            m_stackTrace = stackTrace;
            m_innerMessage = innerMessage;
            m_innerStackTrace = innerStackTrace;
            m_logToEventLog = logToEventLog;
            // The count starts at 1, and Combine grows it by adding the other entry's count.
            m_count = 1;
        }

        public string Category
        {
            get { return m_category; }
        }

        public string FormattedTimeStamp
        {
            get
            {
                string dateTime = m_earliestTimestamp.ToShortDateString() 
                    + " " + m_earliestTimestamp.ToString(TIMESTAMP_FORMAT);
                // A range is shown whenever the count is above 1, even if the earliest and latest
                // times are identical.
                if (m_count == 1)
                {
                    return dateTime;
                }
                return dateTime + " - "
                    + m_latestTimestamp.ToShortDateString()
                    + " " + m_latestTimestamp.ToString(TIMESTAMP_FORMAT);
            }
        }

        public string InnerMessage
        {
            get { return m_innerMessage; }
        }

        public string InnerStackTrace
        {
            get { return m_innerStackTrace; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public string ShortMessage
        {
            get
            {
                if (string.IsNullOrEmpty(m_message))
                {
                    return string.Empty;
                }

                // Returns the text before the first CR or LF. "Failed\r\nmore" gives "Failed", and
                // a message that starts with a newline gives an empty string.
                string[] lines = m_message.Split(MessageLineDividers);
                return lines[0];
            }
        }

        public string StackTrace
        {
            get { return m_stackTrace; }
        }

        public bool LogToEventLog
        {
            get { return m_logToEventLog; }
        }

        public DateTime EarliestTimeStamp
        {
            get { return m_earliestTimestamp; }
        }

        public DateTime LatestTimeStamp
        {
            get { return m_latestTimestamp; }
        }

        public int Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Null and empty fields both map to "&lt;&gt;", so they produce the same key. Timestamps,
        /// count and the event-log flag are left out, so the same content logged at different times
        /// gets the same key. The result is a hash, so different contents can still share a key.
        /// </summary>
        public int GenerateContentKey()
        {
            string category = string.IsNullOrEmpty(m_category) ? "<>" : m_category;
            string message = string.IsNullOrEmpty(m_message) ? "<>" : m_message;
            string stackTrace = string.IsNullOrEmpty(m_stackTrace) ? "<>" : m_stackTrace;
            string innerMessage = string.IsNullOrEmpty(m_innerMessage) ? "<>" : m_innerMessage;
            string innerStackTrace = string.IsNullOrEmpty(m_innerStackTrace) ? "<>" : m_innerStackTrace;
            string combinedKeyContent =
                category + "|"
                + message + "|"
                + stackTrace + "|"
                + innerMessage + "|"
                + innerStackTrace;
            return combinedKeyContent.GetHashCode();
        }

        /// <summary>
        /// Only this entry's lock is taken, and the other entry's fields are read as they are.
        /// Content is not compared, so whatever entry is passed is merged.
        /// </summary>
        public void Combine(AssertWarningEntry otherEntry)
        {
            lock (m_lockObject)
            {
                // combine the counts; if the final count would roll over
                // (even if just barely), prevent rollover by setting it to
                // maximum integer
                if (m_count < int.MaxValue - otherEntry.m_count)
                {
                    m_count += otherEntry.m_count;
                }
                else
                {
                    // Example: if m_count is int.MaxValue - 5 and the other count is 5, the test
                    // fails and the count clamps to int.MaxValue.
                    m_count = int.MaxValue;
                }

                // adjust the earliest and latest times, as needed
                if (m_earliestTimestamp > otherEntry.m_earliestTimestamp)
                {
                    m_earliestTimestamp = otherEntry.m_earliestTimestamp;
                }

                if (m_latestTimestamp < otherEntry.m_latestTimestamp)
                {
                    m_latestTimestamp = otherEntry.m_latestTimestamp;
                }
            }
        }
        
        #region IComparable Members

        /// <summary>
        /// Orders by category using string.Compare, then by earliest time, then by latest time. Any
        /// object that is neither an entry nor a string makes this entry compare as smaller.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is AssertWarningEntry)
            {
                AssertWarningEntry other = obj as AssertWarningEntry;
                
                // first compare the category
                int comp = string.Compare(m_category, other.m_category);
                if (comp != 0) { return comp; }

                // same category, so compare the start time
                comp = DateTime.Compare(m_earliestTimestamp, other.m_earliestTimestamp);
                if (comp != 0) { return comp; }

                // finally, compare the second time as a fallback
                return DateTime.Compare(m_latestTimestamp, other.m_latestTimestamp);
            }

            // Comparing with a category string puts the string before every entry of that category
            // whose earliest time is after the fixed sentinel time. This makes the string usable
            // as a lower bound when searching a sorted list.
            if (obj is string)
            {
                // used when comparing entries to category strings
                string otherCategory = obj as string;
                int comp = string.Compare(m_category, otherCategory);
                if (comp != 0) { return comp; }

                // same category, so compare this to a sentinel element
                return DateTime.Compare(m_earliestTimestamp, new DateTime(1970,1,1));
            }

            // not a comparable object
            return -1;
        }

        #endregion

        #region ToString Methods

        /// <summary>
        /// The output has a time line, a count line only when the count is above 1, then the
        /// message, inner message, stack trace and inner stack trace sections.
        /// </summary>
        public string ToExpandedString()
        {
            StringBuilder sb = new StringBuilder();

            // write timestamp
            sb.Append(STR_TIME);
            sb.AppendLine(FormattedTimeStamp);

            // write count, if more than one
            if (m_count > 1)
            {
                sb.Append(STR_COUNT);
                sb.AppendLine(m_count.ToString());
            }

            // write the message
            sb.AppendLine(m_message);
            // AppendLine has already ended the message line, so the spacer adds an empty line
            // unless the message itself ended in a newline.
            AddSpacerLine(sb, m_message);

            // write inner message if present
            if (!string.IsNullOrEmpty(m_innerMessage))
            {
                sb.AppendLine(STR_INNERMESSAGE);
                sb.AppendLine(m_innerMessage);
                AddSpacerLine(sb, m_innerMessage);
            }
            
            // write the stack trace
            sb.AppendLine(STR_STACKTRACE);
            // Append is used because traces usually end in a newline already. The spacer then only
            // ends the line if the trace did not.
            sb.Append(m_stackTrace);
            AddSpacerLine(sb, m_stackTrace);

            // write the inner stack trace
            if (!string.IsNullOrEmpty(m_innerStackTrace))
            {
                // Puts an empty line before the inner trace section.
                sb.AppendLine();
                sb.AppendLine(STR_INNERSTACKTRACE);
                sb.Append(m_innerStackTrace);
                AddSpacerLine(sb, m_innerStackTrace);
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Appends a newline when the prior text is null, empty, or does not already end in
        /// Environment.NewLine.
        /// </summary>
        private void AddSpacerLine(StringBuilder sb, string priorText)
        {
            if (string.IsNullOrEmpty(priorText) || !priorText.EndsWith(Environment.NewLine))
            {
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Gives a one-line summary: category, count, time or time range, and the first line of the
        /// message.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}",
                m_category, m_count, FormattedTimeStamp, ShortMessage);
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Each entry has its own lock object, and only Combine takes it.
        /// </summary>
        private object m_lockObject = new object();

        private string m_message;
        private string m_innerMessage;
        private string m_stackTrace;
        private string m_innerStackTrace;
        private string m_category;
        private bool m_logToEventLog;
        private DateTime m_earliestTimestamp;   // earliest timestamp for identical entries
        private DateTime m_latestTimestamp;     // latest timestamp for identical entries
        private int m_count;

        #endregion

        #region Private Constants

        /// <summary>
        /// Splitting on either character lets ShortMessage handle CR, LF or CRLF endings.
        /// </summary>
        private static readonly char[] MessageLineDividers = new char[] { '\n', '\r' };

        /// <summary>
        /// The number of innermost frames dropped from a trace captured by the exception-aware
        /// constructor, before skipFrames is added.
        /// </summary>
        private const int MAGIC_NUMBER_ADJACENT_FRAMES_TO_IGNORE = 3;

        private const string STR_COUNT = "Count: ";
        private const string STR_INNERMESSAGE = "Inner Exception Message:";
        private const string STR_INNERSTACKTRACE = "Inner Exception Stack Trace:";
        private const string STR_STACKTRACE = "Stack Trace:";
        private const string STR_TIME = "Time: ";
        /// <summary>
        /// Gives a 12-hour hour, minutes, seconds and milliseconds joined by colons, then the first
        /// letter of the AM/PM marker, such as "3:07:09:042 P".
        /// </summary>
        private const string TIMESTAMP_FORMAT = "h:mm:ss:fff t";

        // the maximum number of stack trace frames to emit when 
        // partial traces are requested
        private const int MAX_PARTIAL_TRACE_FRAMES = 5;

        #endregion
    }
}
