/*
 * Draws a rectangular overlay legend symbol from an optional fill, stroke, dash pattern and stroke
 * width. The constructor turns these into an annotation style once. On each render the stored
 * stroke width is adjusted to the cell height, the legend style is built through the inherited
 * style builder, and an inset rectangle is drawn inside a transform pair.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _OverlayRectSymbol : _LegendSymbolView, IOverlayLegendSymbolView
	{
		private double _strokeWidth;

		private readonly string _strokeDasharray;

		private readonly IColor _stroke;

		private readonly IColor _fill;

		private IStyle _annotationStyleValue;

		public IStyle _annotationStyle
		{
			get => _annotationStyleValue;
			private set => _annotationStyleValue = value;
		}

		public _OverlayRectSymbol(double? strokeWidth, string strokeDasharray, IColor stroke, IColor fill)
			: base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
		{
			// A missing stroke width defaults to 1. A null fill, stroke or dash pattern leaves
			// that entry unset in _buildAnnotationStyle.
			_strokeWidth = 1.0;
			if (strokeWidth.HasValue)
			{
				_strokeWidth = strokeWidth.Value;
			}
			_strokeDasharray = strokeDasharray;
			_stroke = stroke;
			_fill = fill;
			_annotationStyle = _buildAnnotationStyle();
		}

		private IStyle _buildAnnotationStyle()
		{
			IStyle style = _StyleUtility._buildStyle();
			if (_fill != null)
			{
				style.fill = _fill;
			}
			if (_stroke != null)
			{
				style.stroke = _stroke;
			}
			if (_strokeDasharray != null)
			{
				style.strokeDasharray = _strokeDasharray;
			}
			style.strokeWidth = _strokeWidth;
			return style;
		}

		public override void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			// The result is written back into the field, so each render starts from the width the
			// previous call left rather than the constructor value.
			_strokeWidth = GrapeCity.DataVisualization.TypeScript.Math.a(rectangle.height * 0.2, _strokeWidth);
			_annotationStyle.strokeWidth = _strokeWidth;
			IStyle style = _styleBuilder._buildLegendSymbolStyle(this, context, isArea: false);
			_StyleUtility._applyStyle(render, style);
			// The rectangle is inset by 10% on the left and right and 5% on the top and bottom.
			// For example, a 20x10 cell at (0,0) gives a rectangle at (2, 0.5) of size 16x9.
			render.drawRect(rectangle.left + 0.1 * rectangle.width, rectangle.top + 0.05 * rectangle.height, rectangle.width * 0.8, rectangle.height * 0.9);
			render.restoreTransform();
		}
	}
}
