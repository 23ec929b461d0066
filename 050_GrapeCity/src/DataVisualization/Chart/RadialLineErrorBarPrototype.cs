/*
 * Draws one arm of a radial error bar as a segment from the local origin to a point len units
 * along angle, pointing the opposite way when isPlus is false, with an optional perpendicular cap
 * across the far end. The angle and len setters only store values, and the paths are rebuilt from
 * them in _renderRefresh, which also copies the render's stroke width. So _renderRefresh must run
 * before _draw or _paths has anything to return. _box and _junction use the same origin-based
 * geometry, and the junction is the origin mapped through the given matrix.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class RadialLineErrorBarPrototype : _PathPrototype
	{
		/// <summary>
		/// When false, point() and the cap both negate the direction, so the segment runs from the
		/// origin away from angle.
		/// </summary>
		readonly bool isPlus_field;
		readonly bool hasCap_field;
		double angle_value;
		double len_value;
		/// <summary>
		/// Null until the first _renderRefresh; _paths skips whichever path is still null.
		/// </summary>
		IPath linePath;
		IPath capPath;

		/// <summary>
		/// DEFAULT_WIDTH_TO_HEIGHT_RATIO
		/// </summary>
		private double _default_width_to_height_ratio()
		{
			// Cap length in local units; _buildCapPath passes half of it, 3, with each
			// perpendicular direction so the cap spans both sides of the endpoint.
			return 6;
		}

		public double len
		{
			get
			{
				return this.len_value;
			}
			set
			{
				// NaN and negative lengths are ignored, leaving the previous value in place.
				if (Functions.isNaN(value) || !(value >= 0))
				{
					return;
				}

				this.len_value = value;
			}
		}

		public double angle
		{
			get
			{
				return this.angle_value;
			}
			set
			{
				if (Functions.isNaN(value))
				{
					return;
				}

				this.angle_value = value;
			}
		}

		/// <summary>
		/// _box
		/// </summary>
		public override IRectangle _box()
		{
			var point = this.point();
			// The box spans the origin and the endpoint: angle 0, len 10 and isPlus false give
			// point (-10, 0) and Rect(-10, 0, 10, 0).
			var left = Math.min(point.x, 0);
			var top = Math.min(point.y, 0);

			return new Rect(left, top, Math.max(point.x, 0) - left, Math.max(point.y, 0) - top);
		}

		/// <summary>
		/// _junction
		/// </summary>
		public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
		{
			return _MatrixUtility._transformPoint(matrix, new Point(0, 0), null);
		}

		public RadialLineErrorBarPrototype(bool isPlus, bool hasCap)
		{
			this.angle_value = 0;
			this.len_value = 0;

			this.isPlus_field = isPlus;
			this.hasCap_field = hasCap;
		}

		/// <summary>
		/// _paths
		/// </summary>
		protected override List<IPath> _paths()
		{
			var paths = new List<IPath>();

			if (this.linePath != null)
			{
				paths.push(this.linePath);
			}

			if (this.capPath != null)
			{
				paths.push(this.capPath);
			}

			return paths;
		}

		/// <summary>
		/// _refresh
		/// </summary>
		public override void _refresh(IRender render)
		{
		}

		/// <summary>
		/// 重置线宽与起止点
		/// </summary>
		public override void _renderRefresh(IRender render)
		{
			this.linePath = this._buildPath();
			this.capPath = this._buildCapPath();
			this.strokeWidth = render.strokeWidth.Value;
		}

		/// <summary>
		/// create path
		/// </summary>
		private IPath _buildPath()
		{
			var curPoint = this.point();

			var pathCommands = new List<IPathCommand>();
			var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

			pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(0, 0, false, 0, 0));
			pathCommands.push(pathCommandBuilder._buildLineToPathCommand(curPoint.x, curPoint.y, false, 0, 0));

			return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
		}

		/// <summary>
		/// create cap path
		/// </summary>
		private IPath _buildCapPath()
		{
			var l = len;

			var unitVec = new Vector(Math.cos(angle), Math.sin(angle));

			// Reversing the unit vector here keeps the cap at the same end as point() for the
			// minus arm.
			if (!this.isPlus_field)
			{
				unitVec = unitVec.reverse();
			}

			var point = new Point(unitVec.x * l, unitVec.y * l);

			// The cap runs along this perpendicular and is centred on the endpoint.
			var perpUnitVec = Vector.getPerp(unitVec, false);

			var startPoint = Vector.endPoint(point, perpUnitVec, this._default_width_to_height_ratio() / 2);

			var endPoint = Vector.endPoint(point, perpUnitVec.reverse(), this._default_width_to_height_ratio() / 2);

			var pathCommands = new List<IPathCommand>();
			var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

			pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(startPoint.x, startPoint.y, false, 0, 0));
			pathCommands.push(pathCommandBuilder._buildLineToPathCommand(endPoint.x, endPoint.y, false, 0, 0));

			return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
		}

		/// <summary>
		/// 获取当前终点
		/// </summary>
		private IPoint point()
		{
			if (this.isPlus_field == false)
			{
				return new Point(-Math.cos(this.angle) * this.len, -Math.sin(this.angle) * this.len);
			}

			return new Point(Math.cos(this.angle) * this.len, Math.sin(this.angle) * this.len);
		}

		/// <summary>
		/// _draw
		/// </summary>
		public override void _draw(IRender render)
		{
			if (this.linePath != null)
			{
				render.drawPath(this.linePath, Options.PathFillType.Nonzero, Options.LineCap.Butt, Options.LineJoin.Miter, null, null);
			}

			if (this.hasCap_field)
			{
				render.drawPath(this.capPath, Options.PathFillType.Nonzero, Options.LineCap.Butt, Options.LineJoin.Miter, null, null);
			}
		}

		/// <summary>
		/// contain
		/// </summary>
		public override bool _contain(IPoint p)
		{
			return this._containStroke(p);
		}
	}
}
