namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A numeric parameter whose value and limits are of type <typeparamref name="T"/>, formatted and parsed by SA numeric UI adapters.
    /// </summary>
    public interface INumericParameter<T> : INumericParameter, IParameter<T>, IFormatAdapter<SANumericUIAdapter>
    {
        new T MinValue { get; set; }

        new T MaxValue { get; set; }
    }
}
