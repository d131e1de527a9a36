/*
 * Tests the calibration backup helpers: encoding a calibration time as a double and decoding it
 * again, and the fallbacks when a decoded field is out of range. They also cover writing and
 * reading the backup info XML file. The XML test writes to a unique temp file and deletes it in
 * finally. A missing file reads as an info object with default fields.
 */
using System;
using System.IO;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class CalBackupInfoFileTests
    {
        [Fact]
        public void CalTimeEncodesAsYearMonthDayDotHourMinuteSecondAndBack()
        {
            DateTime calTime = new DateTime(2013, 2, 25, 5, 50, 33);

            double encoded = CalBackupInfoFile.FormatDateTimeForCalFiles(calTime);

            // The date fills the integer part and the time of day six digits after the point as
            // HHmmss; precision 6 compares to six decimals.
            Assert.Equal(20130225.055033, encoded, 6);
            Assert.Equal(calTime, CalBackupInfoFile.CalFileEntryToDateTime(encoded));
        }

        /// <summary>
        /// Each row gives an entry and the DateTime expected from it; for 20131325.1, month 13
        /// becomes 1 while day 25 remains and the fraction .1 reads as 10:00:00.
        /// </summary>
        [Theory]
        [InlineData(0.0, 2000, 1, 1, 0, 0, 0)]                 // no entry
        [InlineData(19991231.235959, 2000, 12, 31, 23, 59, 59)] // a year before 2005 is taken as 2000
        [InlineData(20131325.1, 2013, 1, 25, 10, 0, 0)]         // month 13
        [InlineData(20130231.1, 2000, 1, 1, 12, 1, 0)]          // 31 February: the safe value
        public void OutOfRangeFieldsFallBack(double entry, int year, int month, int day, int hour, int minute, int second)
        {
            Assert.Equal(new DateTime(year, month, day, hour, minute, second), CalBackupInfoFile.CalFileEntryToDateTime(entry));
        }

        [Fact]
        public void BackupInfoWritesToXmlAndReadsBack()
        {
            // A unique name, so separate runs never collide in the shared temp directory.
            string file = Path.Combine(Path.GetTempPath(), "CalBackupInfoFileTests_" + Guid.NewGuid().ToString("N") + ".xml");
            CalBackupInfoFile.CalBackupInfo info = new CalBackupInfoFile.CalBackupInfo();
            info.BackupFile = "Align_20130225.bak.xml";
            info.SerialNumber = "MY12345678";
            info.CalTimeDate = new DateTime(2013, 2, 25, 5, 50, 33);
            try
            {
                CalBackupInfoFile.CreateCalInfoXml(info, file);
                CalBackupInfoFile.CalBackupInfo read = CalBackupInfoFile.ReadCalInfoXml(file);

                Assert.Equal(info.BackupFile, read.BackupFile);
                Assert.Equal(info.SerialNumber, read.SerialNumber);
                Assert.Equal(info.CalTimeDate, read.CalTimeDate);

                info.SerialNumber = "MY87654321";                       // the file read can be written again
                CalBackupInfoFile.CreateCalInfoXml(info, file);
                Assert.Equal(info.SerialNumber, CalBackupInfoFile.ReadCalInfoXml(file).SerialNumber);
            }
            finally
            {
                // Removes the file even when an assert fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingInfoFileReadsAsEmpty()
        {
            // A path that doesn't exist gives an empty info object instead of throwing, with
            // CalTimeDate at default(DateTime).
            CalBackupInfoFile.CalBackupInfo read = CalBackupInfoFile.ReadCalInfoXml("/nonexistent/CalBackupInfo.xml");

            Assert.Null(read.BackupFile);
            Assert.Equal(new DateTime(), read.CalTimeDate);
        }
    }
}
