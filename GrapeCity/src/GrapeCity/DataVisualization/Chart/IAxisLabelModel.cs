/*
 * Model of one axis label: a settable hover flag, its data value, its text style, and the view
 * models related to it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelModel : IViewModel, IModel, IQueryInterface
	{
		bool hover { get; set; }
		DataValueType value { get; }
		ITextStyleOption textStyle { get; }
		List<IViewModel> relatedModels();
	}
}
