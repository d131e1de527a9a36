namespace Keysight.SA.Data.CdfExtensions
{
    /// <summary>
    /// The UI adapter of a parameter whose value has no unit and no number format: the value is shown
    /// as its text (<see cref="Keysight.SA.Data.Parameter.FormattedValue"/>).
    /// </summary>
    public class SASimpleUIAdapter
    {
    }
}
