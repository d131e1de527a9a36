/*
 * Attribute for methods that stores the given action name in the public ActionName field.
 */
using System;

namespace Agilent.SA.Instrument
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionApiAttribute : Attribute
    {
        public ActionApiAttribute(string name)
        {
            ActionName = name;
        }
        public string ActionName;
    }
}
