/*
 * Attribute for fields that carries an API key, a GUI resource key, a control hint, and optional
 * group and subgroup names.
 */
using System;

namespace Agilent.SA.Instrument
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyApiAttribute : Attribute
    {
        public string GroupName;

        /// <summary>
        /// Both shorter constructors chain to the three-argument one, so omitted keys stay null and
        /// the hint becomes ControlType.Unknown.
        /// </summary>
        public PropertyApiAttribute()
            : this(null, null, ControlType.Unknown)
        {
        }
        public PropertyApiAttribute(string apiKey)
            : this(apiKey, null, ControlType.Unknown)
        {
        }
        public PropertyApiAttribute(string apiKey, string uiResourceKey, ControlType ctl)
        {
            ApiKey = apiKey;
            GuiResourceKey = uiResourceKey;
            ControlHint = ctl;
        }

        public string GuiResourceKey;
        public ControlType ControlHint;
        public string ApiKey;

        /// <summary>
        /// GroupName and SubGroup are set by no constructor and can only be given as named
        /// arguments.
        /// </summary>
        public string SubGroup;
    }
}
