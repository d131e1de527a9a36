/*
 * Gives a base parameter typed string access to its value, default and data element, so callers
 * need not cast objects themselves.
 */
namespace Keysight.SA.Data
{
    using System.ComponentModel;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter holding a string.
    /// </summary>
    [DesignerCategory("")]
    public class StringParameter : Parameter, IStringParameter
    {
        public StringParameter()
            : base(new StringDataElement(string.Empty), typeof(string), null)
        {
            // Value and default both start empty, matching the data element built above.
            base.Value = string.Empty;
            base.DefaultValue = string.Empty;
        }

        public new string Value
        {
            // A null base value reads back as null; a non-string one makes this cast throw.
            get { return (string)base.Value; }
            set { base.Value = value; }
        }

        public new StringDataElement DataElement
        {
            get { return (StringDataElement)base.DataElement; }
        }

        public new string DefaultValue
        {
            get { return (string)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }
    }
}
