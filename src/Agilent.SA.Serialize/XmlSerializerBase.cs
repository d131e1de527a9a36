/*
 * An exporter that turns the dictionary entries for the configured keys, plus a supplemental
 * table, into a Hashtable and saves it as SOAP XML through SerializeService.
 */
using System.Collections;

namespace Agilent.SA.Serialize
{
    public class XmlSerializerBase : DataSerializerBase
    {
        ICollection m_keys;
        protected Keysight.SA.Data.DataDictionary m_dic;
        private Hashtable m_supplementalTable;

        public XmlSerializerBase(string[] keys, Keysight.SA.Data.DataDictionary dic)
        {
            this.m_keys = keys;
            this.m_dic = dic;
            m_supplementalTable = new Hashtable();
            FileExtension = "xml";
            FileNameFilter = "*.xml";
        }

        protected override bool DoExport(string path, int index)
        {
            // The supplemental table is passed along with the keys; it starts empty and can be
            // replaced through SupplementalTable before each export.
            Hashtable data = Keysight.SA.Data.DataDictionary.GetDataCollection(m_dic, m_keys, m_supplementalTable);
            // Any Save failure that is not rethrown is reported inside Save itself; this method
            // still returns true.
            SerializeService.Save(data, path, FileType.Soap);
            return true;
        }

        /// <summary>
        /// Returns false only when IsImportable is false; otherwise it returns true without reading
        /// the path.
        /// </summary>
        protected override bool DoImport(string path, int index, System.Collections.Generic.List<IRecallWarning> warnings = null)
        {
            if (!IsImportable)
            {
                return false;
            }

            return true;
        }

        public string[] Keys
        {
            // Returns the stored array itself, not a copy, so changes to it affect the next
            // export.
            get { return (string[])m_keys; }
            set { m_keys = value; }
        }

        public Hashtable SupplementalTable
        {
            get { return m_supplementalTable; }
            set { m_supplementalTable = value; }
        }
    }
}
