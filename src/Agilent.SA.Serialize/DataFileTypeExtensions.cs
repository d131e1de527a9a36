using Agilent.SA.Types;

namespace Agilent.SA.Serialize
{
    public static class DataFileTypeExtensions
    {
        /// <summary>
        /// the file type as the first line of a data file header names it
        /// </summary>
        public static string ToHeaderString(this DataFileType dataType)
        {
            switch (dataType)
            {
                case DataFileType.MeasResult:
                    return "Meas Result";
                default:
                    return dataType.ToString();
            }
        }
    }
}
