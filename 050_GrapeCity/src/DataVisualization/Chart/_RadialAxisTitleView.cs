/*
 * Places and draws the title of a radial axis. `_initTextPadding` uses the configured title
 * padding or builds a default. `_layout` hides the title when the rectangle is empty, the axis
 * position is None, or the text has no measurement. Otherwise, non-horizontal axes centre the
 * title at the rectangle bottom, while horizontal axes place and rotate it along the axis line at
 * the origin or start angle. `_drawView` turns the stored angle and location into a rotation
 * matrix on the text view, flipping it by 180 degrees when it would read upside down.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// radial axis title view
	/// </summary>
	public class _RadialAxisTitleView : _BaseAxisTitleView
	{
		/// <summary>
		/// radial axis title view
		/// </summary>
		/// <param name="axisView"></param>
		public _RadialAxisTitleView(IAxisView axisView)
			: base(axisView)
		{
		}

		/// <summary>
		/// initTextPadding
		/// </summary>
		protected override void _initTextPadding()
		{
			// Explicit padding from the title style overrides the default.
			if (_axisView()._getDefinition()._option.titleStyle.padding != null)
			{
				_setTextPadding(_axisView()._getDefinition()._option.titleStyle.padding);
				return;
			}

			// The default padding is zero on the left and right; top and bottom get the
			// definition's default title padding only for non-horizontal axes.
			bool horizontal = _axisView()._getDefinition()._orientation == Orientation.Horizontal;
			_setTextPadding(new _PaddingOption()
			{
				left = new _ValueOption()
				{
					type = ValueOptionType.Pixel,
					value = 0
				},
				right = new _ValueOption()
				{
					type = ValueOptionType.Pixel,
					value = 0
				},
				top = new _ValueOption()
				{
					type = ValueOptionType.Pixel,
					value = horizontal ? 0.0 : _axisView()._getDefinition()._getDefaultTitlePadding()
				},
				bottom = new _ValueOption()
				{
					type = ValueOptionType.Pixel,
					value = horizontal ? 0.0 : _axisView()._getDefinition()._getDefaultTitlePadding()
				},
			});
		}

		/// <summary>
		/// layout
		/// </summary>
		/// <param name="render"></param>
		/// <param name="rectangle"></param>
		/// <param name="context"></param>
		public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (rectangle.height <= 0)
			{
				_visible = false;
				return;
			}

			if (rectangle.width <= 0 || _axisView().position == AxisPosition.None)
			{
				_visible = false;
				return;
			}

			if (_textView()._getMeasureInfo() == null)
			{
				_visible = false;
				return;
			}

			var horizontal = _axisView()._getDefinition()._orientation == Orientation.Horizontal;

			var isNear = _axisView().position == AxisPosition.Near;

			var textSize = _textView()._getMeasureInfo()._size;

			if (!horizontal)
			{
				// The title is centred horizontally, and its rectangle starts one text height
				// above the bottom so its lower edge meets the rectangle bottom.
				var left = rectangle.left + rectangle.width / 2 - textSize.width / 2;
				var bottom = rectangle.bottom - textSize.height;
				base._layout(render, new Rect(left, bottom, textSize.width, textSize.height), context);
				return;
			}

			var _radialAxisView = _axisView() as IRadialAxisView;

			var axisLineWidth = _radialAxisView._getAxisLineWidth();

			var startAngle = _radialAxisView._startAngle();

			var originAngle = _radialAxisView._getOriginAngle();

			double? angle = null;

			// The origin angle, when set, takes precedence over the start angle; the value is in
			// radians, as it is passed to Cos and Sin.
			if (!originAngle.HasValue)
			{
				angle = startAngle;
			}
			else
			{
				angle = originAngle.Value;
			}

			// This is the point on the axis line midway between the inner and outer radius, pushed
			// perpendicular by the line width: angle 0, `_radius` 100, `_innerRadius` 0.2 and near
			// position give x = cx + 60 and y = cy - lineWidth.
			double x = System.Math.Cos(angle.Value) * (_radialAxisView._radius + _radialAxisView._innerRadius * _radialAxisView._radius) / 2 +
				_radialAxisView._cx + (isNear ? 1 : -1) * System.Math.Sin(angle.Value) * axisLineWidth;

			double y = System.Math.Sin(angle.Value) * (_radialAxisView._radius + _radialAxisView._innerRadius * _radialAxisView._radius) / 2 +
				_radialAxisView._cy - (isNear ? 1 : -1) * System.Math.Cos(angle.Value) * axisLineWidth;

			var hTitle = _radialAxisView._axisLabelHeight;

			// This steps further along the same perpendicular by the axis label height, so the
			// title sits beyond the labels.
			double xTitle = x + (isNear ? 1 : -1) * System.Math.Sin(angle.Value) * hTitle;

			double yTitle = y - (isNear ? 1 : -1) * System.Math.Cos(angle.Value) * hTitle;

			// The title centre moves half the text height outward and half the text width back
			// along the axis direction.
			double xTitleCenter = xTitle + (isNear ? 1 : -1) * System.Math.Sin(angle.Value) * textSize.height / 2 - System.Math.Cos(angle.Value) * textSize.width / 2;

			double yTitleCenter = yTitle - (isNear ? 1 : -1) * System.Math.Cos(angle.Value) * textSize.height / 2 - System.Math.Sin(angle.Value) * textSize.width / 2;

			// The angle is stored in degrees and the location is stored too, because `_drawView`
			// builds its rotation from both.
			_setTextAngle(_Util.rad2Degree(angle.Value));
			_setTextLocation(new Point(xTitleCenter, yTitleCenter));
			base._layout(render, new Rect(xTitleCenter - textSize.width / 2, yTitleCenter - textSize.height / 2, textSize.width, textSize.height), context);
		}

		/// <summary>
		/// drawView
		/// </summary>
		/// <param name="render"></param>
		/// <param name="context"></param>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			var axisView = _axisView() as IRadialAxisView;
			var startAngle = axisView._startAngle();
			var originAngle = axisView._getOriginAngle();

			if (originAngle.HasValue)
			{
				startAngle = originAngle.Value;
			}

			// The angle is made non-negative by adding 2π, before its cosine is tested.
			while (startAngle < 0)
			{
				startAngle += _Utility._PI2;
			}

			IPoint point = _getTextLocation();
			double? angle = _getTextAngle();
			// A negative cosine means the axis points into the left half, where text rotated by
			// the axis angle would be upside down, so 180 degrees is subtracted.
			bool rotate = System.Math.Cos(startAngle) < 0;

			IMatrix mtx = null;
			if (angle.HasValue && point != null)
			{
				if (rotate)
				{
					mtx = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad((double)angle.Value - 180), point);
				}
				else if (angle.Value != 0)
				{
					mtx = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad((double)angle.Value), point);
				}
			}
			// The matrix stays null, replacing any earlier transform, when the angle or location
			// is missing, or when the angle is 0 and no flip is needed.
			_textView()._transform = mtx;
			_textView()._render(render, context);
		}
	}
}
