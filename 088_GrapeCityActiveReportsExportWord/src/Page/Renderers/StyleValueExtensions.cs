namespace GrapeCity.ActiveReports.Export.Word.Page.Renderers
{
	using System;

	internal static class StyleValueExtensions
	{
		/// <summary>
		/// A colour as CSS writes it ("#RRGGBB"); empty for none, transparent or an unreadable value.
		/// </summary>
		public static string GetCSSColor(this string color)
		{
			if (string.IsNullOrWhiteSpace(color))
				return string.Empty;
			try
			{
				var c = System.Drawing.ColorTranslator.FromHtml(color.Trim());
				return c.A == 0 ? string.Empty : "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// No value, or the value "None".
		/// </summary>
		public static bool IsNoneOrEmpty(this string value) => string.IsNullOrEmpty(value) || string.Equals(value, "None", StringComparison.OrdinalIgnoreCase);
	}
}
