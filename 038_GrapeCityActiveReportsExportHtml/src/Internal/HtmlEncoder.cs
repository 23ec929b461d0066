/*
 * Escapes text for HTML output. The characters <, >, double quote and & become named entities,
 * characters 160 to 255 become numeric entities, and every other character is copied unchanged.
 * The string overload gathers the output of the TextWriter overload in a StringBuilder.
 */
using System.Text;
using System.Globalization;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	internal class HtmlEncoder
	{
		/// <summary>
		/// Returns null for null input. An empty string gives an empty string, since nothing is
		/// written.
		/// </summary>
		public static string HtmlEncode(string s)
		{
			if (s == null)
			{
				return null;
			}

			StringBuilder builder = new StringBuilder();
			var writer = new System.IO.StringWriter(builder);
			HtmlEncode(s, writer);
			return builder.ToString();			
		}


		/// <summary>
		/// Null input writes nothing. For example, 'a&lt;b' is written as 'a&amp;lt;b'.
		/// </summary>
		public static void HtmlEncode(string s, System.IO.TextWriter output)
		{
			if (s == null)
			{
				return;
			}

			int length = s.Length;

			for (int i = 0; i < length; i++)
			{
				char ch = s[i];
				switch (ch)
				{
					case '<':
                        output.Write("&lt;");
						break;
					case '>':
						output.Write("&gt;");
						break;
					case '"':
						output.Write("&quot;");
						break;
					case '&':
						output.Write("&amp;");
						break;
					default:
						// Characters from 160 to 255 become numeric entities, so 'é' (233) is
						// written as "&#233;". The invariant culture keeps the digits plain.
						if (ch >= 160 && ch < 256)
						{
							output.Write("&#" + ((int) ch).ToString(CultureInfo.InvariantCulture.NumberFormat) + ";");
						}
						else
						{
                            // Single quotes and characters below 160 or above 255 pass through as
                            // they are.
                            output.Write(ch);
						}
						break;
				}				
			}
		}
	}
}
