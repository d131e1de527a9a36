namespace Keysight.SA.Data
{
    using System;

    /// <summary>
    /// Gives the text shown for an enum member.
    /// </summary>
    public delegate string EnumDisplayNameDelegate(Enum value);
}
