using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Agilent.SA.Utils
{
    public class CharUtil
    {
        public static string ConvertCharToUnicodeNumber(String orgStr)
        {
            Regex r = new Regex("[A-Z0-9.+-@_=:|\\(\\)\\[\\] ]{1,20}", RegexOptions.IgnoreCase);

            String tmp = "";
            String cvtStr = "";

            if (string.IsNullOrEmpty(orgStr))
            {
                return string.Empty;
            }

            MatchCollection m = r.Matches(orgStr);

            TextElementEnumerator charvalues = StringInfo.GetTextElementEnumerator(orgStr);

            // Shortcut for one match that either covers the whole string or leaves exactly one
            // extra text element, which is then escaped and put before or after the matched text.
            if (m.Count == 1 && (m[0].Value.Length == orgStr.Length || new StringInfo(orgStr).LengthInTextElements == m[0].Value.Length + 1))
            {
                if (m[0].Value.Length == orgStr.Length)
                {
                    cvtStr = orgStr;
                }
                else
                {
                    // If the first element matches, the extra element comes after the match, so
                    // the enumerator is moved past the match's length to land on it; otherwise the
                    // first element is the extra one.
                    charvalues.MoveNext();
                    Match s = r.Match(charvalues.Current.ToString());

                    if (s.Success)
                    {
                        for (int i = 0; i < m[0].Value.Length; i++)
                        {
                            charvalues.MoveNext();
                        }

                        tmp = GetUnicodeNumStrFromByteArray(charvalues.Current.ToString());
                        cvtStr = m[0].Value + tmp;
                    }
                    else
                    {
                        tmp = GetUnicodeNumStrFromByteArray(charvalues.Current.ToString());
                        cvtStr = tmp + m[0].Value;
                    }
                }
            }
            else
            {
                // General case: each text element is tested alone, so an allowed element is kept
                // and any other is escaped.
                while (charvalues.MoveNext())
                {
                    Match t = r.Match(charvalues.Current.ToString());

                    if (t.Success)
                    {
                        cvtStr += charvalues.Current.ToString();
                    }
                    else
                    {
                        tmp = GetUnicodeNumStrFromByteArray(charvalues.Current.ToString());
                        cvtStr += tmp;
                    }
                }
            }

            return cvtStr;
        }

        public static string GetUnicodeNumStrFromByteArray(string target)
        {
            String uniStr = "";

            // 2017-04-07 To prevent the string containing 'next real line' shows up in Stimulus System, these characters need foced to use Unicode to encode. 
            byte[] b = UnicodeEncoding.Unicode.GetBytes(target);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);

            for (int i = b.Length - 2; i >= 0; i -= 2)
                uniStr += "\\u" + BitConverter.ToString(b, i, 2).Replace("-", "");

            return uniStr;
        }

        public static string ConvertUnicodeValueToSpecialChar(string srcStr)
        {
            string cvtStr = Regex.Replace(srcStr, @"\\u(?<Value>[0-9a-fA-F]{4})", m => ((char)Int32.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString());

            return cvtStr;
        }

        public static string ConvertSpecialCharToUnicodeValue(string value)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                if (c > 127)
                {
                    string s = @"\u" + ((Int32)c).ToString("x4");
                    builder.Append(s);
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
