/*
 * Replaces each colon with an underscore; null or empty input is returned unchanged.
 */
namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class XmlNameEncoder
	{
		public static string XmlEncode(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}
			return str.Replace(':', '_');
		}
	}
}
