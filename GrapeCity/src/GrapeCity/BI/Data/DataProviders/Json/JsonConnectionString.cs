/*
 * Parses a semicolon-separated key=value connection string for the JSON provider into public
 * string fields, and writes those fields back out. FromString walks the text with a StringReader.
 * For each pair it reads a key up to '=', picks a case by the lowercased key, reads the value,
 * then skips past the next ';' before reading the next key. Most values end at the first ';'. The
 * jsondata, schemadata and headers values go through ReadValue, which keeps a bracketed JSON value
 * whole even when it contains semicolons. Keys may come in any order, while ToString writes them
 * in a fixed one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;
namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// Provides methods to convert the connection string supplied by the user to this provider to and from a typed representation.
    /// </summary>
    public class JsonConnectionString
    {
        private const string FileKey = "jsondoc";
        private const string DataKey = "jsondata";
        private const string SchemaFileKey = "schemadoc";
        private const string SchemaDataKey = "schemadata";
        private const string MethodKey = "method";
        private const string BodyKey = "body";
        private const string HeadersKey = "headers";
        private const string SchemaMethodKey = "schemamethod";
        private const string SchemaBodyKey = "schemabody";
        private const string SchemaHeadersKey = "schemaheaders";

        /// <summary>
        /// Gets the path to a file, containing Json document
        /// </summary>
        public string Uri;

        /// <summary>
        /// Gets the json document.
        /// </summary>
        public string Data;

        /// <summary>
        /// These fields, like Uri and Data, stay null unless their key appears in the parsed
        /// string.
        /// </summary>
        public string Method;
        public string Body;
        public string Headers;
        public string SchemaUri;
        public string SchemaData;
        
        public string SchemaMethod;
        public string SchemaBody;
        public string SchemaHeaders;


        /// <summary>
        /// Builds an instance from text, and null or empty input gives one with every field null. A
        /// repeated key overwrites the earlier value, and a key outside the list throws
        /// InvalidKeyException. Example: method=POST;jsondoc="data.json" gives Method POST and Uri
        /// data.json, with its quotes trimmed.
        /// </summary>
        public static JsonConnectionString FromString(string str)
        {
            var retval = new JsonConnectionString ();
            if (string.IsNullOrEmpty(str))
                return retval;
            // Only double quotes are stripped, and Trim removes every leading and trailing one.
            var quoteChar = new[] {'\"' };
            var whiteSpaces = new[] {' ', '\n', '\r', '\t'};
            using (var srcTextReader = new StringReader(str))
            {
                while (srcTextReader.Peek() >= 0)
                {
                    // The key is taken up to '=', with trailing whitespace dropped so "jsondoc =x"
                    // still matches; the Read below steps over the '='.
                    var keyName = TextReaderHelper.ReadTo(srcTextReader, '=', false).TrimEnd(whiteSpaces);
                    srcTextReader.Read();
                    switch (keyName.ToLower())
                    {
                        case DataKey:
                            retval.Data = ReadValue(srcTextReader).Trim(quoteChar);
                            break;
                        case FileKey:
                            // Values read this way end at the first ';', so they cannot contain
                            // one.
                            retval.Uri = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case SchemaDataKey:
                            retval.SchemaData = ReadValue(srcTextReader).Trim(quoteChar);
                            break;
                        case SchemaFileKey:
                            retval.SchemaUri = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case MethodKey:
                            retval.Method = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case BodyKey:
                            retval.Body = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case HeadersKey:
                            retval.Headers = ReadValue(srcTextReader).Trim(quoteChar);
                            break;
                        case SchemaMethodKey:
                            retval.SchemaMethod = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case SchemaBodyKey:
                            retval.SchemaBody = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        case SchemaHeadersKey:
                            retval.SchemaHeaders = TextReaderHelper.ReadTo(srcTextReader, ';', false).TrimEnd(whiteSpaces).Trim(quoteChar );
                            break;
                        default:
                            throw JsonDataProviderException.InvalidKeyException(keyName);
                    }

                    // Discards whatever is left up to and past the next ';', such as a closing
                    // quote after a bracketed value, so the loop resumes at a key.
                    TextReaderHelper.ReadTo(srcTextReader, ';', true);
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads one value that starts after '='. After skipping whitespace it keeps an opening
        /// double quote in the result, which the caller's Trim removes. If the value then starts
        /// with '{' or '[', it copies characters until the matching closer. Only that same bracket
        /// pair is counted, and brackets inside single- or double-quoted text are ignored. Example:
        /// {"a":"x;y"} is read whole, keeping the ';' inside quotes, and reading stops right after
        /// the final '}'. Any other value runs up to the next ';'.
        /// </summary>
        private static string ReadValue(StringReader reader)
        {
            var sb = new StringBuilder();
            TextReaderHelper.SkipWhites(reader);
            if (reader.Peek() == '"')
            {
                sb.Append((char) reader.Read());
            }
            var next = (char) reader.Peek();
            switch (next)
            {
                case '{':
                case '[':
                    reader.Read();
                    sb.Append(next);
                    var braces = 1;
                    var closingBrace = next == '{' ? '}' : ']';
                    // '\0' means outside quotes; a quote ends only on the same character, so an
                    // apostrophe inside "..." is plain text.
                    char quote = '\0';
                    while (reader.Peek()>= 0 && braces > 0)
                    {
                        char ch = (char) reader.Read();
                        // A backslash and the character after it are copied without touching
                        // bracket or quote state, so \" inside a string does not close it.
                        if (ch == '\\')
                        {
                            sb.Append(ch);
                            int second = reader.Read();
                            if(second < 0)
                                break;
                            sb.Append((char)second);
                        }
                        else
                        {
                            if (quote == '\0')
                            {
                                if (ch == closingBrace)
                                    braces--;
                                else if (ch == next)
                                    braces++;

                                if (ch == '\'' || ch == '"')
                                {
                                    quote = ch;
                                }
                            }
                            else
                            {
                                if (ch == quote)
                                {
                                    quote = '\0';
                                }
                            }
                            sb.Append(ch);
                        }
                    }
                    return sb.ToString();
                // An empty value such as jsondata=; returns at once, leaving the ';' for the
                // caller.
                case ';':
                    return sb.ToString();
                default:
                    sb.Append(TextReaderHelper.ReadTo(reader, ';', false));
                    // Leaves the ';' that ended the value for the caller's skip that follows.
                    return sb.ToString();
            }
        }


        /// <summary>
        /// Returns a string that represents the current connection string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins the non-null entries with ';'. Uri and Data are written whenever they are
            // non-null, even if empty, and the other fields only when non-empty. Values go out as
            // they are, with no quotes added. Example: Method GET and Uri a.json give
            // method=GET;jsondoc=a.json.
            return string.Join(";", new[]
            {
                string.IsNullOrEmpty(Method) ? null : MethodKey + "=" + Method,
                string.IsNullOrEmpty(Headers) ? null : HeadersKey + "=" + Headers,
                string.IsNullOrEmpty(Body) ? null : BodyKey + "=" + Body,
                Uri == null ? null : FileKey + @"=" + Uri,
                Data == null ? null : DataKey + @"=" + Data,
                string.IsNullOrEmpty(SchemaMethod) ? null : SchemaMethodKey + "=" + SchemaMethod,
                string.IsNullOrEmpty(SchemaHeaders) ? null : SchemaHeadersKey + "=" + SchemaHeaders,
                string.IsNullOrEmpty(SchemaBody) ? null : SchemaBodyKey + "=" + SchemaBody,
                string.IsNullOrEmpty(SchemaUri) ? null : SchemaFileKey + @"=" + SchemaUri,
                string.IsNullOrEmpty(SchemaData)? null: SchemaDataKey + @"=" + SchemaData,
            }.Where(a => a != null).ToArray());
        }
    }
}
