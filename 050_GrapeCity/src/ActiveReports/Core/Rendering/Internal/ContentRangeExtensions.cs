/*
 * Copies a text range with single-line mode forced or with a new horizontal scale; item ranges
 * stay ItemContentRange, and any other range becomes a TextContentRange with the same owner,
 * width, height and positions.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ContentRangeExtensions
	{
		public static ITextContentRange AsSingleLine(this ITextContentRange source)
		{
			if (source is ItemContentRange)
			{
				// ScaleX is not passed, so the copy goes back to a scale of 1.
				return new ItemContentRange((ITextItem)source.Owner, source.Width, source.Height, isSingleLine: true);
			}
			// Offset 0 and the default scale of 1 replace the source's own offset and scale.
			return new TextContentRange(source, 0, source.StartPosition, source.EndPosition, isSingleLine: true);
		}

		public static ITextContentRange Scale(this ITextContentRange source, float scaleX)
		{
			if (source is ItemContentRange)
			{
				return new ItemContentRange((ITextItem)source.Owner, source.Width, source.Height, source.IsSingleLine, scaleX);
			}
			return new TextContentRange(source, 0, source.StartPosition, source.EndPosition, source.IsSingleLine, scaleX);
		}
	}
}
