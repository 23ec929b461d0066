/*
 * Abstract base for shapes made of paths that hit-tests a point against their fill and stroke.
 * Subclasses supply the paths, box and junction points, and the render hooks do nothing here.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _PathPrototype:IShapePrototype
	{
		public abstract IRectangle Box();
		public abstract IPoint _junction(IMatrix matrix, PointAttachInfo info);
		protected abstract List<IPath> _paths();

		double _strokeWidth;
		public double strokeWidth
		{
			get { return this._strokeWidth; }
			set
			{
				// NaN and 0 are both stored as 0, meaning no stroke. Negative values are kept, and
				// the hit tests then treat them as no stroke.
				if (Functions.isNaN(value) || value == 0)
				{
					this._strokeWidth = 0;
					return;
				}

				this._strokeWidth = value;
			}
		}

		public _PathPrototype()
		{
			this._strokeWidth = 0;
		}

		public virtual void _refresh(IRender render)
		{
		}

		public virtual void _renderRefresh(IRender render)
		{
		}

		public virtual void Draw(IRender render)
		{
		}

		public virtual bool _contain(IPoint p)
		{
			var pathUtil = new _PathUtil();
			var strokeWidth = this.strokeWidth;
			foreach (var path in this._paths())
			{
				if (pathUtil.contain(path, p.x, p.y))
				{
					return true;
				}

				// The stroke is tested at its raw width, and only when the fill test misses.
				if (strokeWidth > 0 && pathUtil.containStroke(path, strokeWidth, p.x, p.y))
				{
					return true;
				}
			}

			return false;
		}

		public bool _containStroke(IPoint p)
		{
			var pathUtil = new _PathUtil();
			var strokeWidth = this.strokeWidth;
			if (!(strokeWidth > 0))
			{
				return false;
			}

			var paths = _paths();

			foreach (var path in paths)
			{
				// The band tested here is the padding computed from the width, not the width
				// itself.
				if (pathUtil.containStroke(path, _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth), p.x, p.y))
				{
					return true;
				}
			}
			return false;
		}
	}
}
