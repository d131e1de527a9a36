namespace Keysight.SA.Data
{
    using Agilent.SA.Types;

    /// <summary>
    /// The unit amplitudes are shown in.
    /// </summary>
    public interface IAmplitudeUnitParameter : IEnumParameter<AntennaAmplitudeUnit>
    {
    }
}
