namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The number of digits a value is shown with after the decimal point.
    /// </summary>
    public class Accuracy
    {
        public Accuracy(int digits)
        {
            Digits = digits;
        }

        public int Digits { get; private set; }

        public static implicit operator Accuracy(int digits)
        {
            return new Accuracy(digits);
        }
    }
}
