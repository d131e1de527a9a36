namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a real number.
    /// </summary>
    public class DoubleDataElement : DataElement
    {
        public DoubleDataElement(double value)
            : base(value)
        {
        }

        public new double Value
        {
            get { return (double)base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// The SCPI unit the value is kept in (HZ, S, DBM, DB, V, OHM, A): a SCPI suffix of another unit is
        /// refused. Null for a number of no stated unit.
        /// </summary>
        public string Unit { get; set; }
    }
}
