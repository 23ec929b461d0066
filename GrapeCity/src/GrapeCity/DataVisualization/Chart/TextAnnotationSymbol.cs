/*
 * Holds the option for a text annotation marker, works out its drawing size, and draws it as an
 * upright or inverted triangle. Setting symbol stores a clone of the option, or a default one when
 * given null, and then recomputes the shared size object; the constructor goes through this setter
 * too. Rendering draws nothing unless the shape is one of the listed names. The inverted form
 * reuses the upright drawing inside a group rotated by pi about the rectangle center.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class TextAnnotationSymbol
	{
		readonly ISize _size;
		private ITextPlotTextSymbolOption _option;
		public TextAnnotationSymbol(ITextPlotTextSymbolOption option = null)
		{
			_size = new Size(15, 15);
			symbol = option;
		}
		/** @hidden @internal */
		public ISize SymbolSize
		{
			get { return _size; }
		}

		/** @hidden @internal */
		public ITextPlotTextSymbolOption symbol
		{
			get { return _option; }
			set
			{
				_option = value == null ? new _TextPlotTextSymbolOption(null, false) : _TextPlotTextSymbolOptionCloneMarker._textPlotTextSymbolOptionCloneMarker._cloneOf(value);
				var width = _option.width;
				var height = _option.height;
				_size.width = getSize(width);
				_size.height = getSize(height);
			}
		}

		private double getSize(double? value)
		{
			// Null, NaN or negative dimensions fall back to 15, while zero is kept. For example, a
			// width of -3 gives 15 and a height of 0 gives 0.
			if (TypeScript.Functions.isNaN(value)) return 15;
			return value.HasValue && value.Value >= 0 ? value.Value : 15;
		}
		/// <summary>
		/// Exact, case-sensitive shape names that _available accepts. Any other shape, including
		/// null, makes _render a no-op.
		/// </summary>
		private readonly List<string> _shapes = new List<string>() { "Triangle", "Inverted Triangle" };
		public bool _available()
		{
			return TypeScript.ArrayExtension.indexOf(_shapes, symbol.shape) >= 0;
		}
		public void _render(IRender render, IRectangle symbolRect, IStyle style)
		{
			if (!_available())
			{
				return;
			}
			if (symbol.shape == "Triangle")
			{
				renderTriangle(render, symbolRect, style);
			}
			else if (symbol.shape == "Inverted Triangle")
			{
				var matrix = new Matrix(null);
				// A half-turn about the center flips the triangle within the same rectangle, so
				// the apex moves to the bottom edge.
				matrix.rotate(TypeScript.Math.PI, symbolRect.center);
				render.drawGroup(null, null, matrix, (g =>
				{
					renderTriangle(g, symbolRect, style);
				}));
			}
		}
		private void renderTriangle(IRender render, IRectangle symbolRect, IStyle style)
		{
			// The apex is at the top center and the base runs along the bottom edge, from the left
			// corner to the right corner.
			var xPoints = new List<double>() { symbolRect.center.x, symbolRect.left, symbolRect.right };
			var yPoints = new List<double>() { symbolRect.top, symbolRect.bottom, symbolRect.bottom };
			render.beginTransform();
			_StyleUtility._applyStyle(render, style);
			render.drawPolygon(xPoints, yPoints, null, null); render.restoreTransform();
		}
	}
}
