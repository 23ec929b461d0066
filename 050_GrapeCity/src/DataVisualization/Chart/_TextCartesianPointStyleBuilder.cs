/*
 * Builds the styles for text points on a cartesian plot. It runs the base cartesian builder first,
 * then applies text style options on top of the result. Selection styles take the data-view config
 * option before the plot config option. Color also goes to the text fill unless the plot shows
 * symbols, and a point's size grows its font.
 */
using GrapeCity.DataVisualization.Chart.Styles.Text;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Text car. point style builder.
	/// </summary>
	/// <typeparam name="TPointView">Point view type.</typeparam>
	public class _TextCartesianPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView>
		where TPointView : ITextCartesianPointView
	{
		/// <summary>
		/// Build selected.
		/// </summary>
		/// <param name="pointView"></param>
		/// <param name="apiSelectedStyle"></param>
		public override IStyle _buildSelectedPointStyle(IPointView pointView, GrapeCity.DataVisualization.Options.ISelectionStyleOption apiSelectedStyle)
		{
			var point = _toPointView(pointView);
			var style = base._buildSelectedPointStyle(point, apiSelectedStyle);
			// The data-view level text style is applied before the plot level one, so the plot
			// option is applied last.
			_OptionUtility._applyTextStyleOption(style, point._getPlotView()._getDefinition()._dvConfigOption.selectedTextStyle);
			_OptionUtility._applyTextStyleOption(style, point._getPlotView()._getDefinition()._plotConfigOption.selectedTextStyle);
			return style;
		}

		/// <summary>
		/// Build unselected.
		/// </summary>
		/// <param name="pointView"></param>
		public override IStyle _buildUnselectedPointStyle(IPointView pointView)
		{
			var point = _toPointView(pointView);
			var style = base._buildUnselectedPointStyle(point);
			_OptionUtility._applyTextStyleOption(style, point._getPlotView()._getDefinition()._dvConfigOption.unselectedTextStyle);
			_OptionUtility._applyTextStyleOption(style, point._getPlotView()._getDefinition()._plotConfigOption.unselectedTextStyle);
			return style;
		}

		/// <summary>
		/// To point view.
		/// </summary>
		/// <param name="pointView">Data point view.</param>
		protected override TPointView _toPointView(IPointView pointView)
		{
			if (pointView is ITextCartesianPointView)
			{
				return (TPointView)pointView;
			}
			// Any point view that is not a text cartesian view is rejected with an unknown-error
			// RuntimeError.
			throw new RuntimeError(ErrorCode.Unknown);
		}

		/// <summary>
		/// Apply color.
		/// </summary>
		/// <param name="style"></param>
		/// <param name="color"></param>
		/// <param name="pointView"></param>
		protected override void _applyColor(IStyle style, IColor color, TPointView pointView)
		{
			base._applyColor(style, color, pointView);
			var plotView = pointView._getPlotView() as ITextCartesianPlotView;
			// use fill instead of textFill when showSymbol is true
			if (!plotView.showSymbol())
			{
				if (color is _CssColor)
				{
					style.textFill = (color as _CssColor).color;
				}
				else if (color is _LinearGradientColor)
				{
					// A gradient gives text only its first stop's color; with no stops, textFill
					// keeps whatever the base call left.
					if ((color as _LinearGradientColor).colorStops.Count > 0)
					{
						style.textFill = (color as _LinearGradientColor).colorStops[0].color;
					}
				}
				else if (color is _RadialGradientColor)
				{
					if ((color as _RadialGradientColor).colorStops.Count > 0)
					{
						style.textFill = (color as _RadialGradientColor).colorStops[0].color;
					}
				}
			}
		}

		/// <summary>
		/// Apply datapoint style.
		/// </summary>
		/// <param name="style"></param>
		/// <param name="pointView"></param>
		protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
		{
			base._applyDataPointStyle(style, pointView);

			// The plot's data-label text style is applied first, and then the point's own text
			// style is applied after it.
			_OptionUtility._applyTextStyleOption(style, pointView._getPlotView()._dataPointDataLabelOption().textStyle);
			_OptionUtility._applyTextStyleOption(style, pointView.text.textStyle);

			var size = pointView.size;
			if (size != null)
			{
				style.fontSize = _updateFontSize(style, size.Value);
			}
		}

		private string _updateFontSize(IStyle style, double size)
		{
			var baseFontSize = 14.0;
			// A style with no font size starts from 14. For example, font size "16" with point
			// size 3 gives 16 + 3*2 = 22, returned as "22"; with no font size it gives 14 + 6 =
			// 20.
			var fontSize = (style.fontSize != null) ? TypeScript.Functions.parseFloat(style.fontSize) : baseFontSize;
			return TypeScript.NumberExtension.toString(fontSize + (size * 2));
		}
	}
}
