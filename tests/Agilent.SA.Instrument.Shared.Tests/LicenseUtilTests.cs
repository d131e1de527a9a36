/*
 * Checks how LicenseUtil answers when the license server refuses every feature and when no license
 * handler is registered at all. It also checks which product family and radio restrictions
 * LicenseUtil derives from the instrument configuration stored in the registry. The constructor
 * registers a RefusingLicenseHandler and resets static state, and Dispose unregisters the handler
 * and resets again, so each test starts from the same handler and leaves none behind. The class
 * joins the "Instrument registry" collection, so xUnit never runs it in parallel with other
 * classes in that collection.
 */
using System;
using System.Runtime.CompilerServices;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Instrument registry")]
    public class LicenseUtilTests : IDisposable
    {
        public LicenseUtilTests()
        {
            // Forcing the static constructor to run here means it has finished before the handler
            // is registered and the reset happens, so it cannot run later in the middle of a test.
            RuntimeHelpers.RunClassConstructor(typeof(LicenseUtil).TypeHandle);
            InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
            // The reset comes after the registration, so static state computed against an earlier
            // handler is dropped.
            StaticResetHandler.ResetAll();
        }

        public void Dispose()
        {
            // Registering null removes the handler for the tests that follow, and the reset then
            // clears whatever was built while the refusing handler was in place.
            InstrumentServiceProvider.AddService<ILicenseHandler>(null);
            StaticResetHandler.ResetAll();
        }

        [Fact]
        public void EveryFeatureIsUnlicensedByTheLicenceServer()
        {
            Assert.False(LicenseUtil.IsFeatureLicensed("BaseBandIQInputs"));
        }

        [Fact]
        public void LicencePropertiesAreNotFound()
        {
            var wrapper = new LicenseUtilWrapper();

            NoiseFloorExtensionType nfe;
            // With the refusing handler no license property is found. Both Try calls return false,
            // the wrapper returns false and leaves its output null, and the Bands flag query is
            // false.
            Assert.False(LicenseUtil.TryGetLicensePropertyValue("NoiseFloorExtension", out nfe, false));
            Assert.False(LicenseUtil.isNf2Licensed());

            InformationBwMaximums maximums;
            Assert.False(wrapper.GetLicensePropertyValue("InformationBW", out maximums));
            Assert.Null(maximums);

            ILogicalLicenseProperty<int> property;
            Assert.False(LicenseUtil.TryGetLicenseProperty("InformationBW", out property, false));
            Assert.False(LicenseUtil.IsFlagLicensed("Bands", 2));
        }

        [Fact]
        public void WithoutLicenceServerNothingIsLicensedAndThereIsNoInfo()
        {
            // This test removes the fixture's handler itself and resets, so LicenseUtil sees no
            // license server at all. Even an empty feature list then counts as not all licensed,
            // and no license info is returned.
            InstrumentServiceProvider.AddService<ILicenseHandler>(null);
            StaticResetHandler.ResetAll();

            Assert.False(LicenseUtil.IsFeatureLicensed("RF4"));
            Assert.False(LicenseUtil.IsAnyFeatureLicensed("ADEMOD"));
            Assert.False(LicenseUtil.AreAllFeaturesLicensed(new string[0]));
            Assert.Null(LicenseUtil.GetLicenseInfo("RF4"));
        }

        [Theory]
        [InlineData("VectorXSeries", ProductFamilyEnum.VectorXSeries)]
        [InlineData(null, ProductFamilyEnum.X_Series)]
        [InlineData("NoSuchFamily", ProductFamilyEnum.X_Series)]
        public void ProductFamilyIsTheOneTheConfigurationStores(string stored, ProductFamilyEnum family)
        {
            using (var registry = new InstrumentRegistry())
            {
                // The stored family is read back both through the static property and through the
                // wrapper, and both must agree. A null value and an unknown name both fall back to
                // X_Series.
                registry.Set(InstrumentRegistry.Product + "InstConfiguration", "ProductFamily", stored);
                Assert.Equal(family, LicenseUtil.InstrumentProductFamily);
                Assert.Equal(family, new LicenseUtilWrapper().InstrumentProductFamily);
            }
        }

        [Theory]
        [InlineData("VectorXSeries", true)]
        [InlineData(null, false)]
        public void RadioDevicesAreRestrictedOnVectorFamiliesWithoutOptions(string stored, bool restricted)
        {
            using (var registry = new InstrumentRegistry())
            {
                registry.Set(InstrumentRegistry.Product + "InstConfiguration", "ProductFamily", stored);
                bool bts, ms;
                // On the VectorXSeries family the call reports a restriction and clears both out
                // flags. With no family stored it reports no restriction and sets both flags.
                Assert.Equal(restricted, LicenseUtil.IsRadioDeviceRestricted(out bts, out ms));
                Assert.Equal(!restricted, bts);
                Assert.Equal(!restricted, ms);
            }
        }

        [Fact]
        public void PageFileIsNotCheckedWhileDiskAccessIsAllowed()
        {
            using (var registry = new InstrumentRegistry())
            {
                // Page-file clearing is off and a paging file is configured, yet the test expects
                // the page-file state to count as correct while disk access is allowed.
                registry.Set(InstrumentRegistry.MemoryManagement, "ClearPageFileAtShutdown", 0);
                registry.Set(InstrumentRegistry.MemoryManagement, "PagingFiles", new[] { @"C:\pagefile.sys 0 0" });
                Assert.True(LicenseUtil.IsDiskAccessAllowed);
                Assert.True(LicenseUtil.IsPageFileStateCorrect);
            }
        }
    }
}
