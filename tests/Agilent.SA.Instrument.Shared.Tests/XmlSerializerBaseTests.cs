/*
 * Checks that XmlSerializerBase writes only the requested parameters, plus its supplemental
 * entries, into a SOAP XML file that SerializeService can read back. Each test registers a
 * SaveRecallHost and uses its own folder under the personal folder, which Dispose deletes after
 * clearing the services.
 */
using System;
using System.Collections;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// Sharing this collection keeps xUnit from running the class in parallel with others that
    /// touch the same global services.
    /// </summary>
    [Collection("InstrumentServices")]
    public class XmlSerializerBaseTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets a fresh folder name.
        /// </summary>
        private readonly string _folder = "XmlSerializerBaseTests_" + Guid.NewGuid().ToString("N");
        private readonly SaveRecallHost _app = SaveRecallHost.Register();

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<ISystemApplication>(null);
            InstrumentServiceProvider.AddService<IMessageService>(null);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(null);
            Directory.Delete(Path.Combine(SaveRecallHelper.GetPersonalFolder(), _folder), true);
        }

        [Fact]
        public void ExportsTheNamedParametersAsSoapXml()
        {
            DataDictionary meas = new DataDictionary("Meas");
            foreach (string key in new[] { "Center Freq", "Span", "Ref Level" })
            {
                DoubleParameter parameter = new DoubleParameter { Key = key };
                // Each value is its key's length, so "Center Freq" stores 11 and "Span" stores 4.
                parameter.Value = key.Length;
                meas.Add(key, parameter);
            }
            // "Ref Level" is left out of the names and "Missing" has no entry, so the test covers
            // both filtering and an unknown name.
            XmlSerializerBase serializer = new XmlSerializerBase(new[] { "Center Freq", "Span", "Missing" }, meas);
            serializer.InitialDirectory = _folder;
            serializer.SupplementalTable["Note"] = "exported";
            Directory.CreateDirectory(serializer.FolderDirectory);

            Assert.True(serializer.Export("meas.xml", 0));
            Hashtable exported = SerializeService.Recall(Path.Combine(serializer.FolderDirectory, "meas.xml"));

            Assert.Equal(11.0, exported["Center Freq"]);
            Assert.Equal(4.0, exported["Span"]);
            Assert.Equal("exported", exported["Note"]);
            Assert.False(exported.ContainsKey("Ref Level"));
            Assert.False(exported.ContainsKey("Missing"));
            Assert.Equal("N9020B", exported["Model"]);

            // import accepts the file when the serializer is importable; it reads nothing back
            Assert.True(serializer.Import("meas.xml", 0));
            Assert.False(serializer.Export("meas.csv", 0));
        }
    }
}
