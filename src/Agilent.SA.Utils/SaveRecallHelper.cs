#pragma warning disable 0649 // suppress "Field is never assigned to" warnning

using System;
using System.IO;

using Agilent.SA.InstInterfaces;
using Agilent.SA.PlatformDatabase;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;

using Keysight.Ccl.Api;
using Keysight.SA.InstConfInterfaces;
using Agilent.Scpi.DynamicCommunication;
using System.Security.AccessControl;

namespace Agilent.SA.Utils
{
    public class SaveRecallHelper
    {
        public const string InstrumentFolderName = @"Instrument";
        private const string PonPersistentFileSuffix = "PowerOnPersistents.bin";
        private const string LastStateFileSuffix     = "LastState.bin";
        /// <summary>
        /// A relative path that Path.Combine appends to a base folder. CheckForInvalidQuicksavePath
        /// matches saved paths ending in it, ignoring case.
        /// </summary>
        private const string DefaultQuicksaveSubpath = @"SA\screen\Screen_0000.png";
        private const string FOLDER_NAME_FOR_STATE = "state";
        private const string FOLDER_NAME_FOR_DATA = "data";
        private const string FOLDER_NAME_FOR_SEQUENCE = "Sequences";
        private const string FOLDER_NAME_FOR_WAVEFORM_SEQUENCE = "WFMSequence";
        private const string FOLDER_NAME_FOR_SCREEN_CONFIG = "ScreenConfig";
        private const string FOLDER_NAME_FOR_USERVIEWS = "UserViews";
        
        private static string _personalFolder;

        static SaveRecallHelper()
        {
            // The registration lets a static reset clear the cached folder, so the next
            // GetPersonalFolder looks it up again.
            StaticResetHandler.Register(typeof(SaveRecallHelper), new StaticResetDelegate(StaticReset));
        }

        private static void StaticReset()
        {
            _personalFolder = null;
        }

        public static string PonPersistentFile
        {
            get
            { 
                return AddConfigNameToFilename(PonPersistentFileSuffix); 
            }
        }
        public static string PowerOnLastStateFile
        {
            get
            { 
                return AddConfigNameToFilename(LastStateFileSuffix); 
            }
        }

        /// <summary>
		/// Gets the power-on persistent file name for an application.
		/// </summary>
		/// <param name="appName">The app name.</param>
		/// <returns>The power-on persistent file name.</returns>
		public static string GetBwcPonPersistentFile(string appName) 
        {
            // No separator is added, so "SA" gives "SAPowerOnPersistents.bin".
            return appName + PonPersistentFileSuffix; 
        }

        /// <summary>
        /// Gets the state subfolder within an application folder.
        /// </summary>
        /// <param name="app">Name of the Application.</param>
        /// <returns>Directory path.</returns>
        public static string GetStateDefaultDirectory(string app)
        {
            string personalFolder = GetPersonalFolder();
            return Path.Combine(Path.Combine(personalFolder, app), FOLDER_NAME_FOR_STATE);
        }

	    /// <summary>
        /// Gets the folder under which the application folders reside.
        /// </summary>
        /// <param name="spclFolderOption"></param>
        /// <returns>Directory path.</returns>
        public static string GetPersonalFolder(Environment.SpecialFolderOption spclFolderOption = Environment.SpecialFolderOption.None)
        {
            // The result is cached, so spclFolderOption only takes effect on the first call after
            // a reset.
            if (string.IsNullOrEmpty(_personalFolder))
            {
                string personalFolder = string.Empty;

                try
                {
                    personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, spclFolderOption);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.PublishException("Failed to get Environment.SpecialFolder.Personal folder (\"My Documents\").", ex);
                }

                // An empty result is returned without caching, so the lookup is retried on the
                // next call.
                if (string.IsNullOrEmpty(personalFolder))
                {
                    return personalFolder;
                }

                // When this folder exists the Documents folder itself is used, with no vendor
                // subfolder.
                if (Directory.Exists(@"E:\AlignDataStorage"))
                {
                    _personalFolder = personalFolder;
                }
                else
                {
                    string preferredPath = Path.Combine(personalFolder, "Keysight", InstrumentFolderName); // preferred path
                    string legacyPath = Path.Combine(personalFolder, "Agilent", InstrumentFolderName); //legacy path
                    // The preferred subfolder wins over the legacy one when both exist.
                    if (Directory.Exists(preferredPath))
                    {
                        _personalFolder = preferredPath;
                    }
                    else if (Directory.Exists(legacyPath))  //legacy path for backward compatibility
                    {
                        _personalFolder = legacyPath;
                    }
                    else //neither exists....
                    {
                        try
                        {
                            Directory.CreateDirectory(preferredPath);
                        }
                        catch (Exception ex)
                        {
                            MessageLogger.Instance.PublishException("Failed to create personal folder: " + preferredPath, ex);
                        }
                        // Cached even when creation failed, so later calls return the same path
                        // without retrying.
                        _personalFolder = preferredPath;     //return the preferred path
                    }
                    
                }     
            }
            return _personalFolder;
        }

