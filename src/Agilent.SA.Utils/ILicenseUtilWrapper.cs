/*
 * Wraps license lookups that are keyed by feature strings: single, any-of and all-of checks,
 * license info, flag checks and typed property reads, plus the instrument's product family.
 */
using System;
using Keysight.SA.InstConfInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.Utils
{
    public interface ILicenseUtilWrapper
    {
        bool IsFeatureLicensed(string featureKey);
        bool IsAnyFeatureLicensed(string[] featureKeyList);
        bool AreAllFeaturesLicensed(string[] featureKeyList);
        ILogicalLicenseInfo GetLicenseInfo(string featureKey);
        bool IsFlagLicensed<T>(string featureKey, T value);
        bool GetLicenseProperty<T>(string featureKey, out T property);
        /// <summary>
        /// Unlike GetLicenseProperty, this requires T to be IComparable; both return success as a
        /// bool and pass the result out.
        /// </summary>
        bool GetLicensePropertyValue<T>(string featureKey, out T value)
          where T:IComparable;

        ProductFamilyEnum InstrumentProductFamily { get; }
        bool IsInputOutputDifFreqSupport { get; }
    }
}
