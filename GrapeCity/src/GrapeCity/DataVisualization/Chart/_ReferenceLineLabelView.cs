/*
 * Draws a reference line's label as a bordered, padded rectangle holding a single left-aligned,
 * clipped text view. The text view is built once on first use, with its style taken from the
 * reference line label text style policy that plugins supply. Measuring, layout and rendering all
 * go through that text view. Rotation is driven by an angle and an anchor point that other code
 * sets through the setters before rendering.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceLineLabelView : _BorderedRectangleView<IReferenceLineCartesianOverlayItemView>
    {
        /// <summary>
        /// Built lazily by _textView and never rebuilt, so the label text and style are fixed after
        /// the first measure, layout or render.
        /// </summary>
        private ITextView _textViewCache;
        private readonly string _label;
        private readonly ITextStyleOption _textStyle;
        private readonly IStyleOption _style;
        private double? _textAngle;
        private IPoint _textLocation;

        public _ReferenceLineLabelView(
            IReferenceLineCartesianOverlayItemView parentView, string label,
            ITextStyleOption textStyle,
            IStyleOption style) :
            base(parentView)
        {
            _label = label;
            _textStyle = textStyle;
            _style = style;
        }

        public IReferenceLineCartesianOverlayItemView _cartesianOverlayReferenceLineItemView()
        {
            return _ownerView;
        }

        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            _OptionUtility._applyFillOption(render, _style.backgroundColor);
        }

        /// <summary>
        /// Does not call the base: it starts from the default border style and then lets the
        /// option's line settings override it.
        /// </summary>
        protected override void _applyBorderStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());

            _OptionUtility._applyLineStyleFromStyleOption(render, _style);
        }

        public TextOverflow _textOverflow()
        {
            return TextOverflow.Clip;
        }

        protected override IPaddingOption _paddings()
        {
            // Two units of padding on every side between the border and the text.
            var v = 2;
            return _PaddingUtility._buildPadding(v, v, v, v);
        }

        public ITextView _textView()
        {
            if (_textViewCache == null)
            {
                // Starts from a style built with all arguments null, then copies the policy's
                // resolved style onto it.
                var textStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                var overlayReferenceLineDefinition = this._cartesianOverlayReferenceLineItemView()._cartesianReferenceLineOverlayView()._getDefinition();
                var pluginOptions = overlayReferenceLineDefinition._plotConfigOption.plugins;
                var pluginCollection = overlayReferenceLineDefinition._pluginCollection;
                // The policy is picked from the plugin options and plugin collection of the owning
                // reference line overlay's definition. It resolves the final text style from this
                // label's own text style option and its owner view.
                var defaultStyle = _BuildInReferenceLineLabelTextStylePolicyBuilderCollection._defaultBuildInReferenceLineLabelTextStylePolicyBuilders()
                    ._referenceLineLabelTextStylePolicy(pluginOptions, pluginCollection)
                    ._getTextStyle(_textStyle, this._cartesianOverlayReferenceLineItemView());

                _StyleUtility._applyAllStyle(textStyle, defaultStyle);
                _textViewCache = new _TextView(
                      ownerView: this,
                      text: _label,
                      textOverflow: _textOverflow(),
                      hAlign: HAlign.Left,
                      vAlign: VAlign.Middle,
                      style: textStyle,
                      textAlignment: HAlign.Left,
                      textPadding: null);
            }
            return _textViewCache;
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(
            IRender render, ISize suggestedSize)
        {
            return _textView()._measure(render, suggestedSize);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _textView()._layout(render, rectangle, context);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var textAngle = _getTextAngle();
            var textLocation = _getTextLocation();
            // Rotation is applied only when a non-zero angle and an anchor point are both set.
            // Otherwise the transform is cleared, so a rotation from an earlier render does not
            // stay on the cached text view.
            if (textAngle != null && textAngle != 0 && textLocation != null)
            {
                var matrix = _MatrixUtility._buildRotateMatrix((double)textAngle, textLocation);
                _textView()._transform = matrix;
            }
            else
            {
                _textView()._transform = null;
            }
            _textView()._render(render, context);
        }

        public double? _getTextAngle()
        {
            return _textAngle;
        }

        public void _setTextAngle(double? value)
        {
            _textAngle = value;
        }

        public IPoint _getTextLocation()
        {
            return _textLocation;
        }

        public void _setTextLocation(IPoint value)
        {
            _textLocation = value;
        }
    }
}
