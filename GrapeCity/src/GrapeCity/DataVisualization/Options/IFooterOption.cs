/*
 * Footer settings: title, width, height and its maximum, padding, horizontal and vertical
 * alignment, style, text style and border style.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options {
	public interface IFooterOption: IOption
	{
        string title { get; set; }

		IValueOption height { get; set; }

		IValueOption maxHeight { get; set; }

		IPaddingOption padding { get; set; }

		HAlign hAlign { get; set; }

		VAlign vAlign { get; set; }

		IStyleOption style { get; set; }

		ITextStyleOption textStyle { get; set; }

		ILineStyleOption borderStyle { get; set; }
		
		IValueOption width { get; set; }
	}
}
