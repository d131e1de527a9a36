namespace Keysight.SA.Data
{
    using Agilent.SA.Types;

    /// <summary>
    /// A double parameter of an amplitude, held in <see cref="InternalUnit"/> and shown in the unit of
    /// <see cref="AmplitudeUnit"/> (voltages across <see cref="Impedance"/>).
    /// </summary>
    public interface IAmplitudeParameter : IDoubleParameter
    {
        AntennaAmplitudeUnit InternalUnit { get; set; }

        IAmplitudeUnitParameter AmplitudeUnit { get; set; }

        IImpedanceParameter Impedance { get; set; }
    }
}
