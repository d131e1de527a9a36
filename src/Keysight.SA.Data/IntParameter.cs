/*
 * Wraps the numeric base for int values: the base, given typeof(int), converts and clamps every
 * value, limit and default to int, so the new properties only cast the stored boxed ints back out
 * or box ints going in.
 */
namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// A numeric parameter of int values.
    /// </summary>
    [DesignerCategory("")]
    public class IntParameter : NumericParameter<SANumericUIAdapter>, IIntParameter
    {
        public IntParameter()
            : base(new SAIntDataElement(), typeof(int), "D")
        {
        }

        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }

        public new SAIntDataElement DataElement
        {
            get { return (SAIntDataElement)base.DataElement; }
        }

        public new int DefaultValue
        {
            get { return (int)base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// PreviousValue stays null until the value first changes, and that case reads as 0.
        /// </summary>
        public new int PreviousValue
        {
            get { return base.PreviousValue == null ? 0 : (int)base.PreviousValue; }
        }

        public new int MinValue
        {
            get { return (int)base.MinValue; }
            set { base.MinValue = value; }
        }

        public new int MaxValue
        {
            get { return (int)base.MaxValue; }
            set { base.MaxValue = value; }
        }
    }
}
