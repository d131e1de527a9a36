namespace Keysight.SA.Data
{
    using System;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter: a data object with a display name, a format, limits checked by <see cref="Validate"/>
    /// and events raised when its value or its default changes.
    /// </summary>
    public interface IParameter : IDataObject
    {
        object PreviousValue { get; }

        string DisplayName { get; set; }

        Func<string> DisplayNameGetMethod { get; set; }

        string FormatString { get; set; }

        IFormatProvider FormatProvider { get; set; }

        string FormattedValue { get; }

        DataElement DataElement { get; }

        IParameterArray ParameterArray { get; set; }

        /// <summary>True when the parameter is shown to customers (its metadata is published without an API attribute).</summary>
        bool CustomerVisible { get; set; }

        event EventHandler ValueChanged;

        event EventHandler DefaultValueChanged;

        event EventHandler DisplayNameChanged;

        event EventHandler DisplayNameGetMethodChanged;

        event EventHandler KeyChanged;

        void Parse(string parseString);

        bool IsValid(object value);

        object Validate(object value);
    }
}
