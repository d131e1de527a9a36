namespace Keysight.SA.Data
{
    /// <summary>
    /// This parameter is a standalone string parameter array, used for displayed strings list, like the list boxes  
    /// </summary>
	public interface IStringParameterArray: IParameterArray<string>
	{
        /// <summary>
        /// The value of the array at the given index.
        /// Overrides empty string (default constructed elements) and out-of-bounds indices.
        /// </summary>
        /// <param name="index">requested index in the array</param>
        IStringParameter this[int index] { get; }
	}
}
