namespace Keysight.SA.Data
{
    using System;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter with a numeric value, held between <see cref="MinValue"/> and <see cref="MaxValue"/>,
    /// stepped by its step and knob (RPG) providers.
    /// </summary>
    public interface INumericParameter : IParameter
    {
        object MinValue { get; set; }

        object MaxValue { get; set; }

        INumericStepProvider StepProvider { get; set; }

        INumericStepProvider RpgProvider { get; set; }

        int RpgTicksPerRevolution { get; set; }

        INumericStepProvider EntryQuantizer { get; set; }

        event EventHandler MinValueChanged;

        event EventHandler MaxValueChanged;

        event EventHandler StepProviderChanged;

        void StepUp();

        void StepDown();

        void RpgStep(int numberOfTicks);
    }
}
