/*
 * Maps a UI data element to the CLR type of its value by testing its runtime type against known
 * element kinds in order. A null element gives null, and so does an unknown kind after a trace
 * message.
 */
using System;
using System.Diagnostics;
using Keysight.Ccl.Api.UI;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Class performs some stuff for DataElement.
    /// </summary>
    internal static class DataElementUtil
    {
        public static Type GetSystemTypeForDataElement(DataElement element)
        {
            // Stays null unless a branch below matches.
            Type dataType = null;
            if (element == null)
            {
                return null;
            }
            if (element is BooleanDataElement)
            {
                dataType = typeof(Boolean);
            }
            else if (element is DbmDataElement ||
                element is QuantityDataElement ||
                element is DoubleDataElement ||
                element is FixedUnitDataElement ||
                element is FrequencyDataElement ||
                element is LegacyFrequencyDataElement ||
                element is LegacyTimeDataElement ||
                element is TimeDataElement ||
                element is TemperatureDataElement ||
                element is ImpedanceDataElement 
                )
            {
                // All unit-bearing kinds listed here report plain double, so the unit is lost in
                // the result.
                dataType = typeof(Double);
            }
            else if (element is EnumDataElement)
            {
                // This is the abstract Enum base, not the element's concrete enum type.
                dataType = typeof(Enum);
            }
            else if (element is StringDataElement ||
                element is IdentifierDataElement)
            {
                dataType = typeof(string);
            }
            else if (element is IntDataElement)
            {
                dataType = typeof(int);
            }
            else
            {
                // This only logs the type, so callers still receive null and must handle it.
                Trace.WriteLine("Missing DataElement type: " + element.GetType());
            }

            return dataType;
        }
    }
}
