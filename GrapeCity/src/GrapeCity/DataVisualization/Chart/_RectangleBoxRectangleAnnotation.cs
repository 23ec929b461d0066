/*
 * Lays out and draws a rectangle annotation that is attached to a rectangle supplied by an
 * attachment agent. _layoutAnnotation takes the agent's four corners, picks an anchor point on a
 * side, corner or centre according to position, placement and alignment, and passes it to
 * _layoutWithPointAttachInfo. That method derives a base angle, a flip and a rotation into the
 * shared _AnchoredTransformInfo and creates _matrix. _layoutWithTransfromInfo then builds _matrix
 * so the box's junction point lands on the anchor. _beforeRender repeats that last step before
 * _renderAnnotation draws the padded rectangle, and the bounds and vertex queries reuse the same
 * _matrix.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleBoxRectangleAnnotation : _RectangleAnnotation, IBoxBounded, IQueryInterface
	{
		/// <summary>
		/// Null margin or padding is replaced by the result of _PaddingUtility._buildPadding(null,
		/// null, null, null), so the edge helpers below normally read a padding object.
		/// </summary>
		public _RectangleBoxRectangleAnnotation(IPaddingOption margin, IPaddingOption padding, AnnotationPosition position = AnnotationPosition.Outside, Placement placement = Placement.Auto, AnnotationAlign vAlign = AnnotationAlign.Middle, AnnotationAlign hAlign = AnnotationAlign.Center) : base(null, null, null)
		{
			this._margin = margin == null ? _PaddingUtility._buildPadding(null, null, null, null): margin;
			this._padding = padding == null ? _PaddingUtility._buildPadding(null, null, null, null): padding;
			this.vAlign = vAlign;
			this.hAlign = hAlign;
			this._position = position;
			this._placement = placement;
		}

		private AnnotationAlign _vAlign;

		public AnnotationAlign vAlign
		{
			get
			{
				return this._vAlign;
			}
			set
			{
				this._vAlign = value;
			}
		}

		private AnnotationAlign _hAlign;

		public AnnotationAlign hAlign
		{
			get
			{
				return this._hAlign;
			}
			set
			{
				this._hAlign = value;
			}
		}

		/// <summary>
		/// Angle of the attached rectangle's x edge against the horizontal, minus π when flipped.
		/// It is set by _layoutWithPointAttachInfo and read back when _matrix is built.
		/// </summary>
		private double _baseAngle;

		protected IPaddingOption _margin;

		protected IPaddingOption _padding;

		protected AnnotationPosition _position;

		protected Placement _placement;

		/// <summary>
		/// The margin and padding helpers return 0 when their field is null, which a subclass could
		/// set because the fields are protected.
		/// </summary>
		protected double _marginTop()
		{
			if (this._margin != null)
			{
				return this._margin.top.value;
			}

			return 0;
		}

		protected double _marginLeft()
		{
			if (this._margin != null)
			{
				return this._margin.left.value;
			}

			return 0;
		}

		protected double _marginRight()
		{
			if (this._margin != null)
			{
				return this._margin.right.value;
			}

			return 0;
		}

		protected double _marginBottom()
		{
			if (this._margin != null)
			{
				return this._margin.bottom.value;
			}

			return 0;
		}

		protected double _paddingTop()
		{
			if (this._padding != null)
			{
				return this._padding.top.value;
			}

			return 0;
		}

		protected double _paddingRight()
		{
			if (this._padding != null)
			{
				return this._padding.right.value;
			}

			return 0;
		}

		protected double _paddingBottom()
		{
			if (this._padding != null)
			{
				return this._padding.bottom.value;
			}

			return 0;
		}

		/// <summary>
		/// This is the only virtual edge helper, so an override changes the drawn width and every
		/// box computed from it.
		/// </summary>
		protected virtual double _paddingLeft()
		{
			if (this._padding != null)
			{
				return this._padding.left.value;
			}

			return 0;
		}

		/// <summary>
		/// Content width plus left and right padding. Stroke and margin are added only by the
		/// callers that need the outer box.
		/// </summary>
		protected double _width(_AnchoredTransformInfo transformInfo)
		{
			return transformInfo.width + this._paddingLeft() + this._paddingRight();
		}

		protected double _height(_AnchoredTransformInfo transformInfo)
		{
			return transformInfo.height + this._paddingTop() + this._paddingBottom();
		}

		public override IQueryInterface queryInterface(string name)
		{
			switch(name)
			{
				case "IBoxBounded":
					return BoxBounded.Pack(this);
				case "IVertexes":
					return this._vertexes();
				default:
					return base.queryInterface(name);
			}
		}

		/// <summary>
		/// Returns null until a layout has created _matrix. The corners are produced in the order
		/// (0,0), (w,0), (0,h), (w,h), not in perimeter order.
		/// </summary>
		private IVertexes _vertexes()
		{
			if (this._matrix == null)
			{
				return null;
			}

			var strokeWidth = this._strokeWidth();
			var info = this.__transformInfo();
			this._layoutWithTransfromInfo(info);
			var _width = this._width(info) + strokeWidth + this._marginLeft() + this._marginRight();
			var _height = this._height(info) + strokeWidth + this._marginTop() + this._marginBottom();

			var path = _MatrixUtility._transformCurve(this._matrix, new List<double>{ 0, _width, 0, _width }, new List<double> { 0, 0, _height, _height });
			return Vertexes._pack(path.InterpolatedXs, path.InterpolatedYs);
		}

		public IRectangle CloneRectangle()
		{
			if (this._matrix == null)
			{
				return null;
			}

			_layoutWithTransfromInfo(this.__transformInfo());
			return _box(this._matrix);
		}

		/// <summary>
		/// Returns the axis-aligned bounds of the outer box (padded size plus full stroke plus
		/// margins) after it is mapped through matrix. The third and fourth Rect arguments are
		/// extents (max minus min), not edges. For example, a 40×20 box with an identity matrix
		/// gives (0, 0, 40, 20). A zero width or height collapses both to zero.
		/// </summary>
		private IRectangle _box(IMatrix matrix)
		{
			var strokeWidth = this._strokeWidth();
			var width = this._width(this.__transformInfo()) + strokeWidth + this._marginLeft() + this._marginRight();
			var height = this._height(this.__transformInfo()) + strokeWidth + this._marginTop() + this._marginBottom();

			if (width == 0 || height == 0)
			{
				width = height = 0;
			}

			var vertexes = _MatrixUtility._transformCurve(matrix, new List<double> { 0, width, 0, width }, new List<double> { 0, 0, height, height });
			var left = Math.min(vertexes.InterpolatedXs.toArray());
			var top = Math.min(vertexes.InterpolatedYs.toArray());
			var right = Math.max(vertexes.InterpolatedXs.toArray()) - left;
			var bottom = Math.max(vertexes.InterpolatedYs.toArray()) - top;
			return new Rect(left, top, right, bottom);
		}

		protected double _strokeWidth()
		{
			var _strokeWidth = this._annotationStyle().strokeWidth;
			// A missing or NaN stroke width counts as zero, so sizes stay finite.
			if (_strokeWidth == null || Functions.isNaN(_strokeWidth))
			{
				return 0;
			}
			return (double)_strokeWidth;
		}

		/// <summary>
		/// Finds the point on the transformed box that must touch the anchor, in the box's own
		/// frame. With the default (zero) position it is the box centre. For Left/Outside the x is
		/// the right edge, so the box sits left of the anchor; for Top/Outside the y is the bottom
		/// edge, so the box sits above it. Inside picks the opposite edge. For example, a 40×20 box
		/// with Left, Outside and vAlign Top gives (40, 0) plus the bounds' offset. Other
		/// placements keep the centre.
		/// </summary>
		protected IPoint _junction(IMatrix matrix)
		{
			var rect = this._box(matrix);
			var width = rect.width;
			var height = rect.height;

			var x = width / 2;
			var y = height / 2;
			if (this._position == default(AnnotationPosition))
			{
				return new Point(x + rect.left, y + rect.top);
			}

			switch (this._placement)
			{
				case Placement.Left:
				case Placement.Right:
					switch (this.vAlign)
					{
						case AnnotationAlign.Top:
							y = 0;
							break;
						case AnnotationAlign.Bottom:
							y = height;
							break;
						default:
							y = height / 2;
							break;
					}

					if (this._placement == Placement.Left)
					{
						x = this._position == AnnotationPosition.Inside ? 0 : width;
					}
					else
					{
						x = this._position == AnnotationPosition.Inside ? width : 0;
					}
					break;
				case Placement.Top:
				case Placement.Bottom:
					if (this._placement == Placement.Bottom)
					{
						y = this._position == AnnotationPosition.Inside ? height : 0;
					}
					else
					{
						y = this._position == AnnotationPosition.Inside ? 0 : height;
					}

					switch (this.hAlign)
					{
						case AnnotationAlign.Left:
							x = 0;
							break;
						case AnnotationAlign.Right:
							x = width;
							break;
						default:
							x = width / 2;
							break;
					}
					break;
			}

			return new Point(x + rect.left, y + rect.top);
		}

		/// <summary>
		/// The stroke is centred on the rectangle edge, so the drawn rectangle is inset by half the
		/// stroke plus the margin. That keeps the whole stroke inside the outer box measured by
		/// _box.
		/// </summary>
		protected double top
		{
			get
			{
				return this._strokeWidth() / 2 + this._marginTop();
			}
		}

		protected double left
		{
			get
			{
				return this._strokeWidth()/2 + this._marginLeft();
			}
		}

		/// <summary>
		/// Returns null for a null manager and falls back to the base binding when no "rectangle"
		/// agent is offered.
		/// </summary>
		public override IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager)
		{
			IAttachmentAgent _attachmentAgent = null;
			if (attachmentAgentManager == null)
			{
				return null;
			}

			_attachmentAgent = attachmentAgentManager._queryAttachmentAgent("rectangle", this);
			if (_attachmentAgent == null)
			{
				return base.BindToManager(attachmentAgentManager);
			}
			this._bindAttachmentAgent(_attachmentAgent);
			return _attachmentAgent;
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			_RectangleAttachInfo info;

			// Agents of any other type get no layout here, so the connection point stays unset and
			// nothing is drawn.
			if (agent is _RectAttachmentAgent)
			{
				info = ((agent as _RectAttachmentAgent)).rectAttachmentInfo(this);
				if (info != null)
				{
					this._layoutWithRectAttachInfo(info);
				}
			}
		}

		protected void _layoutWithRectAttachInfo(_RectangleAttachInfo info)
		{
			// xDir runs along the bottom edge and yDir up the left edge. Both are also used as the
			// offset directions for _calcPos.
			var xDir = new Vector(info.rightBottom.x - info.leftBottom.x, info.rightBottom.y - info.leftBottom.y);
			var yDir = new Vector(info.leftTop.x - info.leftBottom.x, info.leftTop.y - info.leftBottom.y);
			IPoint point = new Point(0,0);

			if (this._position == default(AnnotationPosition))
			{
				point.x = (info.leftTop.x + info.rightBottom.x) / 2;
				point.y = (info.leftTop.y + info.rightBottom.y) / 2;
			}
			else
			{
				// A default placement is resolved once and stored: Inside becomes Bottom, anything
				// else becomes Top, and position is forced to Outside. Later layouts therefore use
				// the explicit placement.
				if (this._placement == default(Placement))
				{
					if (this._position == AnnotationPosition.Inside)
					{
						this._placement = Placement.Bottom;
					}
					else
					{
						this._placement = Placement.Top;
					}
					this._position = AnnotationPosition.Outside;
				}

				switch (_placement)
				{
					case Placement.Left:
						// Only vAlign matters for side placements and only hAlign for top and
						// bottom. An alignment value not listed in the inner switch leaves point
						// at (0,0).
						switch (vAlign)
						{
							case AnnotationAlign.Middle:
								point.x = (info.leftTop.x + info.leftBottom.x) / 2;
								point.y = (info.leftTop.y + info.leftBottom.y) / 2;
								break;
							case AnnotationAlign.Top:
								point = info.leftTop.clone();
								break;
							case AnnotationAlign.Bottom:
								point = info.leftBottom.clone();
								break;
						}
						break;
					case Placement.Right:
						switch (vAlign)
						{
							case AnnotationAlign.Middle:
								point.x = (info.rightTop.x + info.rightBottom.x) / 2;
								point.y = (info.rightTop.y + info.rightBottom.y) / 2;
								break;
							case AnnotationAlign.Top:
								point = info.rightTop.clone();
								break;
							case AnnotationAlign.Bottom:
								point = info.rightBottom.clone();
								break;
						}
						break;
					case Placement.Top:
						switch (hAlign)
						{
							case AnnotationAlign.Center:
								point.x = (info.leftTop.x + info.rightTop.x) / 2;
								point.y = (info.leftTop.y + info.rightTop.y) / 2;
								break;
							case AnnotationAlign.Left:
								point = info.leftTop.clone();
								break;
							case AnnotationAlign.Right:
								point = info.rightTop.clone();
								break;
						}
						break;
					case Placement.Bottom:
						switch (hAlign)
						{
							case AnnotationAlign.Left:
								point = info.leftBottom.clone();
								break;
							case AnnotationAlign.Right:
								point = info.rightBottom.clone();
								break;
							case AnnotationAlign.Center:
								point.x = (info.leftBottom.x + info.rightBottom.x) / 2;
								point.y = (info.leftBottom.y + info.rightBottom.y) / 2;
								break;
						}
						break;
				}
			}
			this._layoutWithPointAttachInfo(new PointAttachInfo(point, xDir, yDir, xDir, yDir));
		}

		protected override IMatrixTransformInfo _createTransformInfo()
		{
			return new _AnchoredTransformInfo();
		}

		public _AnchoredTransformInfo __transformInfo()
		{
			return this._getMatrixTransformInfo() as _AnchoredTransformInfo;
		}

		protected void _layoutWithPointAttachInfo(PointAttachInfo info)
		{
			_AnchoredTransformInfo transformInfo;
			bool flipX;
			double angle;
			double? rotateAngle;
			if (info == null)
			{
				return;
			}

			transformInfo = this.__transformInfo();
			transformInfo.connectionPoint = this._calcPos(info.point, info.xOffsetDir, info.yOffsetDir);

			flipX = false;
			// A negative cross product means the rectangle's axes are mirrored. In that case the
			// current horizontal scale is negated and the base angle is turned by π so text is not
			// drawn mirrored.
			angle = Vector.angle(info.xDir, Vector.horizon());

			var cross = info.yDir.cross(info.xDir);

			if (cross < 0)
			{
				flipX = true;
				angle -= Math.PI;
			}

			if (flipX)
			{
				transformInfo.scale[0] *= -1;
			}

			this._baseAngle = angle;
			// relativeRotate is added to the base angle, while a non-null rotate replaces the
			// result as an absolute rotation.
			rotateAngle = this.relativeRotate;
			if (rotateAngle != null)
			{
				angle = angle + (double)rotateAngle;
			}

			rotateAngle = this.rotate;
			if (rotateAngle == null)
			{
				transformInfo.rotation = angle;
			}
			else
			{
				transformInfo.rotation = (double)rotateAngle;
			}
			transformInfo.width = this.width;
			transformInfo.height = this.height;
			// _matrix must exist before _layoutWithTransfromInfo, which resets and refills it
			// rather than creating it.
			this._matrix = new Matrix();
			this._layoutWithTransfromInfo(transformInfo);
		}

		/// <summary>
		/// Does nothing without a connection point. Otherwise it builds a local matrix that rotates
		/// by rotation minus the base angle around the content centre and then scales. The overall
		/// rotation therefore equals info.rotation.
		/// </summary>
		protected void _layoutWithTransfromInfo(_AnchoredTransformInfo info)
		{
			Matrix matrix;
			IPoint connectionPoint, junctionPoint;

			connectionPoint = info.connectionPoint;
			junctionPoint = info.junctionPoint;
			if (connectionPoint == null)
			{
				return;
			}

			var angle = info.rotation - this._baseAngle;
			matrix = new Matrix();
			matrix.rotate(angle, new Point(info.width/2, info.height/2));
			matrix.scale(info.scale[0], info.scale[1]);

			// The junction is computed only when the transform info has none. Once stored it is
			// reused, so a later change of alignment or placement does not move it unless
			// junctionPoint is cleared.
			if (junctionPoint == null)
			{
				var ratio = this._junction(matrix);
				var junctionMatrix = new Matrix();
				junctionMatrix.rotate(this._baseAngle);
				info.junctionPoint = junctionPoint = _MatrixUtility._transformPoint(junctionMatrix, ratio);
			}

			// Composes a translation that brings the rotated junction onto the connection point,
			// then the base rotation, then the local rotate-and-scale matrix.
			this._matrix.reset();
			this._matrix.translate(connectionPoint.x - junctionPoint.x, connectionPoint.y - junctionPoint.y);
			this._matrix.rotate(this._baseAngle);
			this._matrix.transform(matrix);
		}

		protected override void _beforeRender(IRender render, IRenderContext context)
		{
			base._beforeRender(render,context);

			// Rebuilds _matrix from the stored transform info on each render, so later changes to
			// size, rotation or scale take effect without a new attachment.
			_layoutWithTransfromInfo(this.__transformInfo());
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			// Skips drawing when no layout has produced a connection point.
			if (this.__transformInfo().connectionPoint == null)
			{
				return;
			}

			render.drawRect(this.left, this.top, this._width(this.__transformInfo()), this._height(this.__transformInfo()), null, this._matrix);
		}
	}
}
