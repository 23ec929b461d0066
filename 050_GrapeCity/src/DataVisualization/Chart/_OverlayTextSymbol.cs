/*
 * Draws a text overlay legend symbol as the letter A, centred in the legend cell. Its text fill
 * comes from an optional colour converted at construction, and its font size is fixed at 14.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _OverlayTextSymbol : _LegendSymbolView, IOverlayLegendSymbolView
	{
		private readonly IColor _color;

		private IStyle _annotationStyleValue;

		public IStyle _annotationStyle
		{
			get => _annotationStyleValue;
			private set => _annotationStyleValue = value;
		}

		public _OverlayTextSymbol(IColor color)
			: base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
		{
			_color = color;
			_annotationStyle = _buildAnnotationStyle();
		}

		private IStyle _buildAnnotationStyle()
		{
			IStyle style = _StyleUtility._buildStyle();
			if (_color != null)
			{
				// The colour value "none" is passed through unchanged, while any other value goes
				// through _ColorUtility._toStringColor. A null colour sets no text fill at all.
				string text = (_color as ICssColor).color;
				if (text == "none")
				{
					style.textFill = "none";
				}
				else
				{
					style.textFill = _ColorUtility._toStringColor(text);
				}
			}
			style.fontSize = "14";
			return style;
		}

		public override void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			IStyle style = _styleBuilder._buildLegendSymbolStyle(this, context, isArea: false);
			// The style is applied before measuring, so "A" is measured with that style in effect.
			_StyleUtility._applyAllStyle(render, style);
			ISize iSize = render.measureSingleLineString("A");
			// The box is centred in the cell. In a cell 40 wide at left 10, with "A" measured 8
			// wide, x = (40 - 8) / 2 + 10 = 26; y is worked out the same way from the heights.
			IRectangle rect = new Rect((rectangle.width - iSize.width) / 2.0 + rectangle.left, (rectangle.height - iSize.height) / 2.0 + rectangle.top, iSize.width, iSize.height);
			render.drawMultiLineString("A", rect, GrapeCity.DataVisualization.Options.TextOverflow.Clip, GrapeCity.DataVisualization.Options.HAlign.Left);
			render.restoreTransform();
		}
	}
}
