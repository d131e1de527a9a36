/*
 * Declares the contract of a serializer that exports data to a file at an index and imports it
 * back, together with its file dialog settings and a Mode saying which of the two operations it is
 * set up for.
 */
using System.Collections.Generic;

namespace Agilent.SA.Serialize
{
    /// <summary>
    /// exports data to a file and imports it back; DataSerializerBase gives the default implementation
    /// </summary>
    public interface IDataSerializer
    {
        bool IsImportable { get; }
        string InitialDirectory { get; set; }
        string FileNameFilter { get; set; }
        string ImportLegacyFileNameFilter { get; set; }
        string FilePrefix { get; set; }
        string FileExtension { get; set; }
        int FilterIndex { get; set; }
        SerializerMode Mode { get; set; }
        int AutoFileNumber { get; }
        DataFileHeader Header { get; }
        string AutoFilePrefix { get; }
        string AutoFileDirectory { get; }
        string LastFilePath { get; set; }

        bool Export(string path, int index);
        /// <summary>
        /// Warnings defaults to null, so a caller that does not collect recall warnings can leave
        /// it out.
        /// </summary>
        bool Import(string path, int index, List<IRecallWarning> warnings = null);
        void PresetAutoFilenameInfo();
    }
}
