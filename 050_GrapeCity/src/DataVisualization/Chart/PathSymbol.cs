/*
 * Draws a path shape inside its own transform scope and hit-tests points against that path's fill
 * and stroke. `render` opens a transform, lets the base class do its part, draws the path with
 * butt caps and miter joins through the symbol matrix, then restores the transform. `contains`
 * first rejects points that the base check rejects, then maps the point into path coordinates
 * before testing the fill and then the stroke.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class PathSymbol : Symbol, IPathSymbol
	{
        private IPath _path;
        public IPath path
        {
            get
            {
                return _path;
            }
            private set
            {
                _path = value;
            }
        }

        private PathFillType _fillType;
        public PathFillType fillType
        {
            get
            {
                return _fillType;
            }
            private set
            {
                _fillType = value;
            }
        }

        public PathSymbol(IPath path, IStyle style, IMatrix matrix, IRectangle rectangle, PathFillType fillType = PathFillType.Nonzero)
			: base(style, matrix, rectangle)
		{
            this.path = path;
			this.fillType = fillType;
		}

		public override void render(IRender render, IRenderContext context)
		{
			render.beginTransform();
			base.render(render, context);
			render.drawPath(path, fillType, LineCap.Butt, LineJoin.Miter, null, matrix);
			render.restoreTransform();
		}

		public override bool contains(IPoint point)
		{
			if(!base.contains(point))
			{
				return false;
			}

			// Offset of the point from the symbol rectangle's top-left corner, in drawing units.
			var uv = new Point(point.x - _rectangle.left, point.y - _rectangle.top);

			// Stroke width used for the stroke hit test; it stays 1 when there is no style or no
			// stroke width.
			double w = 1;
			if(style != null && style.strokeWidth != null)
			{
				w = (double)style.strokeWidth;
			}

			// Path to path-space mapping: the offset is divided by matrix entries 0 and 3 and
			// shifted by the path bounds' origin. Example: left 10, x 30, entry 0 = 2, bounds left
			// 5 gives (30 − 10) / 2 + 5 = 15.
			IRectangle pathRect = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);
			var p = new Point(
			           uv.x / ArrayExtension.get<double>(matrix.values, 0) + pathRect.left,
			           uv.y / ArrayExtension.get<double>(matrix.values, 3) + pathRect.top
			       );
			_PathUtil u = new _PathUtil();
			// Any point inside the fill counts as a hit, so the stroke test runs only for points
			// outside the fill.
			if(u.contain(path, p.x, p.y))
			{
				return true;
			}

			return u.containStroke(path, w, p.x, p.y);
		}
	}
}
