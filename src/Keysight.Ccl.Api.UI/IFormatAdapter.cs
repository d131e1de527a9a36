namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// A parameter that formats and parses its value through UI adapters of type <typeparamref name="T"/>.
    /// </summary>
    public interface IFormatAdapter<T>
    {
        T FormattingUIAdapter { get; }

        T ParsingUIAdapter { get; }
    }
}
