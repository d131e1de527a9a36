using System.Collections.Generic;
using System.Text;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// Splits SCPI program text at separators that stand outside quoted strings.
    /// </summary>
    public static class ScpiText
    {
        /// <summary>
        /// Splits text at every separator outside '...' and "..." strings; the parts are trimmed.
        /// </summary>
        public static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            char quote = '\0';
            foreach (char c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == separator)
                {
                    parts.Add(current.ToString().Trim());
                    current.Length = 0;
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString().Trim());
            return parts;
        }

        /// <summary>
        /// Splits the argument text of a command into its arguments; no text gives no arguments.
        /// </summary>
        public static List<string> SplitArguments(string text)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return new List<string>();
            }
            return Split(text, ',');
        }
    }
}
