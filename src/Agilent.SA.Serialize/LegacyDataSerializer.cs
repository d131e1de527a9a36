using System;

namespace Agilent.SA.Serialize
{
    /// <summary>
    /// <remarks>DataSerializerBase class implements IDataSerializer interface which needs to move to ImportLegacyFileNameFilter while deprecating FileNameFilter.</remarks>
    /// </summary>
    [Serializable]
    public abstract class LegacyDataSerializer : DataSerializerBase
    {
        /// <summary>
        /// Null until assigned; protected so derived classes can set it directly without going
        /// through the property.
        /// </summary>
        protected string _importFileNameFilter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataType"></param>
        public LegacyDataSerializer(Types.DataFileType dataType): base(dataType) {}

        /// <summary>
        /// Constructor
        /// </summary>
        public LegacyDataSerializer() : base() {  }


        /// <summary>
        /// Stores and returns the value exactly as given, with no checks or defaults.
        /// </summary>
        public override string ImportLegacyFileNameFilter
        {
            get
            {
                return _importFileNameFilter;
            }
            set
            {
                _importFileNameFilter = value;
            }
        }

    }
}
