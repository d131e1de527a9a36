using System.Collections;
using Keysight.SA.AppCommon;

namespace Keysight.SA.Data
{
    /// <summary>
    /// This interface defines members for getting and setting the value of a parameter that is shared between two or more settings or measurements.
    /// </summary>
    public interface ISetParameter
    {
        void CreateScpi(ScpiExtender scpiExtender);

        /// <summary>
        /// Returns a new ISetParameter; whether the contained parameters are shared with the
        /// original is left to the implementation.
        /// </summary>
        ISetParameter CreateClone();

        IParameter GetParameter();

        /// <summary>
        /// The keys come from GetKeys; GetDefaultKey and GetDefaultParameter give the default pair.
        /// </summary>
        IParameter GetParameter(object key);

        ICollection GetKeys();

        IParameter GetDefaultParameter();

        object GetDefaultKey();

        void DisableSaveRecall();

        void RemoveFromScpiTable(Hashtable scpiTable);

        object[] GetDataValues();

        /// <summary>
        /// Takes a single object, while GetDataValues returns an array.
        /// </summary>
        void SetDataValues(object values);

        // To synchronize all of ISetParemeter (the case Sweeping, we need to refresh individual parameters)
        void Refresh();
    }
}
