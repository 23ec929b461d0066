/*
 * Shows an axis title as a text view and handles its rotation. The text view is created on first
 * use from the owning axis's title text. Its style, overflow, alignment and padding come from a
 * chain of option layers. Measuring turns sizes into rotated bounding boxes, and drawing adds a
 * rotation transform around the text location. Hit testing and the shape model use the same
 * rotated rectangle. The angle and location are set from outside through their setters, and
 * `_drawView` reads both, so they must be set before drawing for the rotation to apply.
 */
using GrapeCity.Common.CompilerServices;
using Tuple = System.Tuple;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseAxisTitleView : _BaseView<IAxisView>, IAxisTitleView, IView, IQueryInterface, ILabelView, IHoverView, IViewModel, IModel, IAxisTitleModel, IShapeModel
    {
        /// <summary>
        /// Holds the result of the latest `_measure` call, which is the rotated measured size. It
        /// is reset to null in the constructor and replaced on every measure.
        /// </summary>
        protected IRectangleViewMetricsResult _cachedMetricsResultWithSuggestedSize;

        public _BaseAxisTitleView(IAxisView axisView) : base(axisView)
        {
            this._cachedMetricsResultWithSuggestedSize = null;
            // This runs after the base constructor has stored the owner axis view, which the
            // padding lookup needs. It is virtual, so an override runs before any derived
            // constructor body.
            this._initTextPadding();
        }

        private bool _hover = false;

        /// <summary>
        /// Reads and writes go through `_isHover` and `_updateHover`, so overrides of those methods
        /// also govern this property.
        /// </summary>
        public bool hover
        {
            get
            {
                return this._isHover();
            }
            set
            {
                this._updateHover(value);
            }
        }

        /// <summary>
        /// Horizontal alignment handed to the text view when it is created. Subclasses override it
        /// for their axis orientation.
        /// </summary>
        protected virtual HAlign _hAlign() { return HAlign.Center; }

        protected virtual VAlign _vAlign() { return VAlign.Middle; }

        /// <summary>
        /// Built once and then kept in `_style`. Text styles are applied from the global config,
        /// then the plot area, then the axis, then the axis title style. The overflow and alignment
        /// lookups below visit the same layers in the reverse order.
        /// </summary>
        private IStyle _titleStyle()
        {
            if (this._style == null)
            {
                var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyTextStyleOption(style, this._axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, this._axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, this._axisView()._getDefinition()._option.textStyle);
                _OptionUtility._applyTextStyleOption(style, this._axisView()._getDefinition()._option.titleStyle);
                this._style = style;
            }
            return this._style;
        }

        private TextOverflow _titleOverflow()
        {
            // Takes the first non-null overflow, starting with the axis title style, then the axis
            // text style, then the plot area, then the global config. For example, if only the
            // plot area sets an overflow, that value is used.
            var overflow = this._axisView()._getDefinition()._option.titleStyle.overflow
                ?? this._axisView()._getDefinition()._option.textStyle.overflow
                ?? this._axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow
                ?? this._axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow;
            // When every layer is null, the value comes from `_getDefaultTextOverflow`, which is
            // `Clip` unless a subclass overrides it.
            return _NativeExtension._toNonNullEnum<TextOverflow>(overflow, this._getDefaultTextOverflow());
        }

        protected virtual TextOverflow _getDefaultTextOverflow()
        {
            return TextOverflow.Clip;
        }

        /// <summary>
        /// Uses the same precedence as the overflow lookup but has no default. It returns null when
        /// no layer sets an alignment, and that null goes to the text view as is.
        /// </summary>
        private HAlign? _titleAlignment()
        {
            return this._axisView()._getDefinition()._option.titleStyle.alignment
                ?? this._axisView()._getDefinition()._option.textStyle.alignment
                ?? this._axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment
                ?? this._axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment;
        }

        /// <summary>
        /// Created lazily and cached. The title, overflow, padding, alignments and style are
        /// captured at the first call, so option changes after that do not reach the text view.
        /// </summary>
        public ITextView _textView()
        {
            if (this._cachedTextView == null)
            {
                this._cachedTextView = new _TextView(this, this._axisView()._title(), this._titleOverflow(), this._getTextPadding(), this._hAlign(), this._vAlign(), this._titleStyle(), null, this._titleAlignment(), null);
            }
            return this._cachedTextView;
        }

        private ITextView _cachedTextView;

        public double? _getTextAngle()
        {
            return this._textAngle;
        }

        public void _setTextAngle(double? value)
        {
            this._textAngle = value;
        }

        private double? _textAngle = null;

        public IPoint _getTextLocation()
        {
            return this._textLocation;
        }

        public void _setTextLocation(IPoint value)
        {
            this._textLocation = value;
        }

        private IPoint _textLocation = null;

        private IStyle _style;

        /// <summary>
        /// Axis-aligned bounding box of the rotated title, found from the minimum and maximum x and
        /// y over its four corners. Layout code can use it where a rotated shape cannot be used.
        /// </summary>
        public virtual IRectangle _rectangle()
        {
            var rotatedRectangle = this._rotatedRectangle();
            var minX = Math.singleMin(rotatedRectangle.leftTop.x, rotatedRectangle.rightTop.x, rotatedRectangle.rightBottom.x, rotatedRectangle.leftBottom.x);
            var maxX = Math.singleMax(rotatedRectangle.leftTop.x, rotatedRectangle.rightTop.x, rotatedRectangle.rightBottom.x, rotatedRectangle.leftBottom.x);
            var minY = Math.singleMin(rotatedRectangle.leftTop.y, rotatedRectangle.rightTop.y, rotatedRectangle.rightBottom.y, rotatedRectangle.leftBottom.y);
            var maxY = Math.singleMax(rotatedRectangle.leftTop.y, rotatedRectangle.rightTop.y, rotatedRectangle.rightBottom.y, rotatedRectangle.leftBottom.y);
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        public _RectangleShape _rotatedRectangle()
        {
            var rectangle = this._textView()._getRectangle();
            var titleAngle = this._getTextAngle();
            // A null angle counts as 0 degrees. The shape is centred on the text rectangle and
            // keeps its unrotated width and height, with the angle converted to radians.
            return new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, _Util.degree2Rad(titleAngle != null ? (double)titleAngle : 0));
        }

        protected GrapeCity.DataVisualization.Options.IPaddingOption _getTextPadding()
        {
            return this._textPadding;
        }

        protected void _setTextPadding(GrapeCity.DataVisualization.Options.IPaddingOption value)
        {
            this._textPadding = value;
        }

        private GrapeCity.DataVisualization.Options.IPaddingOption _textPadding;

        /// <summary>
        /// If the axis title style sets no padding, this uses 0 pixels on the left and right and
        /// the axis definition's default title padding on the top and bottom. Otherwise the
        /// option's padding object is used directly.
        /// </summary>
        protected virtual void _initTextPadding()
        {
            if (this._axisView()._getDefinition()._option.titleStyle.padding == null)
            {
                this._setTextPadding(new GrapeCity.DataVisualization.Options._PaddingOption(null, false)
                {
                    left = new GrapeCity.DataVisualization.Options._ValueOption(null, false)
                    {
                        type = GrapeCity.DataVisualization.Options.ValueOptionType.Pixel,
                        value = 0
                    },
                    right = new GrapeCity.DataVisualization.Options._ValueOption(null, false)
                    {
                        type = GrapeCity.DataVisualization.Options.ValueOptionType.Pixel,
                        value = 0
                    },
                    top = new GrapeCity.DataVisualization.Options._ValueOption(null, false)
                    {
                        type = GrapeCity.DataVisualization.Options.ValueOptionType.Pixel,
                        value = this._axisView()._getDefinition()._getDefaultTitlePadding()
                    },
                    bottom = new GrapeCity.DataVisualization.Options._ValueOption(null, false)
                    {
                        type = GrapeCity.DataVisualization.Options.ValueOptionType.Pixel,
                        value = this._axisView()._getDefinition()._getDefaultTitlePadding()
                    }
                });
                return;
            }
            this._setTextPadding(this._axisView()._getDefinition()._option.titleStyle.padding);
        }

        protected IAxisView _axisView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// Size of the bounding box of a rectangle rotated by the given angle. For 100×20 at 90°,
        /// cos is 0 and sin is 1, giving 20×100. At 45°, both sides are (100+20)·0.707 ≈ 84.85. A
        /// null or zero angle returns the same instance.
        /// </summary>
        private ISize _rotatedSize(ISize size, double? angle)
        {
            if (angle == null || angle == 0)
            {
                return size;
            }
            var x = _Util.degree2Rad((double)(angle));
            return new Size(size.width * Math.abs(Math.cos(x)) + size.height * Math.abs(Math.sin(x)), size.width * Math.abs(Math.sin(x)) + size.height * Math.abs(Math.cos(x)));
        }

        /// <summary>
        /// A title whose axis has position None is never visible, whatever the base visibility
        /// says.
        /// </summary>
        public override bool _isVisible()
        {
            if (this._ownerView.position == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                return false;
            }
            return base._isVisible();
        }

        /// <summary>
        /// The suggested space is converted through the rotation before the text is measured. The
        /// measured size is then expanded to its rotated bounding box, cached and returned, so
        /// callers reserve room for the tilted title.
        /// </summary>
        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            var titleAngle = this._getTextAngle();
            if (suggestedSize != null)
            {
                suggestedSize = this._rotatedSize(suggestedSize, titleAngle);
            }
            var result = this._textView()._measure(render, suggestedSize);
            ISize calculateSize = result._size;
            calculateSize = this._rotatedSize(calculateSize, titleAngle);
            this._cachedMetricsResultWithSuggestedSize = new _RectangleViewMetricsResult(calculateSize);
            return this._cachedMetricsResultWithSuggestedSize;
        }

        /// <summary>
        /// The rectangle goes to the text view unrotated. Rotation is applied only when drawing.
        /// </summary>
        public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._textView()._layout(render, rectangle, context);
        }

        /// <summary>
        /// The transform is set or cleared on every draw, so an earlier rotation does not stay
        /// after the angle returns to null or 0. With no text location, the title is drawn
        /// unrotated even if an angle is set.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            var titleAngle = this._getTextAngle();
            var textCenter = this._getTextLocation();
            if (titleAngle != null && titleAngle != 0 && textCenter != null)
            {
                var transformMatrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad((double)(titleAngle)), textCenter);
                this._textView()._transform = transformMatrix;
            }
            else
            {
                this._textView()._transform = null;
            }
            this._textView()._render(render, context);
        }

        /// <summary>
        /// Only a view on the current z level can match. Containment is tested against the rotated
        /// rectangle. If the point is inside but the prediction rejects the result, this returns
        /// null without asking the base. A point outside falls through to the base hit test.
        /// </summary>
        public override GrapeCity.DataVisualization.Chart.HitTestResult _hitTest(GrapeCity.DataVisualization.Chart.IPoint point, int currentZLevel, GrapeCity.DataVisualization.Chart.IPrediction<GrapeCity.DataVisualization.Chart.HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            var shape = this._rotatedRectangle();
            if (shape != null && _ShapeUtil._shapeContainsPoint(shape, point))
            {
                var result = new GrapeCity.DataVisualization.Chart.HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.AxisTitle, null);
                if (prediction == null || prediction.predicate(result))
                {
                    return result;
                }
                return null;
            }
            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Moves the title by changing the left and top of the rectangle returned by the text view.
        /// Nothing is measured again.
        /// </summary>
        public void _translate(double dx, double dy)
        {
            var textRectangle = this._textView()._getRectangle();
            textRectangle.left = textRectangle.left + dx;
            textRectangle.top = textRectangle.top + dy;
        }

        public IShape _shape()
        {
            return this._rotatedRectangle();
        }

        public bool _isHover()
        {
            return this._hover;
        }

        /// <summary>
        /// The field is written only when the value changes. No other effect follows.
        /// </summary>
        public void _updateHover(bool value)
        {
            if (this._hover != value)
            {
                this._hover = value;
            }
        }

        // #region IAxisTitleModel
        public GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.AxisTitle;
            }
        }

        // #endregion
        // #region IShapeModel
        public GrapeCity.DataVisualization.Chart.IViewModel parent
        {
            get
            {
                return this._axisView();
            }
        }

        /// <summary>
        /// Each read builds a new one-element list holding the rotated rectangle.
        /// </summary>
        public System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IShape> shapes
        {
            get
            {
                return new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IShape>() { this._shape() };
            }
        }

        // #endregion
        // #region _BaseView
        public override GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name)
        {
            // The two model interface names resolve to this instance. Every other name is answered
            // by the base view.
            if (name == "IShapeModel")
            {
                return this;
            }
            if (name == "IAxisTitleModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
        // #endregion
    }
}
