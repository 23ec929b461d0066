/*
 * Plot definition for cartesian plots that exposes its encodings definition, a comparer that
 * orders views, the axis mode, a stack flag, and its detail and value encoding definitions.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotDefinition : IPlotDefinition, IQueryInterface
	{
		ICartesianEncodingsDefinition _encodingsDefinition { get; }
		IComparer<IView> _visualViewOrderComparer { get; }
		AxisMode _getAxisMode();
		bool _isStack();
		List<ISingleDataFieldDetailEncodingDefinition> _detailDefinitions();
		IValueEncodingDefinition[] _valueDefinitions();
	}
}
