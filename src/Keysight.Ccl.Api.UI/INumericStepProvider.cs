namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// Gives the value a numeric parameter takes after a number of steps (up/down keys, knob ticks).
    /// </summary>
    public interface INumericStepProvider
    {
        double GetNextValue(double currentValue, int stepCount);
    }
}
