namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A double parameter of a period that may be given as a time or as its frequency; the value is held
    /// in <see cref="InternalUnit"/>.
    /// </summary>
    public interface ITimeFreqParameter : IDoubleParameter
    {
        TimeFreqUnit InternalUnit { get; set; }

        Accuracy FrequencyAccuracy { get; set; }

        int FrequencyPrecision { get; set; }

        Accuracy TimeAccuracy { get; set; }
    }
}
