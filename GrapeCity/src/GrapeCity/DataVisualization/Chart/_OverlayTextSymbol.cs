/*
 * Draws an overlay legend symbol as the letter A centred in the legend rectangle. The constructor
 * turns the given colour into the text fill of _annotationStyle at font size 14. render has the
 * style builder produce the style, applies it, measures the letter and draws it in a box of
 * exactly that size.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Runtime.CompilerServices;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;

	public class _OverlayTextSymbol : _LegendSymbolView, IOverlayLegendSymbolView, ILegendSymbolView
	{
		private readonly IColor _color;
		private IStyle _annotationStyleValue;
		public IStyle _annotationStyle
		{
			get
			{
				return this._annotationStyleValue;
			}
			private set
			{
				this._annotationStyleValue = value;
			}
		}

		public _OverlayTextSymbol(IColor color)
			: base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
		{
			this._color = color;
			this._annotationStyle = this._buildDefaultStyle();
		}

		private IStyle _buildDefaultStyle()
		{
			IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			if (this._color != null)
			{
				string color = ((object)this._color as ICssColor).color;
				// The string none is kept as written; any other colour string goes through
				// _toStringColor. A null colour leaves text fill unset.
				if (color == "none")
				{
					style.textFill = "none";
				}
				else
				{
					style.textFill = _ColorUtility._toStringColor(color, null);
				}
			}

			style.fontSize = "14";
			return style;
		}

		public override void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			IStyle style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
			_StyleUtility._applyAllStyle(render, style);
			ISize size = render.measureSingleLineString("A");
			// For example, a 30-wide rectangle at left 0 with a 10-wide letter puts the box at x =
			// (30 - 10) / 2 + 0 = 10.
			IRectangle renderRect = new Rect((rectangle.width - size.width) / 2 + rectangle.left, (rectangle.height - size.height) / 2 + rectangle.top, size.width, size.height);
			render.drawMultiLineString("A", renderRect, TextOverflow.Clip, GrapeCity.DataVisualization.Options.HAlign.Left, null, null, null);
			render.restoreTransform();
		}
	}
}
