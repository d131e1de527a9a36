using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;

namespace Keysight.SA.Data
{
    /// <summary>
    /// An enum parameter for Themes such as Generic, ColorBackground, BlueOutline, BlueOutline2, (and GrayWhite in the future).  
    /// All UI windows can be saved and recalled independently, whether the global Theme is set after, or before,
    /// the UI window was saved and recalled.
    /// </summary>
    public interface IUiThemeParameter : IEnumParameter<Themes>, IWrapAround
    {
        /// <summary>
        /// Sets whether the given UI window should be recalled using the global theme setting, or using
        /// the UI window specific theme setting.
        /// </summary>
        /// <param name="ui">The UI window the Theme save/recall setting should be set on.</param>
        /// <param name="saveRecallType">The setting specifying whether to recall using the global theme setting, or using
        /// the UI window's specific theme setting.</param>
        void SetUiSaveRecallType(UiType ui, SaveRecallType saveRecallType);
        
        /// <summary>
        /// Returns whether the given UI window should be recalled using the global theme setting, or using
        /// the UI window specific theme setting.
        /// </summary>
        /// <param name="ui">The UI window the Theme save/recall setting should be set on.</param>
        SaveRecallType GetUiSaveRecallType(UiType ui);
        
        /// <summary>
        /// Returns a list of all the <see cref="Themes"/> used in this application.
        /// </summary>
        IEnumerable<Themes> GetUiThemes();
        /// <summary>
        /// Untyped companion to GetUiThemes for consumers that need a sequence of object.
        /// </summary>
        IEnumerable<object> GetUiThemesAsObjects();
    }
}
