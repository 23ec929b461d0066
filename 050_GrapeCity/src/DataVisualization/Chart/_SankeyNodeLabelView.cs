/*
 * Sankey node labels are built, measured, moved and drawn here, each as one text view assembled
 * from the label text and layered plot options. Subclasses provide the node view and do the
 * layout. The protected helpers turn options into a maximum width, a text position and an angle.
 * Layout code stores its results through _setTextLocation and _setTextAngle, and _drawView reads
 * them to rotate the text. _translate, _shape and _measureLabelSize all go through _getTextView,
 * so whichever runs first creates the cached text view.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyNodeLabelView<TNodeView> : _BaseView<TNodeView>, ISankeyNodeLabelView
        where TNodeView : ISankeyNodeView
    {
        /// <summary>
        /// Centre point for rotating the text in _drawView. While it is null, no rotation is
        /// applied.
        /// </summary>
        private IPoint _textLocation;

        /// <summary>
        /// Rotation angle for the text. Values taken from the option pass through _Util.degree2Rad.
        /// A null or zero angle means no rotation.
        /// </summary>
        private double? _textAngle;

        /// <summary>
        /// Built on the first _getTextView call and reused afterwards, so the text, style, overflow
        /// and alignment are fixed from then on.
        /// </summary>
        private ITextView _textView = null;

        private bool _overlap = false;

        protected readonly IPlotConfigTextOption _textOption;

        private string _textValue;

        public abstract void _layout(IRender render, IRenderContext context);

        protected abstract TNodeView _getNodeView();

        public _SankeyNodeLabelView(TNodeView nodeView, string text, IPlotConfigTextOption option) : base(nodeView)
        {
            this._text = text;
            this._textOption = option;
            this._textView = null;
            this._textLocation = null;
            this._textAngle = null;
        }

        public string _text { get => _textValue; private set => _textValue = value; }

        public bool _getOverlap() => this._overlap;

        public void _setOverlap(bool value)
        {
            this._overlap = value;
        }

        /// <summary>
        /// Moves the label by adding dx and dy to the left and top of the text view's rectangle.
        /// Width and height stay unchanged.
        /// </summary>
        public void _translate(double dx, double dy)
        {
            var rect = this._getTextView()._getRectangle();

            rect.left = rect.left + dx;
            rect.top = rect.top + dy;
        }

        /// <summary>
        /// Returns a rectangle shape centred where the text rectangle is centred, with the same
        /// size. Its angle is the stored angle, or 0 when none has been set.
        /// </summary>
        public IShape _shape()
        {
            var rect = this._getTextView()._getRectangle();

            return new _RectangleShape(
                rect.center.x,
                rect.center.y,
                rect.width,
                rect.height,
                this._getTextAngle() ?? 0);
        }

        /// <summary>
        /// The node view is fetched once for each option builder that needs it. The two null
        /// arguments are passed as they stand.
        /// </summary>
        protected ITextView _getTextView()
        {
            if (this._textView == null)
            {
                this._textView = new _TextView(
                    this,
                    this._text,
                    this._buildTextOverflow(this._getNodeView(), this._textOption),
                    this._buildPadding(),
                    this._buildHAlign(),
                    this._buildVAlign(),
                    this._buildTextStyle(this._getNodeView(), this._textOption),
                    null,
                    this._buildAlignment(this._getNodeView(), this._textOption),
                    null);
            }

            return this._textView;
        }

        protected IRectangleViewMetricsResult _measureLabelSize(IRender render, ISize suggestedSize)
        {
            return this._getTextView()._measure(render, suggestedSize);
        }

        /// <summary>
        /// A missing maxWidth becomes double.MaxValue, so the width has no practical bound.
        /// </summary>
        protected double _getMaxWidth(IPlotConfigTextOption textOption)
        {
            return textOption.maxWidth ?? double.MaxValue;
        }

        /// <summary>
        /// Auto and Center both give Center, and any other set position is returned unchanged, for
        /// example Left stays Left. The last arm also covers a null option.
        /// </summary>
        protected TextPosition _getTextPosition(IPlotConfigTextOption textOption)
        {
            var position = textOption switch
            {
                { position: TextPosition.Auto } => TextPosition.Center,
                { position: TextPosition.Center } => TextPosition.Center,
                { position: TextPosition pos } => pos,
                _ => TextPosition.Center
            };

            return position;
        }

        /// <summary>
        /// Auto is treated as Top, and any placement not listed gives Position.None.
        /// </summary>
        protected Position _getPosition(Placement placement)
        {
            return placement switch
            {
                Placement.Left => Position.Left,
                Placement.Right => Position.Right,
                Placement.Top => Position.Top,
                Placement.Bottom => Position.Bottom,
                Placement.Auto => Position.Top,
                _ => Position.None,
            };
        }

        protected IPoint _getTextLocation()
        {
            return this._textLocation;
        }

        protected void _setTextLocation(IPoint value)
        {
            this._textLocation = value;
        }

        protected double? _getTextAngle()
        {
            return this._textAngle;
        }

        protected void _setTextAngle(double? value)
        {
            this._textAngle = value;
        }

        /// <summary>
        /// A null option or a null angle yields null. Otherwise the angle is converted with
        /// _Util.degree2Rad.
        /// </summary>
        protected double? _getTextAngleFromOption(IPlotConfigTextOption textOption)
        {
            double? angle = textOption switch
            {
                { angle: null } => null,
                { angle: double _ } => _Util.degree2Rad(textOption.angle.Value),
                _ => null,
            };

            return angle;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            IMatrix transformMatrix = null;
            IPoint textLocation = this._getTextLocation();
            double? textAngle = this._getTextAngle();

            // Rotation needs both a location and a non-zero angle. In every other case the
            // transform is set to null, so a rotation from an earlier draw does not carry over.
            if (textLocation != null && textAngle.HasValue && textAngle.Value != 0)
            {
                transformMatrix = _MatrixUtility._buildRotateMatrix(this._getTextAngle().Value, this._getTextLocation());
            }

            this._getTextView()._transform = transformMatrix;
            this._getTextView()._render(render, context);
        }

        /// <summary>
        /// Starts from an empty style. Text style is applied from the widest scope to the
        /// narrowest: dv config, plot area, plot config, then the label option, so the label's
        /// settings go in last.
        /// </summary>
        private IStyle _buildTextStyle(TNodeView nodeView, IPlotConfigTextOption textOption)
        {
            var style = _StyleUtility._buildStyle(
                null, null, null, null,
                null, null, null
            );

            var plot = nodeView._getSankeyPlotView();
            _OptionUtility._applyTextStyleOption(style, plot._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, plot._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, plot._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, textOption.textStyle);

            // Fill starts as none and is then given background colours from dv config, plot area
            // and the label option. The plot config background is not applied here.
            _StyleUtility._applyFill(style, _CssColor._none());
            _OptionUtility._applyFillOption(style, plot._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, plot._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, textOption.style.backgroundColor);

            // Border defaults come first, then the node's palette colour as stroke, and after that
            // the line styles from the options, which can override both.
            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            _StyleUtility._applyStroke(style, this._defaultStrokeColor(nodeView));
            _OptionUtility._applyLineStyleFromStyleOption(style, plot._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, plot._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, textOption.style);

            return style;
        }

        protected IColor _defaultStrokeColor(TNodeView nodeView)
        {
            return nodeView._paletteColor;
        }

        /// <summary>
        /// Overflow is searched in the opposite order from the style layering: label option, plot
        /// config, plot area, then dv config. The first non-null value wins, and Clip is used when
        /// all four are null.
        /// </summary>
        private TextOverflow _buildTextOverflow(TNodeView nodeView, IPlotConfigTextOption textOption) =>
            _NativeExtension._toNonNullEnum<TextOverflow>(textOption.textStyle.overflow ?? (nodeView._getSankeyPlotView()._getDefinition()._plotConfigOption.textStyle.overflow ?? (nodeView._getSankeyPlotView()._getDefinition()._plotAreaOption.textStyle.overflow ?? (nodeView._getSankeyPlotView()._getDefinition()._dvConfigOption.textStyle.overflow))), TextOverflow.Clip);

        /// <summary>
        /// Every label gets a fixed padding of 2 on all four sides.
        /// </summary>
        private IPaddingOption _buildPadding()
        {
            var space = 2.0;
            return _PaddingUtility._buildPadding(space, space, space, space);
        }

        private HAlign _buildHAlign() => HAlign.Left;

        private VAlign _buildVAlign() => VAlign.Middle;

        /// <summary>
        /// Alignment uses the same precedence as overflow. If all four levels are null, null is
        /// passed to the text view.
        /// </summary>
        private HAlign? _buildAlignment(TNodeView nodeView, IPlotConfigTextOption textOption) =>
            textOption.textStyle.alignment ?? (nodeView._getSankeyPlotView()._getDefinition()._plotConfigOption.textStyle.alignment ?? (nodeView._getSankeyPlotView()._getDefinition()._plotAreaOption.textStyle.alignment ?? (nodeView._getSankeyPlotView()._getDefinition()._dvConfigOption.textStyle.alignment)));
    }
}
