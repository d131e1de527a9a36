namespace Keysight.Ccl.Api.UI
{
    using System;

    /// <summary>
    /// The SCPI text of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ScpiNameAttribute : Attribute
    {
        public ScpiNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
