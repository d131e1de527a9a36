namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A double parameter of a physical quantity shown in a unit: a member of a [UnitList] enum whose
    /// GUI name follows the formatted value (2.500 A) and whose GUI or SCPI name may follow a parsed one.
    /// </summary>
    [DesignerCategory("")]
    public class QuantityParameter : DoubleParameter
    {
        public QuantityParameter(SADoubleDataElement dataElement, string initialFormat, Enum unit)
            : base(dataElement, initialFormat)
        {
            Unit = unit;
            FormattedValueSuffix = " " + UnitText(unit, false);
            dataElement.Unit = UnitText(unit, true).ToUpperInvariant();
        }

        public Enum Unit { get; private set; }

        public override void Parse(string parseString)
        {
            string text = parseString.Trim();
            foreach (string name in new[] { UnitText(Unit, false), UnitText(Unit, true) })
            {
                if (name.Length > 0 && text.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(0, text.Length - name.Length);
                    break;
                }
            }
            base.Parse(text);
        }

        private static string UnitText(Enum unit, bool scpi)
        {
            FieldInfo field = unit.GetType().GetField(unit.ToString());
            if (scpi)
            {
                ScpiNameAttribute scpiName = (ScpiNameAttribute)Attribute.GetCustomAttribute(field, typeof(ScpiNameAttribute));
                return scpiName != null ? scpiName.Name : unit.ToString();
            }
            GuiNameAttribute guiName = (GuiNameAttribute)Attribute.GetCustomAttribute(field, typeof(GuiNameAttribute));
            return guiName != null ? guiName.ShortForm : unit.ToString();
        }
    }
}
