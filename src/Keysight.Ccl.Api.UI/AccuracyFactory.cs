namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// Makes the <see cref="Accuracy"/> of a value shown with a fixed number of digits.
    /// </summary>
    public static class AccuracyFactory
    {
        public static Accuracy Fixed(int digits)
        {
            return new Accuracy(digits);
        }
    }
}
