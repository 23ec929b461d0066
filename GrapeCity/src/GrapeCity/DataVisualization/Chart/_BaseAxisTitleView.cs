/*
 * Builds and draws an axis title as a single text view that can be rotated by an angle set from
 * outside. The text style is built by layering options from the chart-wide config down to the axis
 * title style. Overflow and alignment take the first non-null value, starting from the title style
 * and moving outward. `_measure` rotates the suggested size, measures the text and rotates the
 * result back into a bounding size. Drawing rotates the text about the stored text location, and
 * hit testing and shapes use the same rotated rectangle. The style and text view are each built
 * once, on first use, and nothing here clears them.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseAxisTitleView : _BaseView<IAxisView>, IAxisTitleView
	{
		private bool _hover;

		private GrapeCity.DataVisualization.Options.IPaddingOption _textPadding;

		private ITextView _cachedTextView;

		private double? _textAngle;

		private IPoint _textLocation;

		private IStyle _cachedStyle;

		/// <summary>
		/// Holds the result of the latest `_measure` call, or null before the first measure.
		/// </summary>
		protected IRectangleViewMetricsResult _cachedMetricsResultWithSuggestedSize;

		public _BaseAxisTitleView(IAxisView axisView) : base(axisView)
		{
			this._cachedMetricsResultWithSuggestedSize = null;
			// This is a virtual call from the base constructor, so a subclass override runs before
			// that subclass's own constructor body.
			this._initTextPadding();
		}

		public bool hover {
			get {
				return this._isHover();
			}
			set {
				this._updateHover(value);
			}
		}

		protected virtual HAlign _hAlign()
		{
			return HAlign.Center;
		}

		protected virtual VAlign _vAlign()
		{
			return VAlign.Middle;
		}

		private IStyle _textStyle()
		{
			// The options are applied from the broadest (chart config) to the most specific (axis
			// title style), and the whole result is cached.
			if (this._cachedStyle == null)
			{
				IStyle style = _StyleUtility._buildStyle();
				_OptionUtility._applyTextStyleOption(style, _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, _axisView()._getDefinition()._option.textStyle);
				_OptionUtility._applyTextStyleOption(style, _axisView()._getDefinition()._option.titleStyle);
				this._cachedStyle = style;
			}
			return this._cachedStyle;
		}

		private TextOverflow _textOverflow()
		{
			// The chain runs title style, then axis text style, then plot-area text style, then
			// chart config text style. If all of them are null, `_getDefaultTextOverflow` supplies
			// the value, and subclasses may override it.
			return _NativeExtension._toNonNullEnum<TextOverflow>(_axisView()._getDefinition()._option.titleStyle.overflow ?? _axisView()._getDefinition()._option.textStyle.overflow ?? _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow ?? _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow, _getDefaultTextOverflow());
		}

		protected virtual TextOverflow _getDefaultTextOverflow()
		{
			return TextOverflow.Clip;
		}

		private HAlign? _textAlignment()
		{
			// This uses the same fallback chain as overflow but has no default, so it can return
			// null.
			return _axisView()._getDefinition()._option.titleStyle.alignment ?? _axisView()._getDefinition()._option.textStyle.alignment ?? _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment ?? _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment;
		}

		public ITextView _textView()
		{
			if (this._cachedTextView == null)
			{
				// The title text, padding, alignment and style are read once here. Padding comes
				// from the constructor, so the view must not be built before `_initTextPadding`
				// has run.
				this._cachedTextView = new _TextView(this, _axisView()._title(), this._textOverflow(), this._getTextPadding(), this._hAlign(), this._vAlign(), this._textStyle(), null, this._textAlignment(), null);
			}
			return this._cachedTextView;
		}

		public double? _getTextAngle()
		{
			return this._textAngle;
		}

		public void _setTextAngle(double? value)
		{
			this._textAngle = value;
		}

		public IPoint _getTextLocation()
		{
			return this._textLocation;
		}

		public void _setTextLocation(IPoint value)
		{
			this._textLocation = value;
		}

		public virtual IRectangle _rectangle()
		{
			_RectangleShape rectangleShape = this._rotatedRectangle();
			// Returns the axis-aligned bounding box of the four rotated corners. For example,
			// corners (0,0), (10,5), (5,15) and (-5,10) give x from -5 to 10 and y from 0 to 15,
			// so the result is Rect(-5, 0, 15, 15).
			return new Rect(global::GrapeCity.DataVisualization.TypeScript.Math.Min(rectangleShape.leftTop.x, rectangleShape.rightTop.x, rectangleShape.rightBottom.x, rectangleShape.leftBottom.x), global::GrapeCity.DataVisualization.TypeScript.Math.Min(rectangleShape.leftTop.y, rectangleShape.rightTop.y, rectangleShape.rightBottom.y, rectangleShape.leftBottom.y), global::GrapeCity.DataVisualization.TypeScript.Math.Max(rectangleShape.leftTop.x, rectangleShape.rightTop.x, rectangleShape.rightBottom.x, rectangleShape.leftBottom.x) - global::GrapeCity.DataVisualization.TypeScript.Math.Min(rectangleShape.leftTop.x, rectangleShape.rightTop.x, rectangleShape.rightBottom.x, rectangleShape.leftBottom.x), global::GrapeCity.DataVisualization.TypeScript.Math.Max(rectangleShape.leftTop.y, rectangleShape.rightTop.y, rectangleShape.rightBottom.y, rectangleShape.leftBottom.y) - global::GrapeCity.DataVisualization.TypeScript.Math.Min(rectangleShape.leftTop.y, rectangleShape.rightTop.y, rectangleShape.rightBottom.y, rectangleShape.leftBottom.y));
		}

		public _RectangleShape _rotatedRectangle()
		{
			IRectangle rectangle = this._textView()._getRectangle();
			double? textAngle = this._getTextAngle();
			// A null angle counts as 0 degrees. The stored angle is in degrees and is converted to
			// radians for the shape.
			return new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, _Util.degree2Rad(textAngle != null ? textAngle.Value : 0.0));
		}

		protected GrapeCity.DataVisualization.Options.IPaddingOption _getTextPadding()
		{
			return this._textPadding;
		}

		protected void _setTextPadding(GrapeCity.DataVisualization.Options.IPaddingOption value)
		{
			this._textPadding = value;
		}

		protected virtual void _initTextPadding()
		{
			// When no padding option is given, left and right are 0 and top and bottom use the
			// definition's default title padding, all in pixels.
			if (_axisView()._getDefinition()._option.titleStyle.padding == null)
			{
				_setTextPadding(new _PaddingOption(null)
				{
					left = new _ValueOption(null)
					{
						type = ValueOptionType.Pixel,
						value = 0.0
					},
					right = new _ValueOption(null)
					{
						type = ValueOptionType.Pixel,
						value = 0.0
					},
					top = new _ValueOption(null)
					{
						type = ValueOptionType.Pixel,
						value = _axisView()._getDefinition()._getDefaultTitlePadding()
					},
					bottom = new _ValueOption(null)
					{
						type = ValueOptionType.Pixel,
						value = _axisView()._getDefinition()._getDefaultTitlePadding()
					}
				});
				return;
			}
			_setTextPadding(_axisView()._getDefinition()._option.titleStyle.padding);
		}

		protected IAxisView _axisView()
		{
			return this._ownerView;
		}

		private ISize _rotatedSize(ISize size, double? angle)
		{
			// A null or zero angle returns the same size instance unchanged.
			if (angle == null || angle.Value == 0.0)
			{
				return size;
			}
			double value = _Util.degree2Rad(angle.Value);
			// `num` is the bounding height, w·|sin| + h·|cos|, and the width uses w·|cos| +
			// h·|sin|. For example, 100×20 at 30° gives a width of 86.6 + 10 = 96.6 and a height
			// of 50 + 17.3 = 67.3.
			double num = size.width * global::GrapeCity.DataVisualization.TypeScript.Math.abs((double?)global::GrapeCity.DataVisualization.TypeScript.Math.sin(value)) + size.height * global::GrapeCity.DataVisualization.TypeScript.Math.abs((double?)global::GrapeCity.DataVisualization.TypeScript.Math.cos(value));
			return new Size(size.width * global::GrapeCity.DataVisualization.TypeScript.Math.abs((double?)global::GrapeCity.DataVisualization.TypeScript.Math.cos(value)) + size.height * global::GrapeCity.DataVisualization.TypeScript.Math.abs((double?)global::GrapeCity.DataVisualization.TypeScript.Math.sin(value)), num);
		}

		public override bool _isVisible()
		{
			// The title is hidden whenever the owning axis has position `None`, whatever the base
			// visibility says.
			return this._ownerView.position != AxisPosition.None && base._isVisible();
		}

		public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			double? textAngle = this._getTextAngle();
			// The available space is rotated so that the text is measured against its own frame.
			// At 90° this swaps width and height.
			if (suggestedSize != null)
			{
				suggestedSize = this._rotatedSize(suggestedSize, textAngle);
			}
			ISize size = this._textView()._measure(render, suggestedSize).Size;
			// The text's own size is turned into the space it takes up in the unrotated layout,
			// and that result is what callers receive and what gets cached.
			size = this._rotatedSize(size, textAngle);
			this._cachedMetricsResultWithSuggestedSize = new _RectangleViewMetricsResult(size);
			return this._cachedMetricsResultWithSuggestedSize;
		}

		public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._textView()._layout(render, rectangle, context);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			double? textAngle = this._getTextAngle();
			IPoint textLocation = this._getTextLocation();
			// Rotation needs both a nonzero angle and a location. Otherwise the transform is
			// reset, so a rotation from an earlier draw does not carry over.
			if (textAngle != null && textAngle.Value != 0.0 && textLocation != null)
			{
				IMatrix textTransform = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value), textLocation);
				this._textView()._transform = textTransform;
			}
			else
			{
				this._textView()._transform = null;
			}
			this._textView()._render(render, context);
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			// Only elements on the current z-level respond; any other level returns null without
			// checking the base.
			if (this._zLevel == currentZLevel)
			{
				_RectangleShape rectangleShape = this._rotatedRectangle();
				// A point inside the rotated title is final. If a prediction rejects the result,
				// null is returned instead of trying the base hit test.
				if (rectangleShape != null && _ShapeUtil._shapeContainsPoint(rectangleShape, point))
				{
					HitTestResult hitTestResult = new HitTestResult(point, this, this, ElementType.AxisTitle);
					if (prediction == null)
					{
						return hitTestResult;
					}
					if (prediction.predicate(hitTestResult))
					{
						return hitTestResult;
					}
					return null;
				}
				// When the point misses the title, the check falls through to the base view's hit
				// test.
				return base._hitTest(point, currentZLevel, prediction);
			}
			return null;
		}

		public void _translate(double dx, double dy)
		{
			// Moves the title by changing `left` and `top` on the rectangle object the text view
			// returns, with no new layout pass.
			IRectangle rectangle = this._textView()._getRectangle();
			rectangle.left += dx;
			rectangle.top += dy;
		}

		public IShape _shape()
		{
			return this._rotatedRectangle();
		}

		public bool _isHover()
		{
			return this._hover;
		}

		public void _updateHover(bool value)
		{
			// This only records the flag; nothing here triggers a redraw.
			if (this._hover != value)
			{
				this._hover = value;
			}
		}

		public ElementType ElementKind
		{
			get
			{
				return ElementType.AxisTitle;
			}
		}

		public IViewModel parent
		{
			get
			{
				return _axisView();
			}
		}

		public List<IShape> shapes
		{
			get
			{
				// A new list is built on each read, holding the one rotated rectangle shape.
				return new List<IShape>
				{
					this._shape()
				};
			}
		}

		public override IQueryInterface queryInterface(string name)
		{
			// The object answers as itself for these two interface names and defers every other
			// name to the base view.
			if (!(name == "IShapeModel") && !(name == "IAxisTitleModel"))
			{
				return base.queryInterface(name);
			}
			return this;
		}
	}
}
