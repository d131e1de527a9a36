using System;

namespace Agilent.SA.Serialize
{
    /// <summary>
    /// the header of an exported data file: what it holds and the instrument that wrote it.
    /// It is written with the XmlSerializer (through DataHeaderStyle.xslt) or as flat text lines.
    /// </summary>
    [Serializable]
    public class DataFileHeader : ICloneable
    {
        public DataFileHeader()
        {
            FileType = string.Empty;
            Description = string.Empty;
            Comment = string.Empty;
            ModelNumber = string.Empty;
            InstrumentVersion = string.Empty;
            OptionList = string.Empty;
            FileFormatVersion = string.Empty;
        }

        public DataFileHeader(Types.DataFileType dataType)
            : this()
        {
            FileType = dataType.ToHeaderString();
        }

        public string FileType { get; set; }

        public string Description { get; set; }

        public string Comment { get; set; }

        public string ModelNumber { get; set; }

        public string InstrumentVersion { get; set; }

        public string OptionList { get; set; }

        public string FileFormatVersion { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
