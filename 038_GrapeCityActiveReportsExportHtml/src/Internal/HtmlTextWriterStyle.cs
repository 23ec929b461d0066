namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// The CSS properties the HTML export writes; HtmlTagWriter turns each name into the property's name
	/// (BorderTopWidth: border-top-width).
	/// </summary>
	internal enum HtmlTextWriterStyle
	{
		BackgroundColor,
		BorderBottom,
		BorderBottomWidth,
		BorderCollapse,
		BorderColor,
		BorderLeft,
		BorderLeftWidth,
		BorderRadius,
		BorderRight,
		BorderRightWidth,
		BorderSpacing,
		BorderStyle,
		BorderTop,
		BorderTopWidth,
		BorderWidth,
		BoxSizing,
		Color,
		Direction,
		Display,
		FontFamily,
		FontSize,
		FontStyle,
		FontWeight,
		Height,
		Left,
		LetterSpacing,
		LineHeight,
		MarginLeft,
		MarginRight,
		MarginTop,
		Overflow,
		PaddingBottom,
		PaddingLeft,
		PaddingRight,
		PaddingTop,
		Position,
		TextAlign,
		TextDecoration,
		Top,
		Transform,
		TransformOrigin,
		VerticalAlign,
		WhiteSpace,
		Width,
		WritingMode
	}
}
