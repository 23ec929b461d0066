namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Globalization;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;

	/// <summary>
	/// A text item as one paragraph: its text (a line break for each new line) in the item's font, colour and
	/// alignment, its borders and background, indented to the item's left edge.
	/// </summary>
	internal static class TextRenderer
	{
		public static IEnumerable<OpenXmlElement> Render(ILayoutElement item, PageRenderContext context)
		{
			var layout = (TextLayout)item;
			var style = layout.Style;
			var paragraph = new Paragraph { ParagraphProperties = ParagraphProperties(layout, style) };
			var runProperties = RunProperties(style, context);
			var text = layout.TextItem.ContentValue ?? string.Empty;
			var lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				var run = new Run { RunProperties = (RunProperties)runProperties.CloneNode(true) };
				if (i > 0)
					run.AppendChild(new Break());
				run.AppendChild(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
				paragraph.AppendChild(run);
			}
			if (!string.IsNullOrEmpty(layout.Bookmark))
				BookmarkWriter.my(layout.Bookmark, paragraph);
			WordFormatting.nc(paragraph, context);
			return new List<OpenXmlElement> { paragraph };
		}

		private static ParagraphProperties ParagraphProperties(TextLayout layout, IStyle style)
		{
			var properties = new ParagraphProperties
			{
				SpacingBetweenLines = new SpacingBetweenLines { Before = "0", After = "0" },
				Indentation = new Indentation { Left = (layout.Left + style.PaddingLeft).ToDocxTwips(), Right = style.PaddingRight.ToDocxTwips() },
				Justification = new Justification { Val = style.TextAlign.GetJustification() },
			};
			if (layout.Override == null || !layout.Override.NoBorders)
			{
				var borders = new ParagraphBorders(
					Border<TopBorder>(BorderStyles.GetTopBorderStyle(style), style.TopBorderWidth, style.TopBorderColor, style),
					Border<LeftBorder>(BorderStyles.GetLeftBorderStyle(style), style.LeftBorderWidth, style.LeftBorderColor, style),
					Border<BottomBorder>(BorderStyles.GetBottomBorderStyle(style), style.BottomBorderWidth, style.BottomBorderColor, style),
					Border<RightBorder>(BorderStyles.GetRightBorderStyle(style), style.RightBorderWidth, style.RightBorderColor, style));
				if (borders.HasChildren)
					properties.ParagraphBorders = borders;
			}
			var background = style.BackgroundColor.HexColor();
			if (background != "auto")
				properties.Shading = new Shading { Val = ShadingPatternValues.Clear, Fill = background };
			return properties;
		}

		/// <summary>
		/// A side's border, or none where the side has no border style.
		/// </summary>
		internal static T Border<T>(string borderStyle, PageReportModel.Length width, string color, IStyle style) where T : BorderType, new()
		{
			if (BorderStyles.IsNone(borderStyle))
				return null;
			var w = width.IsValid && !width.IsUndefined ? width : style.DefaultBorderWidth;
			return new T
			{
				Val = ColorFormatter.BorderStyleToBorderValues(borderStyle),
				Size = LengthConverter.ToEighthsOfPoint(w),
				Space = 0,
				Color = (string.IsNullOrEmpty(color) ? style.DefaultBorderColor : color).HexColor(),
			};
		}

		internal static RunProperties RunProperties(IStyle style, PageRenderContext context)
		{
			var font = new FontInfo(style.FontFamily, 10f, style.FontStyle, style.FontWeight, style.TextDecoration);
			context.FontsTracker?.TrackFont(font);
			var properties = new RunProperties
			{
				RunFonts = RunFontsFactory.gn(style.FontFamily, FontTypeHintValues.Default, context.FontNameResolver),
				FontSize = new FontSize { Val = FontSizeConverter.GetOoxmlFontSize(style) },
				Color = new Color { Val = style.Color.HexColor() },
			};
			if ((int)font.Weight >= 600)
				properties.Bold = new Bold();
			if (font.Style == FontStyle.Italic)
				properties.Italic = new Italic();
			if ((font.Decoration & FontDecoration.Underline) != 0)
				properties.Underline = new Underline { Val = UnderlineValues.Single };
			if ((font.Decoration & FontDecoration.Linethrough) != 0)
				properties.Strike = new Strike();
			return properties;
		}
	}
}
