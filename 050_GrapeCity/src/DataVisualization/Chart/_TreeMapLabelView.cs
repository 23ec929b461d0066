/*
 * Sizes and draws the text label of a tree-map point, either anchored to the bottom of the point's
 * rectangle or centered in a header rectangle. Each render call brackets its work with
 * beginTransform and restoreTransform, applies a text style built once from plot-wide and point
 * options, works out bounds and the text to draw, stores those bounds in rect for _getRectangle,
 * then draws inside a "gcdv-label" group. Text wider than the room it has is shortened one
 * character at a time until it fits, with a 15-unit margin.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeMapLabelView : _BaseView<ITreeMapPointView>, ITreeMapLabelView
    {
        public _TreeMapLabelView(ITreeMapPointView ownerView, string text) : base(ownerView)
        {
            this.text = text;
        }
        public string text { get; private set; }
        /// <summary>
        /// Measures under the label's own style and returns the size of the shortened text when the
        /// full string is wider than width; the render state is restored before returning.
        /// </summary>
        public ISize _measureSize(IRender render, double width)
        {
            string text = this.text;
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _getStyle());
            ISize size = render.measureSingleLineString(text);
            if (size.width > width)
            {
                // The 15-unit margin means a width of 100 shortens the text until it measures at
                // most 85.
                text = _getClampedText(render, text, width - 15);
                size = render.measureSingleLineString(text);
            }
            render.restoreTransform();
            return size;
        }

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
        public IViewModel parent
        {
            get
            {
                return _ownerView;
            }
        }
        public ElementType type
        {
            get
            {
                return ElementType.DataPointLabel;
            }
        }

        public void _layout(IRender render, IRenderContext context, IRectangle rectangle)
        {
            // The clone is what _getRectangle later returns.
            rect = rectangle.clone();

            _layoutContent(render, context);
        }
        protected IStyle _createTextStyle()
        {
            _Style style = new _Style();
            var plotView = _ownerView._getPlotView();
            var definition = plotView._getDefinition();
            // The plot-wide text style goes on first, so the point's own text style applied next
            // can override it.
            _OptionUtility._applyTextStyleOption(style, definition._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, _ownerView.text.textStyle);
            return style;
        }
        protected void _layoutContent(IRender render, IRenderContext context)
        {
        }

        public void _setLabel(string value)
        {
            text = value;
        }
        private class TreeLabelViewData<T>
        {
            public IRectangle bounds;
            public string lines;
        }

        /// <summary>
        /// Draws nothing when hidden; otherwise lays out lines from the bottom of rect and keeps
        /// the computed bounds for hit queries.
        /// </summary>
        public void renderByPointRect(IRender render, IRectangle rect)
        {
            if (!_isVisible())
            {
                return;
            }
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _getStyle());
            var data = _bottomClientRect(render, rect);
            if (null == data)
            {
                render.restoreTransform();
                return;
            }
            this.rect = data.bounds.clone();
            IRegion region;
            // A clip region is built only when the text block starts above rect: with rect top 50,
            // height 20 and two 15-high lines, the block top is 70 - 30 - 2 = 38, so drawing is
            // clipped to rect.
            if (data.bounds.top < rect.top)
            {
                region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);
            }
            else
            {
                region = null;
            }
            render.drawGroup("gcdv-label", region, null, delegate (IRender g)
            {
                g.drawMultiLineString(data.lines, data.bounds, TextOverflow.Clip, HAlign.Left, null, null, null);
            });
            render.restoreTransform();
        }
        /// <summary>
        /// Centers a single block vertically: rect top 0, height 40 and text height 12 give a block
        /// top of 14, spanning the full rect width.
        /// </summary>
        private TreeLabelViewData<Size> _centeredClientRect(IRender render, IRectangle rect)
        {
            TreeLabelViewData<Size> data = new TreeLabelViewData<Size>();

            string text = this.text;
            var size = render.measureSingleLineString(text);
            if (size.width > rect.width)
            {
                text = _getClampedText(render, text, rect.width - 15);
                size = render.measureSingleLineString(text);
            }

            data.bounds = (new Rect(rect.left, rect.top + (rect.height - size.height) / 2, rect.width, size.height));

            data.lines = (ArrayExtension.join(text.split("\n")));

            return data;
        }
        /// <summary>
        /// Draws the label horizontally centered in the header rectangle, with no clip region.
        /// </summary>
        public void renderByHeaderRect(IRender render, IRectangle rect)
        {
            if (!_isVisible())
            {
                return;
            }
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _getStyle());
            var data = _centeredClientRect(render, rect);
            if (null == data)
            {
                render.restoreTransform();
                return;
            }
            this.rect = data.bounds.clone();
            render.drawGroup("gcdv-label", null, null, delegate (IRender g)
            {
                g.drawMultiLineString(data.lines, data.bounds, TextOverflow.Clip, HAlign.Center, null, null, null);
            });
            render.restoreTransform();
        }

        /// <summary>
        /// Each line is measured and shortened on its own, and the line heights are summed into the
        /// block height, so a block with more lines sits higher.
        /// </summary>
        private TreeLabelViewData<double> _bottomClientRect(IRender render, IRectangle rect)
        {
            TreeLabelViewData<double> data = new TreeLabelViewData<double>();
            string text = this.text;
            Size contentSize = new Size(0, 0);
            List<string> lines = text.split("\n");
            for (int i = 0; i < lines.Count; i++)
            {
                ISize lineSize = render.measureSingleLineString(lines[i]);
                if (lineSize.width > rect.width)
                {
                    lines[i] = _getClampedText(render, lines[i], rect.width - 15);
                    lineSize = render.measureSingleLineString(text);
                }
                contentSize.height += lineSize.height;
            }

            // The block is inset 2 from the left and bottom: rect left 10, bottom 100, width 80
            // with content height 30 gives Rect(12, 68, 78, 30).
            var bounds = new Rect(rect.left + 2, rect.bottom - contentSize.height - 2, rect.width - 2, contentSize.height);
            data.bounds = (bounds);
            // Shortened lines are rejoined with newlines so drawMultiLineString breaks them in the
            // same places.
            data.lines = (ArrayExtension.join(lines, "\n"));
            return data;
        }

        /// <summary>
        /// Drops the last character and re-measures until the text fits or is empty. An empty
        /// string is returned as it is even when it does not fit, which ends the loop.
        /// </summary>
        private string _getClampedText( IRender render,string text, double width)
        {
            while (true)
            {
                var lineSize = render.measureSingleLineString(text);

                if (text.Length > 0 && lineSize.width > width)
                {
                    text = text.substr(0 ,text.Length - 1);
                }
                else
                {
                    return text;
                }
            }
        }
        private IStyle _styleCache;
        /// <summary>
        /// The style is built on first use and reused afterwards, so option changes made later are
        /// not picked up by this view.
        /// </summary>
        private IStyle _getStyle()
        {
            if (this._styleCache == null)
            {
                this._styleCache = _createTextStyle();
            }
            return this._styleCache;
        }
        private IRectangle rect;
        public IRectangle _getRectangle()
        {
            return rect;
        }
        public string _getText()
        {
            return text;
        }
        /// <summary>
        /// Answers "IDataLabelModel" with this view itself and passes every other name on to the
        /// base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if(name == "IDataLabelModel")
            {
                return this;
            }

            return base.queryInterface(name);
        }
    }
}
