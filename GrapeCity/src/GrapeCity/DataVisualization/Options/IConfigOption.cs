/*
 * Chart-wide configuration: header and footer, palette and shape lists, plot areas and their
 * layout, background, legend, selection mode with selected and unselected styles, base and text
 * styles, border, bar defaults, padding and plugins.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IConfigOption: IOption
    {
		IHeaderOption header { get; set; }
		IFooterOption footer { get; set; }
		List<IPaletteItemOption> palette { get; set; }
		List<ISymbolItemOption> shapes { get; set; }
		List<IPlotAreaOption> plotAreas { get; set; }
		IPlotAreaLayoutOption plotAreaLayout { get; set; }
		IColorOption backgroundColor { get; set; }
		IGlobalLegendOption legend { get; set; }
		SelectionMode selectionMode { get; set; }
		ISelectionStyleOption selectedStyle { get; set; }
		ISelectionStyleOption unselectedStyle { get; set; }
		ITextStyleOption selectedTextStyle { get; set; }
		ITextStyleOption unselectedTextStyle { get; set; }
		IStyleOption style { get; set; }
		ITextStyleOption textStyle { get; set; }
		ILineStyleOption borderStyle { get; set; }
		/// <summary>
		/// Chart-level bar settings, whose type also carries the funnel shape fields.
		/// </summary>
		IBarOption bar { get; set; }
		IPaddingOption padding { get; set; }
        List<IConfigPluginOption> plugins { get; set; }
	}
}
