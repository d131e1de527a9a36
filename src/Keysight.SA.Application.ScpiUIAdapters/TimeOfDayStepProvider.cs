using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Application.ScpiUIAdapters
{
    /// <summary>
    /// Steps a time of day kept as HHMMSS.ffffff by whole seconds, carrying into minutes and hours and
    /// wrapping around midnight.
    /// </summary>
    public class TimeOfDayStepProvider : INumericStepProvider, INumericStepProvider<double>
    {
        private const double SecondsPerDay = 24 * 3600;

        public double GetNextValue(double currentValue, int stepCount)
        {
            int hours = (int)currentValue / 10000;
            int minutes = ((int)currentValue - hours * 10000) / 100;
            double seconds = currentValue - hours * 10000 - minutes * 100;

            double total = hours * 3600 + minutes * 60 + seconds + stepCount;
            total %= SecondsPerDay;
            if (total < 0)
            {
                total += SecondsPerDay;
            }

            hours = (int)(total / 3600);
            minutes = (int)((total - hours * 3600) / 60);
            seconds = total - hours * 3600 - minutes * 60;
            return hours * 10000 + minutes * 100 + seconds;
        }
    }
}
