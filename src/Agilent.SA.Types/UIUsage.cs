namespace Agilent.SA.Types
{
    using System;

    /// <summary>
    /// Where a text of an enum member is used: panel view (long and short labels, hints, notes),
    /// popup menus, softkeys.
    /// </summary>
    [Flags]
    public enum UIUsage
    {
        PanelView = 0x01,
        PV_Long = 0x02,
        PV_Short = 0x04,
        PV_Hint = 0x08,
        PV_Note = 0x10,
        PopupMenu = 0x20,
        Softkey = 0x40,
    }
}
