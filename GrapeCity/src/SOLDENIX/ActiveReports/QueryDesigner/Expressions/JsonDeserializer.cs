using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// This class decodes JSON strings.
    /// </summary>
    internal class JsonDeserializer
    {
        /// <summary>
        /// Parses the JSON text into a value
        /// </summary>
        /// <param name="reader">A TextReader over JSON text.</param>
        /// <returns>An object array, a Dictionary, an int, a double, a string, null, true, or false</returns>
        public static object Deserialize(TextReader reader)
        {
            // parse the string one character at a time
            char c;
            switch (c = (char)SkipWhiteSpace(reader))
            {
                case '{':
                    return ReadObject(reader);
                case '[':
                    return ReadArray(reader);
                case '"':
                    return ReadString(reader);
                case '-':
                case '.':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    {
                        // Only digits and '.' are collected, so an exponent or a later sign ends
                        // the number. The stopping character stays unread so the caller's
                        // SkipUntil sees it.
                        var chars = new StringBuilder();
                        chars.Append(c);
                        while (true)
                        {
                            var n = reader.Peek();
                            if (n == -1)
                            {
                                break;
                            }
                            var ch = (char)n;
                            if (Char.IsDigit(ch) || ch == '.')
                            {
                                chars.Append(ch);
                                reader.Read();
                            }
                            else
                            {
                                break;
                            }
                        }
                        var str = chars.ToString();
                        // Text without a dot goes to int.Parse, which throws on values outside int
                        // range. For example, "42" gives int 42, and "4.5" gives double 4.5. The
                        // invariant culture keeps '.' as the separator on any locale.
                        if (str.IndexOf('.') < 0)
                        {
                            return int.Parse(str);
                        }
                        return double.Parse(str, CultureInfo.InvariantCulture);
                    }
                case 't': // true
                case 'f': // false
                    {
                        // The letters that follow are collected. Boolean.Parse accepts "true" or
                        // "false" in any case and throws on any other word.
                        var chars = new StringBuilder();
                        chars.Append(c);
                        while (true)
                        {
                            var n = reader.Peek();
                            if (n == -1)
                            {
                                break;
                            }
                            if (Char.IsLetter((char)n))
                            {
                                chars.Append((char)reader.Read());
                            }
                            else
                            {
                                break;
                            }
                        }
                        return Boolean.Parse(chars.ToString());
                    }
                default:
                    // Any other leading character gives null, including the 'n' of null. The rest
                    // of such a word is passed over by the caller's SkipUntil.
                    return null;
            }
        }

        /// <summary>
        /// Returns an IDictionary representing a JSON Object.
        /// </summary>
        /// <param name="reader">A TextReader.</param>
        /// <returns>An instance of Dictionary <string, object>.</returns>
        private static object ReadObject(TextReader reader)
        {
            // Entries are added with Add, so a repeated key throws ArgumentException.
            var table = new Dictionary<string, object>();
            while (true)
            {
                var ch = SkipWhiteSpace(reader);
                if (ch == '}')
                {
                    return table;
                }
                // Keys may be quoted or bare. SkipWhiteSpace has already consumed the first
                // character of a bare key, so it is put back in front here.
                var name = ch == '"' ?
                    ReadQuotedKey(reader) :
                    ((char)ch) + ReadKey(reader);
                var value = Deserialize(reader);
                table.Add(name, value);
                // Anything after the value is skipped up to ',' or '}'. End of input returns the
                // entries read so far.
                int token = SkipUntil(reader, ',', '}');
                if (token == -1)
                {
                    break;
                }
                else if (token == '}')
                {
                    break;
                }
            }
            return table;
        }

        /// <summary>
        /// Returns a string representing a JSON string.
        /// Assumes that the start quote has already been read and reads until the end quote is reached. 
        /// </summary>
        /// <param name="reader">A TextReader.</param>
        /// <returns>The string inside the quotes.</returns>
        private static string ReadQuotedKey(TextReader reader)
        {
            var text = ReadString(reader);
            // Everything up to and including the colon is discarded, so the reader stands just
            // before the value.
            SkipUntil(reader, ':');
            return text;
        }

        /// <summary>
        /// Returns a string representing a JSON string which is 
        /// unquoted and assumes that the first character has 
        /// already been read.
        /// </summary>
        /// <param name="reader">A TextReader.</param>
        /// <returns>The string that consisted of unquoted characters.</returns>
        private static string ReadKey(TextReader reader)
        {
            var key = new StringBuilder();
            while (true)
            {
                int ch = reader.Read();
                // Whitespace ends a bare key, and the text through the next ':' is then skipped.
                // The colon itself never becomes part of the key.
                if (ch != -1 && !Char.IsWhiteSpace((char)ch) && ch != ':')
                {
                    key.Append((char)ch);
                }
                else if (ch == -1)
                {
                    break;
                }
                else if (ch == ':')
                {
                    break;
                }
                else
                {
                    SkipUntil(reader, ':');
                    break;
                }
            }
            return key.ToString();
        }

        /// <summary>
        /// Returns a string representing a JSON string.
        /// Assumes that the start quote has already been read and reads until the end quote is reached.
        /// </summary>
        /// <param name="reader">A TextReader.</param>
        /// <returns>The string inside the quotes.</returns>
        private static string ReadString(TextReader reader)
        {
            var s = new StringBuilder();
            while (true)
            {
                int ch = reader.Read();
                // End of input ends the string without error and returns the text read so far.
                if (ch == '"')
                {
                    break;
                }
                else if (ch == -1)
                {
                    break;
                }
                else if (ch == '\\')
                {
                    int nextChar = reader.Read();
                    switch (nextChar)
                    {
                        // A backslash as the last character of the input makes the whole string
                        // null.
                        case -1:
                            return null;
                        case 'n':
                            s.Append('\n');
                            continue;
                        case 'r':
                            s.Append('\r');
                            continue;
                        case 't':
                            s.Append('\t');
                            continue;
                        default:
                            s.Append((char)nextChar);
                            continue;
                    }
                }
                s.Append((char)ch);
            }
            return s.ToString();
        }

        /// <summary>
        /// Advances the reader to read until a non-whitespace character and returns the found character.
        /// </summary>
        /// <param name="reader">A TextReader</param>
        /// <returns>The first non-whitespace character, or -1.</returns>
        private static int SkipWhiteSpace(TextReader reader)
        {
            int code;
            while (true)
            {
                code = reader.Read();
                if (code == -1)
                {
                    break;
                }
                if (!Char.IsWhiteSpace((char)code))
                {
                    break;
                }
            }
            return code;
        }

        /// <summary>
        /// Called after '[' is consumed. Leading whitespace is peeked and skipped so that "[ ]" is
        /// seen as empty.
        /// </summary>
        private static object ReadArray(TextReader reader)
        {
            while (true)
            {
                var ch = reader.Peek();
                if (Char.IsWhiteSpace((char)ch))
                {
                    reader.Read();
                    continue;
                }
                if (ch == ']')
                {
                    reader.Read();
                    // An empty array gives a zero-length object array rather than null.
                    return new object[0];
                }
                break;
            }
            var array = new List<object>();
            while (true)
            {
                // Each element is parsed by Deserialize, so nested arrays and objects are handled
                // the same way.
                array.Add(Deserialize(reader));
                // Text between elements is skipped up to ',' or ']'. End of input returns the
                // elements read so far.
                int token = SkipUntil(reader, ',', ']');
                if (token == -1)
                {
                    break;
                }
                else if (token == ']')
                {
                    break;
                }
            }
            return array.ToArray();
        }

        /// <summary>
        /// Skips the reader char by char until ch match is found.
        /// </summary>
        private static int SkipUntil(TextReader reader, char c1)
        {
            // Returns the matched character, already consumed, or -1 at end of input.
            int code;
            while (true)
            {
                code = reader.Read();
                if (code == -1)
                {
                    break;
                }
                if (code == c1)
                {
                    break;
                }
            }
            return code;
        }

        /// <summary>
        /// Skips the reader char by char until one matches either of the two characters.
        /// </summary>
        private static int SkipUntil(TextReader reader, char c1, char c2)
        {
            int code;
            while (true)
            {
                code = reader.Read();
                if (code == -1)
                {
                    break;
                }
                if (code == c1)
                {
                    break;
                }
                else if (code == c2)
                {
                    break;
                }
            }
            return code;
        }
    }
}