        /// <summary>
		/// Gets the data subfolder within an application folder.
		/// </summary>
		/// <param name="app">Name of the Application.</param>
		/// <returns>Directory path.</returns>
		public static string GetDataDefaultDirectory(string app)
        {
            string personalFolder = GetPersonalFolder();
            return Path.Combine(Path.Combine(personalFolder, app), FOLDER_NAME_FOR_DATA);
        }

        /// <summary>
        /// Gets the userview folder in the personal folder.
        /// </summary>
        /// <returns>Directory path.</returns>
        public static string GetUserViewDefaultDirectory()
        {
            string personalFolder = GetPersonalFolder();
            return Path.Combine(personalFolder, FOLDER_NAME_FOR_USERVIEWS);
        }

        /// <summary>
        /// Gets the default QuickSave subpath.
        /// </summary>
        /// <returns>Path to subfolder for use with QuickSave.</returns>
        public static string GetQuickSaveDefaultSubpath()
        {
            return DefaultQuicksaveSubpath;
        }


        /// <summary>
        /// There have been cases when someone saved a quicksave path on their network drive and then
        /// lost network connection moving to a new location. SA will be in a perpetual state where it cannot create a QuickSave file
        /// and cannot recover. 
        /// This method will check for a path that ends in the default quicksave sub path (SA/Screen/Screen_0000.png) and make sure
        /// we can access the parent directory. If not, reset to default (\My Documents\SA\screen\Screen_0000.png)
        /// </summary>
        public static void CheckForInvalidQuicksavePath()
        {
            ISystemState state = InstrumentServiceProvider.GetService<ISystemApplication>() as ISystemState;
            if (state.SavedPath.EndsWith(SaveRecallHelper.GetQuickSaveDefaultSubpath(), StringComparison.OrdinalIgnoreCase))
            {
                string directoryPath = Path.GetDirectoryName(state.SavedPath);
                try
                {
                    // Used only as a probe: any failure to read the directory's access control
                    // counts as unreachable.
                    DirectorySecurity permissions = Directory.GetAccessControl(directoryPath);
                }
                catch 
                {
                    // The reset uses the Documents folder directly, not GetPersonalFolder. A saved
                    // path already under it is left unchanged, even if unreachable.
                    string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!state.SavedPath.StartsWith(defaultPath, StringComparison.OrdinalIgnoreCase))
                    {
                        state.SavedPath = Path.Combine(defaultPath, SaveRecallHelper.GetQuickSaveDefaultSubpath());
                    }
                }
            }

        }

        /// <summary>
        /// Gets the System folder.
        /// </summary>
        /// <returns>Directory path.</returns>
        public static string SystemDirectory
        {
            get
            {
                string personalFolder = GetPersonalFolder();
                string sysdir = Path.Combine(personalFolder, "system");

                // The folder is created on every access if missing. Failures to create it
                // propagate to the caller.
                if (!Directory.Exists(sysdir))
                {
                    Directory.CreateDirectory(sysdir);
                }

                return sysdir;
            }
        }
        /// <summary>
        /// Gets the folder name for state.
        /// </summary>
        /// <value>The folder name for state.</value>
        public static string FolderNameForState
        {
            get
            {
                return FOLDER_NAME_FOR_STATE;
            }
        }

        public static string FolderNameForSequence
        {
            get
            {
                return FOLDER_NAME_FOR_SEQUENCE;
            }
        }

        public static string FolderNameForUserViews
        {
            get
            {
                return FOLDER_NAME_FOR_USERVIEWS;
            }
        }

        public static string FolderNameForScreenConfig
        {
            get
            {
                return FOLDER_NAME_FOR_SCREEN_CONFIG;
            }
        }

        public static string FolderNameForWaveformSequence
        {
            get
            {
                return FOLDER_NAME_FOR_WAVEFORM_SEQUENCE;
            }
        }

		public static string AddConfigNameToFilename(string originalFilename)
		{
			string configPrefix = string.Empty;
			IxSAConfiguration saConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>();
			if (saConfig != null && saConfig.IsCurrentProcessConfigDisplayable)
            {
                configPrefix = saConfig.CurrentProcessConfig.ConfigurationName;

                if (!string.IsNullOrEmpty(configPrefix))
                {
                    configPrefix += "_";
                }
            }

            // Example: configuration name "Alt" gives "Alt_LastState.bin". Without a displayable
            // configuration, or with an empty name, the file name is returned unchanged.
            return configPrefix + originalFilename;
		}
    }
}
