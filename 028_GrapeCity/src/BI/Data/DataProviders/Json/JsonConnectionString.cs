/*
 * Parses a semicolon-separated list of key=value pairs for the JSON provider into public fields
 * and rebuilds such a list in ToString. Keys are matched case-insensitively, and an unknown key
 * throws InvalidKeyInConnectionString. Plain values are read up to ';' and lose trailing
 * whitespace and surrounding double quotes. The jsondata, headers, schemadata and schemaheaders
 * values go through ReadJson instead, which reads a bracketed value to its matching bracket, so
 * any ';' inside it is kept.
 */
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Json
{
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
    /// Each field stays null until its key appears. When a key repeats, the last value wins.
    /// </summary>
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
      var connectionString = new JsonConnectionString();
      if( string.IsNullOrEmpty(str) )
        return connectionString;

      var trimChars1 = new[] { '\"' };
      var trimChars2 = new[] { ' ', '\n', '\r', '\t' };
      using (var reader = new StringReader(str))
        while (reader.Peek() >= 0)
        {
          // Only trailing whitespace is trimmed from the key; reader.Read() then consumes the '='.
          var key = ConnectionStringReader.ReadTo(reader, '=').TrimEnd(trimChars2);
          reader.Read();
          // ToLower makes "JsonDoc" and "jsondoc" select the same case.
          switch (key.ToLower())
          {
            case JsonConnectionString.FileKey:
              // For a="b" the value comes out as b: trailing whitespace is removed first, then the
              // surrounding quotes.
              connectionString.Uri = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.SchemaFileKey:
              connectionString.SchemaUri = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.SchemaDataKey:
              connectionString.SchemaData = ReadJson(reader).Trim(trimChars1);
              break;
            case JsonConnectionString.DataKey:
              connectionString.Data = ReadJson(reader).Trim(trimChars1);
              break;
            case JsonConnectionString.MethodKey:
              connectionString.Method = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.BodyKey:
              connectionString.Body = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.HeadersKey:
              connectionString.Headers = ReadJson(reader).Trim(trimChars1);
              break;
            case JsonConnectionString.SchemaMethodKey:
              connectionString.SchemaMethod = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.SchemaBodyKey:
              connectionString.SchemaBody = ConnectionStringReader.ReadTo(reader, ';').TrimEnd(trimChars2).Trim(trimChars1);
              break;
            case JsonConnectionString.SchemaHeadersKey:
              connectionString.SchemaHeaders = ReadJson(reader).Trim(trimChars1);
              break;
            default:
              throw JsonDataProviderException.InvalidKeyInConnectionString(key);
          }
          // Discards whatever remains of the entry, such as a closing quote after a bracketed
          // value, before the next key is read.
          ConnectionStringReader.ReadTo(reader, ';', true);
        }
      return connectionString;
    }

    /// <summary>
    /// A value opening with '[' or '{' is read up to its matching bracket. Anything else is read up
    /// to ';', which is left for the caller's skip, as an empty value leaves it too.
    /// </summary>
    private static string ReadJson(StringReader reader)
    {
      var sb = new StringBuilder();
      ConnectionStringReader.ReadSpaces(reader);
      // An opening quote is kept in the result, so the caller's Trim of quotes removes it again.
      if( (char)reader.Peek() == '\"' )
        sb.Append((char)reader.Read());
      var first = (char)reader.Peek();
      switch (first)
      {
        case '[':
        case '{':
          reader.Read();
          sb.Append(first);
          {
            // Counts only the opening bracket kind, so in a {...} value stray ']' characters do
            // not end it.
            int braces = 1;
            var closeBrace = first == '{' ? '}' : ']';
            // Zero means outside a string; otherwise the field holds the quote character that
            // opened the current string.
            var inString = '\x0';
            while (reader.Peek() >= 0 && braces > 0)
            {
              var read = (char)reader.Read();
              // A backslash and the character after it are copied as they are, so \" neither opens
              // nor closes a string.
              if (read == '\\')
              {
                sb.Append(read);
                var readNext = reader.Read();
                if (readNext < 0)
                  break;
                sb.Append((char)readNext);
              }
              else
              {
                if (inString == '\x0')
                {
                  // Trace of {"a":"}"}: the '}' inside quotes is ignored while inString is set,
                  // and the last '}' brings braces to 0 and ends the loop.
                  if (read == closeBrace)
                    braces--;
                  else if (read == first)
                    braces++;
                  // Both single and double quotes open a string, and only the same character
                  // closes it.
                  if (read == '\'' || read == '\"')
                    inString = read;
                }
                else if (read == inString)
                  inString = '\x0';
                sb.Append(read);
              }
            }
            // At end of input the text is returned even if the brackets are unbalanced.
            return sb.ToString();
          }
        case ';':
          return sb.ToString();
      }
      sb.Append(ConnectionStringReader.ReadTo(reader, ';'));
      return sb.ToString();
    }

    // Use it sparingly only in non-critical places like parameters dialog or tests.
    public override string ToString()
    {
      // Keys are written in a fixed order, and values are written raw, without quoting. Uri and
      // Data appear whenever they are non-null, even if empty; every other field appears only when
      // it is non-empty.
      return string.Join(";", new[]
      {
        string.IsNullOrEmpty(Method) ? null : $"{MethodKey}={Method}",
        string.IsNullOrEmpty(Headers) ? null : $"{HeadersKey}={Headers}",
        string.IsNullOrEmpty(Body) ? null : $"{BodyKey}={Body}",
        Uri == null ? null : $"{FileKey}={Uri}",
        Data == null ? null : $"{DataKey}={Data}",
        string.IsNullOrEmpty(SchemaMethod) ? null : $"{SchemaMethodKey}={SchemaMethod}",
        string.IsNullOrEmpty(SchemaHeaders) ? null : $"{SchemaHeadersKey}={SchemaHeaders}",
        string.IsNullOrEmpty(SchemaBody) ? null : $"{SchemaBodyKey}={SchemaBody}",
        string.IsNullOrEmpty(SchemaUri) ? null : $"{SchemaFileKey}={SchemaUri}",
        string.IsNullOrEmpty(SchemaData) ? null : $"{SchemaDataKey}={SchemaData}"
      }.Where(x => x != null).ToArray());
    }
  }
}
