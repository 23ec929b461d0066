namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// A style's borders side by side: a side without a value of its own takes the default border's.
	/// </summary>
	internal static class BorderStyles
	{
		public static string GetLeftBorderStyle(IStyle style) => Pick(style.LeftBorderStyle, style.DefaultBorderStyle);
		public static string GetTopBorderStyle(IStyle style) => Pick(style.TopBorderStyle, style.DefaultBorderStyle);
		public static string GetRightBorderStyle(IStyle style) => Pick(style.RightBorderStyle, style.DefaultBorderStyle);
		public static string GetBottomBorderStyle(IStyle style) => Pick(style.BottomBorderStyle, style.DefaultBorderStyle);

		/// <summary>
		/// The sides differ in style, width or colour.
		/// </summary>
		public static bool HasDifferentBorders(IStyle style)
		{
			if (style == null)
				return false;
			var left = Side(GetLeftBorderStyle(style), Width(style.LeftBorderWidth, style), Pick(style.LeftBorderColor, style.DefaultBorderColor));
			return left != Side(GetTopBorderStyle(style), Width(style.TopBorderWidth, style), Pick(style.TopBorderColor, style.DefaultBorderColor))
				|| left != Side(GetRightBorderStyle(style), Width(style.RightBorderWidth, style), Pick(style.RightBorderColor, style.DefaultBorderColor))
				|| left != Side(GetBottomBorderStyle(style), Width(style.BottomBorderWidth, style), Pick(style.BottomBorderColor, style.DefaultBorderColor));
		}

		/// <summary>
		/// The width the left and right borders take together (sides without a border take none).
		/// </summary>
		public static Length GetActualSideBorderWidth(IStyle style)
		{
			if (style == null)
				return Length.Zero;
			var left = IsNone(GetLeftBorderStyle(style)) ? 0f : Width(style.LeftBorderWidth, style).ToTwips();
			var right = IsNone(GetRightBorderStyle(style)) ? 0f : Width(style.RightBorderWidth, style).ToTwips();
			return Length.FromTwips(left + right);
		}

		public static bool IsNone(string borderStyle) => string.IsNullOrEmpty(borderStyle) || borderStyle == "None";

		private static Length Width(Length side, IStyle style) => side.IsValid && !side.IsUndefined ? side : style.DefaultBorderWidth;

		private static string Pick(string side, string @default) => string.IsNullOrEmpty(side) ? @default : side;

		private static string Side(string borderStyle, Length width, string color) =>
			IsNone(borderStyle) ? "None" : borderStyle + "|" + width.ToTwips() + "|" + color;
	}
}
