/*
 * Turns enum values into user-facing text, SCPI names, usage flags and EnumMemberInfo entries,
 * reading attributes from the per-value LocalizableEnumAttributeEntry objects that EnumAttribCache
 * holds. Most text getters try the LocalizeableGuiNameAttribute first, then GuiNameAttribute, and
 * end with a caller default; exceptions are swallowed, so a failed lookup looks the same as a
 * missing attribute. The presentation mode reported by the IPresentation service decides whether
 * display names come from the panel-view usage lookups or from the plain GUI names. The
 * member-info builders hand GetEnumNullableDisplayName to EnumMemberInfo as a delegate, not as a
 * resolved string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Keysight.Ccl.Api.UI;
using Keysight.SA.Data;
using Agilent.SA.Types;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Utils
{
    public class EnumUtils
    {
        /// <summary>
        /// Constructing a DiagTraceSwitch adds it to that class's static catalog under "EnumUtils"
        /// when EnumUtils is initialized, so its level can be read or changed by name through
        /// DiagTraceSwitch.GetTraceLevel and SetTraceLevel.
        /// </summary>
        private static TraceSwitch m_debug = new DiagTraceSwitch( "EnumUtils", "Control debug output verbosity for EnumUtils" );
        public static TraceSwitch DebugSwitch { get { return m_debug; } }
    
        /// <summary>
        /// Asks the service provider on every read, with no caching; when no IPresentation service
        /// is available it reports PanelView, so callers take their non-touch branch.
        /// </summary>
        public static UiType CurrentUiType
        {
            get
            {
                IPresentation presentationService = InstrumentServiceProvider.GetService<IPresentation>();
                return ( presentationService == null ) ? UiType.PanelView : presentationService.CurrentPresentation;
            }
        }

        /// <summary>
        /// In touch mode this returns the PV_Short panel-view text, otherwise the GUI short name
        /// (Readback, or ShortForm as fallback). No default is passed, so the result is null when
        /// neither attribute is found.
        /// </summary>
        public static string GetEnumNullableDisplayName(Enum enumValue)
        {

            if (CurrentUiType == UiType.Touch)
            {
                return GetPanelViewShortLabel(enumValue);
            }
            return GetGuiShortName(enumValue);
                
        }
        /// <summary>
        /// Long counterpart of GetEnumNullableDisplayName: PV_Long panel-view text in touch mode,
        /// otherwise Label or LongForm, and null when no attribute is found.
        /// </summary>
        public static string GetEnumNullableLabel(Enum enumValue)
        {
            if (CurrentUiType == UiType.Touch)
            {
                return GetPanelViewLongLabel(enumValue);
            }

            return GetGuiName(enumValue);

        }
        public static bool IsTouchUI
        {
            get { return CurrentUiType.Equals(UiType.Touch); }
        }
        /// <summary>
        /// Only the localizable attribute carries usage flags; without it, or on any exception, the
        /// result is zero, meaning no flags.
        /// </summary>
        public static UIUsage GetUsageFlags(Enum enumValue)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    return localAttr.UsageFlags;
                }
            }
            catch (Exception)
            {
            }
            return (UIUsage)0;
        }
        /// <summary>
        /// Resolution order is Label of the localizable attribute, then LongForm of
        /// GuiNameAttribute, then defaultValue. If the localizable attribute exists but its Label
        /// is null, null is returned and defaultValue is not used.
        /// </summary>
        public static string GetGuiName(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Label;
                    DebugReportLocalizableText("GetGuiName", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.LongForm;
                        DebugReportNonLocalizableText("GetGuiName", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// Same order as GetGuiName but with the short texts: Readback, then ShortForm, then
        /// defaultValue.
        /// </summary>
        public static string GetGuiShortName(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Readback;
                    DebugReportLocalizableText("GetGuiShortName", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.ShortForm;
                        DebugReportNonLocalizableText("GetGuiShortName", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// Ignores the localizable attribute so the text does not change with language; with no
        /// GuiNameAttribute the member name is returned, e.g. a member named Auto yields "Auto".
        /// </summary>
        public static string GetGuiInvariantName(Enum enumValue)
        {
            try
            {
                GuiNameAttribute attr = FindGuiNameAttribute(enumValue);
                if (attr != null)
                {
                    string enumString = attr.ShortForm;
                    DebugReportNonLocalizableText("GetGuiInvariantName", enumValue, enumString);
                    return enumString;
                }
            }
            catch (Exception)
            {
            }

            return enumValue.ToString();
        }
        /// <summary>
        /// Uses the same pair of texts as GetGuiName: Label, then LongForm, then defaultValue.
        /// </summary>
        public static string GetSoftkeyLabel(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Label;
                    DebugReportLocalizableText("GetSoftkeyLabel", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.LongForm;
                        DebugReportNonLocalizableText("GetSoftkeyLabel", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// Title from the localizable attribute, otherwise ShortForm, otherwise defaultValue.
        /// </summary>
        public static string GetSoftpanelTitle(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Title;
                    DebugReportLocalizableText("GetSoftpanelTitle", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.ShortForm;
                        DebugReportNonLocalizableText("GetSoftpanelTitle", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// Readback from the localizable attribute, but LongForm as fallback, unlike
        /// GetGuiShortName, which falls back to ShortForm.
        /// </summary>
        public static string GetSoftkeyReadback(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Readback;
                    DebugReportLocalizableText("GetSoftkeyReadback", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.LongForm;
                        DebugReportNonLocalizableText("GetSoftkeyReadback", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// Abbreviation from the localizable attribute, otherwise ShortForm, otherwise
        /// defaultValue.
        /// </summary>
        public static string GetGuiAbbreviation(Enum enumValue, string defaultValue = null)
        {
            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.Abbreviation;
                    DebugReportLocalizableText("GetGuiAbbreviation", enumValue, enumString);
                    return enumString;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        string enumString = attr.ShortForm;
                        DebugReportNonLocalizableText("GetGuiAbbreviation", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// FindString reports in foundUsage which usage its string actually matched. With
        /// exactMatchOnly set, the string is kept only when foundUsage contains every bit of the
        /// requested usage; asking for PV_Hint and getting back a string matched under another
        /// usage therefore returns defaultValue. Exact-match requests also skip GuiNameAttribute
        /// entirely, because it only offers LongForm and ShortForm.
        /// </summary>
        public static string GetPanelViewTextByUsage(Enum enumValue, UIUsage usage, string defaultValue = null, bool exactMatchOnly = false)
        {
            UIUsage foundUsage = UIUsage.PanelView;

            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    string enumString = localAttr.FindString(usage, out foundUsage);

                    if (exactMatchOnly && (foundUsage & usage) != usage)
                    {
                        enumString = defaultValue;
                        DebugReportDefaultText("GetPanelViewText", enumValue, enumString, string.Format("Exact match for {0} not found", usage));
                    }
                    else
                    {
                        DebugReportLocalizableText("GetPanelViewText", enumValue, enumString);
                    }

                    return enumString;
                }
                else if(!exactMatchOnly)
                {
                    // Reached only when exactMatchOnly is false and no localizable attribute
                    // exists.
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);
                    if (attr != null)
                    {
                        // The PopupMenu bit alone chooses the text: a request without it gets
                        // ShortForm even when it asks for a long label.
                        string enumString = (usage & UIUsage.PopupMenu) != 0 ? attr.LongForm : attr.ShortForm;
                        DebugReportNonLocalizableText("GetPanelViewText", enumValue, enumString);
                        return enumString;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when no usable attribute was found, when an exact-match request has no
            // localizable attribute, or after a swallowed exception.
            DebugReportDefaultText("GetPanelViewText", enumValue, defaultValue, "Attribute not found");
            return defaultValue;
        }
        public static string GetPanelViewLongLabel(Enum enumValue, string defaultValue = null)
        {
            return GetPanelViewTextByUsage(enumValue, UIUsage.PV_Long, defaultValue);
        }
        public static string GetPanelViewShortLabel(Enum enumValue, string defaultValue = null)
        {
            return GetPanelViewTextByUsage(enumValue, UIUsage.PV_Short, defaultValue);
        }
        /// <summary>
        /// Hints and notes use an exact match, so an entry without that text yields defaultValue
        /// instead of a label standing in for it.
        /// </summary>
        public static string GetPanelViewHint(Enum enumValue, string defaultValue = null)
        {
            return GetPanelViewTextByUsage(enumValue, UIUsage.PV_Hint, defaultValue, true);
        }
        public static string GetPanelViewNote(Enum enumValue, string defaultValue = null)
        {
            return GetPanelViewTextByUsage(enumValue, UIUsage.PV_Note, defaultValue, true);
        }
        /// <summary>
        /// Fills three texts from one attribute lookup. With a localizable attribute, longLabel
        /// takes whatever FindString returns for PV_Long without an exact-match test, while hint
        /// and note are kept only on an exact match. With only GuiNameAttribute, longLabel is
        /// LongForm and hint and note stay null.
        /// </summary>
        public static void GetPanelViewLongNoteHint(Enum enumValue, out string longLabel, out string hint, out string note)
        {
            UIUsage foundUsage = UIUsage.PanelView;

            // Assigned before the try block so the out parameters already hold usable values, the
            // member name and nulls, on any early exit or exception.
            longLabel = enumValue.ToString();
            hint = null;
            note = null;

            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    longLabel = localAttr.FindString(UIUsage.PV_Long, out foundUsage);
                    DebugReportLocalizableText("[Long Label] GetPanelViewLongNoteHint", enumValue, longLabel);

                    hint = localAttr.FindString(UIUsage.PV_Hint, out foundUsage);
                    // Same exact-match test as in GetPanelViewTextByUsage: every PV_Hint bit must
                    // be present in foundUsage, or the returned text is discarded.
                    if ((foundUsage & UIUsage.PV_Hint) == UIUsage.PV_Hint)
                    {
                        DebugReportLocalizableText("[Hint] GetPanelViewLongNoteHint", enumValue, hint);
                    }
                    else
                    {
                        hint = null;
                        DebugReportDefaultText("[Hint] GetPanelViewLongNoteHint", enumValue, hint, "No exact match for PV_Hint");
                    }

                    note = localAttr.FindString(UIUsage.PV_Note, out foundUsage);
                    if ((foundUsage & UIUsage.PV_Note) == UIUsage.PV_Note)
                    {
                        DebugReportLocalizableText("[Note] GetPanelViewLongNoteHint", enumValue, note);
                    }
                    else
                    {
                        note = null;
                        DebugReportDefaultText("[Note] GetPanelViewLongNoteHint", enumValue, note, "No exact match for PV_Note");
                    }
                    return;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);
                    if( attr != null )
                    {
                        longLabel = attr.LongForm;
                        DebugReportNonLocalizableText("[Long Label] GetPanelViewLongNoteHint", enumValue, longLabel);
                        DebugReportDefaultText("[Hint & Note] GetPanelViewLongNoteHint", enumValue, null, "No localizable attribute found");
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }

            DebugReportDefaultText("[Long Label] GetPanelViewLongNoteHint", enumValue, longLabel, "Attribute not found");
            DebugReportDefaultText("[Hint & Note] GetPanelViewLongNoteHint", enumValue, null, "Attribute not found");
        }
        /// <summary>
        /// Tells whether a displayed string names enumValue. A localizable attribute is matched by
        /// IsLocalizedString over the usage mask. With only GuiNameAttribute, the PopupMenu bit
        /// compares LongForm and PV_Short or Softkey compares ShortForm; the default mask includes
        /// PV_Short, so ShortForm is what gets compared. When GuiNameAttribute exists and neither
        /// compare hits, false is returned without trying defaultEnumText.
        /// </summary>
        public static bool DoesStringIdValue(string localizedString, Enum enumValue, UIUsage usage = UIUsage.PV_Long | UIUsage.PV_Short | UIUsage.PanelView, string defaultEnumText = null)
        {
            // An empty or null string never identifies a value, even when the fallback text would
            // also be empty.
            if(string.IsNullOrEmpty(localizedString))
            {
                return false;
            }

            UIUsage foundUsage = (UIUsage)0;

            try
            {
                LocalizeableGuiNameAttribute localAttr = FindLocalizableGuiNameAttribute(enumValue);

                if (localAttr != null)
                {
                    bool ret = localAttr.IsLocalizedString(localizedString, out foundUsage, usage);
                    return ret;
                }
                else
                {
                    GuiNameAttribute attr = FindGuiNameAttribute(enumValue);

                    if (attr != null)
                    {
                        if ((usage & UIUsage.PopupMenu) != 0 && attr.LongForm == localizedString)
                        {
                            return true;
                        }
                        else if ((usage & (UIUsage.PV_Short | UIUsage.Softkey)) != 0 && attr.ShortForm == localizedString)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached only when neither attribute was found or a lookup threw. A null
            // defaultEnumText means the member name, so member Auto matches "Auto"; passing an
            // empty string turns this fallback off.
            if (defaultEnumText == null)
            {
                defaultEnumText = enumValue.ToString();
            }

            if (!string.IsNullOrEmpty(defaultEnumText) && localizedString == defaultEnumText)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reads ScpiName straight from the cached entry instead of from one of the GUI attributes;
        /// a null name or any exception yields defaultValue.
        /// </summary>
        public static string GetScpiName(Enum enumValue, string defaultValue = null)
        {
            try
            {

                EnumAttributeCache<LocalizableEnumAttributeEntry> enumAttribs = EnumAttribCache.GetInstance<LocalizableEnumAttributeEntry>();
                string scpiName = enumAttribs.GetValueEntry(enumValue).ScpiName;
                if (scpiName != null)
                {
                    return scpiName;
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
        /// <summary>
        /// The constraint cannot require an enum, so a non-enum T is caught at run time and returns
        /// without adding anything. Each member is boxed, turned into an EnumMemberInfo with its
        /// invariant name, SCPI name and Int32 value, and appended to enumParam.Members; existing
        /// entries are kept and duplicates are not checked. Convert.ToInt32 throws
        /// OverflowException for values outside the Int32 range, and because Select is lazy that
        /// happens inside the foreach, after earlier members were already added.
        /// </summary>
        public static void SetEnumMembers<T>( IEnumerable<T> members, IEnumParameter enumParam )
            where T : struct, IConvertible
        {
            if (!(typeof(T).IsEnum))
            {
                return;
            }

            IEnumerable<EnumMemberInfo> enumMembers = members.OfType<object>().Select<object, EnumMemberInfo>(member => 
                new EnumMemberInfo(member, EnumUtils.GetGuiInvariantName((Enum)member), EnumUtils.GetEnumNullableDisplayName, EnumUtils.GetScpiName((Enum)member), Convert.ToInt32(member), true, true));

            foreach (EnumMemberInfo memberInfo in enumMembers)
            {
                enumParam.Members.Add(memberInfo);
            }
        }
        /// <summary>
        /// Builds the same kind of entry as SetEnumMembers for a single value, without supplying an
        /// integer value.
        /// </summary>
        public static EnumMemberInfo CreateEnumMemberInfo(Enum enumValue, bool enabled)
        {
            string guiInvariantName = GetGuiInvariantName(enumValue);
            string scpiName = GetScpiName(enumValue);
            return new EnumMemberInfo(enumValue, guiInvariantName, GetEnumNullableDisplayName, scpiName, enabled, true);
        }

        /// <summary>
        /// Like the overload above, but passes the caller's integer value through instead of
        /// deriving one.
        /// </summary>
        public static EnumMemberInfo CreateEnumMemberInfo(Enum enumValue, int enumInt, bool enabled)
        {
            string guiInvariantName = GetGuiInvariantName(enumValue);
            string scpiName = GetScpiName(enumValue);
            return new EnumMemberInfo(enumValue, guiInvariantName, GetEnumNullableDisplayName, scpiName, enumInt, enabled, true);
        }
        /// <summary>
        /// True only when every bit of flagValue is set in value: for value 6 (binary 110), flag 2
        /// gives 6 &amp; 2 = 2, so true; flag 3 gives 6 &amp; 3 = 2, not 3, so false. A zero flag
        /// is always reported as set.
        /// </summary>
        public static bool IsFlagSet<T>(T value, Enum flagValue ) where T:struct
        {
            int valueInt = Convert.ToInt32(value);
            int flagInt = Convert.ToInt32(flagValue);

            return (valueInt & flagInt) == flagInt;

        }
        /// <summary>
        /// Fetches the value's cached entry and returns its localizable attribute, or null when the
        /// lookup throws; FindGuiNameAttribute repeats the same cache lookup for the other
        /// attribute.
        /// </summary>
        private static LocalizeableGuiNameAttribute FindLocalizableGuiNameAttribute(Enum enumValue)
        {
            try
            {
                EnumAttributeCache<LocalizableEnumAttributeEntry> enumAttribs = EnumAttribCache.GetInstance<LocalizableEnumAttributeEntry>();
                LocalizableEnumAttributeEntry attribEntry = enumAttribs.GetValueEntry(enumValue);

                return attribEntry.LocalizeableGuiNameAttr;
            }
            catch (Exception)
            {
            }

            return null;
        }
        private static GuiNameAttribute FindGuiNameAttribute(Enum enumValue)
        {
            try
            {
                EnumAttributeCache<LocalizableEnumAttributeEntry> enumAttribs = EnumAttribCache.GetInstance<LocalizableEnumAttributeEntry>();
                LocalizableEnumAttributeEntry attribEntry = enumAttribs.GetValueEntry(enumValue);

                return attribEntry.GuiNameAttr;
            }
            catch (Exception)
            {
            }

            return null;
        }
        private static void DebugReportLocalizableText(string method, Enum enumValue, string enumText)
        {
        }
        private static void DebugReportDefaultText(string method, Enum enumValue, string enumText, string reason)
        {
        }
        private static void DebugReportNonLocalizableText(string method, Enum enumValue, string enumText)
        {
        }


    }
}
