/*
 * Line annotation definition over a line overlay option that creates its view only when the
 * option's type is "Line" and the plot view is cartesian but not a text cartesian view.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineAnnotationDefinition : _BaseAnnotationOverlayDefinition<GrapeCity.DataVisualization.Options.ILineOverlayOption>, ILineAnnotationDefinition, IAnnotationOverlayDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
	{
		public _LineAnnotationDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ILineOverlayOption option)
			: base(plotDefinition, option)
		{
		}

		public GrapeCity.DataVisualization.Options.ILineOverlayOption _getLineOverlayOption()
		{
			return _option;
		}

		public override IOverlayView _buildOverlayView(IPlotView plotView)
		{
			if (this._getLineOverlayOption().type == "Line" && !(plotView is ITextCartesianPlotView) && plotView is ICartesianPlotView)
			{
				return new _CartesianLineCoordinateAnnotationOverlayView(plotView as ICartesianPlotView, this);
			}
			return null;
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Each query for the legend items builder creates a new builder over this definition;
			// every other name returns null.
			if (name == "IOverlayLegendItemsBuilder")
			{
				return new _LineAnnotationOverlayLegendItemsBuilder(this);
			}
			return null;
		}
	}
}
