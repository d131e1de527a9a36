using Keysight.SA.AppCommon;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A numeric parameter based on long.
    /// </summary>
	public interface IInt64Parameter : INumericParameter<long>
	{
        /// <summary>
        /// A <see cref="DataElement"/> exposing the actual value.
        /// </summary>
		SAInt64DataElement DataElement { get; }
	}
}
