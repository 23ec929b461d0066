/*
 * Lays out and draws a multi-line data label that sits on a circle around a radial plot's center
 * (cx, cy), with a short horizontal connector and an optional leader line back to the point (ex,
 * ey). The label's anchor comes from an angle and a radius (offset); changing either one
 * recomputes the anchor and shifts the label rectangle and connector by the same amount.
 * _layoutContent must run before any move or draw, because it creates the connector rectangle and
 * builds the label rectangle from measured text. After layout, _setPosition, _offsetx and _offsety
 * slide the label, optionally keeping the anchor on the circle, and _drawView paints the leader,
 * box and text according to the quadrant held in _position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _RadialSmartDataLabelView : _BaseView<IPointView>, IRadialSmartDataLabelView
	{
		/// <summary>
		/// Quadrant codes held in _position; _setPosition and _drawView only test for the left pair
		/// (1, 3) against the right pair (2, 4).
		/// </summary>
		public const double _LeftTop = 1;
		public const double _RightTop = 2;
		public const double _LeftBottom = 3;
		public const double _RightBottom = 4;
		/// <summary>
		/// Width of the horizontal connector segment, reserved inside the label rectangle beside
		/// the text.
		/// </summary>
		public const double _LINESZIE = 20;
		private readonly double _cx;
		private readonly double _cy;
		private readonly List<string> _list;
		private readonly IPlotView _plotView;
		/// <summary>
		/// Fixed target of the leader line; unlike _endpoint it is never moved.
		/// </summary>
		private readonly IPoint m_endpoint;
		private readonly Options.IPlotConfigTextOption _option;
		private IRectangle _rect = Rect.ReadOnlyRect;
		private double _position;
		private IRectangle _connectingLineRect;
		private double? _angle;
		private double? _offset;
		/// <summary>
		/// Anchor on the circle of radius _offset at _angle around (_cx, _cy); the label rectangle
		/// and connector are placed relative to it.
		/// </summary>
		private IPoint _endpoint;
		private IColor _defaultStroke = _CssColor._defaultStyleColor();
		public _RadialSmartDataLabelView(Options.IPlotConfigTextOption option, IPointView ownerView, double cx, double cy, double angle,
		  double offset, double ex, double ey, IDataLabelContent content, IPlotView plotView, IColor defaultStroke = null) : base(ownerView)
		{
			_option = option;
			_cx = cx;
			_cy = cy;
			_plotView = plotView;
			// Each newline-separated piece becomes one measured and drawn line.
			_list = content.text.split("\n");
			m_endpoint = new Point(ex, ey);
			// The angle is set while _offset is still null, so that sync returns early; _setOffset
			// then computes the first _endpoint, and because none existed yet, no rectangle shift
			// happens.
			_setAngle(angle % _Utility._PI2);
			_setOffset(offset);
			this.defaultStroke = defaultStroke;
		}
		//IViewModel members
		public IRectangle _rectangle()
		{
			return _rect;
		}
		protected void _updateRectangle(IRectangle value)
		{
			_rect = value;
		}
		//ILabelView members
		public string text
		{
			get
			{
				// Lines are joined with no separator, so "a\nb" reads as "ab".
				return _list.join("");
			}
		}
		//IPointDataLabelView members
		public IViewModel parent
		{
			get
			{
				return _ownerView;
			}
		}
		//IRadialSmartDataLabelView members
		public GrapeCity.DataVisualization.Options.ElementType type
		{
			get
			{
				return GrapeCity.DataVisualization.Options.ElementType.DataPointLabel;
			}
		}
		public IColor defaultStroke
		{
			set
			{
				// Null is ignored, so the CSS default stroke from the field initializer stays.
				if (value != null)
				{
					_defaultStroke = value;
				}
			}
		}
		//IDataLabelView members

		public _RectangleShape _rectangleShape()
		{
			return null;
		}
		//IOverlapLabelView members
		public double _getPosition()
		{
			return _position;
		}
		public void _setPosition(double value)
		{
			_position = value;
			IRectangle rect = _rectangle();
			double translateX;
			// Left quadrants keep the label wholly left of center: if the right edge passes cx,
			// the label shifts left by the overlap, e.g. cx=100 and right=115 gives -15. Right
			// quadrants mirror this with the left edge.
			if (value == _LeftBottom || value == _LeftTop)
			{
				if (rect != null && rect.right > this._cx)
				{
					translateX = this._cx - rect.right;
					_offsetx(translateX, true);
				}
			}
			else if (rect != null && rect.left < this._cx)
			{
				translateX = this._cx - rect.left;
				_offsetx(translateX, true);
			}
		}
		public bool _offsetx(double x, bool keepradius = true)
		{
			IRectangle rect = _rectangle();
			// The label, anchor and connector move together so their relative layout from
			// _layoutContent is kept.
			rect.left += x;
			_endpoint.x += x;
			_connectingLineRect.left += x;
			// With keepradius the label slides along the circle of radius _offset. Acos returns
			// 0..π, so the previous angle's half of the circle decides how to map it back. For
			// example, with cx=100, offset=50 and the new x at 130, the angle is acos(0.6)≈0.927
			// and y=cy+40 in the lower half.
			if (keepradius)
			{
				if (_offset != null && Math.abs(_endpoint.x - this._cx) < _offset)
				{
					double angle = Math.acos((_endpoint.x - this._cx) / _offset);
					if (_angle > Math.PI && _angle < _Utility._PI2)
					{
						angle = _Utility._PI2 - angle;
					}
					_angle = angle;
					double cy = _endpoint.y;
					_endpoint.y = Math.sin(_angle) * (double)_offset.Value + this._cy;
					rect.top += _endpoint.y - cy;
					_updateRectangle(rect);
					_connectingLineRect.top += _endpoint.y - cy;
					return true;
				}
				// The anchor would leave the circle, so the move is undone and false reports the
				// shift as rejected.
				rect.left -= x;
				_updateRectangle(rect);
				_endpoint.x -= x;
				_connectingLineRect.left -= x;
				return false;
			}
			// Without keepradius the move stays and the radius becomes the new distance from
			// center; the angle is not changed.
			double x0 = _endpoint.x - this._cx, y0 = _endpoint.y - this._cy;
			_offset = Math.sqrt(x0 * x0 + y0 * y0);
			return true;
		}
		public bool _offsety(double y, bool keepradius)
		{
			IRectangle rect = _rectangle();
			rect.top += y;
			_endpoint.y += y;
			_connectingLineRect.top += y;
			if (keepradius)
			{
				if (_offset != null && Math.abs(_endpoint.y - this._cy) < _offset)
				{
					// Asin returns -π/2..π/2, so the previous angle's quadrant picks the mapping.
					// E.g. cy=100, offset=50, new y=130: asin(0.6)≈0.644; a previous angle in
					// [π/2, π) gives π-0.644≈2.498, so x=cx-40.
					double angle = Math.asin((_endpoint.y - this._cy) / _offset);
					if (_angle >= Math.PI / 2 && _angle < Math.PI)
					{
						angle = Math.PI - angle;
					}
					else if (_angle >= Math.PI && _angle < Math.PI * 1.5)
					{
						angle = Math.PI - angle;
					}
					else if (_angle > Math.PI * 1.5 && _angle < _Utility._PI2)
					{
						angle = _Utility._PI2 + angle;
					}
					_angle = angle;
					double cx = _endpoint.x;
					_endpoint.x = Math.cos(_angle) * (double)_offset.Value + this._cx;
					rect.left += _endpoint.x - cx;
					_updateRectangle(rect);
					_connectingLineRect.left += _endpoint.x - cx;
					return true;
				}
				// Out of range, so the move is undone and false is returned, as in _offsetx.
				rect.top -= y;
				_updateRectangle(rect);
				_endpoint.y -= y;
				_connectingLineRect.top -= y;
				return false;
			}
			double x0 = _endpoint.x - this._cx, y0 = _endpoint.y - this._cy;
			_offset = Math.sqrt(x0 * x0 + y0 * y0);
			return true;
		}
		public double? _getAngle()
		{
			return _angle;
		}
		public void _setAngle(double? value)
		{
			_angle = value;
			_syncPositionFromAngleAndOffset();
		}
		private void _syncPositionFromAngleAndOffset()
		{
			// Does nothing until both angle and offset are real numbers.
			if (_angle == null || Functions.isNaN(_angle) || _offset == null || Functions.isNaN(_offset))
			{
				return;
			}
			//endpoint
			double angle = _angle.Value;
			double offset = _offset.Value;
			var endtemp = new Point(Math.cos(angle) * offset + _cx, Math.sin(angle) * offset + _cy);
			// Once an anchor exists, the label rectangle and connector shift by the anchor's
			// delta; this relies on _layoutContent having created the connector rectangle.
			if (_endpoint != null)
			{
				var dx = endtemp.x - _endpoint.x;
				var dy = endtemp.y - _endpoint.y;
				var rect = _rectangle();
				rect.left += dx;
				rect.top += dy;
				_updateRectangle(rect);
				_connectingLineRect.left += dx;
				_connectingLineRect.top += dy;
			}
			_endpoint = endtemp;
		}
		public double? _getOffset()
		{
			return _offset;
		}
		public void _setOffset(double? value)
		{
			_offset = value;
			_syncPositionFromAngleAndOffset();
		}
		public IPoint _startpoint()
		{
			return _endpoint;
		}
		/////////////////////////////////////////////////////
		//IView members
		public bool visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}
		public void _layoutLabel(IRender render, IRenderContext context)
		{
			_layout(render, null, context);
		}
		public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_layoutContent(render, rectangle, context);
		}
		protected void _layoutContent(IRender render, IRectangle rect, IRenderContext context)
		{
			// The connector rectangle is recreated on each layout; the passed rectangle argument
			// is replaced below.
			_connectingLineRect = new Rect(0, 0, 0, 0);
			ISize rectsize = new Size(0, 0);
			render.beginTransform();
			_applyStyle(render, _plotView);
			// The widest line sets the width and line heights add up, e.g. 40x12 and 60x12 give
			// 60x24.
			foreach (string item in _list)
			{
				ISize s = render.measureSingleLineString(item);
				if (s.width > rectsize.width)
				{
					rectsize.width = s.width;
				}
				rectsize.height += s.height;
			}
			_connectingLineRect.width = _LINESZIE;
			_connectingLineRect.height = rectsize.height;
			render.restoreTransform();
			// The rectangle starts at the anchor's x, is vertically centered on it, and is widened
			// by the connector. For example, anchor (200,150) with text 60x24 gives
			// (200,138,80,24).
			rect = new Rect(_startpoint().x, _startpoint().y - rectsize.height / 2, rectsize.width + _connectingLineRect.width, rectsize.height);
			// Angles strictly between π/2 and 3π/2 lie on the circle's left half, so the rectangle
			// is flipped to end at the anchor and the connector takes the 20 units just left of
			// it.
			if (_angle > Math.PI / 2 && _angle < Math.PI * 1.5)
			{
				rect.left -= rect.width;
				_connectingLineRect.left = _endpoint.x - _connectingLineRect.width;
			}
			else
			{
				_connectingLineRect.left = _endpoint.x;
			}
			_connectingLineRect.top = rect.top;
			_updateRectangle(rect);
		}
		protected override void _drawView(IRender render, IRenderContext context)
		{
			IRectangle rect = _rectangle();
			render.beginTransform();
			_applyStyle(render, _plotView);
			// The leader and connector are drawn only when the connectingLine option is set.
			if (_getFrameStyle(_plotView) != null)
			{
				render.beginTransform();
				_applyConnectingLineStyle(render, _plotView);
				// The leader runs from the anchor to the fixed point; the next line is the
				// horizontal connector at mid-height.
				render.drawLine(this._endpoint.x, this._endpoint.y, this.m_endpoint.x, this.m_endpoint.y, null, null);
				render.drawLine(this._connectingLineRect.left, this._connectingLineRect.top + this._connectingLineRect.height / 2, this._connectingLineRect.right, this._connectingLineRect.top + this._connectingLineRect.height / 2, null, null);
				render.restoreTransform();
			}
			render.beginTransform();
			_applyBorderStyle(render);
			_applyBackgroundStyle(render);
			// The box excludes the connector width: it is left-aligned by default and starts after
			// the connector for right quadrants.
			IRectangle body = new Rect(rect.left, rect.top, rect.width - _connectingLineRect.width, rect.height);
			if (_position == _RightBottom || _position == _RightTop)
			{
				body = new Rect(_connectingLineRect.right, rect.top, rect.width - _connectingLineRect.width, rect.height);
			}
			// The box is drawn only when its fill is visible or its border has width.
			if (!_ColorUtility._isTransparent(render.fill) || render.strokeWidth > 0)
			{
				render.drawRect(body.left, body.top, body.width, body.height, null, null);
			}
			render.restoreTransform();
			// dy advances before each draw, so each line's y is its running bottom edge: with top
			// 138 and two 12-high lines, y is 150 and then 162.
			double dy = rect.top;
			foreach (string item in _list)
			{
				ISize size = render.measureSingleLineString(item);
				dy += size.height;
				if (_position == _LeftBottom || _position == _LeftTop)
				{
					render.drawSingleLineString(item, rect.left, dy, null, null);
				}
				else
				{
					render.drawSingleLineString(item, rect.left + _connectingLineRect.width, dy, null, null);
				}
			}
			render.restoreTransform();
		}
		protected void _applyStyle(IRender render, IPlotView plotView)
		{
			// Three option sets are applied in turn, so the data label's own text style is applied
			// last.
			_OptionUtility._applyTextStyleOption(render, plotView._getDefinition()._plotConfigOption.textStyle);
			_OptionUtility._applyStyleOption(render, plotView._dataPointDataLabelOption().style);
			_OptionUtility._applyTextStyleOption(render, plotView._dataPointDataLabelOption().textStyle);
		}
		protected void _applyBorderStyle(IRender render)
		{
			// The defaults and default stroke go first, then the line styles from the chart, plot
			// area and label options, in that order.
			_StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
			_StyleUtility._applyStroke(render, _defaultStroke);
			_OptionUtility._applyLineStyleFromStyleOption(render, _plotView._getDefinition()._dvConfigOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(render, _plotView._getDefinition()._plotAreaOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(render, _plotView._dataPointDataLabelOption().style);
		}
		protected void _applyBackgroundStyle(IRender render)
		{
			// The fill is reset to none first, so the box stays transparent unless an option sets
			// backgroundColor.
			_StyleUtility._applyFill(render, _CssColor._none());
			_OptionUtility._applyFillOption(render, _plotView._getDefinition()._dvConfigOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _plotView._getDefinition()._plotAreaOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _plotView._dataPointDataLabelOption().style.backgroundColor);
		}
		private Options.ILineStyleOption _getFrameStyle(IPlotView plotView)
		{
			// Only the text option's connectingLine is read; plotView is unused.
			return _option.connectingLine;
		}
		protected void _applyConnectingLineStyle(IRender render, IPlotView plotView)
		{
			IStyle s;
			Options.ILineStyleOption option = _getFrameStyle(plotView);
			if (option == null)
			{
				return;
			}
			s = _StyleUtility._buildStyle();
			_OptionUtility._applyLineStyleOption(s, option);
			// The stroke falls back to _defaultStroke when the option gives none.
			if (s.stroke == null)
			{
				s.stroke = _defaultStroke;
			}
			_StyleUtility._applyStyle(render, s);
		}
		/////////////////////////////////////////////////////
		//IOverlapLabelView members
		public bool _getOverlap()
		{
			// Always reports no overlap; _setOverlap ignores its value.
			return false;
		}
		public void _setOverlap(bool value)
		{
		}
		public void _translate(double dx, double dy)
		{
			// Unlike _offsetx, only the rectangle moves; the anchor and connector stay where they
			// are.
			IRectangle rect = _rectangle();
			rect.left += dx;
			rect.top += dy;
		}
		/////////////////////////////////////////////////////
		public IShape _shape()
		{
			IRectangle rect = _rectangle();
			double x = rect.center.x;
			double y = rect.center.y;
			double width = rect.width;
			double height = rect.height;
			double angle;
			// The rotation is the current angle in radians, or 0 when it is unset.
			if (this._angle != null)
			{
				angle = (double)this._angle.Value;
			}
			else
			{
				angle = 0;
			}
			return new _RectangleShape(x, y, width, height, angle);
		}
		public override IQueryInterface queryInterface(string name)
		{
			// The name "IDataLabelModel" is answered with this view itself; other names go to the
			// base class.
			return name == "IDataLabelModel" ? this : base.queryInterface(name);
		}
	}
}
