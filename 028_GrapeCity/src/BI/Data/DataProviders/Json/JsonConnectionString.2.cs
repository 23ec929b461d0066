/*
 * Parses and rebuilds the JSON provider's semicolon-separated key=value connection string.
 * FromString reads each key up to '=', matches it against the fixed key names and reads its value.
 * Plain values run up to the next ';', while data and header values go through ReadJson, so
 * bracketed JSON with its own ';' stays whole. It then skips past the ';'. ToString writes the set
 * fields back in a fixed order, joined by ';'.
 */
namespace GrapeCity.BI.Data.DataProviders.Json
{
    using System.IO;
    using System.Linq;
    using System.Text;

    using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

    /// <summary>
    /// Each public field holds one key's value and stays null when that key is absent.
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

        public string Uri;
        public string Data;
        public string Method;
        public string Body;
        public string Headers;
        public string SchemaUri;
        public string SchemaData;
        public string SchemaMethod;
        public string SchemaBody;
        public string SchemaHeaders;

        public static JsonConnectionString FromString(string str)
        {
            var properties = new JsonConnectionString();
            if (string.IsNullOrEmpty(str))
            {
                return properties;
            }
            
            char[] quotes = new char[] { '"' };
            char[] whiteSpace = new char[] { ' ', '\n', '\r', '\t' };
            
            using (var reader = new StringReader(str))
            {
                // Each pass reads one name=value pair; the call at the end of the pass moves past
                // the ';' that ends it.
                while (reader.Peek() >= 0)
                {
                    // Key names are matched without regard to case and with surrounding whitespace
                    // removed; any key not listed below throws.
                    var name = ReaderUtilities.ReadTo(reader, '=', false).Trim(whiteSpace);
                    reader.Read(); // '='

                    switch (name.ToLower())
                    {
                        case FileKey:
                            // A plain value runs to the next ';', with trailing whitespace and
                            // surrounding double quotes removed, so "jsondoc=\"a.json\";" gives
                            // a.json. Such a value cannot contain ';'.
                            properties.Uri = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case SchemaFileKey:
                            properties.SchemaUri = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case SchemaDataKey:
                            properties.SchemaData = ReadJson(reader).Trim(quotes);
                            break;
                        case DataKey:
                            // ReadJson keeps a bracketed value whole, so jsondata=[{"a":"x;y"}]
                            // keeps its inner ';'.
                            properties.Data = ReadJson(reader).Trim(quotes);
                            break;
                        case MethodKey:
                            properties.Method = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case BodyKey:
                            properties.Body = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case HeadersKey:
                            properties.Headers = ReadJson(reader).Trim(quotes);
                            break;
                        case SchemaMethodKey:
                            properties.SchemaMethod = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case SchemaBodyKey:
                            properties.SchemaBody = ReaderUtilities.ReadTo(reader, ';', false).TrimEnd(whiteSpace).Trim(quotes);
                            break;
                        case SchemaHeadersKey:
                            // Schema headers are read like data headers, so a ';' inside brackets
                            // or quotes does not end the value.
                            properties.SchemaHeaders = ReadJson(reader).Trim(quotes);
                            break;
                        default:
                            // An empty name, as in a string of only ";", also ends up here and
                            // throws.
                            throw JsonDataProviderException.InvalidKeyInConnectionString(name);
                    }

                    ReaderUtilities.ReadTo(reader, ';', true);
                }
            }

            return properties;
        }

        /// <summary>
        /// Skips leading spaces and copies an optional opening double quote. A value starting with
        /// '{' or '[' is copied up to its matching bracket; any other value is read to the next
        /// ';'. Tracing {"a":"}"}: depth starts at 1, the '}' inside quotes is ignored, and the
        /// final '}' brings depth to 0 and ends the copy.
        /// </summary>
        private static string ReadJson(StringReader reader)
        {
            var result = new StringBuilder();

            ReaderUtilities.ReadSpaces(reader);
            if (reader.Peek() == '"')
                result.Append((char)reader.Read());

            var first = (char)reader.Peek();
            switch (first)
            {
                case '{':
                case '[': // values surrounded by curly/square brackets are not interpreted, but copied as-is
                    // skip the opening bracket
                    reader.Read();
                    result.Append(first);

                    // Only the opening bracket's own kind is counted, so in [{}] the braces leave
                    // depth unchanged.
                    int depth = 1;
                    var match = first == '{' ? '}' : ']';
                    char inquote = '\0';
                    // Input that ends before the brackets balance returns whatever was read so
                    // far.
                    while (reader.Peek() >= 0 && depth > 0)
                    {
                        var ch = (char)reader.Read();

                        // A backslash and the character after it are copied without changing depth
                        // or quote state, so \" does not end a quoted run.
                        if (ch == '\\')
                        {
                            result.Append(ch);
                            var scch = reader.Read();
                            if (scch < 0)
                                break;
                            result.Append((char)scch);
                            continue;
                        }

                        if (inquote == '\0')
                        {
                            if (ch == match)
                                depth--;
                            else if (ch == first)
                                depth++;

                            if (ch == '\'' || ch == '"')
                                inquote = ch;
                        }
                        else
                        {
                            if (ch == inquote)
                                inquote = '\0';
                        }

                        result.Append(ch);
                    }

                    return result.ToString();
                case ';':
                    // Got empty value
                    return result.ToString();
                default:
                    result.Append(ReaderUtilities.ReadTo(reader, ';', false));
                    // Leaves the ';' that ends the value for the caller to skip.
                    return result.ToString();
            }
        }

        /// <summary>
        /// Fields that are null or empty are omitted, except Uri and Data, which are checked only
        /// for null; so Data "" writes "jsondata=". For Method "GET" and Uri "a.json", the result
        /// is "method=GET;jsondoc=a.json".
        /// </summary>
        public override string ToString()
        {
            return string.Join(";", new[]
                           {
                               string.IsNullOrEmpty(Method) ? null : "method="+ Method,
                               string.IsNullOrEmpty(Headers) ? null : "headers="+ Headers,
                               string.IsNullOrEmpty(Body) ? null : "body="+ Body,
                               Uri == null ? null : "jsondoc=" + Uri,
                               Data == null ? null : "jsondata=" + Data,
                               string.IsNullOrEmpty(SchemaMethod) ? null : "schemamethod="+ SchemaMethod,
                               string.IsNullOrEmpty(SchemaHeaders) ? null : "schemaheaders="+ SchemaHeaders,
                               string.IsNullOrEmpty(SchemaBody) ? null : "schemabody="+ SchemaBody,
                               string.IsNullOrEmpty(SchemaUri) ? null : "schemadoc="+ SchemaUri,
                               string.IsNullOrEmpty(SchemaData) ? null : "schemadata="+ SchemaData,
                           }.Where(x => x != null).ToArray());
        }
    }
}
