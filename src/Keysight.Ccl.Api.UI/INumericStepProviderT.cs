namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// A step provider of values of type <typeparamref name="T"/>.
    /// </summary>
    public interface INumericStepProvider<T>
    {
        T GetNextValue(T currentValue, int stepCount);
    }
}
