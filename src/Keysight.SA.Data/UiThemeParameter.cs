/*
 * Restricts a theme enum parameter to the themes valid for the current UI presentation. The
 * presentation type comes from the IPresentation service through CheckUiType, which every accessor
 * calls. It stays unresolved until the service exists; once found, the stored default and value
 * are remapped and any recorded save/recall type for that UI is applied. Later values, whether set
 * through the Value property or arriving through ValueChanged, go through CheckValue, which maps
 * them into the Winforms family or the Acrylic family. _internalSetInprocess keeps the change
 * handler from remapping during its own writes.
 */
using System;
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
    public class UiThemeParameter : EnumParameter<Themes>, IUiThemeParameter
    {
        /// <summary>
        /// True while this class writes the base value, so OnValueChanged skips the ValueChanged it
        /// triggers.
        /// </summary>
        bool _internalSetInprocess = false;
        /// <summary>
        /// While UnDefined, CheckValue passes every theme through unchanged.
        /// </summary>
        UiType _uiType = UiType.UnDefined;
        /// <summary>
        /// Can be filled before the UI type is known; CheckUiType applies the entry for the
        /// resolved UI.
        /// </summary>
        Dictionary<UiType, SaveRecallType> _uiSaveRecallType = new Dictionary<UiType, SaveRecallType>();
        public UiThemeParameter(Themes defaultValue = Themes.Winforms)
            : base(true, EnumUtils.GetEnumNullableDisplayName)
        {
            // Written without mapping; CheckUiType maps it if the UI type is already available.
            base.DefaultValue = defaultValue;
            CheckUiType();
            Value = DefaultValue;
            // Subscribed after the first assignment, so construction does not run the handler.
            this.ValueChanged += OnValueChanged;
        }
        protected override bool CanCloneMembers { get { return false; } }
        protected override EnumParameter CreateSimilar(bool autoGenerateMembers, EnumDisplayNameDelegate displayNameGetMethod)
        {
            // Ignores both arguments and always builds a parameter with the Winforms default.
            return new UiThemeParameter();
        }
        /// <summary>
        /// Winforms and Air themes stay as they are, Acrylic maps to Winforms, AcrylicH maps to
        /// WinformsH, and any other value maps to Winforms.
        /// </summary>
        private Themes ToWinformsXA(Themes value)
        {
            switch (value)
            {
                case Themes.Winforms:
                case Themes.WinformsH:
                case Themes.Air:
                case Themes.AirH:
                    return value;
                case Themes.Acrylic:
                    return Themes.Winforms;
                case Themes.AcrylicH:
                    return Themes.WinformsH;
                default:
                    return Themes.Winforms;
            }
        }
        /// <summary>
        /// Winforms and Air map to Acrylic, their H variants map to AcrylicH, and the Acrylic
        /// themes stay as they are.
        /// </summary>
        private Themes ToWpfXA(Themes value)
        {
            switch (value)
            {
                case Themes.Winforms:
                case Themes.Air:
                    return Themes.Acrylic;
                case Themes.WinformsH:
                case Themes.AirH:
                    return Themes.AcrylicH;
                case Themes.Acrylic:
                case Themes.AcrylicH:
                    return value;
                default:
                    return Themes.Winforms;
            }
        }
        void CheckUiType()
        {
            // Resolved once; after that every accessor returns here at once.
            if (_uiType != UiType.UnDefined) return;
            var iPresentation = InstrumentServiceProvider.GetService<IPresentation>();
            // With no service yet, the type stays UnDefined and the next accessor tries again.
            if (iPresentation == null) return;
            _uiType = iPresentation.CurrentPresentation;
            AdjustDefaultValueForUI();
            AdjustValueForUI();
            if (_uiSaveRecallType.ContainsKey(_uiType))
            {
                this.SaveRecallType = (int)_uiSaveRecallType[_uiType];
            }
        }

        private Themes CheckValue(Themes value)
        {
            switch (_uiType)
            {
                case UiType.UnDefined:
                    return value;
                case UiType.Winforms:
                    return ToWinformsXA(value);
                case UiType.Wpf:
                    return ToWpfXA(value);
            }
            return value;
        }
        void OnValueChanged(object sender, EventArgs e)
        {
            if (_internalSetInprocess) return;
            _internalSetInprocess = true;
            CheckUiType();
            AdjustValueForUI();
            _internalSetInprocess = false;
        }
        void AdjustDefaultValueForUI()
        {
            var defaultValue = base.DefaultValue;
            var checkedValue = CheckValue(defaultValue);
            // Writes back only when the mapping changes the value.
            if (defaultValue != checkedValue) base.DefaultValue = checkedValue;
        }
        void AdjustValueForUI()
        {
            var value = base.Value;
            var checkedValue = CheckValue(value);
            if (value != checkedValue) base.Value = checkedValue;
        }
        new public Themes DefaultValue
        {
            get
            {
                CheckUiType();
                return base.DefaultValue;
            }
            set
            {
                CheckUiType();
                base.DefaultValue = CheckValue(value);
            }
        }

        new public Themes Value
        {
            get
            {
                CheckUiType();
                return base.Value;
            }
            set
            {
                // The flag is raised before the base write, so the ValueChanged it raises does not
                // map the value a second time.
                _internalSetInprocess = true;
                CheckUiType();
                base.Value = CheckValue(value);
                _internalSetInprocess = false;
            }
        }
        new public Themes PreviousValue
        {
            get
            {
                CheckUiType();
                return base.PreviousValue;
            }
        }

        public void SetUiSaveRecallType(UiType ui, SaveRecallType saveRecallType)
        {
            if (_uiSaveRecallType.ContainsKey(ui))
            {
                _uiSaveRecallType[ui] = saveRecallType;
            }
            else
            {
                _uiSaveRecallType.Add(ui, saveRecallType);
            }

            // The save/recall type is applied now only if this is the resolved UI; otherwise it
            // waits in the dictionary for CheckUiType.
            if (_uiType == ui && base.SaveRecallType != (int)saveRecallType)
            {
                base.SaveRecallType = (int)saveRecallType;
            }
        }
        public SaveRecallType GetUiSaveRecallType(UiType ui)
        {
            if (_uiSaveRecallType.ContainsKey(ui))
            {
                return _uiSaveRecallType[ui];
            }
            else
                return Agilent.SA.Serialize.SaveRecallType.OnAllTime;
        }
        public IEnumerable<Themes> GetUiThemes()
        {
            List<Themes> themes = new List<Themes>();
            CheckUiType();
            // The list matches what CheckValue can produce for the resolved UI; before resolution
            // it contains every enum member.
            switch (_uiType)
            {
                case UiType.UnDefined:
                    // in Model  Get All Themes
                    foreach (Themes item in System.Enum.GetValues(typeof(Themes)))
                        themes.Add(item);
                    break;
                case UiType.Winforms:
                    themes.Add(Themes.Winforms);
                    themes.Add(Themes.WinformsH);
                    themes.Add(Themes.Air);
                    themes.Add(Themes.AirH);
                    break;
                case UiType.Wpf:
                    themes.Add(Themes.Acrylic);
                    themes.Add(Themes.AcrylicH);
                    break;
                default:
                    break;
            }
            return themes;
        }
        /// <summary>
        /// Returns the same themes as GetUiThemes, boxed as objects.
        /// </summary>
        public IEnumerable<object> GetUiThemesAsObjects()
        {
            List<object> retList = new List<object>();
            foreach (Themes val in GetUiThemes())
                retList.Add(val);
            return retList;
        }
    }
}
