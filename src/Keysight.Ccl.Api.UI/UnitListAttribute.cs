namespace Keysight.Ccl.Api.UI
{
    using System;

    /// <summary>
    /// Marks an enum whose members are the units of a quantity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class UnitListAttribute : Attribute
    {
    }
}
