using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Measures text for the TXT export on its character grid: every character takes one cell of the
	/// given size in twips, whatever the font, so the layout places text where the grid can hold it.
	/// </summary>
	internal sealed class TextMetricsProvider : ITextMetricsProvider
	{
		private readonly Size _charSize;

		public TextMetricsProvider(Size charSize)
		{
			_charSize = charSize;
		}

		public TextMetrics MeasureString(FontInfo font, string contentText, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
		{
			var wrap = stringFormat == null || stringFormat.WrapMode != WrapMode.NoWrap;
			var columns = wrap ? Math.Max(1, (int)(boundWidth / _charSize.Width)) : int.MaxValue;
			var lines = SplitLines(contentText ?? string.Empty, columns);
			var maxLines = Math.Max(1, (int)(boundHeight / _charSize.Height));
			var fitted = lines.Count <= maxLines;
			var shown = fitted ? lines.Count : maxLines;
			int width = 0, chars = 0;
			for (var i = 0; i < shown; i++)
			{
				width = Math.Max(width, lines[i].Length);
				chars += lines[i].Length;
			}
			return new TextMetrics(width * _charSize.Width, shown * _charSize.Height, shown, fitted ? (contentText ?? string.Empty).Length : chars, fitted);
		}

		public FontMetrics GetFontMetrics(FontInfo font)
		{
			return new FontMetrics(_charSize.Height, _charSize.Height, _charSize.Height, _charSize.Height);
		}

		public string GetFontFamily(string fontFamily)
		{
			return fontFamily;
		}

		/// <summary>
		/// Breaks text at its line breaks, then wraps each line at the last space that fits the
		/// column count (or inside a word longer than a line).
		/// </summary>
		internal static List<string> SplitLines(string text, int columns)
		{
			var result = new List<string>();
			foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
			{
				var rest = paragraph;
				while (rest.Length > columns)
				{
					var cut = rest.LastIndexOf(' ', columns);
					if (cut <= 0)
						cut = columns;
					result.Add(rest.Substring(0, cut).TrimEnd());
					rest = rest.Substring(cut).TrimStart(' ');
				}
				result.Add(rest);
			}
			return result;
		}
	}
}
