namespace Agilent.SA.Types
{
    using System;
    using System.Reflection;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The attributes of one enum member, read once: its SCPI name and GUI name (of the first member declared with its value).
    /// </summary>
    public class EnumValueAttributeEntry
    {
        public string ScpiName { get; private set; }

        public GuiNameAttribute GuiNameAttr { get; private set; }

        public virtual void Initialize(Enum value)
        {
            FieldInfo field = Array.Find(value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static), f => Equals(f.GetValue(null), value));
            if (field == null)
            {
                return;
            }
            ScpiNameAttribute scpiName = (ScpiNameAttribute)Attribute.GetCustomAttribute(field, typeof(ScpiNameAttribute));
            ScpiName = scpiName != null ? scpiName.Name : null;
            GuiNameAttr = (GuiNameAttribute)Attribute.GetCustomAttribute(field, typeof(GuiNameAttribute));
        }
    }
}
