namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Globalization;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal static class FontSizeConverter
	{
		/// <summary>
		/// Word font sizes are half-points: 10pt is "20"; a style without a size gives 10pt.
		/// </summary>
		public static string GetOoxmlFontSize(IStyle style)
		{
			var size = style.FontSize;
			var points = size.IsValid && !size.IsUndefined && size.ToPoints() > 0 ? size.ToPoints() : 10f;
			return ((int)(points * 2f)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
