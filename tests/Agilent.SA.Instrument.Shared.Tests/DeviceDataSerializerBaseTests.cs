/*
 * Tests that DeviceDataSerializerBase's Export and Import pass the file to the registered
 * IDeviceDataServiceContainer and turn each outcome into a SCPI error. Each test gets a fresh temp
 * file name, a SaveRecallHost whose Errors list records the posted errors, the DeviceData below
 * registered as the service, and a LocalEventLog. Dispose clears the services set up for the test,
 * deletes the file and closes the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.Ccl.Api;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // a failure is logged: these tests run alone, with their own event log
    [Collection("Event log")]
    public class DeviceDataSerializerBaseTests : IDisposable
    {
        private sealed class TraceSerializer : DeviceDataSerializerBase
        {
            public TraceSerializer()
                : base(DeviceDataType.Trace)
            {
                // Trace device data kept in .trace files, with the temp folder as the starting
                // folder.
                FileExtension = "trace";
                InitialDirectory = Path.GetTempPath();
            }
        }

        // the application's device data: one trace, saved as its values' text
        private sealed class DeviceData : IDeviceDataServiceContainer
        {
            public string Trace = "1,2,3";
            public bool Fail;

            /// <summary>
            /// Writes the trace text to the path. Fail makes this method and RecallData throw,
            /// which the failure test relies on.
            /// </summary>
            public bool SaveDeviceData(string path, DeviceDataType deviceDataType)
            {
                if (Fail)
                    throw new IOException("device busy");
                File.WriteAllText(path, Trace);
                return true;
            }

            public bool RecallData(string path, DeviceDataType deviceDataType)
            {
                if (Fail)
                    throw new IOException("device busy");
                Trace = File.ReadAllText(path);
                // An empty file recalls as false, which the serializer reports as
                // DataCorruptOrStale.
                return Trace.Length > 0;
            }
        }

        private readonly string _file = Path.Combine(Path.GetTempPath(), "DeviceDataSerializerBaseTests_" + Guid.NewGuid().ToString("N") + ".trace");
        private readonly SaveRecallHost _app = SaveRecallHost.Register();
        private readonly DeviceData _data = new DeviceData();
        private readonly LocalEventLog _log = new LocalEventLog();

        public DeviceDataSerializerBaseTests()
        {
            InstrumentServiceProvider.AddService<IDeviceDataServiceContainer>(_data);
        }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<IDeviceDataServiceContainer>(null);
            InstrumentServiceProvider.AddService<ISystemApplication>(null);
            InstrumentServiceProvider.AddService<IMessageService>(null);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            File.Delete(_file);
            _log.Dispose();
        }

        [Fact]
        public void DeviceDataIsSavedAndRecalledThroughTheApplicationsService()
        {
            Assert.True(new TraceSerializer().Export(_file, 0));
            _data.Trace = "";

            // The trace was cleared just before, so only a real recall can bring back "1,2,3".
            Assert.True(new TraceSerializer().Import(_file, 0));
            Assert.Equal("1,2,3", _data.Trace);
        }

        [Fact]
        public void ImportOfAMissingFilePostsFileNameNotFound()
        {
            Assert.False(new TraceSerializer().Import(_file, 0));
            // Import of a path that does not exist returns false and posts FileNameNotFound with
            // that path.
            Assert.Equal(new[] { new KeyValuePair<ScpiStatusNumber, string>(ScpiStatusNumber.FileNameNotFound, _file) }, _app.Errors);
        }

        [Fact]
        public void ImportOfEmptyDataPostsDataCorrupt()
        {
            File.WriteAllText(_file, "");

            Assert.False(new TraceSerializer().Import(_file, 0));
            Assert.Equal(new[] { new KeyValuePair<ScpiStatusNumber, string>(ScpiStatusNumber.DataCorruptOrStale, _file) }, _app.Errors);
        }

        [Fact]
        public void ServiceFailuresPostExecutionErrors()
        {
            _data.Fail = true;
            File.WriteAllText(_file, "1");

            Assert.False(new TraceSerializer().Export(_file, 0));
            Assert.False(new TraceSerializer().Import(_file, 0));

            // The two failing calls post two ExecutionErrors and then DataCorruptOrStale, in that
            // order, and the import failure is logged together with the exception's message.
            Assert.Equal(new[] { ScpiStatusNumber.ExecutionError, ScpiStatusNumber.ExecutionError, ScpiStatusNumber.DataCorruptOrStale },
                _app.Errors.ConvertAll(e => e.Key).ToArray());
            Assert.Contains(_log.Entries, e => e.Message.Contains("DeviceDataSerializerBase::DoImport") && e.Message.Contains("device busy"));
        }
    }
}
