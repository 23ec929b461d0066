/*
 * View model of one data point: its data item and items, style, selection, data label and tooltip
 * options, its owning plot or plots, its plot area and its data label model. Color, shape, size,
 * kind, selection and hover state have setters, while the options and links are read-only, and
 * isVisible reports whether the point is shown.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointModel : IViewModel
	{
		Dictionary<string, DataValueType> item { get; }
		List<object> items { get; }
		IDataPointStyleOption style { get; }
		ISelectionStyleOption selectedStyle { get; }
		ISelectionStyleOption unselectedStyle { get; }
		IDataLabelOption text { get; }
		IPlotConfigTooltipOption tooltip { get; }
		IPlotModel plot { get; }
		List<IPlotModel> plots { get; }
		IPlotAreaModel plotArea { get; }
		IDataLabelModel dataLabel { get; }
		IColor color { get; set; }
		string shape { get; set; }
		double? size { get; set; }
		string additionalKind { get; set; }
		bool selected { get; set; }
		bool hover { get; set; } 

		bool isVisible();
	}
}
