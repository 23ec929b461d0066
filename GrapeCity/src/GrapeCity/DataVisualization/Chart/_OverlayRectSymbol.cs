/*
 * Draws an overlay legend symbol as a rectangle inset within the legend area. The constructor
 * turns its optional stroke, fill, dash pattern and width into _annotationStyle, leaving unset any
 * part given as null, with width defaulting to 1. render caps the width, writes it into that
 * style, then has the style builder produce the style it applies before drawing.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Linq;
	using GrapeCity.DataVisualization.TypeScript;

	public class _OverlayRectSymbol : _LegendSymbolView, IOverlayLegendSymbolView, ILegendSymbolView
	{
		private double _defaultStrokeWidth;
		private readonly string _strokeDasharray;
		private readonly IColor _stroke;
		private readonly IColor _fill;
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

		public _OverlayRectSymbol(double? strokeWidth, string strokeDasharray, IColor stroke, IColor fill)
			: base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
		{
			this._defaultStrokeWidth = 1;
			if (strokeWidth.HasValue)
			{
				this._defaultStrokeWidth = strokeWidth.Value;
			}

			this._strokeDasharray = strokeDasharray;
			this._stroke = stroke;
			this._fill = fill;
			this._annotationStyle = this._buildDefaultStyle();
		}

		private IStyle _buildDefaultStyle()
		{
			IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			if (this._stroke != null)
			{
				style.stroke = this._stroke;
			}

			if (this._fill != null)
			{
				style.fill = this._fill;
			}

			if (this._strokeDasharray != null)
			{
				style.strokeDasharray = this._strokeDasharray;
			}

			style.strokeWidth = this._defaultStrokeWidth;

			return style;
		}

		public override void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			// The cap is stored back into the field, so it carries over: after a call with height
			// 4 the width is 0.8, and a later call with height 20 still gives min(4, 0.8) = 0.8.
			this._defaultStrokeWidth = GrapeCity.DataVisualization.TypeScript.Math.Min(rectangle.height * 0.2, this._defaultStrokeWidth);
			this._annotationStyle.strokeWidth = this._defaultStrokeWidth;
			IStyle style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
			_StyleUtility._applyStyle(render, style);
			// Inset 10% on each side and 5% top and bottom: a 20 by 10 area at 0,0 gives a
			// rectangle at 2, 0.5 sized 16 by 9.
			render.drawRect(rectangle.left + 0.1 * rectangle.width, rectangle.top + 0.05 * rectangle.height, rectangle.width * 0.8, rectangle.height * 0.9, null, null);
			render.restoreTransform();
		}
	}
}
