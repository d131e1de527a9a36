namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a real number shown in one fixed unit.
    /// </summary>
    public class FixedUnitDataElement : DoubleDataElement
    {
        public FixedUnitDataElement(double value)
            : base(value)
        {
        }
    }
}
