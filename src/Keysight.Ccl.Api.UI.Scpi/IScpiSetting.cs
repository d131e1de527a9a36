namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A value that SCPI reads and writes: the data element behind a SCPI parameter,
    /// or an argument of a UI action.
    /// </summary>
    public interface IScpiSetting
    {
        /// <summary>
        /// Gets or sets the value held by the setting.
        /// </summary>
        object Value { get; set; }
    }
}
