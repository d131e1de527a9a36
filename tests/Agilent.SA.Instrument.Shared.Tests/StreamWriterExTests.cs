/*
 * Tests the export and import framework and its file writer through a small serializer that writes
 * measurement values as CSV lines under a header. Export and Import check the extension and
 * resolve the name inside the serializer's folder under the personal folder. They raise events
 * around the work and call DoExport or DoImport; exceptions thrown there come back as false plus a
 * SCPI error posted to the registered host. The header takes the model and firmware level from
 * that host, so each test registers it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.Ccl.Api;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // StreamWriterEx and the DataSerializerBase export/import framework it shares a file with
    [Collection("InstrumentServices")]
    public class StreamWriterExTests : IDisposable
    {
        // a CSV export of measurement values, as a measurement's serializer writes it
        private sealed class CsvSerializer : LegacyDataSerializer
        {
            /// <summary>
            /// Written on export; import replaces the array with what it read back.
            /// </summary>
            public double[] Values = { -10.5, -20.25 };
            public bool XmlHeader;
            public string StyleSheet; // a header style sheet of the serializer's own
            /// <summary>
            /// When set, DoExport throws it before writing anything, so a test chooses which
            /// failure the framework must translate.
            /// </summary>
            public Exception Failure;

            public CsvSerializer(string folder)
                : base(DataFileType.MeasResult)
            {
                // The extension is given without the dot; the refusal message adds it, reading
                // expected .csv.
                FileExtension = "csv";
                FileNameFilter = "*.csv";
                ImportLegacyFileNameFilter = "*.txt";
                // Only a folder name: exports land under the personal folder, and
                // AutoFileDirectory reports that full path.
                InitialDirectory = folder;
                FilePrefix = "Results";
            }

            protected override bool DoExport(string path, int index)
            {
                if (Failure != null)
                    throw Failure;
                LoadData();
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // Its own style sheet sends the header through CsvTransform; otherwise
                    // WriteHeader writes it as flat lines or in the XML form.
                    if (StyleSheet != null)
                        CsvTransform(Header, writer, StyleSheet);
                    else
                        WriteHeader(writer, XmlHeader);
                    foreach (double value in Values)
                        writer.WriteLine(value.ToString(CultureInfo.InvariantCulture));
                }
                return true;
            }

            protected override bool DoImport(string path, int index, List<IRecallWarning> warnings = null)
            {
                List<double> values = new List<double>();
                using (StreamReader reader = new StreamReader(path))
                {
                    // ReadHeader consumes the header lines into Header, so the loop below starts
                    // at the first value line.
                    ReadHeader(reader);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        values.Add(double.Parse(line, CultureInfo.InvariantCulture));
                }
                Values = values.ToArray();
                return true;
            }
        }

        /// <summary>
        /// Only a name; FolderPath joins it to the personal folder, where the serializer's files
        /// end up.
        /// </summary>
        private readonly string _folder = "StreamWriterExTests_" + Guid.NewGuid().ToString("N");
        private readonly SaveRecallHost _app = SaveRecallHost.Register();

        private string FolderPath
        {
            get { return Path.Combine(SaveRecallHelper.GetPersonalFolder(), _folder); }
        }

        public StreamWriterExTests()
        {
            Directory.CreateDirectory(FolderPath);
        }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<ISystemApplication>(null);
            InstrumentServiceProvider.AddService<IMessageService>(null);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            Directory.Delete(FolderPath, true);
        }

        [Theory]
        [InlineData(false)] // flat header lines
        [InlineData(true)]  // header through DataHeaderStyle.xslt
        public void ExportsCsvWithItsHeaderAndImportsItBack(bool xmlHeader)
        {
            CsvSerializer export = new CsvSerializer(_folder) { XmlHeader = xmlHeader };
            // The description is one of the header lines, so it is set before exporting.
            export.Header.Description = "Channel power";

            Assert.True(export.Export("Results_0001.csv", 0));

            string[] lines = File.ReadAllLines(Path.Combine(FolderPath, "Results_0001.csv"));
            // no licence handler: the option list is one blank, which the style sheet's reader drops as white space
            string options = xmlHeader ? ",01" : " ,01";
            // Expected order: data type text, description, an empty line, firmware level and model
            // from the host, the option line, then the values.
            Assert.Equal(new[] { "Meas Result", "Channel power", "", "A.33.03,N9020B", options, "-10.5", "-20.25" }, lines);

            // Clearing Values makes sure the numbers checked below come from the file.
            CsvSerializer import = new CsvSerializer(_folder) { Values = null };
            Assert.True(import.Import("Results_0001.csv", 0));
            Assert.Equal(new[] { -10.5, -20.25 }, import.Values);
            // Model and description reach the importer's own Header through ReadHeader.
            Assert.Equal("N9020B", import.Header.ModelNumber);
            Assert.Equal("Channel power", import.Header.Description);
        }

        [Fact]
        public void TheHeaderStyleSheetIsFoundFromAnyWorkingFolder()
        {
            string working = Environment.CurrentDirectory;
            // Moving the working folder shows that the style sheet is found without it. The
            // finally restores the folder before the assert runs and before Dispose deletes
            // FolderPath.
            Environment.CurrentDirectory = FolderPath;
            try
            {
                Assert.True(new CsvSerializer(_folder) { XmlHeader = true }.Export("a.csv", 0));
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }
            Assert.Equal("Meas Result", File.ReadAllLines(Path.Combine(FolderPath, "a.csv"))[0]);
        }

        [Fact]
        public void AMissingHeaderStyleSheetFailsTheExportWithAnError()
        {
            CsvSerializer serializer = new CsvSerializer(_folder) { StyleSheet = Path.Combine(FolderPath, "Missing.xslt") };

            Assert.False(serializer.Export("a.csv", 0));
            // Assert.Single also shows that the missing style sheet posts exactly one error.
            Assert.Equal(ScpiStatusNumber.FileNameNotFound, Assert.Single(_app.Errors).Key);
        }

        [Fact]
        public void ExportAndImportRaiseTheirEventsInOrder()
        {
            CsvSerializer serializer = new CsvSerializer(_folder);
            List<string> events = new List<string>();
            serializer.Exporting += (s, i) => events.Add("Exporting " + i);
            serializer.Exported += (s, i) => events.Add("Exported " + i);
            serializer.Importing += (s, i) => events.Add("Importing " + i);
            serializer.Imported += (s, i) => events.Add("Imported " + i);

            serializer.Export("a.csv", 2);
            serializer.Import("a.csv", 3);

            // Each Export or Import raises its before and after events in that order, each
            // carrying the index passed in.
            Assert.Equal(new[] { "Exporting 2", "Exported 2", "Importing 3", "Imported 3" }, events);
        }

        [Fact]
        public void AutoFileNamesNumberOnFromTheLastFile()
        {
            CsvSerializer serializer = new CsvSerializer(_folder);
            Assert.Equal(0, serializer.AutoFileNumber);
            Assert.Equal("Results", serializer.AutoFilePrefix);
            Assert.Equal(FolderPath, serializer.AutoFileDirectory);

            // LastFilePath re-derives prefix and next number from the name: Power_0041 gives Power
            // and 41 + 1 = 42.
            serializer.LastFilePath = Path.Combine(FolderPath, "Power_0041.csv");

            Assert.Equal(42, serializer.AutoFileNumber);
            Assert.Equal("Power", serializer.AutoFilePrefix);
            // Preset puts the number back to 0.
            serializer.PresetAutoFilenameInfo();
            Assert.Equal(0, serializer.AutoFileNumber);
        }

        [Theory]
        [InlineData("Power_0041.csv", "Power", 42)]
        [InlineData("Power_41.csv", "Power_41", 0)]   // not four digits after the '_'
        [InlineData("Power-0041.csv", "Power-0041", 0)] // no '_' before the number
        [InlineData("Pow_abcd.csv", "Pow_abcd", 0)]    // not a number
        [InlineData("P.csv", "P", 0)]                  // too short to hold a number
        public void FileNumbersAndPrefixesFollowTheUnderscoreRule(string name, string prefix, int next)
        {
            // The prefix is the name without its extension, cut at the '_' only when four digits
            // follow it. Otherwise the whole stem is kept and the next number is 0.
            Assert.Equal(prefix, DataSerializerBase.GetPrefix(name));
            Assert.Equal(next, DataSerializerBase.GetNextFileNumber(name));
        }

        [Fact]
        public void WrongExtensionIsRefusedWithTheExpectedOne()
        {
            CsvSerializer serializer = new CsvSerializer(_folder);

            Assert.False(serializer.Export("a.txt", 0));
            Assert.False(serializer.Import("a.txt", 0));
            Assert.Equal(2, _app.Errors.FindAll(e =>
                e.Key == ScpiStatusNumber.FileNameError && e.Value == "Unexpected file extension; expected .csv").Count);
        }

        [Theory]
        [InlineData("missing", ScpiStatusNumber.FileNameNotFound, "")]
        [InlineData("directory", ScpiStatusNumber.MassStorageError, "Directory not found")]
        [InlineData("long", ScpiStatusNumber.FileNameError, "File name too long")]
        [InlineData("access", ScpiStatusNumber.MassStorageError, "Access denied: {0}")]
        [InlineData("conflict", ScpiStatusNumber.SettingsConflict, "busy")]
        [InlineData("format", ScpiStatusNumber.InvalidFormat, "bad data")]
        [InlineData("io", ScpiStatusNumber.MassStorageError, "disk")]
        public void ExportFailuresPostTheirScpiErrors(string failure, ScpiStatusNumber status, string message)
        {
            // Exceptions can't be attribute arguments, so the cases name them with strings and
            // this table builds each one.
            Dictionary<string, Exception> failures = new Dictionary<string, Exception>
            {
                { "missing", new FileNotFoundException() },
                { "directory", new DirectoryNotFoundException() },
                { "long", new PathTooLongException() },
                { "access", new UnauthorizedAccessException() },
                { "conflict", new InvalidOperationException("busy") },
                { "format", new InvalidDataException("bad data") },
                { "io", new IOException("disk") },
            };
            CsvSerializer serializer = new CsvSerializer(_folder) { Failure = failures[failure] };

            Assert.False(serializer.Export("a.csv", 0));
            // A message with {0} gets the full file path; FileNotFoundException posts an empty
            // text.
            Assert.Equal(new KeyValuePair<ScpiStatusNumber, string>(status, string.Format(message, Path.Combine(FolderPath, "a.csv"))),
                _app.Errors[_app.Errors.Count - 1]);
        }

        [Fact]
        public void WriterWritesTheFileItIsGiven()
        {
            string file = Path.Combine(FolderPath, "w.txt");
            using (StreamWriterEx writer = new StreamWriterEx(file))
            {
                writer.Write("a");
                writer.Write(',');
                writer.WriteLine("b");
                writer.WriteLine();
                // Close runs before IsSucceeded is read, and Dispose then runs on the already
                // closed writer.
                writer.Close();
                Assert.True(writer.IsSucceeded);
            }

            Assert.Equal("a,b" + Environment.NewLine + Environment.NewLine, File.ReadAllText(file));
        }

        [Fact]
        public void WriterToAMissingFolderPostsAMassStorageError()
        {
            using (StreamWriterEx writer = new StreamWriterEx(Path.Combine(FolderPath, "no", "w.txt")))
            {
                // The folder named no does not exist, yet construction and WriteLine throw
                // nothing; the failure shows only in IsSucceeded and the posted MassStorageError.
                writer.WriteLine("lost");
                writer.Close();

                Assert.False(writer.IsSucceeded);
            }
            Assert.Equal(ScpiStatusNumber.MassStorageError, _app.Errors[0].Key);
        }

        [Fact]
        public void AntennaUnitsConvertToTheirTextAndBack()
        {
            // Every enum value converts to text and back to itself; unrecognised text such as V/m
            // maps to None.
            foreach (AntennaUnit unit in Enum.GetValues(typeof(AntennaUnit)))
                Assert.Equal(unit, DataSerializerBase.ConvertAntennaUnitString(DataSerializerBase.ConvertAntennaUnit(unit)));
            Assert.Equal("dBuV/m", DataSerializerBase.ConvertAntennaUnit(AntennaUnit.dBuV_m));
            Assert.Equal(AntennaUnit.None, DataSerializerBase.ConvertAntennaUnitString("V/m"));
        }
    }
}
