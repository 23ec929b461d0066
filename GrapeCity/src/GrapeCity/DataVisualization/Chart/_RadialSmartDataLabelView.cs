/*
 * Places and draws a multi-line data label around a circular chart, such as a pie, with a
 * connecting line from a point on a circle to a given end point and a short horizontal leader to
 * the text. The label's start point is derived from an angle and a radius around a center.
 * _setAngle and _setOffset recompute it and drag the label and leader rectangles along.
 * _layoutContent measures the text and builds both rectangles. It must run before _offsetx,
 * _offsety or _drawView, because the leader rectangle is only created there. _setPosition and the
 * offset methods then nudge the label while keeping it on the same circle where they can.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;

	public class _RadialSmartDataLabelView : _BaseView<IPointView>, IRadialSmartDataLabelView
	{
		/// <summary>
		/// Side codes stored by _setPosition: 1 and 3 are the left side, 2 and 4 the right, and
		/// these choose where the background and text go when drawing.
		/// </summary>
		public const double _LeftTop = 1d;
		public const double _RightTop = 2d;
		public const double _LeftBottom = 3d;
		public const double _RightBottom = 4d;
		/// <summary>
		/// Width of the horizontal leader segment, which is added to the text width to get the
		/// label rectangle's width.
		/// </summary>
		public const double _LINESZIE = 20d;
		private readonly double centerX;
		private readonly double centerY;
		private readonly List<string> lines;
		private readonly IPlotView ownerPlotView;
		private readonly IPoint endPoint;
		private readonly IPlotConfigTextOption textOption;
		private IRectangle labelRectangle = Rect.ReadOnlyRect;
		private double position;
		private IRectangle lineRectangle;
		private double? angle;
		private double? radius;
		private IPoint startPoint;
		private IColor strokeColor = _CssColor._defaultStyleColor();

		public _RadialSmartDataLabelView(IPlotConfigTextOption option, IPointView ownerView, double cx,
			double cy, double angle, double offset, double ex, double ey, IDataLabelContent content, IPlotView plotView, IColor defaultStroke = null)
			: base(ownerView)
		{
			this.textOption = option;
			this.centerX = cx;
			this.centerY = cy;
			ownerPlotView = plotView;
			this.lines = StringExtension.split(content.text, "\n");
			endPoint = new Point(ex, ey);
			// Angle is reduced by one full turn, so 7 becomes about 0.717. Radius is still null
			// here, so the start point is first computed by _setOffset on the next line.
			_setAngle(angle % _Utility._PI2);
			_setOffset(offset);
			this.defaultStroke = defaultStroke;
		}

		public IRectangle _rectangle()
		{
			return this.labelRectangle;
		}

		protected void _updateRectangle(IRectangle value)
		{
			this.labelRectangle = value;
		}

		public string text
		{
			get
			{
				// Lines are joined with no separator, so the newlines from the content are not
				// kept.
				return ArrayExtension.join(this.lines, "");
			}
		}

		public IViewModel parent
		{
			get
			{
				return this._ownerView;
			}
		}

		public ElementType ElementKind
		{
			get
			{
				return ElementType.DataPointLabel;
			}
		}

		public IColor defaultStroke
		{
			set
			{
				if (value != null)
				{
					this.strokeColor = value;
				}
			}
		}

		public _RectangleShape _rectangleShape()
		{
			return null;
		}

		public double _getPosition()
		{
			return this.position;
		}

		/// <summary>
		/// Left-side labels whose right edge crosses centerX are shifted left until that edge is on
		/// centerX. Right-side labels whose left edge crosses it are shifted right. For example,
		/// with centerX 100 and rect.right 110, the label moves by -10 and keeps its radius.
		/// </summary>
		public void _setPosition(double value)
		{
			this.position = value;
			var rect = this._rectangle();
			switch (value)
			{
				case _RadialSmartDataLabelView._LeftTop:
				case _RadialSmartDataLabelView._LeftBottom:
					if (rect != null && rect.right > this.centerX)
					{
						this._offsetx(this.centerX - rect.right, true);
					}

					break;
				default:
					if (rect != null && rect.left < this.centerX)
					{
						this._offsetx(this.centerX - rect.left, true);
					}

					break;
			}
		}

		/// <summary>
		/// Shifts the label, start point and leader by x. With keepradius, the angle is recomputed
		/// from the new x and y is moved to stay on the circle. If x ends up at or beyond the
		/// radius from the center, every shift is undone and false is returned. Without keepradius,
		/// the angle stays and the radius is recalculated from the new start point.
		/// </summary>
		public bool _offsetx(double x, bool keepradius = true)
		{
			var rect = this._rectangle();
			rect.left += x;
			this.startPoint.x += x;
			this.lineRectangle.left += x;
			if (keepradius)
			{
				if (this.radius != null && Math.abs(this.startPoint.x - this.centerX) < this.radius)
				{
					// acos only returns 0..PI, so an angle in the upper half (PI..2PI) is mirrored
					// back there, keeping the start point on its half of the circle.
					var ret = Math.acos((this.startPoint.x - this.centerX) / this.radius);
					// Example: with a radius of 50 and x 30 right of the center, acos(0.6) is
					// 0.927. If the old angle was 4, the new one is 6.283 - 0.927 = 5.356, which
					// puts y at sin(5.356)*50 ≈ -40 from the center.
					if (this.angle > Math.PI && this.angle < _Utility._PI2)
					{
						ret = _Utility._PI2 - ret;
					}
					this.angle = ret;
					var old = this.startPoint.y;
					this.startPoint.y = Math.sin(this.angle) * this.radius.Value + this.centerY;
					rect.top += this.startPoint.y - old;
					this._updateRectangle(rect);
					this.lineRectangle.top += this.startPoint.y - old;
					return true;
				}

				rect.left -= x;
				this._updateRectangle(rect);
				this.startPoint.x -= x;
				this.lineRectangle.left -= x;
				return false;
			}

			var dx = this.startPoint.x - this.centerX;
			var dy = this.startPoint.y - this.centerY;
			this.radius = Math.sqrt(dx * dx + dy * dy);
			return true;
		}

		/// <summary>
		/// Vertical counterpart of _offsetx: moves by y, then with keepradius recomputes the angle
		/// from the new y and moves x back onto the circle, or reverts everything and returns false
		/// when the new y is at or beyond the radius from the center.
		/// </summary>
		public bool _offsety(double y, bool keepradius)
		{
			var rect = this._rectangle();
			rect.top += y;
			this.startPoint.y += y;
			this.lineRectangle.top += y;
			if (keepradius)
			{
				if (this.radius != null && Math.abs(this.startPoint.y - this.centerY) < this.radius)
				{
					// asin only returns -PI/2..PI/2, so the result is mapped back to the quadrant
					// of the old angle. Example: a radius of 50 and y 25 above the center gives
					// asin(-0.5) = -0.524. With an old angle of 5 this becomes 5.76, putting x at
					// cos(5.76)*50 ≈ 43.3.
					var ret = Math.asin((this.startPoint.y - this.centerY) / this.radius);
					if (this.angle >= Math.PI / 2 && this.angle < Math.PI * 1.5)
					{
						ret = Math.PI - ret;
					}
					else if (this.angle > Math.PI * 1.5 && this.angle < _Utility._PI2)
					{
						ret = _Utility._PI2 + ret;
					}

					this.angle = ret;
					var x2 = this.startPoint.x;
					this.startPoint.x = Math.cos(this.angle) * this.radius.Value + this.centerX;
					rect.left += this.startPoint.x - x2;
					_updateRectangle(rect);
					this.lineRectangle.left += this.startPoint.x - x2;

					return true;
				}

				rect.top -= y;
				this._updateRectangle(rect);
				this.startPoint.y -= y;
				this.lineRectangle.top -= y;
				return false;
			}

			var dx = this.startPoint.x - this.centerX;
			var dy = this.startPoint.y - this.centerY;
			this.radius = Math.sqrt(dx * dx + dy * dy);
			return true;
		}

		public double? _getAngle()
		{
			return this.angle;
		}

		public void _setAngle(double? value)
		{
			this.angle = value;
			this._updateStartPoint();
		}

		private void _updateStartPoint()
		{
			// Nothing is computed until both angle and radius are set, which is why the
			// constructor's first _setAngle call has no effect.
			if (this.angle == null || Functions.isNaN(this.angle) || this.radius == null || Functions.isNaN(this.radius))
			{
				return;
			}

			var pos = new Point(
				Math.cos((double)this.angle) * (double)this.radius + this.centerX,
				Math.sin((double)this.angle) * (double)this.radius + this.centerY
			);

			// When a start point already exists, both rectangles are moved by the same delta, so
			// the label follows the point to its new position.
			if (this.startPoint != null)
			{
				var offx = pos.x - this.startPoint.x;
				var offy = pos.y - this.startPoint.y;
				var rect = this._rectangle();
				rect.left += offx;
				rect.top += offy;
				this._updateRectangle(rect);
				this.lineRectangle.left += offx;
				this.lineRectangle.top += offy;
			}

			this.startPoint = pos;
		}

		public double? _getOffset()
		{
			return this.radius;
		}

		public void _setOffset(double? value)
		{
			this.radius = value;
			this._updateStartPoint();
		}

		public IPoint _startpoint()
		{
			return this.startPoint;
		}

		public bool visible
		{
			get
			{
				return this._visible;
			}

			set
			{
				this._visible = value;
			}
		}

		public void _layoutLabel(IRender render, IRenderContext context)
		{
			this._layout(render, null, context);
		}

		public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._layoutContent(render, rectangle, context);
		}

		/// <summary>
		/// Text height is the sum of the line heights and its width the widest line. For lines of
		/// 30x12 and 40x12, the text is 40x24 and the label 60 wide, with its top 12 above the
		/// start point.
		/// </summary>
		protected void _layoutContent(IRender render, IRectangle rect, IRenderContext context)
		{
			this.lineRectangle = new Rect(0, 0, 0, 0);
			var size = new Size(0, 0);
			render.beginTransform();
			this._applyStyle(render, this.ownerPlotView);
			foreach (var item in this.lines)
			{
				var s = render.measureSingleLineString(item);
				if (s.width > size.width)
				{
					size.width = s.width;
				}

				size.height += s.height;
			}

			this.lineRectangle.width = _LINESZIE;
			this.lineRectangle.height = size.height;
			render.restoreTransform();
			rect = new Rect(this._startpoint().x, this._startpoint().y - (double)(size.height / 2), size.width + this.lineRectangle.width, size.height);
			// Angles between PI/2 and 1.5*PI are on the left half of the circle, so the label
			// grows leftward from the start point and the leader sits just left of it.
			if (this.angle > Math.PI / 2 && this.angle < 1.5 * Math.PI)
			{
				rect.left -= rect.width;
				this.lineRectangle.left = this.startPoint.x - this.lineRectangle.width;
			}
			else
			{
				this.lineRectangle.left = this.startPoint.x;
			}

			this.lineRectangle.top = rect.top;
			this._updateRectangle(rect);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			var rect = this._rectangle();
			render.beginTransform();
			this._applyStyle(render, this.ownerPlotView);
			// Both lines are only drawn when the text option defines a connecting line: one from
			// the start point to the end point, then the leader through its vertical middle.
			if (this._connectingLineOption(this.ownerPlotView) != null)
			{
				render.beginTransform();
				this._applyConnectingLineStyle(render, this.ownerPlotView);
				render.drawLine(this.startPoint.x, this.startPoint.y, this.endPoint.x, this.endPoint.y, null, null);
				render.drawLine(this.lineRectangle.left, this.lineRectangle.top + this.lineRectangle.height / 2, this.lineRectangle.right, this.lineRectangle.top + this.lineRectangle.height / 2, null, null);
				render.restoreTransform();
			}

			render.beginTransform();
			this._applyBorderStyle(render);
			this._applyBackgroundStyle(render);
			IRectangle background;
			// The background excludes the leader width. On the right side it starts where the
			// leader ends, and otherwise at the label's left edge.
			if (this.position == _RightBottom || this.position == _RightTop)
			{
				background = new Rect(this.lineRectangle.right, rect.top, rect.width - this.lineRectangle.width, rect.height);
			}
			else
			{
				background = new Rect(rect.left, rect.top, rect.width - this.lineRectangle.width, rect.height);
			}

			// With the no-fill start from _applyBackgroundStyle and no stroke width, no box is
			// drawn at all.
			if (!_ColorUtility._isTransparent(render.fill) || render.strokeWidth > 0)
			{
				render.drawRect(background.left, background.top, background.width, background.height, null, null);
			}

			render.restoreTransform();
			var y = rect.top;
			foreach (var item in this.lines)
			{
				var size = render.measureSingleLineString(item);
				// y is advanced before drawing, so each line is drawn at its bottom edge rather
				// than its top.
				y += size.height;
				if (this.position == _LeftBottom || this.position == _LeftTop)
				{
					render.drawSingleLineString(item, rect.left, y, null, null);
				}
				else
				{
					render.drawSingleLineString(item, rect.left + this.lineRectangle.width, y, null, null);
				}
			}

			render.restoreTransform();
		}

		protected void _applyStyle(IRender render, IPlotView plotView)
		{
			// Text styles are applied from the plot config first, then the data-label style and
			// text style.
			_OptionUtility._applyTextStyleOption(render, plotView._getDefinition()._plotConfigOption.textStyle);
			_OptionUtility._applyStyleOption(render, plotView._dataPointDataLabelOption().style);
			_OptionUtility._applyTextStyleOption(render, plotView._dataPointDataLabelOption().textStyle);
		}

		protected void _applyBorderStyle(IRender render)
		{
			_StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
			_StyleUtility._applyStroke(render, this.strokeColor);
			_OptionUtility._applyLineStyleFromStyleOption(render, this.ownerPlotView._getDefinition()._dvConfigOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(render, this.ownerPlotView._getDefinition()._plotAreaOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(render, this.ownerPlotView._dataPointDataLabelOption().style);
		}

		protected void _applyBackgroundStyle(IRender render)
		{
			// Fill starts as none, so the background stays transparent unless one of the three
			// options sets a color.
			_StyleUtility._applyFill(render, _CssColor.NoneColor());
			_OptionUtility._applyFillOption(render, this.ownerPlotView._getDefinition()._dvConfigOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, this.ownerPlotView._getDefinition()._plotAreaOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, this.ownerPlotView._dataPointDataLabelOption().style.backgroundColor);
		}

		private ILineStyleOption _connectingLineOption(IPlotView plotView)
		{
			return this.textOption.connectingLine;
		}

		protected void _applyConnectingLineStyle(IRender render, IPlotView plotView)
		{
			var option = this._connectingLineOption(plotView);
			if (option == null)
			{
				return;
			}

			var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			_OptionUtility._applyLineStyleOption(style, option);
			// Falls back to the label's stroke color, which is either the default style color or
			// the non-null defaultStroke from the constructor.
			if (style.stroke == null)
			{
				style.stroke = this.strokeColor;
			}

			_StyleUtility._applyStyle(render, style);
		}

		public bool _getOverlap()
		{
			return false;
		}

		public void _setOverlap(bool value)
		{
		}

		/// <summary>
		/// Only the label rectangle's corner is moved. The start point and leader rectangle are
		/// left unchanged.
		/// </summary>
		public void _translate(double dx, double dy)
		{
			var rect1 = this._rectangle();
			rect1.left = rect1.left + dx;
			rect1.top = rect1.top + dy;
		}

		public IShape _shape()
		{
			var rec = this._rectangle();
			var cx = rec.center.x;
			var cy = rec.center.y;
			var width = rec.width;
			var height = rec.height;
			// A null angle is passed as 0, so the shape is then an unrotated box centered on the
			// label rectangle.
			var angle = this.angle == null ? 0 : (double)this.angle;
			return new _RectangleShape(cx, cy, width, height, angle);
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == nameof(IDataLabelModel))
			{
				return this;
			}

			return base.queryInterface(name);
		}
	}
}
