namespace Agilent.SA.Instrument.Shared
{
    /// <summary>
    /// Interface for a key/value/label combination that represents an available setting.
    /// </summary>
    public interface IStringResult
    {
        /// <summary>
        /// All three members are get-only, so consumers cannot change a result through this
        /// interface.
        /// </summary>
        string Key { get; }

        string Value { get; }

        string Label { get; }
    }
}
