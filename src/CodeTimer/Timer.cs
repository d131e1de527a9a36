/*
 * Measures elapsed time with the Windows high-resolution performance counter. Depending on an XML
 * file named in the registry, it also logs results either to a dated text file or to an Access
 * database. The constructor reads that configuration and opens the chosen sink. Start, Stop and
 * Mark then turn counter ticks into seconds and write them to that sink. DurationStamp builds a
 * comma-separated list of intervals in memory, and a ten-minute System.Timers.Timer and Dispose
 * flush it to the file. All instances share the static counter frequency and a static lock for
 * database commands, while each instance locks its own writer and buffers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Xml;

using Xsa.InstConfiguration;


namespace CodeTimer
{
    public class Timer : IDisposable
    {
        [DllImport("Kernel32.dll")]
        private static extern int QueryPerformanceCounter(out ulong countervalue);

        [DllImport("Kernel32.dll")]
        static extern int QueryPerformanceFrequency(out ulong frequency);

        OleDbConnection mDataBase;
        private bool mLoggingOn;
        private bool mDBOn;
        StreamWriter mStreamWriter;
        string mStartString = "";
        string mRunLabel = "";
        private int _RunID;
        /// <summary>
        /// Static and filled once by Initialize on the first construction; every tick-to-seconds
        /// division in the class depends on it being set.
        /// </summary>
        private static ulong _CounterFrequency;
        private ulong mStart;
        private ulong mStop;
        /// <summary>
        /// Static, so database command execution is serialized across every Timer instance, not
        /// just this one.
        /// </summary>
        static object _LockObj = new object();
        System.Timers.Timer _timeStampTimer;
        StringBuilder _timeStamps;
        Dictionary<string, ulong> mSpeedMarkerTable = new Dictionary<string, ulong>();
        bool mSpeedMarkerTableOn;

        public Timer()
        {
            Initialize();

            // 600000 ms is ten minutes. The timer is built here but only started by the first
            // DurationStamp call.
            _timeStampTimer = new System.Timers.Timer(600000);
            _timeStampTimer.Elapsed += OnTimeStampTimerElapsed;
            _timeStamps = new StringBuilder();

            string folder = "";
            string configFile = "";
            string filename = "";
            try
            {
                // If the registry value is absent or empty, the whole configuration block is
                // skipped and mLoggingOn keeps its default of false.
                if (RegHelper.TryGetKeyValue<string>(RegistryKeys.AppCommon, "TimerConfigFile", out configFile)
                    && (configFile != null)
                    && (configFile != ""))
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.Load(configFile);
                    XmlNode node = xdoc.SelectSingleNode("configuration/timerLogFolder");
                    folder = node.InnerText;
                    // A missing node or attribute throws here and ends in the outer catch, which
                    // turns logging off.
                    mLoggingOn = bool.Parse(node.Attributes["loggingEnabled"].Value);
                    if (mLoggingOn)
                    {
                        mDBOn = bool.Parse(node.Attributes["databaseEnabled"].Value);
                        if (mDBOn == false)
                        {
                            try
                            {
                                // Each day's log goes into its own subfolder of the configured
                                // folder, and each Timer gets its own file named by time of day;
                                // for example, a Timer built at 14:05:09.123 writes
                                // "140509123.txt".
                                folder = folder + "/" + DateTime.Now.ToString("MM_dd_yyyy");
                                if (!System.IO.Directory.Exists(folder))
                                {
                                    System.IO.Directory.CreateDirectory(folder);
                                }
                                filename = DateTime.Now.ToString("HHmmssfff");
                                mStreamWriter = File.AppendText(folder + "/" + filename + ".txt");
                            }
                            catch (Exception ex)
                            {
                                // This wrapped exception is also caught by the outer catch below,
                                // so construction still succeeds with logging off.
                                throw new System.ApplicationException("Timer logfile/directory creation error. Error: " + ex.Message);
                            }
                        }
                        else
                        {
                            try
                            {
                                // The database file must already exist as SpeedDB.mdb in the
                                // configured folder; opening it also inserts this run's Run row.
                                InitializeDBConnection(folder + "\\SpeedDB.mdb");
                            }
                            catch (Exception ex)
                            {
                                throw new System.ApplicationException("Timer database creation error. Error: " + ex.Message);
                            }
                        }
                    }
                }

                // Gives Stop a baseline even if Start is never called, so the first Stop measures
                // from construction.
                QueryPerformanceCounter(out mStart);

            }
            catch
            {
                // Any configuration, file or database failure leaves the Timer usable for timing,
                // just without logging.
                mLoggingOn = false;
            }
        }


        public long Frequency
        {
            get 
            { 
                return (long) _CounterFrequency; 
            }
        }


        public long TickCount
        {
            get
            {
                ulong tick;
                QueryPerformanceCounter(out tick);
                return (long)tick;
            }
        }

        public bool SpeedMarkerEnable
        {
            get { return mSpeedMarkerTableOn; }
            set { mSpeedMarkerTableOn = value; }
        }

        public Dictionary<string, ulong> SpeedMarkerTable
        {
            get { return mSpeedMarkerTable; }
        }

        public void ClearMarkedValueTable()
        {
            lock (mSpeedMarkerTable)
            {
                mSpeedMarkerTable.Clear();
            }
        }

        /// <summary>
        /// Records an absolute counter reading, not an interval. The table keeps raw ticks under
        /// scopeInfo, so a repeated label overwrites the earlier tick, while the log gets seconds
        /// since the counter's origin. A null scopeInfo throws from the dictionary when the table
        /// is on.
        /// </summary>
        public void Mark(string scopeInfo)
        {
            if (mLoggingOn == false && mSpeedMarkerTableOn == false)
                return;

            ulong tick;
            QueryPerformanceCounter(out tick);
            // For example, tick 50,000,000 at a frequency of 10,000,000 gives 5.0 seconds.
            double seconds = tick / (double)_CounterFrequency;

            if (mSpeedMarkerTableOn)
            {
                lock (mSpeedMarkerTable)
                {
                    mSpeedMarkerTable[scopeInfo] = tick;
                }
            }

            if (mLoggingOn)
            {
                try
                {
                    if (mDBOn)
                    {
                        OleDbCommand command = mDataBase.CreateCommand();
                        command.CommandText = "INSERT INTO [Interval] (RunID, TickCount, InfoEnter) VALUES (?, ?, ?);";
                        command.Parameters.AddWithValue("@RunID", _RunID);
                        command.Parameters.AddWithValue("@TickCount", seconds);
                        command.Parameters.AddWithValue("@InfoEnter", scopeInfo ?? string.Empty);
                        lock (_LockObj)
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        lock (mStreamWriter)
                        {
                            mStreamWriter.WriteLine("Count at " + scopeInfo + ": " + seconds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logging failures are only printed, so timing callers never see them.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Resets the interval start and, when logging, captures the current call chain as the
        /// label that LogResults stores with the next Stop.
        /// </summary>
        public void Start()
        {
            // Reset the counter.
            QueryPerformanceCounter(out mStart);

            if (mLoggingOn == false)
                return;

            // If logging is on, get a trace of where we are so we can store it
            // in our database or our logfile.
            StackTrace trace = new StackTrace(true);  // true to grab sourceFile info

            string info = "";
            // Walks from the outermost frame down to frame 1, joining with "->", then appends
            // frame 0 (this method) without a trailing arrow.
            for (int index = trace.FrameCount - 1; index > 0; index--)
            {
                StackFrame frame = trace.GetFrame(index);
                info += frame.GetMethod() + "->";
            }
            info += trace.GetFrame(0).GetMethod();

            // The database keeps the bare label in its InfoEnter column, whereas the text log
            // needs the "Start at: " prefix on its own line.
            if (mDBOn)
            {
                mStartString = info;
            }
            else
            {
                mStartString = "Start at: " + info;
            }
        }

        public void Start(string scopeInfo)
        {
            // Reset the counter.
            QueryPerformanceCounter(out mStart);

            if (mLoggingOn == false)
                return;

            if (mDBOn)
            {
                mStartString = scopeInfo;
            }
            else
            {
                mStartString = "Start at: " + scopeInfo;
            }
        }

        /// <summary>
        /// For example, mStart 1,000,000 and mStop 3,500,000 at 10,000,000 ticks per second give
        /// 0.25 seconds.
        /// </summary>
        public double Stop()
        {
            QueryPerformanceCounter(out mStop);

            ulong diff = mStop - mStart;

            double seconds = ((double)diff / (double)_CounterFrequency);

            if (mLoggingOn)
            {
                StackTrace trace = new StackTrace(true);  // true to grab sourceFile info

                string info = "";
                for (int index = trace.FrameCount - 1; index > 0; index--)
                {
                    StackFrame frame = trace.GetFrame(index);
                    info += frame.GetMethod() + "->";
                }
                info += trace.GetFrame(0).GetMethod();

                LogResults(seconds, info);
            }

            // Moving the start to this stop makes consecutive Stop calls measure back-to-back
            // intervals; mStartString is left unchanged, so those later intervals reuse the same
            // start label.
            mStart = mStop;

            return seconds;
        }

        public double Stop(string scopeInfo)
        {
            QueryPerformanceCounter(out mStop);

            ulong diff = mStop - mStart;

            double seconds = ((double)diff / (double)_CounterFrequency);

            if (mLoggingOn)
            {
                LogResults(seconds, scopeInfo);
            }

            mStart = mStop;

            return seconds;
        }

        ulong _previous = 0;
        /// <summary>
        /// Only works in text-file mode. The first call starts the flush timer and stores a
        /// baseline without recording anything; each later call appends the seconds since the
        /// previous stamp.
        /// </summary>
        public void DurationStamp()
        {
            if (mStreamWriter == null)
                return;

            if (_previous == 0)
            {
                _timeStampTimer.Start();
                QueryPerformanceCounter(out _previous);
                return;
            }

            ulong stop;
            QueryPerformanceCounter(out stop);

            double seconds = ((double)(stop - _previous) / (double)_CounterFrequency);

            lock (_timeStamps)
            {
                // Four decimals plus a comma; for example, 0.0123456 seconds becomes "0.0123,".
                _timeStamps.Append(seconds.ToString("0.0000") + ",");
                // Reset the counter.
                _previous = stop;
            }
            return;
        }

        /// <summary>
        /// Makes the next DurationStamp a new baseline again; the flush timer keeps running.
        /// </summary>
        public void DurationReset()
        {
            _previous = 0;
            return;
        }

        void Initialize()
        {
            if (_CounterFrequency == 0)
            {
                QueryPerformanceFrequency(out _CounterFrequency);
            }
            return;
        }

        void InitializeDBConnection(string dbLocation)
        {
            // The Jet 4.0 OLE DB provider opens an Access .mdb file using the default admin
            // account with an empty password.
            mDataBase = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbLocation + ";User Id=admin;Password=;");
            mDataBase.Open();

            // The run label is built from the date plus the current DateTime ticks, and the RunID
            // is then read back by this label.
            mRunLabel = DateTime.Now.ToString("yyyy_MM_dd_") + DateTime.Now.Ticks.ToString();
            OleDbCommand command = mDataBase.CreateCommand();
            command.CommandText = "INSERT INTO Run (RunLabel, ComputerName, UserName) VALUES (?, ?, ?)";
            command.Parameters.AddWithValue("@RunLabel", mRunLabel);
            command.Parameters.AddWithValue("@ComputerName", Environment.MachineName);
            command.Parameters.AddWithValue("@UserName", Environment.UserName);
            // Holding the lock across both commands keeps the insert and the following select
            // together.
            lock (_LockObj)
            {
                command.ExecuteNonQuery();
                command.Parameters.Clear();
                command.CommandText = "SELECT TOP 1 RunID FROM Run WHERE RunLabel=?";
                command.Parameters.AddWithValue("@RunLabel", mRunLabel);
                // The cast requires the RunID column to come back as a 32-bit integer.
                _RunID = (int)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// In database mode, writes one Interval row pairing the start label with the stop label.
        /// In file mode, it writes three lines and flushes right away, so the log survives an
        /// abrupt exit.
        /// </summary>
        void LogResults(double result, string scopeInfo)
        {
            try
            {
                if (mDBOn)
                {
                    OleDbCommand command = mDataBase.CreateCommand();
                    command.CommandText = "INSERT INTO [Interval] (RunID, Duration, InfoEnter, InfoExit) VALUES (?, ?, ?, ?);";
                    command.Parameters.AddWithValue("@RunID", _RunID);
                    command.Parameters.AddWithValue("@Duration", result);
                    command.Parameters.AddWithValue("@InfoEnter", mStartString ?? string.Empty);
                    command.Parameters.AddWithValue("@InfoExit", scopeInfo ?? string.Empty);
                    lock (_LockObj)
                    {
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    lock (mStreamWriter)
                    {
                        mStreamWriter.WriteLine(mStartString);
                        mStreamWriter.WriteLine("Stop at: " + scopeInfo);
                        mStreamWriter.WriteLine("Time spent: " + result + " seconds");
                        mStreamWriter.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }


        #region IDisposable Members

        /// <summary>
        /// The buffered time stamps must be written before the writer is closed, because the flush
        /// handler writes through that same writer.
        /// </summary>
        public void Dispose()
        {
            if (mStreamWriter != null)
            {
                // stop the time stamps and write those still buffered before the writer closes
                _timeStampTimer.Stop();
                // Called directly with null event arguments, which the handler never reads.
                OnTimeStampTimerElapsed(this, null);
                lock (mStreamWriter)
                {
                    mStreamWriter.Flush();
                    mStreamWriter.Close();
                }
            }

            if (mDataBase != null)
            {
                mDataBase.Close();
            }

            if (_timeStampTimer != null)
            {
                _timeStampTimer.Dispose();
            }
        }

        #endregion


        /// <summary>
        /// Locks the buffer and then the writer, and clears the buffer only after a successful
        /// write. If the write throws, the exception is swallowed and the stamps stay buffered for
        /// the next attempt.
        /// </summary>
        void OnTimeStampTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_timeStamps)
            {
                try
                {
                    lock (mStreamWriter)
                    {
                        mStreamWriter.Write(_timeStamps.ToString());
                        mStreamWriter.Flush();
                    }
                    // Removing the full current length empties the builder.
                    _timeStamps.Remove(0, _timeStamps.ToString().Length);
                }
                catch
                {

                }
            }
            return;
        }


    }
}
