/*
 * Builds the view for a parallel Xy coordinate system, choosing the horizontal or vertical
 * implementation from the definition's type string. A shared instance is kept in _viewBuilder.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	public class _XyParallelCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
	{

		public static readonly _XyParallelCoordinateSystemViewBuilder _viewBuilder;
		static _XyParallelCoordinateSystemViewBuilder() {
			_viewBuilder=new _XyParallelCoordinateSystemViewBuilder();
		}
		public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition){
			// Null is returned when the definition is not an IParallelCoordinateSystemDefinition
			// or its type is neither of the two names. A null definition fails the is test and
			// also gets null.
			if(definition is IParallelCoordinateSystemDefinition){
				IParallelCoordinateSystemDefinition iParallelCoordinateSystemDefinition=(IParallelCoordinateSystemDefinition)definition;
				if(iParallelCoordinateSystemDefinition._type == "HorizontalParallelXy"){
					return (ICoordinateSystemView)(new _HorizontalXyParallelCoordinateSystemView(layoutView, iParallelCoordinateSystemDefinition));
				}
				if(iParallelCoordinateSystemDefinition._type == "VerticalParallelXy"){
					return (ICoordinateSystemView)(new _VerticalXyParallelCoordinateSystemView(layoutView, iParallelCoordinateSystemDefinition));
				}
			}
			return (ICoordinateSystemView)null;
		}
	}
}
