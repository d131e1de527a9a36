using System;
using Xsa.InstConfiguration;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Provides access to Licensing functionality in an Xsa family instrument
    /// </summary>
    public class LicenseUtil
    {
        #region Private Static Variables
        static object m_lock = new object();
        static ILicenseHandler m_licenseHandler = null;
        static DateTime m_resetTime = DateTime.MinValue;             // Time to when we should ignore all errors
            // in order to suppress the startup messages.  MinValue will disable this function.


        #endregion

        #region Static Init
        static LicenseUtil()
        {
            // Registers StaticReset so the static cache can be cleared through StaticResetHandler.
            StaticResetHandler.Register(typeof(LicenseUtil), StaticReset);
        }

        private static void StaticReset()
        {
            lock (m_lock)
            {
                // Clearing the cached handler makes the next query ask the service provider again.
                m_licenseHandler = null;
                m_resetTime = DateTime.Now;      // Set the reset time so that we don't look again right away.
            }
        }

        #endregion

        #region public Static functions
        /// <summary>
        /// Suppresses startup error messages from the license server.
        /// </summary>
        /// <remarks>
        /// This method is used during startup, prior to the license handling code having
        /// been started, so it does not matter that it's flag refresh time is set up later.
        /// </remarks>
        public static void SuppressStartupError()
        {
            // Written without taking m_lock.
            m_resetTime = DateTime.Now;      // Set the reset time so that we don't look again right away.

        }

        /// <summary>
        /// True if a license handler is available; fetches it from the service provider when not yet known.
        /// </summary>
        private static bool ValidLicenseHandler
        {
            get
            {
                if (null != m_licenseHandler)
                {
                    return true;
                }

                // A null from the service provider is not cached, so every call retries the lookup
                // until a handler is registered; once found it is kept until StaticReset clears
                // it. This getter takes no lock of its own; the public queries call it while
                // holding m_lock.
                ILicenseHandler handler = InstrumentServiceProvider.GetService<ILicenseHandler>();
                if (null == handler)
                {
                    return false;
                }

                m_licenseHandler = handler;
                // Finding a handler puts m_resetTime back to MinValue, the value that turns the
                // startup suppression off.
                m_resetTime = DateTime.MinValue;
                return true;
            }
        }

        /// <summary>
        /// Determines if the specified feature is currently licensed.
        /// </summary>
        /// <param name="featureKey">The string identifier of the feature being tested</param>
        /// <returns>
        /// Returns true if the feature is active.
        /// Returns false if the feature is not active or if the feature is unknown to the license server.
        /// </returns>
        public static bool IsFeatureLicensed(string featureKey)
        {
            bool featureState = false;
            
            lock (m_lock)
            {
                if (!ValidLicenseHandler)
                {
                    return false;
                }

                // An unknown feature (null info) and an inactive state both give false.
                ILogicalLicenseInfo licenseInfo = m_licenseHandler.GetLicenseInfo(featureKey);

                if (null != licenseInfo)
                {
                    if (licenseInfo.State == true)
                    {
                        featureState = true;
                    }
                }
            }

            return featureState;
        }
        //====================================================================================
        /// <summary>
        /// Determines if the any one of a list of features is currently licensed.
        /// </summary>
        /// <param name="featureKeyList">A list of string feature identifiers.</param>
        /// <returns>
        /// Returns true if any one of the listed features is active.
        /// Returns false if none of the listed features is active or if the features are unknown to the license server.
        /// </returns>
        //====================================================================================
        public static bool IsAnyFeatureLicensed(params string[] featureKeyList)
        {
            bool featureActive = false;

            lock (m_lock)
            {
                if (!ValidLicenseHandler)
                {
                    return false;
                }

                // An empty list returns false, and the loop stops at the first active feature. A
                // null array throws on Length.
                for (int featureIndex = 0; featureIndex < featureKeyList.Length; ++featureIndex)
                {
                    ILogicalLicenseInfo licenseInfo = m_licenseHandler.GetLicenseInfo(featureKeyList[featureIndex]);

                    if (null != licenseInfo)
                    {
                        if (licenseInfo.State == true)
                        {
                            featureActive = true;
                            break;
                        }
                    }
                }
            }

            return featureActive;
        }
        //====================================================================================
        /// <summary>
        /// Determines if all of the features in a list are currently licensed.
        /// </summary>
        /// <param name="featureKeyList">A list of string feature identifiers.</param>
        /// <returns>
        /// Returns true if all of the listed features are active.
        /// Returns false if any one of the listed features is not active or if any of the features are unknown to the license server.
        /// </returns>
        //====================================================================================
        public static bool AreAllFeaturesLicensed(string[] featureKeyList)
        {
            bool featureActive = true;

            lock (m_lock)
            {
                if (!ValidLicenseHandler)
                {
                    return false;
                }

                // With a handler, an empty list returns true because the loop never runs; with no
                // handler the result is false even for an empty list. A null array throws on
                // Length.
                for (int featureIndex = 0; featureIndex < featureKeyList.Length; ++featureIndex)
                {
                    ILogicalLicenseInfo licenseInfo = m_licenseHandler.GetLicenseInfo(featureKeyList[featureIndex]);

                    // An unknown feature (null info) counts as unlicensed here, while
                    // IsAnyFeatureLicensed simply skips it.
                    if (null != licenseInfo)
                    {
                        if (licenseInfo.State == false)
                        {
                            featureActive = false;
                            break;
                        }
                    }
                    else
                    {
                        featureActive = false;
                        break;
                    }
                }
            }

            return featureActive;
        }

        /// <summary>
        /// GetLicenseInfo returns license information about a feature.
        /// </summary>
        /// <param name="featureKey">The string identifier of the feature being queried</param>
        /// <returns>
        /// The license information for the feature, or null if no license handler is available.
        /// </returns>
        public static ILogicalLicenseInfo GetLicenseInfo(string featureKey)
        {
            ILogicalLicenseInfo licenseProperty = null;

            lock (m_lock)
            {
                if (!ValidLicenseHandler)
                {
                    return null;
                }

                // The info is returned after the lock is released, so callers read its fields
                // unlocked.
                licenseProperty = m_licenseHandler.GetLicenseInfo(featureKey);
            }
            
            return licenseProperty;
        }

        /// <summary>
        /// Checks if this feature is available in a bitflag of licenses
        /// </summary>
        /// <remarks>
        /// Although any type is accepted, it's currently only for enums
        /// </remarks>
        public static bool IsFlagLicensed<T>(string featureKey, T value)
        {
            var property = default(ILicenseState<T>);
            if (!TryGetLicenseProperty(featureKey, out property))
            {
                return false;
            }
            // TryGetLicenseProperty checks the license state by default, so an inactive license
            // gives false whatever value is passed.
            return property.IsLicensed(value);
        }

        /// <summary>
        /// GetLicenseProperty returns license information about a feature in the provided licensing option.
        /// </summary>
        /// <remarks>
        /// <para>If the license property cannot be found, <see lang="false" /> is returned
        /// and <paramref name="property"/> will be the type's default value.
        /// If checkLicenseState is true, false will also be returned if the license state is not active.
        /// </para>
        /// </remarks>
        /// <param name="featureKey">The string identifier of the feature being queried</param>
        /// <param name="property">The license property we are trying to get.</param>
        /// <param name="checkLicenseState">Whether to check to see if the
        ///  license state is active or not</param>
        /// <returns><see lang="true"/> if we are able to get the property, <see lang="false"/> otherwise</returns>
        public static bool TryGetLicenseProperty<T>(string featureKey, out T property, 
            bool checkLicenseState = true)
        {
            bool gotProperty = false;

            property = default(T);
            
            ILogicalLicenseInfo info = GetLicenseInfo(featureKey);
            if (null == info) { return false; }
            if (null == info.Property) { return false; }
            // The type test comes before the cast, so a mismatched property returns false with
            // property still default(T) instead of reaching the catch.
            if (!typeof(T).IsAssignableFrom(info.Property.GetType()))
            {
                return false;
            }

            try
            {
                property = (T)(object)info.Property;
                gotProperty = true;
            }
            catch (Exception)
            {
                gotProperty = false;
            }

            if (checkLicenseState)
            {
                // property keeps the cast value even when an inactive state turns the result to
                // false.
                gotProperty &= info.State;
            }

            // For a non-nullable value type T this test is always true; it only rejects null for
            // reference and nullable types.
            gotProperty &= property != null;

            return gotProperty;
        }

        /// <summary>
        /// Helper function for getting a comparable licensed property value.
        /// </summary>
        /// <remarks>
        /// If the property value cannot be retrieved, <see langword="false"/> is returned and 
        /// <paramref name="value"/> is set to the type's default value.
        /// </remarks>
        /// <typeparam name="T">The type of the license value to retrieve</typeparam>
        /// <param name="featureKey">The long/short form for the licensed value to retrieve</param>
        /// <param name="value">[out] The actual value of the license property</param>
        /// <param name="checkLicenseState">true to ensure only valid license propert values are retrieved
        /// (return <see langword="false"/> if the property is inactive).</param>
        /// <returns><see langword="true"/> if the value is a valid licensed value, <see langword="false"/> otherwise</returns>
        public static bool TryGetLicensePropertyValue<T>(string featureKey, out T value, bool checkLicenseState = true)
            where T : IComparable
        {
            value = default(T);

            // Get the License info.
            ILogicalLicenseInfo info = GetLicenseInfo(featureKey);

            // A null info returns before the lock is taken. GetLicenseInfo has already taken and
            // released m_lock, so the cached handler can be cleared in between; that is why
            // ValidLicenseHandler is checked again inside the lock.
            if (null == info)
            {
                return false;              // No license found, so failure case.
            }

            // Holds the value type name; it is only built if no property is found.
            string typeName;

            // Try the license module
            lock (m_lock)
            {
                if (!ValidLicenseHandler)
                {
                    return false;
                }
                ILogicalLicenseProperty<T> property = null;
                // The handler's typed lookup is tried first; the untyped info.Property is only a
                // fallback.
                if (m_licenseHandler.TryGetLicenseProperty<T>(featureKey, out property))
                {
                    // value is assigned before the state check, so with checkLicenseState true an
                    // inactive license returns false but leaves the read value in value.
                    value = property.Value;
                    if (checkLicenseState)
                    {
                        return info.State;
                    }
                    else
                    {
                        return true;
                    }
                }
                // If this license has a property value, and it matches the type passed in, return it.
                else if (null != info.Property &&
                    typeof(T).IsAssignableFrom(info.Property.GetType()))
                {
                    try
                    {
                        // If ValueAsObject does not cast to T, the catch returns false and value
                        // stays default(T). As above, value is set even when an inactive state
                        // makes the result false.
                        value = (T)(info.Property.ValueAsObject);
                        if (checkLicenseState)
                        {
                            return info.State;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            // We have failed to find a property in the license.  Build the type name for reporting.
            typeName = (null == info || null == info.Property ? "<unknown>" : info.Property.ValueType.Name);

            return false;
        }

        #endregion


        //*************************************************************************************************
        /// <summary>
        /// To read the Product Family from the Registry see RegHelper.GetProductFamily.
        /// This Get still exists for backward compatibility.
        /// </summary>
        //*************************************************************************************************
        public static ProductFamilyEnum InstrumentProductFamily
        {
            get
            {
              // Reads the registry on each access; nothing is cached here.
              return RegHelper.GetProductFamily();
            }
        }

        #region License Inquiries

        //*************************************************************************************************
        /// <summary>
        /// Property indicating whether launching external programs is allowed.
        /// </summary>
        //*************************************************************************************************
        public static bool IsLaunchingProgramsAllowed
        {
            get
            {
                //Always launchable for factory accounts and OF image
                if (AccountUtils.IsFactory || IsOFImage)
                    return true;

                // ExcludeLaunchingPrograms is a restricting license: when it is active, launching
                // is forbidden.
                return !LicenseUtil.IsFeatureLicensed("ExcludeLaunchingPrograms");
            }
        }

        /// <summary>
        /// Determine whether the instrument supports Noisefloor Extended with Cal Data.
        /// This is false for simulated physics and factory accounts, otherwise it depends on the license.
        /// </summary>
        /// <returns></returns>
        public static bool IsNf2Valid()
        {
            // The GetService result is used directly, so this throws if no IxSAConfiguration is
            // registered. Simulated physics is checked before the account and the license.
            bool isSimulatedMode = InstrumentServiceProvider.GetService<IxSAConfiguration>().IsSimulatedPhysics;
            if (isSimulatedMode)
            {
                return false;
            }

            if (AccountUtils.IsFactory)
            {
                return false;
            }

            return LicenseUtil.isNf2Licensed();
        }
        
        /// <summary>
        /// Determines whether Noise Floor Extension with calibration is licensed.
        /// </summary>
        /// <returns></returns>
        public static bool isNf2Licensed()
        {
            bool NoisefloorExtensionLicensed;
            var nfVal = new NoiseFloorExtensionType();
            // The Boolean result is not used; when no value is found nfVal stays the enum's zero
            // value, and the comparison below decides from that.
            LicenseUtil.TryGetLicensePropertyValue("NoiseFloorExtension", out nfVal);

            // Any level at or above NoiseFloorExtensionWithCalibration counts, so this relies on
            // the numeric order of the enum members.
            NoisefloorExtensionLicensed = nfVal >= NoiseFloorExtensionType.NoiseFloorExtensionWithCalibration;

            return NoisefloorExtensionLicensed;
        }

        //*************************************************************************************************
        /// <summary>
        /// Determines whether there are any restrictions on the radio device amp, and returns them
        /// </summary>
        /// <remarks>
        /// In the world of virtual instrument, there isn't much need for restricting the number of radio devices,
        /// particularly for BTS and MS which collectively are the most significant.
        /// The only exception is the Signal Studio/VXG.
        /// </remarks>
        /// <param name="isBtsAllowed">returns whether BTS is allowed</param>
        /// <param name="isMsAllowed">returns whether MS is allowed</param>
        /// <returns>true if some restriction exists, false if both are allowed</returns>
        //*************************************************************************************************
        public static bool IsRadioDeviceRestricted(out bool isBtsAllowed, out bool isMsAllowed)
        {
            isBtsAllowed = false;
            isMsAllowed = false;

            var config = InstrumentServiceProvider.GetService<IxSAConfiguration>();
            // && binds tighter than ||, so this reads as (PXA1x20 with VSASigGen physics) or any
            // VectorXSeries; VectorXSeries is restricted whatever its physics.
            // InstrumentProductFamily reads the registry on each access.
            if (InstrumentProductFamily == ProductFamilyEnum.PXA1x20 && config.PhysicsImplementation == PhysicsImplementationEnum.VSASigGen
                || InstrumentProductFamily == ProductFamilyEnum.VectorXSeries )
            {
                // With no license handler the option list is empty, so both flags stay false and
                // the assertion below fires. Contains is a case-sensitive substring match: a list
                // holding "BTS" but not "MSS" sets only isBtsAllowed, and the method returns true.
                // The cached handler is read here without taking m_lock.
                var hwos = ValidLicenseHandler ? m_licenseHandler.GetHardwareOptionList(false) : string.Empty;
                if (hwos.Contains("BTS")) isBtsAllowed = true;
                if (hwos.Contains("MSS")) isMsAllowed = true;
            }
            else
            {
                isBtsAllowed = true;
                isMsAllowed = true;
            }
            // Fires when neither flag is set, for example in a restricted family with no handler
            // or with neither option in the list.
            AssertUtil.DebugAssert("Neither BTS nor MS is supported", isBtsAllowed|isMsAllowed);
            return !(isBtsAllowed && isMsAllowed);
        }

        //*************************************************************************************************
        /// <summary>
        /// Indicates whether the app is allowed disk access.
        /// </summary>
        /// <remarks>only OF image can break this rule </remarks>
        //*************************************************************************************************
        public static bool IsDiskAccessAllowed
        {
            // DisableDiskAccess is a restricting license; an active one blocks disk access unless
            // this is the OF image. The license is queried first, even on the OF image.
            get
            {
                //only OF image can break this rule
                return !LicenseUtil.IsFeatureLicensed("DisableDiskAccess")||IsOFImage;
            }
        }


        //*************************************************************************************************
        /// <summary>
        /// Indicates whether the instrument is the OF image.
        /// </summary>
        //*************************************************************************************************
        private static bool? _isOFImage;
        public static bool IsOFImage
        {
            get
            {
                // The result is worked out once and cached for the life of the process; concurrent
                // first reads may each probe the disk but reach the same answer.
                if(!_isOFImage.HasValue)
                {
                    // OF tools reside here on all images
                    string path = string.Empty;
                    // Only major versions 5 and 6 have a path. Any other version leaves path
                    // empty, Directory.Exists returns false for an empty string, and the
                    // instrument is not treated as the OF image.
                    switch (Environment.OSVersion.Version.Major)
                    {
                        case 5:
                            path = "C:\\Program Files\\Agilent\\SignalAnalysis\\OF Tools";
                            break;
                        case 6:
                            path = "C:\\Program Files\\Agilent\\OF_UTILS";
                            break;
                    }
                    
                    _isOFImage = System.IO.Directory.Exists(path);
                }
                return _isOFImage.Value;
            }
        }
#endregion 
//////////////////////////////////////////////////////////
#region CCL SCPI commands
        //*************************************************************************************************
        /// <summary>
        /// Return true if the instrument supports internal source - absolutely needed for some Installer queries like Cable Check.
        /// </summary>
        //*************************************************************************************************
        public static bool InstrumentSupportsInternalSource
        {
            get
            {
                // The signal source license is required, otherwise return false
                if (!LicenseUtil.IsFeatureLicensed("SignalSource"))
                    return false;

                // Both the SignalSource license and the family's McgIfDefined attribute are
                // required.
                if (Keysight.SA.InstConfInterfaces.ProductNames.ProductFamilyHasAttribute(InstrumentProductFamily,
                        Keysight.SA.InstConfInterfaces.XFamilyMisc.McgIfDefined))
                {
                    return true;
                }

                return false;
            }
        }
#endregion //SCPI STUFF


        //*************************************************************************************************
        /// <summary>
        /// Indicates whether the page file is set correctly if disk access is not allowed.
        /// If disk access is not allowed, but the page file is set incorrectly, then this app. does not
        /// start up (Error: SAPP_ERR_Invalid_PageFile_ConfdBeforeStartup, SAPP_ERR_Invalid_PageFile_ConfdBeforeStartup).
        /// </summary>
        //*************************************************************************************************
        public static bool IsPageFileStateCorrect
        {
            get
            {
                // The page file settings only matter when disk access is blocked.
                if (IsDiskAccessAllowed)
                    return true;

                int clearPageFileAtShutdown = 0;
                int disablePagingExecutive = 0;
                string[] pagingFiles = null;

                RegHelper.TryGetKeyValue(RegistryKeys.SessionManager_MemoryManagement, "ClearPageFileAtShutdown", out clearPageFileAtShutdown);
                RegHelper.TryGetKeyValue(RegistryKeys.SessionManager_MemoryManagement, "DisablePagingExecutive", out disablePagingExecutive);
                RegHelper.TryGetKeyValue(RegistryKeys.SessionManager_MemoryManagement, "PagingFiles", out pagingFiles, null);

                // Both registry values must be exactly 1; any other combination returns false.
                if (1 == clearPageFileAtShutdown && 1 == disablePagingExecutive)
                {
                    bool pageFileIsDisabled = true;

                    // A missing PagingFiles value or an empty list counts as the page file being
                    // disabled.
                    if (null == pagingFiles || 0 == pagingFiles.Length)
                        return pageFileIsDisabled;

                    // Whitespace-only entries are ignored, and one non-blank entry makes the state
                    // incorrect. For example {"", "  "} gives true and {"", "x"} gives false. A
                    // null element would throw on Trim.
                    foreach (string pagingFile in pagingFiles)
                    {
                        if (0 < pagingFile.Trim().Length)
                            pageFileIsDisabled = false;
                    }
                    return pageFileIsDisabled;
                }
                return false;
            }
        }

        
        /// <summary>
        /// Check if the hardware supports different input and output source.
        /// </summary>
        public static bool IsInputOutputDifFreqSupport
        {
            get
            {
                return LicenseUtil.IsFeatureLicensed("RF4");
            }
        }
    }
    //*************************************************************************************************
    /// <summary>
    /// This LicenseUtilWrapper was created to allow other Shared projects to use LicenseUtil.
    /// Creating a LicenseUtilWrapper is necessary because "XSA Instrument" project can not include LicenseUtil.
    /// </summary>
    /// <remarks>
    /// Due to inconsistencies in the location of LicenseUtil between different
    /// code trees, this class was also created to allow other shared projects
    /// to use LicenseUtil. Creating an instantiable wrapper as opposed to static
    /// access to LicenseUtil required least modifications to inheriting projects.
    /// </remarks>
    //*************************************************************************************************
    public class LicenseUtilWrapper : ILicenseUtilWrapper
    {
        ///<inheritdoc />
        public bool IsFeatureLicensed(string featureKey)
        {
            return LicenseUtil.IsFeatureLicensed(featureKey);
        }

        ///<inheritdoc />
        public bool IsAnyFeatureLicensed(string[] featureKeyList)
        {
            return LicenseUtil.IsAnyFeatureLicensed(featureKeyList);
        }

        ///<inheritdoc />
        public bool AreAllFeaturesLicensed(string[] featureKeyList)
        {
            return LicenseUtil.AreAllFeaturesLicensed(featureKeyList);
        }

        ///<inheritdoc />
        public ILogicalLicenseInfo GetLicenseInfo(string featureKey)
        {
            return LicenseUtil.GetLicenseInfo(featureKey);
        }

        ///<inheritdoc />
        public bool IsFlagLicensed<T>(string featureKey, T value)
        {
            return LicenseUtil.IsFlagLicensed<T>(featureKey, value);
        }

        ///<inheritdoc />
        public bool GetLicenseProperty<T>(string featureKey, out T property)
        {
            // checkLicenseState is left at its default of true, so an inactive license gives false
            // through the wrapper.
            return LicenseUtil.TryGetLicenseProperty<T>(featureKey, out property);
        }

        ///<inheritdoc />
        public bool GetLicensePropertyValue<T>(string featureKey, out T value) where T : IComparable
        {
            // checkLicenseState is left at its default of true, so an inactive license gives false
            // through the wrapper.
            return LicenseUtil.TryGetLicensePropertyValue<T>(featureKey, out value);
        }

        //*************************************************************************************************
        /// <summary>
        /// To read the Product Family from the Registry see RegHelper.GetProductFamily.
        /// This Get still exists for backward compatibility.
        /// </summary>
        //*************************************************************************************************
        public ProductFamilyEnum InstrumentProductFamily
        {
            get
            {
                return LicenseUtil.InstrumentProductFamily;
            }
        }

        
        /// <summary>
        /// Check if the hardware supports different input and output source.
        /// </summary>
        public bool IsInputOutputDifFreqSupport
        {
            get
            {
                // Goes through this instance's IsFeatureLicensed, which forwards to LicenseUtil,
                // so the result matches LicenseUtil.IsInputOutputDifFreqSupport.
                return IsFeatureLicensed("RF4");
            }
        }
    }
}
