/*
 * Text range with start and end positions, the text, offset, size, a single-line flag and a
 * horizontal scale.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ITextContentRange : IContentRange
	{
		int StartPosition { get; }

		int EndPosition { get; }

		string Text { get; }

		int HorizontalOffset { get; }

		int Width { get; }

		int Height { get; }

		bool IsSingleLine { get; }

		float ScaleX { get; }
	}
}
