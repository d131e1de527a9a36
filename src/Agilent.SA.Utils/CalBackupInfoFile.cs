using System;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Keeps a calibration timestamp alongside a backup file path and saves or loads the pair as
    /// XML.
    /// </summary>
    public static class CalBackupInfoFile
    {
        public struct CalBackupInfo
        {
            public DateTime CalTimeDate;
            public string BackupFile;
            public string SerialNumber;
            /// <summary>
            /// Reads the timestamp from the database, so constructing this can block through up to
            /// five connection attempts.
            /// </summary>
            public CalBackupInfo(string backupfile, string serialnumber)
            {
                this.BackupFile = backupfile;
                this.SerialNumber = serialnumber;

                // Snapshot the current calibration time and date in case it has changed since the backup was last performed.
                this.CalTimeDate = CalBackupInfoFile.GetCalTimeStamp();
            }
        }

        /// <summary>
        /// Returns new DateTime() (0001-01-01) when no connection could be made. A query that fails
        /// or returns a non-double value decodes 0.0 instead, giving 2000-01-01 00:00:00.
        /// </summary>
        public static DateTime GetCalTimeStamp()
        {
            string calSqlserverConnectionString = @"Persist Security Info=False;Integrated Security=False;server=" + 
                                                   Environment.MachineName + @"\SQLPhysics;user id=PhysicsDeveloper;" + 
                                                   @"password=<password>;MultipleActiveResultSets=true;database=CurrentPhysics; TimeOut=30";

            SqlConnection calSqlConnection = null;
            bool calSqlServerProblem = true;  
            int extraLoopCount = 0;
            // At most five attempts with a 600 ms pause after each failure. The trivial query
            // proves the server answers, not just that Open succeeded.
            while (calSqlServerProblem && extraLoopCount < 5)
            {
                try
                {
                    calSqlConnection = new SqlConnection(calSqlserverConnectionString);
                    calSqlConnection.Open();
                    SqlCommand sqlServerInstanceName = calSqlConnection.CreateCommand();
                    sqlServerInstanceName.CommandTimeout = 10;
                    sqlServerInstanceName.CommandText = "SELECT @@SERVERNAME AS 'Server Name'";
                    string serverName = sqlServerInstanceName.ExecuteScalar() as string;
                    sqlServerInstanceName.Dispose(); // must do this in the loop to be able to recover successfully
                    calSqlServerProblem = false;  
                }
                catch
                {
                    extraLoopCount++;
                    Thread.Sleep(600);
                    // Each retry starts from a new connection, so the failed one is released here.
                    if (calSqlConnection != null)
                        calSqlConnection.Dispose();
                    calSqlConnection = null; 
                }
            } // end of while

            // This value is distinct from the 2000-01-01 fallback of CalFileEntryToDateTime, so
            // callers can tell "no server" from "no usable stored value".
            if (calSqlServerProblem || calSqlConnection == null)
                return new DateTime(); // Means the Cal Date Backup is not valid

            SqlCommand sampleCommand = calSqlConnection.CreateCommand();
            sampleCommand.CommandTimeout = 10;
            sampleCommand.CommandText = "SELECT Value FROM CalibrationTimeStamp";

            double calValue = 0.0;
            try
            {
                // Every exception is swallowed here, and calValue stays 0.0 in every case.
                calValue = (double)(sampleCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // according to MSDN if null returned do not deref it.  Some weird physics behavior
                // only involving PSA with a frozen data set is causing  this to happen.
                if (ex is InvalidCastException || ex is SqlException)
                {
                    calValue = 0.0;
                }
            }

            sampleCommand.Dispose();
            calSqlConnection.Dispose();

            return CalFileEntryToDateTime(calValue);

        }
        
        /// <summary>
        /// Represent a date/time in a double using this encoding: YYYYMMDD.hhmmss
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static double FormatDateTimeForCalFiles(DateTime dateTime)
        {
            // this implementation needs to be kept in sync with other implementations of CalFileEntryToDateTime().

            return (dateTime.Year * 10000.0)
                 + (dateTime.Month * 100.0)
                 + (dateTime.Day * 1.0)
                 + (dateTime.Hour * .01)
                 + (dateTime.Minute * .0001)
                 + (dateTime.Second * .000001);
        }

        /// <summary>
        /// Decodes YYYYMMDD.hhmmss, e.g. 20170407.143005 gives 2017-04-07 14:30:05. Each field out
        /// of range is reset on its own. Zero or a negative value gives 2000-01-01 00:00:00.
        /// </summary>
        public static DateTime CalFileEntryToDateTime(double value)
        {
            int year = 2000;
            int month = 1;
            int day = 1;
            int hour = 0;
            int minute = 0;
            int second = 0;

            if (value > .0)
            {
                // Without this, a fraction such as .05 stored as .0499999... would truncate one
                // unit low.
                value += .0000005; // half a second, so that the truncations below round to the nearest second
                year = (int)(value / 10000.0);
                value -= (year * 10000.0);
                month = (int)(value / 100.0);
                value -= (month * 100);
                day = (int)(value);
                value -= (day);
                hour = (int)(value / .01);
                value -= (hour * .01);
                minute = (int)(value / .0001);
                value -= (minute * .0001);
                second = (int)(value / .000001);
            }

            // Hour 24, minute or second 60 and a day beyond the month's length pass these checks
            // but are rejected by DateTime below.
            if (year < 2005 || year > 2100)
                year = 2000;
            if (month < 1 || month > 12)
                month = 1;
            if (day < 1 || day > 31)
                day = 1;
            if (hour < 0 || hour > 24)
                hour = 0;
            if (minute < 0 || minute > 60)
                minute = 0;
            if (second < 0 || second > 60)
                second = 0;

            try
            {
                // The fallback time 12:01:00 differs from the zero-value result, so an undecodable
                // entry can be recognised.
                return new DateTime(year, month, day, hour, minute, second);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // Prevent recursion, recover with a safe value
                return new DateTime(2000, 1, 1, 12, 1, 0);
            }
        }

        /// <summary>
        /// Overwrites backupXml. Only the public fields are written.
        /// </summary>
        public static void CreateCalInfoXml(CalBackupInfo calbackupinfo, string backupXml)
        {
            using (var stringWriter = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CalBackupInfo));
                serializer.Serialize(stringWriter, calbackupinfo);
                File.WriteAllText(backupXml, stringWriter.ToString());
            }

        }

        //
        // Read a standard serialized string representing calinfo
        //
        public static CalBackupInfo ReadCalInfoXml(string xmlBackupInfoFile)
        {
            // A missing file yields null strings and DateTime.MinValue. Deserialising does not run
            // the two-argument constructor, so no database query happens.
            CalBackupInfo calbackupinfo = new CalBackupInfo();
            if (File.Exists(xmlBackupInfoFile) == false)
            {
                return calbackupinfo;  // Return the empty structure
            }
            var serializer = new XmlSerializer(typeof(CalBackupInfo));
            using (var reader = new StreamReader(xmlBackupInfoFile))
                calbackupinfo = (CalBackupInfo)serializer.Deserialize(reader);
            return calbackupinfo;
       }

    }

}
