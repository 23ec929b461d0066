/*
 * Places a rectangular annotation so that one edge midpoint sits at a chart point supplied by a
 * point attachment agent, and can draw a line from that point to the box outline. BindToManager
 * gets a "point" agent, and during layout the agent's PointAttachInfo goes to
 * _layoutWithPointAttachInfo. That method stores rotation, scale, connection point and junction
 * point in an _AnchoredTransformInfo and builds _matrix. Before rendering,
 * _layoutWithTransfromInfo rebuilds _matrix from that stored info, so the connecting line and the
 * geometry queries need a completed layout.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AnchoredPointAnnotation : _RectangleAnnotation, IBoxBounded, IQueryInterface
{
		private bool _showConnectingLine;
		public bool showConnectingLine
{
			get { return this._showConnectingLine; }
			set { this._showConnectingLine = value; }
		}
		/// <summary>
		/// Copy of the attached chart point, set during layout; it is where the connecting line
		/// starts.
		/// </summary>
		protected IPoint _start;
		/// <summary>
		/// Where the connecting line meets the box outline, written only when an edge crossing is
		/// found.
		/// </summary>
		protected IPoint _end;

		public _AnchoredPointAnnotation(double? width = null, double? height = null, double? rotateAngle = null) : base(width, height, rotateAngle)
		{
			this._showConnectingLine = false;
		}

		/// <summary>
		/// Midpoints of the top, left, right and bottom edges of the untransformed box, in that
		/// order; the locals left and top hold width and height. With left 0, top 0, width 40 and
		/// height 20 this gives (20,0), (0,10), (40,10), (20,20).
		/// </summary>
		protected List<IPoint> _junctions()
		{
			var tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			var left = tr.width;
			var top = tr.height;
			var x1 = tr.left;
			var y1 = tr.top;
			return new List<IPoint> {
				new Point(x1 + left / 2, y1 ),
				new Point(x1, y1 + top / 2 ),
				new Point(x1 + left, y1 + top / 2 ),
				new Point(x1 + left / 2, y1 + top )
			};
		}

		/// <summary>
		/// The four midpoints go through the rotation and scale matrix, and Vector.farthestPoint
		/// picks one using info.yDir; that point is later moved onto the connection point.
		/// </summary>
		protected virtual IPoint _junction(PointAttachInfo info, IMatrix matrix)
		{
			return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, this._junctions() ), info.yDir).point();
		}

		/// <summary>
		/// Returns null when there is no manager or when it has no "point" agent for this
		/// annotation; otherwise it binds the agent and returns it.
		/// </summary>
		public override IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager)
		{
			if (attachmentAgentManager == null)
			{
				return null;
			}
			var agent = attachmentAgentManager._queryAttachmentAgent("point", this);
			if (agent == null)
			{
				return null;
			}
			this._bindAttachmentAgent(agent);
			return agent;
		}

		protected override void _beforeLayout(IRender render, IRenderContext context)
		{
			base._beforeLayout(render, context);
			// Current width and height go into the transform info before layout, so the junctions
			// use the present size.
			this._initTransform(render);
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			var info = default(PointAttachInfo);
			// Only point agents are handled; any other agent, or missing attach info, leaves the
			// previous layout unchanged.
			if (!(agent is _PointAttachmentAgent))
			{
				return;
			}
			info = (agent as _PointAttachmentAgent).pointAttachmentInfo(this);
			if (info == null)
			{
				return;
			}
			this._layoutWithPointAttachInfo(info);
		}

		protected virtual void _initTransform(IRender render)
		{
			var tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			tr.width = this.width;
			tr.height = this.height;
		}

		protected virtual bool _hasConntectLine()
		{
			if (!this._showConnectingLine)
			{
				return false;
			}
			// A line is drawn only when it is enabled and the DisPointToPointSquare value between
			// the connection point and _start exceeds 3.
			return _ShapeUtil.DisPointToPointSquare((this._getMatrixTransformInfo() as _AnchoredTransformInfo).connectionPoint, this._start) > 3;
		}

		protected override IMatrixTransformInfo _createTransformInfo()
		{
			return new _AnchoredTransformInfo();
		}

		protected void _layoutWithPointAttachInfo(PointAttachInfo info)
		{
			var tr = default(_AnchoredTransformInfo);
			var cp = default(IPoint);
			var add_HalfPI = false;
			var radian = default(double);
			var tmp = default(double?);
			if (info == null)
			{
				return;
			}
			tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			cp = this._calcPos(info.point, info.xOffsetDir, info.yOffsetDir);
			// A null position from _calcPos ends layout, leaving the transform info and matrix as
			// they were.
			if (cp == null)
			{
				return;
			}
			tr.connectionPoint = cp;
			add_HalfPI = false;
			// The base angle comes from info.xDir against the horizontal. relativeRotate adds to
			// it, while rotate replaces it, including any relativeRotate. With a base of 0.5 and
			// relativeRotate 0.2 the angle is 0.7; setting rotate to 1 gives 1.
			radian = Vector.angle(info.xDir, Vector.horizon() );
			tmp = this.relativeRotate;
			if (tmp.HasValue)
			{
				var radian_3 = radian;
				tmp = this.relativeRotate;
				radian = radian_3 + tmp.Value;
			}
			tmp = this.rotate;
			if (tmp.HasValue)
			{
				tmp = this.rotate;
				radian = tmp.Value;
			}
			// A negative cross product means the axes form a mirrored frame; the angle is turned
			// by pi and the x scale is made negative so the box is not drawn flipped.
			if (info.yDir.cross(info.xDir) < 0)
			{
				add_HalfPI = true;
				radian -= Math.PI;
			}
			tr.rotation = radian;
			if (add_HalfPI)
			{
				tr.scale[0] = -System.Math.Abs(tr.scale[0]);
			}
			this._start = info.point.clone();
			// mat rotates about the box centre and then scales. The final matrix translates so
			// that the transformed junction lands on the connection point: a connection point of
			// (100,50) and a junction of (20,0) give a shift of (80,50).
			var mat = new Matrix(null);
			mat.rotate(tr.rotation, new Point(tr.left + tr.width / 2, tr.top + tr.height / 2) );
			mat.scale(tr.scale[0], tr.scale[1]);
			tr.junctionPoint = this._junction(info, mat);
			this._matrix = new Matrix(null);
			this._matrix.translate(tr.connectionPoint.x - tr.junctionPoint.x, tr.connectionPoint.y - tr.junctionPoint.y);
			this._matrix.transform(mat);
		}

		/// <summary>
		/// Rebuilds _matrix from stored info without new attach info. A null connectionPoint means
		/// layout never succeeded, and _matrix is then left alone.
		/// </summary>
		protected void _layoutWithTransfromInfo(IMatrixTransformInfo info)
		{
			var tr = info as _AnchoredTransformInfo;
			var cp = tr.connectionPoint;
			if (cp == null)
			{
				return;
			}
			var tmp = new Matrix(null);
			tmp.rotate(tr.rotation, new Point(tr.left + tr.width / 2, tr.top + tr.height / 2) );
			tmp.scale(info.scale[0], info.scale[1]);
			var junc = tr.junctionPoint;
			this._matrix.reset();
			this._matrix.translate(cp.x - junc.x, cp.y - junc.y);
			this._matrix.transform(tmp);
		}

		override protected void _beforeRender(IRender render, IRenderContext context)
		{
			base._beforeRender(render, context);
			this._layoutWithTransfromInfo(this._getMatrixTransformInfo() );
			this._renderConnectLine(render, context);
		}

		/// <summary>
		/// The box corners are transformed, and each edge is tried in turn, the last one wrapping
		/// to the first. The first edge crossed by the segment from _start to the box centre gives
		/// _end. If no edge is crossed, for example when _start lies inside the box, no line is
		/// drawn.
		/// </summary>
		private void _renderConnectLine(IRender render, IRenderContext context)
		{
			var tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			if (tr.connectionPoint == null)
			{
				return;
			}
			if (!this._hasConntectLine())
			{
				return;
			}
			var point = default(IPoint);
			var d = tr.width;
			var e = tr.height;
			var f = tr.left;
			var g = tr.top;
			var dpts = new List<IPoint> {
				new Point(f,g),
				new Point(f + d,g),
				new Point(f + d,g + e),
				new Point(f,g + e)
			};
			dpts = _MatrixUtility._transformPoints(this._matrix, dpts);
			var center = _MatrixUtility._transformPoint(this._matrix, new Point(f + d / 2,g + e / 2), null);
			for (var i = 0; i < dpts.Count; i++)
			{
				var j = (i + 1) % dpts.Count;
				point = _ShapeUtil.getSegmentsIntersection(dpts[i], dpts[j], this._start, center);
				if (point != null)
				{
					break;
				}
			}
			if (point == null)
			{
				return;
			}
			this._end = point;
			render.beginTransform();
			_StyleUtility._applyStyle(render, this._getConnectLineStyle() );
			render.drawLine(this._start.x, this._start.y, this._end.x, this._end.y, null, null);
			render.restoreTransform();
		}

		/// <summary>
		/// Draws nothing here; in this class the only drawing is the connecting line from
		/// _beforeRender.
		/// </summary>
		override protected void _renderAnnotation(IRender render, IRenderContext context)
		{
		}

		protected virtual IStyle _getConnectLineStyle()
		{
			return _StyleUtility._buildStrokeStyle(null, "#000000", 5);
		}

		/// <summary>
		/// Axis-aligned bounds of the transformed box, from the min and max of its four transformed
		/// corners; null before the first layout. A zero width or height sets both to zero, so the
		/// result is a point at the transformed top-left.
		/// </summary>
		public IRectangle CloneRectangle()
		{
			var width = default(double);
			var height = default(double);
			var left = default(double);
			var top = default(double);
			var tr = default(_AnchoredTransformInfo);
			if (this._matrix == null)
			{
				return null;
			}
			tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			this._layoutWithTransfromInfo(tr);
			width = tr.width;
			height = tr.height;
			left = tr.left;
			top = tr.top;
			if (width == 0 || height == 0)
			{
				width = height = 0;
			}
			var p = _MatrixUtility._transformCurve(this._matrix,
				new List<double> { left, left + width, left, left + width },
				new List<double>  { top, top, top + height, top + height }
			);
			var xMin = Math.min(p.InterpolatedXs.toArray() );
			var yMin = Math.min(p.InterpolatedYs.toArray() );
			return new Rect(xMin, yMin, Math.max(p.InterpolatedXs.toArray() ) - xMin, Math.max(p.InterpolatedYs.toArray() ) - yMin);
		}

		/// <summary>
		/// Gives the transformed centre together with the untransformed size and the rotation, with
		/// the same null and zero-size rules as CloneRectangle.
		/// </summary>
		public _RectangleShape _toShape()
		{
			var width = default(double);
			var height = default(double);
			var left = default(double);
			var top = default(double);
			var tr = default(_AnchoredTransformInfo);
			if (this._matrix == null)
			{
				return null;
			}
			tr = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
			this._layoutWithTransfromInfo(tr);
			width = tr.width;
			height = tr.height;
			left = tr.left;
			top = tr.top;
			if (width == 0 || height == 0)
			{
				width = height = 0;
			}
			var cp = _MatrixUtility._transformPoint(this._matrix, new Point(left + width / 2, top + height / 2), null);
			return new _RectangleShape(cp.x, cp.y, width, height, this._getMatrixTransformInfo().rotation);
		}

		override public IQueryInterface queryInterface(string name)
		{
			// "IBoxBounded" is answered with a BoxBounded wrapper around this annotation; other
			// names go to the base.
			if (name == "IBoxBounded")
			{
				return BoxBounded.Pack(this);
			}
			return base.queryInterface(name);
		}
	}
}
