
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> Render for sunburst plot. </summary>
	public class _SunburstDataLabelsRender :
		_DataLabelsRender
	{
		/// <param name="plot">The plot of the sunburst.</param>
		public _SunburstDataLabelsRender(ISunburstPlotView plot)
			: base(plot._dataPointDataLabelOption().overlappingLabels)
		{
		}

		/// <summary> Called to render a single data label for sunburst plot. </summary>
		/// <param name="render">Render instance.</param>
		/// <param name="context">Context used to render the chart element.</param>
		/// <param name="label">Model instance of the data label view.</param>
		protected override void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
		{
			// Assumes every label here is a point label over a _SunburstPointView; any other kind
			// makes a cast return null, and the next line then throws.
			_SunburstPointView pointView = ((label as IPointDataLabelView)._getPointView()) as _SunburstPointView;

			if (pointView._isEmptyModel())
				return;

			if (!pointView._isVisible())
				return;

			IDisplayablePipeLine pipeLine = pointView.queryInterface("IDisplayablePipeLine") as IDisplayablePipeLine;
			// Only the point at index 0 of its displayable pipeline gets its label drawn; every
			// later point in that pipeline is skipped.
			if (pipeLine._indexOf(pointView) != 0d)
				return;

			label._render(render, context);
		}
	}
}
