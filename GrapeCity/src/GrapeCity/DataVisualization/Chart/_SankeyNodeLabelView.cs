/*
 * Base for a label drawn beside a Sankey node. It lazily builds one text view whose overflow,
 * alignment and border, fill and stroke style come from layered chart options. It then draws that
 * view, rotated about a stored location when a non-zero angle is set. Subclasses supply the node
 * view and the `_layout` step, and set location and angle through the protected setters. Overlap
 * handling reads and moves the label through the overlap flag, `_shape` and `_translate`.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public abstract class _SankeyNodeLabelView<TNodeView> : _BaseView<TNodeView>, ISankeyNodeLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface where TNodeView : ISankeyNodeView {
        /// <summary>
        /// Pivot for the rotation in `_drawView`; while null, the label is drawn unrotated.
        /// </summary>
        private IPoint _textLocation = null;

        /// <summary>
        /// Angle in radians when it comes from `_getTextAngleFromOption`; null or 0 means no
        /// rotation.
        /// </summary>
        private double? _textAngle = null;

        /// <summary>
        /// Built on the first `_getTextView` call and reused after that, so its text and resolved
        /// styles are fixed from then on.
        /// </summary>
        private ITextView _textView = null;

        /// <summary>
        /// Only stored here; it is set and read through `_setOverlap` and `_getOverlap`.
        /// </summary>
        private bool _overlap = false;

        protected readonly IPlotConfigTextOption _textOption;

        private string __text;

        public abstract void _layout(IRender render, IRenderContext context);

        protected abstract TNodeView _getNodeView();

        public _SankeyNodeLabelView(TNodeView nodeView, string text, IPlotConfigTextOption option)
            : base(nodeView) {
            Text = text;
            _textOption = option;

            _textView = null;
            _textLocation = null;
            _textAngle =  (double?)null;
        }

        public string Text {
            get {
                return __text;
            }
            private set {
                __text = value;
            }
        }

        public bool _getOverlap() {
            return _overlap;
        }

        public void _setOverlap(bool value) {
            _overlap = value;
        }

        public void _translate(double dx, double dy) {
            // Moves the label by shifting the rectangle's left and top, e.g. left 10 with dx 5
            // gives 15.
            var rect = _getTextView()._getRectangle();
            rect.left = rect.left + dx;
            rect.top = rect.top + dy;
        }

        public IShape _shape() {
            var rect = _getTextView()._getRectangle();
            double centerX = rect.center.x;
            double centerY = rect.center.y;
            double width = rect.width;
            double height = rect.height;
            // A null angle is treated as 0, so the shape is an axis-aligned rectangle around the
            // text's centre.
            double angle = _getTextAngle() ?? 0.0;
            return new _RectangleShape(centerX, centerY, width, height, angle);
        }

        protected ITextView _getTextView() {
            // `_getNodeView` is called while the view is built, so a subclass must be able to
            // return its node by the first call.
            if (_textView == null) {
                // Fixed padding of 2 on every side, left and middle alignment, plus an optional
                // option-driven alignment passed separately.
                _textView = new _TextView(
                    this,
                    Text,
                    _GetTextOverflow(_getNodeView(), _textOption),
                    _GetPaddingStyle(),
                    _GetHAlign(),
                    _GetVAlign(),
                    _GetBorderStyle(_getNodeView(), _textOption),
                    null,
                    _GetHAlign(_getNodeView(), _textOption),
                    null);
            }
            return _textView;
        }

        protected IRectangleViewMetricsResult _measureLabelSize(IRender render, ISize suggestedSize) {
            return _getTextView()._measure(render, suggestedSize);
        }

        /// <summary>
        /// A missing `maxWidth` becomes `double.MaxValue`, leaving the width unbounded;
        /// `textOption` itself must not be null here.
        /// </summary>
        protected double _getMaxWidth(IPlotConfigTextOption textOption) {
            var maxWidth = textOption.maxWidth;
            if (maxWidth == null) {
                return double.MaxValue;
            }
            return maxWidth.Value;
        }

        protected TextPosition _getTextPosition(IPlotConfigTextOption textOption) {
            TextPosition? position = null;
            if (textOption != null) {
                // Auto is mapped to Center, and a null option leaves position null, which also
                // falls back to Center.
                position = textOption.position == TextPosition.Auto ? (TextPosition?)TextPosition.Center : textOption.position;
            }
            return _NativeExtension._toNonNullEnum(position, TextPosition.Center);
        }

        protected Position _getPosition(Placement placement) {
            switch (placement) {
                // Auto falls through to Top; any placement not listed maps to `Position.None`.
                case Placement.Auto:
                case Placement.Top:
                    return Position.Top;
                case Placement.Left:
                    return Position.Left;
                case Placement.Right:
                    return Position.Right;
                case Placement.Bottom:
                    return Position.Bottom;
                default:
                    return Position.None;
            }
        }

        protected IPoint _getTextLocation() {
            return _textLocation;
        }

        protected void _setTextLocation(IPoint value) {
            _textLocation = value;
        }

        protected double? _getTextAngle() {
            return _textAngle;
        }

        protected void _setTextAngle(double? value) {
            _textAngle = value;
        }

        protected double? _getTextAngleFromOption(IPlotConfigTextOption textOption) {
            if (textOption == null) {
                return null;
            }
            double? angle = textOption.angle;
            if (angle != null) {
                // Option angles are in degrees and are converted, e.g. 90 becomes about 1.5708
                // radians.
                return _Util.degree2Rad(angle.Value);
            }
            return null;
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            IMatrix transform = null;
            IPoint textLocation = _getTextLocation();
            double? textAngle = _getTextAngle();
            // Rotation needs both a pivot and a non-zero angle; otherwise `transform` stays null.
            if (textLocation != null && textAngle != null && textAngle.Value != 0d) {
                transform = _MatrixUtility._buildRotateMatrix(textAngle.Value, textLocation);
            }

            // Assigned on every draw, so a null here clears a rotation left over from an earlier
            // draw.
            _getTextView()._transform = transform;

            _getTextView()._render(render, context);
        }

        private IStyle _GetBorderStyle(TNodeView nodeView, IPlotConfigTextOption textOption) {
            // Starts from an empty style; each later apply overrides earlier values, so text style
            // goes from chart-wide to plot area, plot config and then the label's own option.
            IStyle style = _StyleUtility._buildStyle(default(double?), null, default(double?), null, default(double?), null, default(bool?));
            var plotView = nodeView._getSankeyPlotView();
            _OptionUtility._applyTextStyleOption(style, plotView._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, plotView._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, plotView._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, textOption.textStyle);
            // Fill defaults to the none colour, so there is no background unless an option sets a
            // background colour.
            _StyleUtility._applyFill(style, _CssColor.NoneColor());
            _OptionUtility._applyFillOption(style, plotView._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, plotView._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, textOption.style.backgroundColor);
            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            // Border stroke starts as the node's palette colour, then line-style options may
            // override it.
            _StyleUtility._applyStroke(style, _defaultStrokeColor(nodeView));
            _OptionUtility._applyLineStyleFromStyleOption(style, plotView._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, plotView._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, textOption.style);
            return style;
        }


        protected IColor _defaultStrokeColor(TNodeView nodeView) {
            return nodeView._paletteColor;
        }

        private TextOverflow _GetTextOverflow(TNodeView nodeView, IPlotConfigTextOption textOption) {
            ISankeyPlotView plotView = nodeView._getSankeyPlotView();
            // Precedence runs opposite to the style layering: the label's own option wins, then
            // plot config, plot area and chart-wide, with Clip when none is set.
            TextOverflow? overflow = textOption.textStyle.overflow
                ?? plotView._getDefinition()._plotConfigOption.textStyle.overflow
                ?? plotView._getDefinition()._plotAreaOption.textStyle.overflow
                ?? plotView._getDefinition()._dvConfigOption.textStyle.overflow;
            return _NativeExtension._toNonNullEnum(overflow, TextOverflow.Clip);
        }

        private IPaddingOption _GetPaddingStyle() {
            double padding = 2;
            return _PaddingUtility._buildPadding(padding, padding, padding, padding);
        }

        private HAlign _GetHAlign() {
            return HAlign.Left;
        }

        private VAlign _GetVAlign() {
            return VAlign.Middle;
        }

        private HAlign? _GetHAlign(TNodeView nodeView, IPlotConfigTextOption textOption) {
            ISankeyPlotView plotView = nodeView._getSankeyPlotView();
            // Same precedence as overflow, but with no fallback, so this returns null when no
            // level sets an alignment.
            return textOption.textStyle.alignment
                ?? plotView._getDefinition()._plotConfigOption.textStyle.alignment
                ?? plotView._getDefinition()._plotAreaOption.textStyle.alignment
                ?? plotView._getDefinition()._dvConfigOption.textStyle.alignment;
        }
    }
}
