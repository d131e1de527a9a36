/*
 * Holds an on/off value as a bool: text ON, OFF, 1 and 0 is mapped to a bool before base
 * validation, and values are shown as On or Off rather than as True or False.
 */
namespace Keysight.SA.Data
{
    using System.ComponentModel;
    using System.Globalization;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// An on/off parameter; it reads ON/OFF and 1/0 as well as true/false.
    /// </summary>
    [DesignerCategory("")]
    public class BooleanParameter : Parameter, IBooleanParameter
    {
        public BooleanParameter()
            : base(new DataElement(false), typeof(bool), null)
        {
            // Value and default both start false, the same value the data element is built with.
            base.Value = false;
            base.DefaultValue = false;
        }

        public new bool Value
        {
            get { return (bool)base.Value; }
            set { base.Value = value; }
        }

        public new bool DefaultValue
        {
            get { return (bool)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// Text is trimmed and upper-cased with the invariant culture, so " on " and "1" both give
        /// true; any other text, such as "true", and any non-string go to the base validation as
        /// they are.
        /// </summary>
        public override object Validate(object value)
        {
            string text = value as string;
            if (text != null)
            {
                switch (text.Trim().ToUpperInvariant())
                {
                    case "ON":
                    case "1":
                        return true;
                    case "OFF":
                    case "0":
                        return false;
                }
            }
            return base.Validate(value);
        }

        protected override string FormatValue(object value)
        {
            // The value must already be a validated bool; any other type fails the cast.
            return ((bool)value) ? "On" : "Off";
        }
    }
}
