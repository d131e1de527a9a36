namespace Keysight.Ccl.Api.UI
{
    using System;

    /// <summary>
    /// The text an enum member (a unit, a setting choice) is shown with: a short and a long form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GuiNameAttribute : Attribute
    {
        public GuiNameAttribute(string name)
            : this(name, name)
        {
        }

        public GuiNameAttribute(string shortForm, string longForm)
        {
            ShortForm = shortForm;
            LongForm = longForm;
        }

        public string ShortForm { get; private set; }

        public string LongForm { get; private set; }
    }
}
