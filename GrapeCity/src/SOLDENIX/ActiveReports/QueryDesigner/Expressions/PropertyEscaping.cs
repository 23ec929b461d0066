using System.Globalization;
using System.Text;

#nullable disable
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class PropertyEscaping
    {
        private static readonly Encoding ISO = Encoding.GetEncoding("ISO-8859-1");

        public static void AppendPropertiesEscapedString(
          this StringBuilder output,
          string value)
        {
            TextElementEnumerator elementEnumerator = StringInfo.GetTextElementEnumerator(value);
            while (elementEnumerator.MoveNext())
            {
                string current = (string)elementEnumerator.Current;
                // A base letter followed by a combining mark is two characters long, so both are
                // escaped, and a surrogate pair yields two escapes.
                if (current.Length != 1 || current[0] > '\u00ff')
                {
                    string str = current;
                    for (int index = 0; index < str.Length; ++index)
                    {
                        char ch = str[index];
                        output.Append('\\');
                        output.Append('u');
                        output.Append(string.Format("{0:x4}", (int)ch));
                    }
                    continue;
                }
                char first = current[0];
                if (first == '#' || first == '!' || first == '=' || first == ':' || first == '\\')
                    output.Append('\\');
                output.Append(current[0]);
            }
        }
    }
}
