/*
 * Parses a quoted SCPI string into its unquoted text, checking the length against the
 * StringDataElement limits when the setting is one, and formats the value back in double quotes.
 */
namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// A SCPI string argument: quoted text ('...' or "...") in a command, quoted text in a response.
    /// </summary>
    public class StringParameter : ScpiParameter
    {
        public StringParameter(DataElement dataElement)
            : base(dataElement)
        {
        }

        public StringDataElement DataElement
        {
            get { return Setting as StringDataElement; }
        }

        public override object ParseValue(string text)
        {
            // Both ends must carry the same quote, so bare abc or 'abc" fails with -104.
            if (text.Length < 2 || (text[0] != '"' && text[0] != '\'') || text[text.Length - 1] != text[0])
            {
                throw new ScpiException(ScpiException.DataTypeError, "Data type error;string expected: " + text);
            }
            string value = Unquote(text);
            StringDataElement element = DataElement;
            // The length is counted after unquoting, so "a""b" is 3 characters long.
            if (element != null && (value.Length < element.MinLength || value.Length > element.MaxLength))
            {
                throw new ScpiException(ScpiException.StringDataError, "String data error;length " + value.Length + " outside " + element.MinLength + " to " + element.MaxLength);
            }
            return value;
        }

        public override string Format()
        {
            object value = Setting.Value;
            // Inner double quotes are doubled so that Unquote gives back the same text; null
            // formats as "".
            return "\"" + (value == null ? string.Empty : value.ToString().Replace("\"", "\"\"")) + "\"";
        }
    }
}
