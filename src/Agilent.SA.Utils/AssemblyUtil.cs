/*
 * Reads metadata from an assembly for display: its description attribute text and its version.
 * Both methods return an empty string for a null assembly instead of throwing.
 */
using System;
using System.Reflection;

namespace Agilent.SA.Utils
{
    public static class AssemblyUtil
    {
        public static string GetDescription(Assembly asm)
        {
            // example : "Agilent.SA.PXA.xSA.Plugins.SimulatedHardware";
            if (asm == null)
            {
                return "";
            }
            object[] attributes = asm.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                // When the attribute is present, only the first match's text is returned.
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        } 
        public static string GetVersion(Assembly asm)
        {
            if (asm == null)
            {
                return "";
            }
            return asm.GetName().Version.ToString();
        } 
    }
}
