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
        /// The short form of a mnemonic: its characters but the lower-case letters (FREQuency: FREQ);
        /// a mnemonic with no lower case is its own short form.
        /// </summary>
        public static string ShortForm(string mnemonic)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in mnemonic)
            {
                if (!char.IsLower(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// True when text is the short or the long form of a mnemonic, in any case.
        /// </summary>
        public static bool MatchesMnemonic(string text, string mnemonic)
        {
            return string.Equals(text, mnemonic, System.StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, ShortForm(mnemonic), System.StringComparison.OrdinalIgnoreCase);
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
