namespace Keysight.SA.Data
{
    using System;

    /// <summary>
    /// Thrown when a parameter is given a value it cannot hold.
    /// </summary>
    [Serializable]
    public class InvalidParameterValueException : ArgumentException
    {
        public InvalidParameterValueException(string message, object value)
            : base(message)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
