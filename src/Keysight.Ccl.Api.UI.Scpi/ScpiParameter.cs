using System;
using System.Globalization;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// One argument or answer of a SCPI command or query. It parses the SCPI text of the
    /// argument into its setting (the data element behind it) and formats the setting's
    /// value back into SCPI text.
    /// </summary>
    public abstract class ScpiParameter
    {
        private readonly IScpiSetting m_setting;

        protected ScpiParameter(IScpiSetting setting)
        {
            m_setting = setting;
        }

        /// <summary>
        /// The setting that this parameter reads and writes.
        /// </summary>
        public IScpiSetting Setting
        {
            get { return m_setting; }
        }

        /// <summary>
        /// Parses the SCPI text of one argument into a value for the setting.
        /// Throws ScpiException when the text is not a value of this kind.
        /// </summary>
        public abstract object ParseValue(string text);

        /// <summary>
        /// Parses the SCPI text of one argument and stores it in the setting.
        /// </summary>
        public void Parse(string text)
        {
            m_setting.Value = ParseValue(text);
        }

        /// <summary>
        /// Formats the setting's value as SCPI response text.
        /// </summary>
        public virtual string Format()
        {
            return Convert.ToString(m_setting.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Removes the quotes of a quoted SCPI string ('...' or "..."; a doubled quote stands for one).
        /// Returns the text as it is when it is not quoted.
        /// </summary>
        protected static string Unquote(string text)
        {
            if (text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
            {
                string quote = text[0].ToString();
                return text.Substring(1, text.Length - 2).Replace(quote + quote, quote);
            }
            return text;
        }
    }
}
