using GrapeCity.DataVisualization.Chart.Styles.Text;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Text car. point color builder.
	/// </summary>
	/// <typeparam name="TPointView">Point view type.</typeparam>
	public class _TextCartesianPointColorBuilder<TPointView> : _CartesianPointColorBuilder<TPointView>
		where TPointView : ITextCartesianPointView
	{
		/// <summary>
		/// To point view.
		/// </summary>
		/// <param name="pointView">Data point view.</param>
		protected override TPointView _toPointView(IPointView pointView)
		{
			// Only views that implement ITextCartesianPointView are accepted; any other view type
			// throws RuntimeError with ErrorCode.Unknown.
			if (pointView is ITextCartesianPointView)
			{
				return (TPointView)pointView;
			}
			throw new RuntimeError(ErrorCode.Unknown);
		}
		/// <summary>
		/// Calc color.
		/// </summary>
		/// <param name="pointView">Data point view.</param>
		protected override IColor _calculateColor(TPointView pointView)
		{
			// The point color wins over the series color; the default is used only when both are
			// null.
			var color = pointView.color ?? pointView._getCartesianSeriesView().color;// point.color overrides series.color
			if (color == null)
			{
				// Text points fall back to the default style color rather than the palette default
				// used by the cartesian base builder.
				color = _CssColor._defaultStyleColor();// fallback to default style color
			}
			return color;
		}
	}

	/// <summary>
	/// Cart.point color builder.
	/// </summary>
	/// <typeparam name="TPointView">Point view type.</typeparam>
	public class _CartesianPointColorBuilder<TPointView> : _PointColorBuilder<TPointView>
		where TPointView : ICartesianPointView
	{
		/// <summary>
		/// To point view.
		/// </summary>
		/// <param name="pointView">Data point view.</param>
		protected override TPointView _toPointView(IPointView pointView)
		{
			if (pointView is ICartesianPointView)
			{
				return (TPointView)pointView;
			}
			throw new RuntimeError(ErrorCode.Unknown);
		}
		/// <summary>
		/// Calc color.
		/// </summary>
		/// <param name="pointView">Data point view.</param>
		protected override IColor _calculateColor(TPointView pointView)
		{
			// Fallback order is point color, then series color, then the palette default color of
			// the plot definition.
			IColor color = pointView.color ?? pointView._getCartesianSeriesView().color ?? pointView._getPlotView()._getDefinition()._paletteColorProvider._defaultColor();
			return color;
		}
	}
}
