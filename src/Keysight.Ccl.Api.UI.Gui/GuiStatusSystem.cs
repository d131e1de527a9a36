using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Keysight.Ccl.Api.UI.Gui
{
    /// <summary>
    /// Looks up the text of a status message by its id: an enum value whose name is the key of its
    /// text in the message catalog embedded under the enum type's full name.
    /// </summary>
    public static class GuiStatusSystem
    {
        private static readonly Dictionary<Type, ResourceManager> s_catalogs = new Dictionary<Type, ResourceManager>();

        /// <summary>
        /// The text of the message in the given culture (the neutral text when the culture has none);
        /// null when the catalog holds no such message.
        /// </summary>
        public static string LookupStatusMessage(Enum id, CultureInfo culture)
        {
            Type type = id.GetType();
            ResourceManager catalog;
            lock (s_catalogs)
            {
                if (!s_catalogs.TryGetValue(type, out catalog))
                {
                    catalog = new ResourceManager(type.FullName, type.Assembly);
                    s_catalogs.Add(type, catalog);
                }
            }
            return catalog.GetString(id.ToString(), culture);
        }
    }
}
