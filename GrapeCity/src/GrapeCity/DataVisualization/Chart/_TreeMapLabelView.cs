/*
 * Lays out and draws the text label of a tree map point view, either anchored to the bottom-left
 * of a point's rectangle or centered in a header rectangle. The text style is built on first use
 * from the plot-level text style and then the owner's own text style, and that result is cached.
 * Each render and measure call applies the style between beginTransform and restoreTransform, so
 * the style stays scoped to that call. Text wider than the target width is trimmed one character
 * at a time until it fits 15 units less than that width.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeMapLabelView : _BaseView<ITreeMapPointView>, ITreeMapLabelView, IDataLabelModel
    {

        /// <summary>
        /// Built once by _textStyleToBeApplied and reused for every later measure and render.
        /// </summary>
        private IStyle _textStyle;
        /// <summary>
        /// Set by _layout, and replaced by each render call with the bounds the text was drawn in.
        /// Returned by _getRectangle.
        /// </summary>
        private IRectangle _rectangle;
        private string _text;

        public _TreeMapLabelView(ITreeMapPointView ownerView, string text) : base(ownerView)
        {
            _text = text;
        }

        /// <summary>
        /// Returns the single-line size of the label as it would be trimmed for the given width.
        /// For example, with width 100 and text measuring 130, the text is cut until it measures at
        /// most 85, and the new size is returned.
        /// </summary>
        public ISize _measureSize(IRender render, double width)
        {
            var text = this._text;
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._textStyleToBeApplied());
            var size = render.measureSingleLineString(text);
            if (size.width > width)
            {
                text = this._shorterText(render, text, width - 15);
                size = render.measureSingleLineString(text);
            }
            render.restoreTransform();
            return size;
        }

        public void _layout(IRender render, IRenderContext context, IRectangle rectangle)
        {
            // A clone of the given rectangle is stored, not the caller's object itself.
            _rectangle = rectangle.clone();
            _layoutContent(render, context);
        }

        protected IStyle _createTextStyle()
        {
            var textStyle = new _Style();

            var plotView = this._ownerView._getPlotView();

            // The owner's text style is applied second, so it is written over these plot-level
            // values.
            _OptionUtility._applyTextStyleOption(textStyle, plotView._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(textStyle, this._ownerView.text.textStyle);

            return textStyle;
        }

        protected void _layoutContent(IRender render, IRenderContext context)
        {

        }

        public void _setLabel(string value)
        {
            this._text = value;
        }

        /// <summary>
        /// Draws the label inside a point rectangle, with its lines stacked upward from the
        /// bottom-left corner.
        /// </summary>
        public void renderByPointRect(IRender render, IRectangle rect)
        {
           if (this._isVisible())
            {
                render.beginTransform();
                _StyleUtility._applyAllStyle(render, this._textStyleToBeApplied());
                var data = _horizontalData(render, rect);
                if (data != null)
                {
                    this._rectangle = data.Bounds().clone();
                    // A clip region is built only when the stacked lines are taller than the space
                    // they have. For example, with rect top 10, height 20 and text height 40, the
                    // bounds top is 10 + 20 - 40 - 2 = -12, which is above 10, so drawing is
                    // clipped to rect.
                    IRegion clipRegion = data.Bounds().top < rect.top
                        ? RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height)
                        : null;
                    render.drawGroup("gcdv-label", clipRegion, null, (IRender a) =>
                    {
                        a.drawMultiLineString(data.Label(), data.Bounds(), TextOverflow.Clip, HAlign.Left, null, null, null);
                    });
                }
                render.restoreTransform();
            }
        }

        private LabeledRegion _verticalData(IRender render, IRectangle rect)
        {
            var data = new LabeledRegion();
            var label = this._text;

            var size = render.measureSingleLineString(label);
            if (size.width > rect.width)
            {
                label = this._shorterText(render, label, rect.width - 15);
                size = render.measureSingleLineString(label);
            }

            // Centers one line vertically. With rect top 0, height 30 and text height 12, the
            // bounds top is 9.
            data.Bounds(new Rect(rect.left, rect.top + (rect.height - size.height) / 2, rect.width, size.height));
            data.Label(label.split("\n").join());

            return data;
        }

        /// <summary>
        /// Each line is trimmed on its own and the line heights are summed. The block is then
        /// placed 2 units in from the left and 2 units up from the bottom.
        /// </summary>
        private LabeledRegion _horizontalData(IRender render, IRectangle rect)
        {
            var data = new LabeledRegion();
            var label = this._text;

            var size = new Size(0, 0);

            var tps = label.split("\n");
            for(var c = 0; c < tps.Count; c++)
            {
                var size1 = render.measureSingleLineString(tps[c]);
                if (size1.width > rect.width)
                {
                    tps[c] = this._shorterText(render, tps[c], rect.width - 15);
                    size1 = render.measureSingleLineString(label);
                }

                size.height += size1.height;
            }

            data.Bounds(new Rect(rect.left + 2, rect.bottom - size.height - 2, rect.width - 2, size.height));

            data.Label(tps.join("\n"));

            return data;
        }

        /// <summary>
        /// Header labels are centered and drawn without a clip region.
        /// </summary>
        public void renderByHeaderRect(IRender render, IRectangle rect)
        {
            if (this._isVisible())
            {
                render.beginTransform();
                _StyleUtility._applyAllStyle(render, this._textStyleToBeApplied());
                var data = _verticalData(render, rect);
                if (data != null)
                {
                    this._rectangle = data.Bounds().clone();
                    render.drawGroup("gcdv-label", null, null, (IRender a) =>
                    {
                        a.drawMultiLineString(data.Label(), data.Bounds(), TextOverflow.Clip, HAlign.Center, null, null, null);
                    });
                }
                render.restoreTransform();
            }

        }

        /// <summary>
        /// Drops the last character and measures again until the text fits. An empty string ends
        /// the loop, so the result can be empty.
        /// </summary>
        private string _shorterText(IRender render, string text, double width)
        {
            var size = render.measureSingleLineString(text);
            while (size.width > width)
            {
                if (text.Length <= 0)
                {
                    break;
                }
                text = StringExtension.substr(text, 0, text.Length - 1);
                size = render.measureSingleLineString(text);
            }
            return text;
        }


        /// <summary>
        /// Creates the style on first use and returns the cached one after that.
        /// </summary>
        private IStyle _textStyleToBeApplied()
        {
            if (this._textStyle == null)
            {
                this._textStyle = this._createTextStyle();
            }
            return this._textStyle;
        }

        public IRectangle _getRectangle()
        {
            return this._rectangle;
        }

        //region ITreeMapLabelView

        public string _getText()
        {
            return _text;
        }

        //endregion ITreeMapLabelView

        //region IDataLabelModel

        public string text { get { return this._text; } }

        public bool visible { get { return this._visible; } set { this._visible = value; } }

        public IViewModel parent { get { return this._ownerView; } }

        public ElementType ElementKind { get { return ElementType.DataPointLabel; } }

        /// <summary>
        /// Answers the "IDataLabelModel" query with this view and passes any other name to the base
        /// view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {

            if (name == "IDataLabelModel")
            {
                return this;
            }
            else
            {
                return base.queryInterface(name);
            }
        }
    }
    //endregion IDataLabelModel
}
