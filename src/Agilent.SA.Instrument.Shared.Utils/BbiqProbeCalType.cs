namespace Agilent.SA.Instrument.Shared.Utils
{
    #region BbiqProbeCalType
    /// <summary>
    /// Only two members; code switching on this type must handle both IProbe and QProbe.
    /// </summary>
    public enum BbiqProbeCalType
    {
        /// <summary>
        /// IProbe is value zero, so it is what an unset field of this type holds.
        /// </summary>
        IProbe,
        QProbe,
    }
    #endregion
}
