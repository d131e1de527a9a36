namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Agilent.SA.Types;

    /// <summary>
    /// A double parameter of an amplitude held in <see cref="InternalUnit"/> and shown in the unit that
    /// <see cref="AmplitudeUnit"/> selects (the internal one when none is set); between dBm and volts the
    /// value is converted across <see cref="Impedance"/> (50 ohms when none is set).
    /// </summary>
    [DesignerCategory("")]
    public class AmplitudeParameter : DoubleParameter, IAmplitudeParameter
    {
        private const double DefaultImpedance = 50.0;

        private AntennaAmplitudeUnit m_InternalUnit;

        public AmplitudeParameter()
            : base(new SAQuantityDataElement(), "G")
        {
            InternalUnit = AntennaAmplitudeUnit.dBm;
        }

        /// <summary>
        /// The unit the value is held in; SCPI takes that unit's suffix (DBM or V).
        /// </summary>
        public AntennaAmplitudeUnit InternalUnit
        {
            get { return m_InternalUnit; }
            set
            {
                m_InternalUnit = value;
                DataElement.Unit = value == AntennaAmplitudeUnit.Volts ? "V" : "DBM";
            }
        }

        public IAmplitudeUnitParameter AmplitudeUnit { get; set; }

        public IImpedanceParameter Impedance { get; set; }

        public override string FormattedValue
        {
            get
            {
                AntennaAmplitudeUnit unit = ShownUnit;
                double value = Convert(Value, InternalUnit, unit);
                if (unit == AntennaAmplitudeUnit.Volts)
                {
                    return FormattingUIAdapter.Format(value, "V", 1e-12, 1e3) + FormattedValueSuffix;
                }
                return FormattingUIAdapter.Format(value) + " dBm" + FormattedValueSuffix;
            }
        }

        /// <summary>
        /// Reads an amplitude in dBm or volts (with a prefix: 10 mV); a number alone is in the shown unit.
        /// </summary>
        public override void Parse(string parseString)
        {
            string text = parseString.Trim();
            AntennaAmplitudeUnit unit = ShownUnit;
            double value;
            if (text.EndsWith("dBm", StringComparison.OrdinalIgnoreCase))
            {
                value = (double)ParsingUIAdapter.Parse(text.Substring(0, text.Length - 3), typeof(double));
                unit = AntennaAmplitudeUnit.dBm;
            }
            else
            {
                if (text.EndsWith("V", StringComparison.OrdinalIgnoreCase))
                {
                    unit = AntennaAmplitudeUnit.Volts;
                }
                value = (double)ParsingUIAdapter.Parse(text, typeof(double), "V");
            }
            Value = Convert(value, unit, InternalUnit);
        }

        private AntennaAmplitudeUnit ShownUnit
        {
            get { return AmplitudeUnit != null ? AmplitudeUnit.Value : InternalUnit; }
        }

        private double Convert(double value, AntennaAmplitudeUnit from, AntennaAmplitudeUnit to)
        {
            if (from == to)
            {
                return value;
            }
            double ohms = Impedance != null ? Impedance.Value : DefaultImpedance;
            if (from == AntennaAmplitudeUnit.dBm)
            {
                double watts = Math.Pow(10, value / 10) * 1e-3;
                return Math.Sqrt(watts * ohms);
            }
            return 10 * Math.Log10(value * value / ohms / 1e-3);
        }
    }
}
