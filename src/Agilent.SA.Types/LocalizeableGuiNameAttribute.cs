namespace Agilent.SA.Types
{
    using System;

    /// <summary>
    /// The localized texts of an enum member: its label (long form, popup menus, softkeys), readback
    /// (short form), title, abbreviation, and panel-view hint and note.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizeableGuiNameAttribute : Attribute
    {
        /// <summary>
        /// Title and Abbreviation start as the readback. Hint and Note stay null, so FindString
        /// falls back to the label for them.
        /// </summary>
        public LocalizeableGuiNameAttribute(string label, string readback)
        {
            Label = label;
            Readback = readback;
            Title = readback;
            Abbreviation = readback;
            UsageFlags = UIUsage.PanelView | UIUsage.PV_Long | UIUsage.PV_Short;
        }

        public string Label { get; set; }

        public string Readback { get; set; }

        public string Title { get; set; }

        public string Abbreviation { get; set; }

        public string Hint { get; set; }

        public string Note { get; set; }

        public UIUsage UsageFlags { get; set; }

        /// <summary>
        /// The text for the usage: the hint, the note or the readback when asked for and present,
        /// else the label. <paramref name="foundUsage"/> tells which was found.
        /// </summary>
        public string FindString(UIUsage usage, out UIUsage foundUsage)
        {
            // Priority is hint, then note, then readback, then label. A null text falls through to
            // the next one.
            if ((usage & UIUsage.PV_Hint) != 0 && Hint != null)
            {
                foundUsage = UIUsage.PV_Hint;
                return Hint;
            }
            if ((usage & UIUsage.PV_Note) != 0 && Note != null)
            {
                foundUsage = UIUsage.PV_Note;
                return Note;
            }
            // Softkey requests also get the readback, but foundUsage reports PV_Short.
            if ((usage & (UIUsage.PV_Short | UIUsage.Softkey)) != 0 && Readback != null)
            {
                foundUsage = UIUsage.PV_Short;
                return Readback;
            }
            foundUsage = UIUsage.PanelView | UIUsage.PV_Long;
            return Label;
        }

        /// <summary>
        /// True when the text is one of the member's texts for the usages asked for.
        /// </summary>
        public bool IsLocalizedString(string text, out UIUsage foundUsage, UIUsage usage)
        {
            foreach (UIUsage each in new[] { UIUsage.PV_Hint, UIUsage.PV_Note, UIUsage.PV_Short, UIUsage.PV_Long })
            {
                // The foundUsage test rejects fallbacks. For example, asking for PV_Hint with no
                // Hint returns Label, which must not count as a hint match.
                if ((usage & each) != 0 && FindString(each, out foundUsage) == text && (foundUsage & each) != 0)
                {
                    return true;
                }
            }
            foundUsage = 0;
            return false;
        }
    }
}
