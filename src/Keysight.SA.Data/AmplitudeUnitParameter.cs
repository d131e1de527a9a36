namespace Keysight.SA.Data
{
    using System.ComponentModel;
    using Agilent.SA.Types;

    /// <summary>
    /// The unit amplitudes are shown in: any member of <see cref="AntennaAmplitudeUnit"/>, dBm unless set.
    /// </summary>
    [DesignerCategory("")]
    public class AmplitudeUnitParameter : EnumParameter<AntennaAmplitudeUnit>, IAmplitudeUnitParameter
    {
        public AmplitudeUnitParameter()
            : base(true)
        {
            DefaultValue = AntennaAmplitudeUnit.dBm;
            Value = DefaultValue;
        }
    }
}
