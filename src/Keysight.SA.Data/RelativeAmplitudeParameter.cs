namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// A double parameter of an amplitude relative to another (a loss or an offset), in dB.
    /// </summary>
    [DesignerCategory("")]
    public class RelativeAmplitudeParameter : DoubleParameter, IRelativeAmplitudeParameter
    {
        public RelativeAmplitudeParameter()
            : base(new SAQuantityDataElement { Unit = "DB" }, "G")
        {
            FormattedValueSuffix = " dB";
        }

        /// <summary>
        /// Reads a number of dB, with or without the unit.
        /// </summary>
        public override void Parse(string parseString)
        {
            string text = parseString.Trim();
            if (text.EndsWith("dB", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - 2);
            }
            base.Parse(text);
        }
    }
}
