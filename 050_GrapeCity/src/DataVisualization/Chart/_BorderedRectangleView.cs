/*
 * Wraps a view's content in a border and optional padding. Measuring, laying out and drawing each
 * apply the border style between render.beginTransform and render.restoreTransform, take away the
 * stroke width and the paddings, and pass the rest to virtual inner-content hooks that subclasses
 * override. _layout must store the rectangle with _updateRectangle before _layoutContent runs,
 * because _layoutContent reads it back through _getRectangle. By default there is no padding, the
 * default border style, no fill and a zero inner size.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BorderedRectangleView<TOwnerView> : _RectangleView<TOwnerView>, IBorderedRectangleView where TOwnerView : IView
    {
        public _BorderedRectangleView(TOwnerView ownerView)
            : base(ownerView)
        {
        }

        /// <summary>
        /// A null result means no padding; the code that subtracts paddings checks for null first.
        /// </summary>
        protected virtual GrapeCity.DataVisualization.Options.IPaddingOption _paddings()
        {
            return null;
        }

        /// <summary>
        /// The rectangle argument is not used; the stored rectangle is. The border style is applied
        /// only so that render.strokeWidth holds the border width while the inner rectangle is
        /// computed.
        /// </summary>
        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            IRectangle _innerRectangle;
            render.beginTransform();

            this._applyBorderStyle(render);

            _innerRectangle = this._calculateInnerRectangle(render, this._getRectangle());

            render.restoreTransform();

            this._layoutInnerContent(render, _innerRectangle, context);
        }

        /// <summary>
        /// The result is two stroke widths plus the paddings plus the inner size. For example, with
        /// stroke 1, left and right paddings of 4 and an inner width of 50, the width is 2 + 8 + 50
        /// = 60, and a suggested width of 200 leaves 200 - 2 - 8 = 190 for the inner content.
        /// </summary>
        public virtual IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            ISize _size;

            GrapeCity.DataVisualization.Options.IPaddingOption _paddingOption;

            IRectangleViewMetricsResult _innerContentMetrics;

            // A null suggestion is treated as unbounded in both directions.
            if(suggestedSize == null)
            {
                suggestedSize = new Size(double.MaxValue, double.MaxValue);
            }

            suggestedSize = suggestedSize.clone();

            _size = new Size(0, 0);

            render.beginTransform();

            _applyBorderStyle(render);

            // The stroke is counted on both sides. It is read only after _applyBorderStyle, so it
            // reflects the border style.
            if(render.strokeWidth != null && render.strokeWidth.Value > 0)
            {
                double _strokeWidth;

                _strokeWidth = render.strokeWidth.Value;

                _size.width = _size.width + _strokeWidth * 2;
                _size.height = _size.height + _strokeWidth * 2;

                suggestedSize.width = suggestedSize.width - _strokeWidth * 2;
                suggestedSize.height = suggestedSize.height - _strokeWidth * 2;
            }

            _paddingOption = this._paddings();

            if(_paddingOption != null)
            {
                _size.width = _size.width + _paddingOption.left.value + _paddingOption.right.value;
                _size.height = _size.height + _paddingOption.top.value + _paddingOption.bottom.value;

                suggestedSize.width = suggestedSize.width - (_paddingOption.left.value + _paddingOption.right.value);
                suggestedSize.height = suggestedSize.height - (_paddingOption.top.value + _paddingOption.bottom.value);
            }

            render.restoreTransform();

            // Nothing here clamps the reduced size, so when the border and padding exceed the
            // suggestion, the inner content receives negative dimensions.
            _innerContentMetrics = this._measureInnerContent(render, suggestedSize);

            _size.width = _size.width + _innerContentMetrics._size.width;

            _size.height = _size.height + _innerContentMetrics._size.height;

            return new _RectangleViewMetricsResult(_size);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            IRectangle _rectangle;

            render.beginTransform();

            this._applyBorderStyle(render);

            this._applyBackgroundStyle(render);

            _rectangle = this._getRectangle().clone();

            // The rectangle is drawn only when the fill is visible or the stroke is positive;
            // otherwise the content keeps the full rectangle.
            if(!_ColorUtility._isTransparent(render.fill) || (render.strokeWidth != null && render.strokeWidth.Value > 0))
            {
                double _strokeWidth = render.strokeWidth != null ? render.strokeWidth.Value : 0;

                // Offsetting by half the stroke keeps a stroke centered on its path inside the
                // bounds, so 0,0,100,40 with stroke 2 draws at 1,1,98,38.
                render.drawRect(_rectangle.left + _strokeWidth / 2, _rectangle.top + _strokeWidth / 2, _rectangle.width - _strokeWidth, _rectangle.height - _strokeWidth);

                // The content area shrinks by the stroke. With a visible fill and a null stroke,
                // the width is 0 and nothing shrinks.
                _rectangle.inflate(-_strokeWidth, -_strokeWidth);
            }

            render.restoreTransform();

            // Paddings are taken off after the border, in the same order _calculateInnerRectangle
            // uses.
            this._renderInnerContent(render, this._calculateExcludedPaddingsRectangle(_rectangle, this._paddings()), context);
        }

        protected virtual void _layoutInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
        {
            //nothing to do
        }

        protected virtual void _renderInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
        {
            //nothing to do
        }

        /// <summary>
        /// The default measures the content as empty, so the measured size is just the border and
        /// the paddings.
        /// </summary>
        protected virtual IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            return new _RectangleViewMetricsResult(new Size(0, 0));
        }

        protected virtual void _applyBorderStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
        }

        protected virtual void _applyBackgroundStyle(IRender render)
        {
            _StyleUtility._applyFill(render, _CssColor._none());
        }

        /// <summary>
        /// This reads render.strokeWidth, so the border style must already be applied to render.
        /// </summary>
        protected IRectangle _calculateInnerRectangle(IRender render, IRectangle rectangle)
        {
            IRectangle _innerRectangle;

            _innerRectangle = rectangle.clone();

            if(render.strokeWidth != null && render.strokeWidth.Value > 0)
            {
                double _strokeWidth = render.strokeWidth.Value;

                _innerRectangle.inflate(-_strokeWidth, -_strokeWidth);
            }

            return this._calculateExcludedPaddingsRectangle(_innerRectangle, _paddings());
        }

        /// <summary>
        /// Paddings larger than the rectangle give a negative width or height. With null paddings,
        /// the same rectangle instance is returned.
        /// </summary>
        protected IRectangle _calculateExcludedPaddingsRectangle(IRectangle rectange, GrapeCity.DataVisualization.Options.IPaddingOption paddings)
        {
            if(paddings != null)
            {
                return new Rect(
                        rectange.left + paddings.left.value,
                        rectange.top + paddings.top.value,
                        rectange.width - paddings.left.value - paddings.right.value,
                        rectange.height - paddings.top.value - paddings.bottom.value
                        );
            }
            else
            {
                return rectange;
            }
        }

        /// <summary>
        /// The rectangle is stored first because _layoutContent takes its bounds from
        /// _getRectangle.
        /// </summary>
        public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);

            this._layoutContent(render, rectangle, context);
        }
    }
}
