/*
 * Draws a radial error bar as an arc on a circle centred at the origin, with an optional short
 * radial cap at the arc's far end. The radius, start and sweep properties hold the geometry, and
 * angles go through Math.cos and Math.sin. _renderRefresh builds the body and cap paths and copies
 * the render's stroke width. Draw and _paths use only those built paths, so _renderRefresh has to
 * run before them. A plus bar runs from start in the direction of sweep, and a minus bar runs the
 * opposite way.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class RadErrorBarPrototype : _PathPrototype
	{

		private readonly bool _isPlus;
		private readonly bool _hasCap;
		private double _radius = 0;
		private double _start = 0;
		private double _sweep = 0;
		private IPath _body;
		private IPath _cap;

		private double _getCapheight()
		{
			return 6;
		}

		public double start
		{
			get {
				return _start;
			}
			set {

				// NaN is ignored, so the previous angle is kept.
				if (!Functions.isNaN(value))
				{
					this._start = value;
				}
			}
		}

		public double sweep
		{
			get {
				return _sweep;
			}
			set
			{
				if (!Functions.isNaN(value))
				{
					this._sweep = value;
				}
			}
		}

		public double radius
		{
			get {
				return _radius;
			}
			set
			{
				// NaN or negative values are ignored and the previous radius is kept, which starts
				// at 0.
				if (!Functions.isNaN(value) && value >= 0)
				{
					this._radius = value;
				}
			}
		}

		public override IRectangle Box()
		{
			// The square bounds the whole circle, not only the drawn arc.
			return new Rect(-radius, -radius, radius * 2, radius * 2);
		}

		public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
		{
			// Gives the point on the circle at the start angle, mapped through the matrix.
			return _MatrixUtility._transformPoint(matrix, new Point(Math.cos(start) * radius, Math.sin(start) * radius), null);
		}

		public RadErrorBarPrototype(bool isPlus, bool hasCap)
		{
			_isPlus = isPlus;
			_hasCap = hasCap;
		}


		protected override List<IPath> _paths()
		{
			var paths = new List<IPath>();
			if (this._body != null)
			{
				paths.push(this._body);
			}
			if (this._cap != null)
			{
				paths.push(this._cap);
			}
			return paths;
		}

		public override void _refresh(IRender render)
		{
		}

		public override void _renderRefresh(IRender render)
		{
			this._body = this._buildBody();
			this._cap = this._buildCap();
			this.strokeWidth = render.strokeWidth.Value;
		}

		private IPath _buildBody()
		{
			// Each branch passes _buildArc a sweep that is never negative. With start 1: plus with
			// sweep -0.5 and minus with sweep 0.5 both cover 0.5 to 1, while minus with sweep -0.5
			// covers 1 to 1.5.
			if (this._isPlus)
			{
				if (this.sweep < 0)
				{
					return _PathBuilder._defaultPathBuilder._buildArc(0, 0, radius, start + sweep, -sweep);
				}
				else
				{
					return _PathBuilder._defaultPathBuilder._buildArc(0, 0, radius, start, sweep);
				}
			}
			else
			{
				if (this.sweep < 0)
				{
					return _PathBuilder._defaultPathBuilder._buildArc(0, 0, radius, start, -sweep);
				}
				else
				{
					return _PathBuilder._defaultPathBuilder._buildArc(0, 0, radius, start - sweep, sweep);
				}
			}
		}

		private IPath _buildCap()
		{
			if (_hasCap == false)
			{
				return null;
			}
			double rad;
			if (this._isPlus)
			{
				rad = start + sweep;
			}
			else
			{
				rad = start - sweep;
			}
			// The cap is centred on the circle. With radius 50 and cap height 6, it runs radially
			// from 47 to 53.
			var r1 = this.radius - _getCapheight() / 2;
			var p1 = new Point(Math.cos(rad) * r1, Math.sin(rad) * r1);
			r1 += _getCapheight();
			var p2 = new Point(Math.cos(rad) * r1, Math.sin(rad) * r1);
			var commands = new List<IPathCommand>();
			var commandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
			commands.push(commandBuilder._buildMoveToPathCommand(p1.x, p1.y, false, 0, 0));
			commands.push(commandBuilder._buildLineToPathCommand(p2.x, p2.y, false, 0, 0));
			return _PathBuilder._defaultPathBuilder._buildPath(commands);
		}



		public override void Draw(IRender render)
		{
			if (this._body != null)
			{
				render.drawPath(this._body, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
			}
			if (_hasCap)
			{
				render.drawPath(this._cap, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
			}
		}

		public override bool _contain(IPoint p)
		{
			return this._containStroke(p);
		}
	}
}
