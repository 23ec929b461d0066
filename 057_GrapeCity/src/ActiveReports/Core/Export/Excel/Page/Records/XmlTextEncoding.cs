using System.Text;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal static class XmlTextEncoding
    {
        /// <summary>
        /// Replaces the unsafe xml chars with their corresponding codes.
        /// </summary>
        /// <param name="text">A text with xml unsafe chars.</param>
        /// <returns>A safe text with unsafe char codes instead of actual chars.</returns>
        public static string EncodeXmlUnsafeChars(this string text)
        {
            // Null and empty strings are returned as they are.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The builder is made only at the first char that is not a valid XML char, so text
            // without such chars is returned as the same instance with no copy.
            StringBuilder sb = null;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (XmlConvert.IsXmlChar(c))
                {
                    sb?.Append(c);
                    continue;
                }

                if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], c))
                {
                    sb?.Append(c).Append(text[i + 1]);
                    i++;
                    continue;
                }

                if (sb == null)
                {
                    sb = new StringBuilder(text.Length);
                    // Copies the valid chars seen before the first invalid one, which were skipped
                    // while no builder existed.
                    sb.Append(text, 0, i);
                }

                // Each invalid char is written as its XmlConvert.EncodeName escape rather than
                // dropped.
                sb.Append(XmlConvert.EncodeName(c.ToString()));
            }
            return (sb != null ? sb.ToString() : null) ?? text;
        }
    }
}
