using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	internal static class GraphicsUtility
	{
		/// <summary>
		/// How far a formatted text was moved sideways for the format's skip codes (text that takes room but is not
		/// printed: the logical texts before key 0 and after the last character), as the text box moved it when drawing.
		/// </summary>
		public static float GetXOffsetForSkipCode(IDictionary<int, string> skippedIndexes, string text, ITextLayoutService textService,
			TextAlignment alignment, Font font, float characterSpacing, float textWidth, float boxWidth)
		{
			float Measure(int key)
			{
				if (!skippedIndexes.TryGetValue(key, out var skipped) || string.IsNullOrEmpty(skipped))
					return 0f;
				return textService.Layout(skipped, font, boxWidth, new TextLayoutParams { CharacterSpacing = characterSpacing, WrapMode = WrapMode.WordWrap, MultiLine = true }).Size.Width;
			}

			float startWidth = Measure(0), endWidth = Measure(text.Length);
			if (startWidth == 0 && endWidth == 0)
				return 0f;
			switch (alignment)
			{
				case TextAlignment.Left:
				case TextAlignment.Justify:
					return startWidth + textWidth <= boxWidth ? startWidth : boxWidth - textWidth;
				case TextAlignment.Right:
					return endWidth + textWidth <= boxWidth ? -endWidth : textWidth - boxWidth;
				case TextAlignment.Center:
					if (startWidth + textWidth + endWidth <= boxWidth)
						return (startWidth - endWidth) / 2;
					return startWidth + textWidth <= boxWidth ? startWidth - (boxWidth - textWidth) / 2 : (boxWidth - textWidth) / 2;
				default:
					return 0f;
			}
		}
	}
}
