/*
 * Measures, lays out, renders and hit-tests one axis unit label: a single text inside a bordered
 * rectangle owned by an axis view. Text settings are looked up through a chain of options: the
 * label's own option, the axis, the plot area and the global config. The text view and its style
 * are built on first use and reused afterwards. Measuring rotates sizes by the label angle, and
 * layout stores the angle and rotation centre. Render and hit testing read those stored values,
 * and _translate shifts them.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{

    public class _BaseAxisUnitLabelView : _BorderedRectangleView<IAxisView>, IAxisUnitLabelView, IViewModel
    {
        /// <summary>
        /// Holds the label's text, textStyle, style and labelAngle. It is assigned once in the
        /// constructor.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Options.IUnitLabelOption unitLabelOption;

        /// <summary>
        /// Created on the first _textView call and returned on every later call. Nothing here
        /// clears it, so option changes made after that call are not picked up.
        /// </summary>
        private ITextView textViewCache;

        /// <summary>
        /// Angle in degrees, stored during layout. The render transform and the hit-test shape both
        /// read it; null means no rotation.
        /// </summary>
        private double? textAngle;

        /// <summary>
        /// Rotation centre, stored during layout and shifted by _translate. It stays null until
        /// layout has run.
        /// </summary>
        private IPoint textLocation;

        public GrapeCity.DataVisualization.Options.ElementType ElementKind { get => GrapeCity.DataVisualization.Options.ElementType.AxisUnitLabel; }

        public IViewModel parent { get => _axisView(); }

        public _BaseAxisUnitLabelView(IAxisView axisView, GrapeCity.DataVisualization.Options.IUnitLabelOption option) : 
        base( axisView )
        {
            unitLabelOption = option;
            // A null or empty text hides the label from the start, and nothing in this class sets
            // it visible again.
            if(option.text == null || option.text == "")
                // empty string should also be invisible.
                _visible = false;
        }

        /// <summary>
        /// 获取option
        /// </summary>
        public GrapeCity.DataVisualization.Options.IUnitLabelOption _getOption()
        {
            return unitLabelOption;
        }

        protected override GrapeCity.DataVisualization.Options.IPaddingOption _paddings()
        {
            // Padding comes only from the label's own textStyle.padding.
            return _getOption().textStyle.padding;
        }

        /// <summary>
        /// 获取实际的文本的水平对齐方式
        /// </summary>
        protected GrapeCity.DataVisualization.Options.HAlign _hAlign()
        {
            // Always centre. Alignment from the option chain is passed to the text view
            // separately, through resolveTextAlignment.
            return GrapeCity.DataVisualization.Options.HAlign.Center;
        }

        /// <summary>
        /// 获取实际的文本的垂直对齐方式
        /// </summary>
        protected GrapeCity.DataVisualization.Options.VAlign _vAlign()
        {
            return GrapeCity.DataVisualization.Options.VAlign.Middle;
        }

        /// <summary>
        /// Cached style, built once by buildViewStyle.
        /// </summary>
        private IStyle viewStyle;

        /// <summary>
        /// 返回view的样式
        /// </summary>
        private IStyle buildViewStyle()
        {
            if(this.viewStyle == null)
            {
                // Starts from an empty style and applies text styles from the broadest source to
                // the narrowest: config, plot area, axis, then the label's own, which is applied
                // last.
                IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyTextStyleOption(style, _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, _axisView()._getDefinition()._option.textStyle);
                _OptionUtility._applyTextStyleOption(style, _getOption().textStyle);

                // The default border is applied before the label's style option. The fill is then
                // reset to none, so any background comes only from the label's backgroundColor.
                _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());

                _OptionUtility._applyStyleOption(style, _getOption().style);
                _StyleUtility._applyFill(style, _CssColor.NoneColor());
                _OptionUtility._applyFillOption(style, _getOption().style.backgroundColor);
                return this.viewStyle = style;
            }

            return this.viewStyle;
        }

        /// <summary>
        /// _textView(...)'s overflow calc logic.
        /// </summary>
        private GrapeCity.DataVisualization.Options.TextOverflow resolveTextOverflow()
        {
            // Looks up overflow from the narrowest source to the broadest: label, axis, plot area,
            // config. The first non-null value wins, and Clip is used when all four are null.
            GrapeCity.DataVisualization.Options.TextOverflow? overflow = _getOption().textStyle.overflow;
            if(overflow == null)
                overflow = _axisView()._getDefinition()._option.textStyle.overflow;
            
            if(overflow == null)
                overflow = _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow;
            
            if(overflow == null)
                overflow = _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow;
            
            return _NativeExtension._toNonNullEnum(overflow, GrapeCity.DataVisualization.Options.TextOverflow.Clip);
        }

        /// <summary>
        /// _textView(...)'s alignment calc logic.
        /// </summary>
        private GrapeCity.DataVisualization.Options.HAlign? resolveTextAlignment()
        {
            // Same lookup chain as resolveTextOverflow, but with no fallback, so null can be
            // returned and is passed to the text view unchanged.
            GrapeCity.DataVisualization.Options.HAlign? alignment = _getOption().textStyle.alignment;
            if(alignment == null)
                alignment = _axisView()._getDefinition()._option.textStyle.alignment;
            
            if(alignment == null)
                alignment = _axisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment;
            
            if(alignment == null)
                alignment = _axisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment;
            
            return alignment;
        }

        public ITextView _textView()
        {
            if(textViewCache == null)
            {
                // Passes the text, resolved overflow, fixed centre/middle alignment, cached style
                // and resolved alignment; the remaining arguments are null.
                textViewCache = new GrapeCity.DataVisualization.Chart._TextView(this, unitLabelOption.text, this.resolveTextOverflow(), null, _hAlign(), _vAlign(), this.buildViewStyle(), null, this.resolveTextAlignment(), null);
                return textViewCache;
            }

            return textViewCache;
        }

        public double? _getTextAngle()
        {
            return textAngle;
        }

        public void _setTextAngle(double? value)
        {
            textAngle = value;
        }

        public IPoint _getTextLocation()
        {
            return textLocation;
        }

        public void _setTextLocation(IPoint value)
        {
            textLocation = value;
        }

        protected override string _getClassName()
        {
            return null;
        }

        /// <summary>
        /// The owner view from the base class, typed as IAxisView.
        /// </summary>
        protected IAxisView _axisView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Horizontal axis: labelAngle is used as given, or 0 when unset (30 gives 30). Vertical
        /// axis: 90 is subtracted, so unset gives -90 and 30 gives -60.
        /// </summary>
        private double defaultTextAngle()
        {
            double? labelAngle = _getOption().labelAngle;
            if(_axisView()._getDefinition()._orientation != Orientation.Vertical)
                return labelAngle.HasValue ? labelAngle.Value : 0;

            if(!labelAngle.HasValue)
                return -90;

            return labelAngle.Value - 90;
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of the rotated size. For 100x20 at -90: |sin|=1
        /// and |cos|=0, so the result is width 20 and height 100. An angle of 0 returns the same
        /// instance.
        /// </summary>
        private ISize rotateSize(ISize size, double angle)
        {
            if(angle == 0)
                return size;

            // sin,cos
            double radian = _Util.degree2Rad(angle);
            double height = size.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radian)) + size.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radian));
            return new Size(size.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radian)) + size.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radian)), height);
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            // The suggested space is turned into the text's own frame before measuring. The
            // measured text is then turned back to find the box it occupies on the axis.
            double angle = this.defaultTextAngle();

            // 将文本的建议大小调整为适应文本的角度
            if(suggestedSize != null)
                suggestedSize = this.rotateSize(suggestedSize, angle);

            // The text view keeps this measurement, and layout reads it again through
            // _getMeasureInfo, so measuring must run before layout.
            ISize measuredSize = _textView()._measure(render, suggestedSize).Size;

            // 计算实际的输出大小
            measuredSize = this.rotateSize(measuredSize, angle);

            return new _RectangleViewMetricsResult(measuredSize);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A degenerate rectangle, an axis position of None or axis labels set to None hides
            // the label. These checks return before a new angle and location are stored.
            if(rectangle.height <= 0 || rectangle.width <= 0)
            {
                _visible = false;
                return;
            }

            if(_axisView().position == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                _visible = false;
                return;
            }

            if(_axisView()._getDefinition()._option.labels == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                _visible = false;
                return;
            }

            bool isVertical = _axisView()._getDefinition()._orientation == Orientation.Vertical;
            // Unrotated text size taken from the last measure.
            ISize measuredSize = _textView()._getMeasureInfo().Size;
            ISize rotatedSize = measuredSize.clone();
            // Only the option's labelAngle is used here, without the -90 that defaultTextAngle
            // adds for vertical axes. With no angle, rotatedSize stays equal to the measured size.
            double? labelAngle = _getOption().labelAngle;
            if(labelAngle.HasValue)
            {
                labelAngle = _getOption().labelAngle;
                double radian = (double)labelAngle.Value * GrapeCity.DataVisualization.TypeScript.Math.PI / (double)180;
                double height = measuredSize.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radian)) + measuredSize.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radian));
                rotatedSize = new Size(measuredSize.width * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.cos(radian)) + measuredSize.height * GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sin(radian)), height);
            }

            double x;
            double y;
            // Vertical: the centre sits half the rotated height in from the left and half the
            // rotated width down from the top. The dimensions are swapped because the text runs
            // along the axis.
            if(isVertical)
            {
                x = rectangle.left + rotatedSize.height * (double)0.5;
                y = rectangle.top + rotatedSize.width * (double)0.5;
            }
            else
            {
                // Horizontal: the label is placed against the right edge. With right 200, top 10
                // and a 40x12 size, the centre is (180, 16).
                x = rectangle.right - rotatedSize.width * (double)0.5;
                y = rectangle.top + rotatedSize.height * (double)0.5;
            }

            // 1.update textAngle
            _setTextAngle(this.defaultTextAngle());
            // 2.update textLocation
            _setTextLocation(new Point(x, y));
            // The text rectangle is the unrotated measured size centred on (x, y). Rotation is
            // added only at render time, through the transform.
            _textView()._layout(render, new Rect(x - measuredSize.width / (double)2, y - measuredSize.height / (double)2, measuredSize.width, measuredSize.height), context);
        }

        /// <summary>
        /// _renderInnerContent.
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The transform is rebuilt on every render from the stored angle and location, so
            // shifts made by _translate after layout are included.
            this.updateTextTransform();
            _textView()._render(render, context);
        }

        public void _translate(double dx, double dy)
        {
            // The text rectangle is moved in place, and the stored text location used as the
            // rotation centre moves with it.
            IRectangle textRectangle = _textView()._getRectangle();
            // Changes the text view's rectangle object in place rather than replacing it.
            textRectangle.left = textRectangle.left + dx;
            textRectangle.top = textRectangle.top + dy;
            // Before layout the location is null, and only the rectangle moves.
            if(textLocation != null)
                _setTextLocation(new Point(textLocation.x + dx, textLocation.y + dy));
        }

        public IShape _shape()
        {
            return _getRotatedRectangle();
        }

        public _RectangleShape _getRotatedRectangle()
        {
            IRectangle textRectangle = _textView()._getRectangle();
            // The shape is the text rectangle's centre and size, turned by the stored angle in
            // radians. With no stored angle it is not turned.
            var centerX = textRectangle.center.x;
            var centerY = textRectangle.center.y;
            var width = textRectangle.width;
            var height = textRectangle.height;
            double? angle;
            angle = _getTextAngle();
            double radian = (!angle.HasValue) ? 0 : _Util.degree2Rad(angle.Value);
            return new _RectangleShape(centerX, centerY, width, height, radian);
        }

        /// <summary>
        /// _hitTest.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Answers only at this view's own z-level; any other level returns null at once.
            if(_zLevel != currentZLevel)
                return null;

            _RectangleShape shape = _getRotatedRectangle();
            // When the point lies outside the rotated text shape, the base bordered-rectangle hit
            // test decides instead.
            if(shape == null || !_ShapeUtil._shapeContainsPoint(shape, point))
                return base._hitTest(point, currentZLevel, prediction);

            // The result reports this view as its element, with type AxisUnitLabel. If the
            // prediction rejects it, null is returned and the base test is not tried.
            HitTestResult result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.AxisUnitLabel, null);
            if(prediction == null || prediction.predicate(result))
                return result;

            return null;
        }

        private void updateTextTransform()
        {
            IPoint location = this._getTextLocation();
            var angle = this._getTextAngle();
            // Rotates about the stored location only when both an angle other than 0 and a
            // location are present. Otherwise the transform is cleared, so an earlier rotation
            // does not remain.
            if(angle != null && angle.Value != 0 && location != null)
                _textView()._transform = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(angle.Value), location);
            else
                _textView()._transform = null;
        }
    }
}
