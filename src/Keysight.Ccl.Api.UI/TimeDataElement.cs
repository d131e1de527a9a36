namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a time in seconds, shown with the given accuracy.
    /// </summary>
    public class TimeDataElement : DataElement
    {
        private readonly Accuracy m_accuracy;

        public TimeDataElement(double value, Accuracy accuracy)
            : base(value)
        {
            m_accuracy = accuracy;
        }

        public Accuracy Accuracy
        {
            get { return m_accuracy; }
        }

        public new double Value
        {
            get { return (double)base.Value; }
            set { base.Value = value; }
        }
    }
}
