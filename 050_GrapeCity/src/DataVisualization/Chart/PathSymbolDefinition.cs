/*
 * Builds path-based chart symbols from one shared path that is fitted into a requested rectangle.
 * `createSymbol` copies the caller's style onto a fresh base style. It then measures the path
 * bounds and, for Zoom or an unspecified layout, shrinks the target rectangle to the path's aspect
 * ratio. Finally it derives a matrix that maps the path bounds onto the target and wraps
 * everything in a `PathSymbol` with nonzero filling.
 */
using System;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class PathSymbolDefinition : ISymbolDefinition
    {
        private readonly IPath _path;
		string _type;
        public string type { get => _type; private set => _type = value; }
        public PathSymbolDefinition(string type, IPath path)
        {
            this.type = type;
            // A null path is replaced by whatever the default path builder produces from null, so
            // later bound calculations always get a path.
            _path = path ?? _PathBuilder._defaultPathBuilder._buildPath(null);
        }

		public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
		{
			IStyle style2 = _StyleUtility._buildStyle(null, null, null, null, 1, null, false);
			_StyleUtility._applyAllStyle(style2, style);

			IRectangle pathRect = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(_path);

			// Only Zoom or an absent layout keeps the aspect ratio; any other layout stretches the
			// path to the full rectangle.
			if(symbolLayout == null || symbolLayout == SymbolLayout.Zoom)
			{
				rectangle = _calcLayoutZoomRectangle(rectangle, pathRect);
			}

			IMatrix matrix = _calcMatrix(pathRect, rectangle, angle);

			return new PathSymbol(_path, style2, matrix, rectangle, PathFillType.Nonzero);
		}

		/// <summary>
		/// Maps rectangle a (path bounds) onto b. It moves a's center onto b's center, then rotates
		/// by the angle in degrees converted to radians around a's center, then scales at a's
		/// center by the width and height ratios.
		/// </summary>
		IMatrix _calcMatrix(IRectangle a, IRectangle b, double? angle)
		{
			double wr = b.width / a.width;
			double hr = b.height / a.height;

			Matrix m = new Matrix(null);
			m.translate(b.center.x - a.center.x, b.center.y - a.center.y);

			if(angle != null)
			{
				m.rotate(angle.Value * Math.PI / 180.0, a.center);
			}

			_MatrixUtility._scaleAt(m, wr, hr, a.center);

			return m;
		}

		/// <summary>
		/// Returns the largest rectangle inside a with b's aspect ratio, centred in a. Example: a
		/// is 100×50 and b is 20×20, so the ratio is 1 and the fitted size is 50×50. That leaves 50
		/// spare width, so the left edge moves by 25.
		/// </summary>
		IRectangle _calcLayoutZoomRectangle(IRectangle a, IRectangle b)
		{
			double bm = b.width / b.height;
			double cm = a.height * bm;
			double c, d, e;
			if(cm <= a.width)
			{
				c = cm;
				d = a.height;
				e = a.left;
			}
			else
			{
				c = a.width;
				d = c / bm;
				e = a.left;
			}
			double cb = a.width - c;
			double db =  a.height - d;
			double bb = a.left;
			double bb2 = a.top;

			if(cb > 0)
				bb += cb / 2;

			if(db > 0)
				bb2 += db / 2;

			return new Rect(bb, bb2, c, d);
		}
	}
}
