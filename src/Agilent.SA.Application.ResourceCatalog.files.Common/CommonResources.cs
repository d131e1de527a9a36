namespace Agilent.SA.Application.ResourceCatalog.files.Common
{
    /// <summary>
    /// Ids of the common messages. Each id is the key of its text in the CommonResources
    /// catalog (files/Common/CommonResources.resx), which is embedded under this type's full name.
    /// </summary>
    public enum CommonResources
    {
        MixerBiasOptionNotAvailable,
        MixerPresetsNotAvailable,
        HarmonicTableEditorNotAvailable,
        LODoublerNotAvailable,
        ValueLimitedForHarmonicSwitching,
        FreqBandsMustBeContiguous,
        MixerPathCoaxOpticonNotAvailable,
        UnexpectedFileExtension,
        DirectoryNotFoundCommon,
    }
}
