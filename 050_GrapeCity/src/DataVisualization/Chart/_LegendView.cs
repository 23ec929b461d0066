/*
 * Builds, measures, lays out and draws a chart legend made of a title view and a content view that
 * subclasses supply. Most settings are resolved from three layers: this legend's own option, the
 * plot-area legend option and the global config legend option. Measurement runs first and stores
 * `titleSize` and the content's own size in `_contentLogicSize`. Layout then reads that size and
 * sets the visible `_contentRectangle` and the scrollable `_actualSize`, and it rebuilds the
 * scroll container whenever content overflows. Scrolling, content alignment and clipping to the
 * plot area apply only when the parent legend list, set through `_internalParentView`, holds
 * exactly one legend.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The class answers its own `ILegendModel` and `IShapeModel` queries by returning itself from
    /// `queryInterface`.
    /// </summary>
    public abstract class _LegendView : _BorderedRectangleView<IPlotAreaView>, ILegendView, IScrollableContainerOwner, ILegendModel, IShapeModel
    {
        readonly string _cssClassName = "gcdv-legend"; // 图例最外层div的className，不可以修改，report项目会使用这个名称

        /// <summary>
        /// Gap between the title and the content. It is reserved during measurement and layout
        /// through `_titleSpace`, which subclasses may override.
        /// </summary>
        private static readonly double _defaultTitleSpace = 10;
        /// <summary>
        /// Minimum overflow that `_canScroll` treats as real. A difference below 0.5 in both
        /// dimensions does not create a scroll container.
        /// </summary>
        private static readonly double _tolarance = 0.5;
        private readonly ILegendDataModel _dataModel;

        /// <summary>
        /// Stored as an int but exposed as a double through `kind`.
        /// </summary>
        private readonly int _kind;
        private readonly ILegendTitleView _legendTitleView;
        /// <summary>
        /// Created lazily by `_contentView`, so the subclass factory does not run during
        /// construction.
        /// </summary>
        private ILegendContentView _legendContentView;
        /// <summary>
        /// Visible content viewport, set at the end of `_layoutInnerContent`. `_canScroll` (for a
        /// scrollable legend), `_isHitTested` and `_createScrollbar` read it, so they expect a
        /// layout to have run.
        /// </summary>
        private IRectangle _contentRectangle;
        /// <summary>
        /// Full scrollable extent: `_contentLogicSize` plus any padding added at the clipped edges
        /// during layout.
        /// </summary>
        private ISize _actualSize;
        /// <summary>
        /// Disposed and rebuilt on every layout, disposed when the layout area is empty, and
        /// released by `dispose`.
        /// </summary>
        private IScrollableContainer _scrollableContent;
        /// <summary>
        /// Content size measured without the title, copied in `_measureInnerContent`. Layout uses
        /// it as the starting scroll extent and `_createScrollbar` uses it as the logical size.
        /// </summary>
        protected ISize _contentLogicSize;
        private GrapeCity.DataVisualization.Options.ILegendOption _legendOption;
        /// <summary>
        /// Parent list set through `_internalParentView`. `_scrollable` and `_plotAreaContentRect`
        /// dereference it, so it must be set before layout or drawing.
        /// </summary>
        private ILegendListView _legendList;
        protected abstract ILegendContentView _createContentView();

        /// <summary>
        /// The option is stored before the title view is built. The content view is not created
        /// here; `_contentView` makes it on first request.
        /// </summary>
        public _LegendView(IPlotAreaView plotAreaView, ILegendDataModel data, GrapeCity.DataVisualization.Options.ILegendOption option, int kind) : base(plotAreaView)
        {
            _option = option;
            _legendTitleView = _createTitleView();
            _dataModel = data;
            _kind = kind;
        }

        protected ILegendTitleView _createTitleView() => new _LegendTitleView(this);

        public ILegendDataModel _getDataModel() => _dataModel;

        private ISize _titleSize;
        public ISize titleSize
        {
            get => _titleSize;
            set => _titleSize = value;
        }

        /// <summary>
        /// Hands the global config legend option, the plot-area legend option and this legend's
        /// option, in that order, to `_mergeOptions`. The merge result decides which value wins.
        /// </summary>
        public GrapeCity.DataVisualization.Options.ILegendsOption _legendsOption()
        {
            return _LegendUtility._mergeOptions(
                _getPlotAreaView()._getDefinition()._dvConfigOption.legend,
                _getPlotAreaView()._getDefinition()._plotAreaOption.legend,
                _option);
        }

        /// <summary>
        /// 图例是否竖直方向。
        /// </summary>
        public bool _isVertical()
        {
            // `Left` and `Right` are vertical. A `Floating` legend is vertical for every merged
            // `groupOrientation` other than `Horizontal`. `Top`, `Bottom`, `None` and any other
            // position are horizontal.
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.LegendPosition.Left:
                case GrapeCity.DataVisualization.Options.LegendPosition.Right:
                    return true;
                case GrapeCity.DataVisualization.Options.LegendPosition.Floating:
                    var groupOrientation = _legendsOption().groupOrientation;
                    return groupOrientation != Orientation.Horizontal;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts from a default of 20 in the first and third `_buildMargin` arguments for
        /// horizontal legends, or in the second and fourth for vertical ones. Each non-null margin
        /// from the global config, then the plot area, then this legend replaces the whole object,
        /// so the most specific one wins and sides are never mixed.
        /// </summary>
        public virtual GrapeCity.DataVisualization.Options.IMarginOption _margin()
        {
            GrapeCity.DataVisualization.Options.IMarginOption margin;
            if (!_isVertical())
            {
                margin = _MarginUtility._buildMargin(20, 0, 20, 0);
            }
            else
            {
                margin = _MarginUtility._buildMargin(0, 20, 0, 20);
            }
            if (_getPlotAreaView()._getDefinition()._dvConfigOption.legend.margin != null)
            {
                margin = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.margin;
            }
            if (_getPlotAreaView()._getDefinition()._plotAreaOption.legend.margin != null)
            {
                margin = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.margin;
            }
            if (_option.margin != null)
            {
                margin = _option.margin;
            }
            return margin;
        }

        /// <summary>
        /// Alignment is honoured only for a scrollable (single) legend. Otherwise null is returned
        /// and `_contentHorizontalOffset` yields 0.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.HAlign? _contentHAlign()
        {
            if (_scrollable())
            {
                return _option.hAlign;
            }
            return null;
        }

        /// <summary>
        /// Same rule as the horizontal case: a null result makes `_contentVerticalOffset` return 0.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.VAlign? _contentVAlign()
        {
            if (_scrollable())
            {
                return _option.vAlign;
            }
            return null;
        }

        public GrapeCity.DataVisualization.Options.LegendPosition position => _position();

        /// <summary>
        /// Always null for this view.
        /// </summary>
        public double? _ellipsize()
        {
            return null;
        }

        /// <summary>
        /// Only the two model interface names return this view. Every other name returns null
        /// without consulting the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILegendModel":
                case "IShapeModel":
                    return this;
            }
            return null;
        }

        /// <summary>
        /// A rectangle shape centred on the view's current rectangle, with the same width and
        /// height.
        /// </summary>
        public IShape _shape()
        {
            return new _RectangleShape(_getRectangle().center.x, _getRectangle().center.y, _getRectangle().width, _getRectangle().height);
        }

        /// <summary>
        /// Uses the first set value among this legend, the plot-area legend and the global legend,
        /// and falls back to `Top` when none is set.
        /// </summary>
        public GrapeCity.DataVisualization.Options.Position _titlePosition()
        {
            var position = _option.titlePosition;
            if (!position.HasValue)
            {
                position = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.titlePosition;
            }
            if (!position.HasValue)
            {
                position = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.titlePosition;
            }
            return _NativeExtension._toNonNullEnum(position, GrapeCity.DataVisualization.Options.Position.Top);
        }

        /// <summary>
        /// Same precedence as `_titlePosition`, falling back to `Right`. The `position` property
        /// calls this on every read.
        /// </summary>
        public GrapeCity.DataVisualization.Options.LegendPosition _position()
        {
            var position = _option.position;
            if (!position.HasValue)
            {
                position = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.position;
            }
            if (!position.HasValue)
            {
                position = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.position;
            }
            return _NativeExtension._toNonNullEnum(position, GrapeCity.DataVisualization.Options.LegendPosition.Right);
        }

        protected ILegendTitleView _titleView() => _legendTitleView;

        /// <summary>
        /// Calls the subclass factory only while no content view exists, so repeated calls share
        /// one instance.
        /// </summary>
        public ILegendContentView _contentView()
        {
            if (_legendContentView == null)
            {
                _legendContentView = _createContentView();
            }          

            return _legendContentView;
        }

        protected virtual double _titleSpace()
        {
            return _LegendView._defaultTitleSpace;
        }

        /// <summary>
        /// Returns the first non-null padding among this legend, the plot-area legend and the
        /// global legend. Failing that, a vertical legend gets 20 in the first and third
        /// `_buildPadding` arguments and a horizontal legend gets 20 in the second and fourth. This
        /// is the reverse of the pattern `_margin` uses.
        /// </summary>
        protected override GrapeCity.DataVisualization.Options.IPaddingOption _paddings()
        {
            var padding = _option.padding;
            if (padding != null)
            {
                return padding;
            }
            padding = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.padding;
            if (padding != null)
            {
                return padding;
            }
            padding = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.padding;
            if (padding != null)
            {
                return padding;
            }
            if (_isVertical())
            {
                return _PaddingUtility._buildPadding(20, null, 20, null);
            }
            return _PaddingUtility._buildPadding(null, 20, null, 20);
        }

        public string title
        {
            get
            {
                return _title();
            }
        }

        public double kind
        {
            get
            {
                return _kind;
            }
        }

        /// <summary>
        /// Default is an empty title; subclasses override it to supply text.
        /// </summary>
        public virtual string _title()
        {
            return "";
        }

        /// <summary>
        /// With position `None` the legend measures as 0x0 and nothing else runs. Otherwise the
        /// title is measured, the room left for the content shrinks by title plus gap along the
        /// title's side, and the content is measured. The gap is added back and the cross dimension
        /// is raised to at least the title's. For example, suggested 200x300, a `Top` title of
        /// 80x20 and a gap of 10 give the content 200x270. If the content reports 150x100, the
        /// legend reports 150x130.
        /// </summary>
        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.LegendPosition.None:
                    return new _RectangleViewMetricsResult(new Size(0, 0));
            }
            render.beginTransform();
            var titleMetricsResult = _measureLegendTitle(render, suggestedSize);
            // Kept for later readers of `titleSize`; a copy, so growing the result below does not
            // change it.
            titleSize = titleMetricsResult.clone();
            // Copied so shrinking it for the title does not alter the caller's size.
            suggestedSize = suggestedSize.clone();
            GrapeCity.DataVisualization.Options.Position titlePosition = _titlePosition();
            switch (titlePosition)
            {
                case GrapeCity.DataVisualization.Options.Position.Left:
                case GrapeCity.DataVisualization.Options.Position.Right:
                    // A zero-width title reserves no gap at all.
                    if (titleMetricsResult.width > 0)
                    {
                        suggestedSize.width -= titleMetricsResult.width + _titleSpace();
                    }
                    break;
                case GrapeCity.DataVisualization.Options.Position.Top:
                case GrapeCity.DataVisualization.Options.Position.Bottom:
                    if (titleMetricsResult.height > 0)
                    {
                        suggestedSize.height -= titleMetricsResult.height + _titleSpace();
                    }
                    break;
            }
            IRectangleViewMetricsResult rectangleMetricsResult = _contentView()._measure(render, suggestedSize);
            // Copied before the title is added back, so `_contentLogicSize` holds the content
            // alone.
            _contentLogicSize = rectangleMetricsResult._size.clone();
            titlePosition = _titlePosition();
            switch (titlePosition)
            {
                case GrapeCity.DataVisualization.Options.Position.Left:
                case GrapeCity.DataVisualization.Options.Position.Right:
                    if (titleMetricsResult.width > 0)
                    {
                        rectangleMetricsResult._size.width += titleMetricsResult.width + _titleSpace();
                    }
                    if (rectangleMetricsResult._size.height < titleMetricsResult.height)
                    {
                        rectangleMetricsResult._size.height = titleMetricsResult.height;
                    }
                    break;
                case GrapeCity.DataVisualization.Options.Position.Top:
                case GrapeCity.DataVisualization.Options.Position.Bottom:
                    if (titleMetricsResult.height > 0)
                    {
                        rectangleMetricsResult._size.height += titleMetricsResult.height + _titleSpace();
                    }
                    if (rectangleMetricsResult._size.width < titleMetricsResult.width)
                    {
                        rectangleMetricsResult._size.width = titleMetricsResult.width;
                    }
                    break;
            }
            // Closes the transform begun above. The `None` return happens before `beginTransform`,
            // so the pair stays balanced.
            render.restoreTransform();
            return rectangleMetricsResult;
        }

        /// <summary>
        /// Only vertical legends limit the title width. With a group max width set, the width is
        /// the smaller of the group width and the suggested width; otherwise the group width is
        /// used if set. The limit is applied only when the title's text overflow is not `None`. In
        /// that case the plot-area width is used when no limit exists, and the result is reduced by
        /// stroke and padding through `_calculateMeasureSize`. Horizontal legends measure the title
        /// against the full suggested size.
        /// </summary>
        protected ISize _measureLegendTitle(IRender render, ISize suggestedSize)
        {
            ISize suggestedTitleMetricsSize = suggestedSize.clone();
            if (_isVertical())
            {
                double? titleWidth = null;
                var suggestedWidth = _legendListView()._groupWidth();
                var suggestedMaxWidth = _legendListView()._groupMaxWidth();
                if (suggestedMaxWidth.HasValue)
                {
                    titleWidth = TypeScript.Math.min(suggestedWidth, suggestedTitleMetricsSize.width);
                }
                else if (suggestedWidth.HasValue)
                {
                    titleWidth = suggestedWidth;
                }
                if (_titleView()._textOverflow() != GrapeCity.DataVisualization.Options.TextOverflow.None)
                {
                    if (titleWidth.HasValue)
                    {
                        suggestedTitleMetricsSize.width = titleWidth.Value;
                    }
                    else
                    {
                        suggestedTitleMetricsSize.width = _getPlotAreaView()._getRectangle().width;
                    }
                    suggestedTitleMetricsSize = _calculateMeasureSize(render, suggestedTitleMetricsSize, _titleView()._textOverflow());
                }
            }
            return _titleView()._measure(render, suggestedTitleMetricsSize)._size;
        }

        /// <summary>
        /// Removes twice the render's stroke width from both dimensions when it is positive, then
        /// the left+right and top+bottom padding. For example, width 200 with stroke 1 and 20
        /// padding on each side gives 200 − 2 − 40 = 158. Nothing clamps the result, so small
        /// inputs can go negative.
        /// </summary>
        public ISize _calculateMeasureSize(IRender render, ISize size, GrapeCity.DataVisualization.Options.TextOverflow overflow)
        {
            var titleMetricsResultSize = size.clone();
            var ll = render.strokeWidth;
            if (ll.HasValue && ll.Value > 0)
            {
                double sp = ll.Value;
                titleMetricsResultSize.width -= (2 * sp);
                titleMetricsResultSize.height -= (2 * sp);
            }
            var padding = _paddings();
            if (padding != null)
            {
                titleMetricsResultSize.width -= (padding.left.value + padding.right.value);
                titleMetricsResultSize.height -= (padding.top.value + padding.bottom.value);
            }
            return titleMetricsResultSize;
        }

        /// <summary>
        /// Layout goes straight to `_layoutInnerContent`, which recomputes its own rectangle.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutInnerContent(render, rectangle, context);
        }


        /// <summary>
        /// Applies the border style inside a temporary transform so `_calculateInnerRectangle`
        /// accounts for the border. The transform is restored before returning.
        /// </summary>
        private IRectangle _measureInnerRectangle(IRender render, IRectangle a)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            var res = _calculateInnerRectangle(render, a);
            render.restoreTransform();
            return res;
        }
       

        /// <summary>
        /// Area where the parent legend list overlaps the plot area. A scrollable legend is clipped
        /// to it.
        /// </summary>
        private IRectangle _plotAreaContentRect()
        {
            return _RectangleUtility._intersectionOfRectangle(_legendList._getRectangle(), _getPlotAreaView()._getRectangle());
        }

        protected override void _layoutInnerContent(IRender render, IRectangle r, IRenderContext context)
        {
            // With position `None` nothing is laid out and the existing scroll container is left
            // as is.
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.LegendPosition.None:
                    return;
            }

            render.beginTransform();
            // The passed rectangle is replaced by this view's own rectangle, reduced to its inner
            // area.
            r = _getRectangle();
            r = _measureInnerRectangle(render, r);

            if(_scrollable())
            {
                r =  _RectangleUtility._intersectionOfRectangle(_plotAreaContentRect(), r);
            }

            // When nothing is visible, the scroll container is dropped and the transform closed.
            // `_contentRectangle` and `_actualSize` keep their previous values.
            if (r.height <= 0 || r.width <= 0)
            {
                if (_scrollableContent != null)
                {
                    _scrollableContent.dispose();
                    _scrollableContent = null;
                }
                render.restoreTransform();
                return;
            }
            // Content is sized from the inner area of the unclipped legend size in the context,
            // not from `r`. This lets the content rectangle exceed `r`, and that excess is what
            // scrolling covers.
            ISize originalSize = context._originalLegendSize;
            IRectangle originalInnerRectangle = _measureInnerRectangle(render, new Rect(0, 0, originalSize.width, originalSize.height));
            ISize contentSize = originalSize.clone();
            contentSize.width = originalInnerRectangle.width;
            contentSize.height = originalInnerRectangle.height;
            // Offsets come from alignment. For example, `r` 300 wide with content 200 and
            // `HAlign.Center` gives left = `r.left` + 50. Content 400 wide counts the width as
            // 400, so the offset is 0.
            IRectangle contentRectangle = new Rect(
                r.left + _contentHorizontalOffset(contentSize, r.size),
                r.top + _contentVerticalOffset(contentSize, r.size),
                contentSize.width,
                contentSize.height);
            // `ir` is the content rectangle clipped to `r` on any overflowing axis; the title is
            // placed inside it.
            IRectangle ir = contentRectangle.clone();
            if (contentRectangle.width > r.width)
            {
                ir.left = r.left;
                ir.width = r.width;
            }
            if (contentRectangle.height > r.height)
            {
                ir.top = r.top;
                ir.height = r.height;
            }
            GrapeCity.DataVisualization.Options.Position titlePosition = _titlePosition();
            // The title is measured again, this time against the clipped area.
            ISize titleMetricsResult = _titleView()._measure(render, r.size)._size;
            switch (titlePosition)
            {
                // No title: a zero-size rectangle at the frame's origin, which also zeroes the gap
                // below.
                case GrapeCity.DataVisualization.Options.Position.None:
                    titleMetricsResult = new Size(0, 0);
                    ir = new Rect(ir.left, ir.top, titleMetricsResult.width, titleMetricsResult.height);
                    break;
                // Left title: on the left edge, centred vertically. For example, a frame at
                // (10,10) of 300x200 with a 80x20 title puts the title at (10,100).
                case GrapeCity.DataVisualization.Options.Position.Left:
                    ir = new Rect(
                        ir.left,
                        ir.top + (ir.height - titleMetricsResult.height) / 2,
                        titleMetricsResult.width,
                        titleMetricsResult.height);
                    break;
                case GrapeCity.DataVisualization.Options.Position.Right:
                    ir = new Rect(
                        ir.left + (ir.width - titleMetricsResult.width),
                        ir.top + (ir.height - titleMetricsResult.height) / 2,
                        titleMetricsResult.width,
                        titleMetricsResult.height);
                    break;
                // Top title: centred horizontally on the top edge. The same frame with a 80x20
                // title puts it at (120,10,80,20).
                case GrapeCity.DataVisualization.Options.Position.Top:
                    ir = new Rect(
                        ir.left + (ir.width - titleMetricsResult.width) / 2,
                        ir.top,
                        titleMetricsResult.width,
                        titleMetricsResult.height);
                    break;
                case GrapeCity.DataVisualization.Options.Position.Bottom:
                    ir = new Rect(
                        ir.left + (ir.width - titleMetricsResult.width) / 2,
                        ir.top + (ir.height - titleMetricsResult.height),
                        titleMetricsResult.width,
                        titleMetricsResult.height);
                    break;
            }
            _titleView()._layout(render, ir, context);
            // The gap is dropped when the title has no width or height, so an empty title takes no
            // space.
            double isw = _titleSpace();
            if (ir.width == 0 || ir.height == 0)
            {
                isw = 0;
            }

            // Left and top start at the unclipped content rectangle; right and bottom start at the
            // clipped edges of `r`.
            double left = contentRectangle.left;
            double top = contentRectangle.top;
            double right = r.right;
            double bottom = r.bottom;
            ISize actualSize = _contentLogicSize;
            GrapeCity.DataVisualization.Options.IPaddingOption padding = _paddings();
            IRectangle adjustedRectangle = contentRectangle.clone();
            // Left and top titles move the content's start edge past the title plus gap. Right and
            // bottom titles pull in the end edge. In every case `adjustedRectangle`, the unclipped
            // area given to the content view, shrinks by title plus gap on that axis.
            switch (titlePosition)
            {
                case GrapeCity.DataVisualization.Options.Position.Left:
                    left = ir.right + isw;
                    adjustedRectangle.width -= (ir.width + isw);
                    break;
                case GrapeCity.DataVisualization.Options.Position.Right:
                    right = ir.left - isw;
                    adjustedRectangle.width -= (ir.width + isw);
                    break;
                case GrapeCity.DataVisualization.Options.Position.Top:
                    top = ir.bottom + isw;
                    adjustedRectangle.height -= (ir.height + isw);
                    break;
                case GrapeCity.DataVisualization.Options.Position.Bottom:
                    bottom = ir.top - isw;
                    adjustedRectangle.height -= (ir.height + isw);
                    break;
            }
            adjustedRectangle.left = left;
            adjustedRectangle.top = top;
            _contentView()._layout(render, adjustedRectangle, context);
            // A missing stroke width counts as 0 when capping the right and bottom edges.
            double? strokeWidth = _getBorderStyle().strokeWidth;
            if (strokeWidth == null)
            {
                strokeWidth = 0;
            }

            bool widthReached = contentRectangle.width > r.width || contentRectangle.width - r.width < 0.01;
            bool heightReached = contentRectangle.height > r.height || contentRectangle.height - r.height < 0.01;
            // On each side the title does not occupy, padding widens the visible rectangle and is
            // added to `actualSize` so the scroll extent includes it. The left and top sides do
            // this only when the content starts exactly at the clip edge. For a scrollable legend,
            // right and bottom growth is capped at the plot-area overlap minus the stroke width.
            // For example, right 500, padding 20, overlap right 510 and stroke 1 give min(509,
            // 520) = 509.
            if (padding != null)
            {
                if (contentRectangle.left == r.left && titlePosition != GrapeCity.DataVisualization.Options.Position.Left)
                {
                    left -= padding.left.value;
                    actualSize.width += padding.left.value;
                }
                if (widthReached && titlePosition != GrapeCity.DataVisualization.Options.Position.Right)
                {
                    actualSize.width += padding.right.value;
                    if (_scrollable())
                    {
                        right = TypeScript.Math.min(this._plotAreaContentRect().right - strokeWidth, right + padding.right.value);
                    }
                    else
                    {
                        right += padding.right.value;
                    }
                }
                if (contentRectangle.top == r.top && titlePosition != GrapeCity.DataVisualization.Options.Position.Top)
                {
                    top -= padding.top.value;
                    actualSize.height += padding.top.value;
                }
                if (heightReached && titlePosition != GrapeCity.DataVisualization.Options.Position.Bottom)
                {
                    actualSize.height += padding.bottom.value;
                    if (_scrollable())
                    {
                        bottom = TypeScript.Math.min(this._plotAreaContentRect().bottom - strokeWidth, bottom + padding.bottom.value);
                    }
                    else
                    {
                        bottom += padding.bottom.value;
                    }
                }
            }
            else
            {
                // Without padding, only the scrollable cap is applied to the right and bottom
                // edges.
                if (widthReached && titlePosition != GrapeCity.DataVisualization.Options.Position.Right && _scrollable())
                {
                    right = TypeScript.Math.min(this._plotAreaContentRect().right - strokeWidth, right);
                }
                if (heightReached && titlePosition != GrapeCity.DataVisualization.Options.Position.Bottom && _scrollable())
                {
                    bottom = TypeScript.Math.min(this._plotAreaContentRect().bottom - strokeWidth, bottom);
                }
            }
            // The scroll extent is stored as a copy, and the content view is given the final
            // visible viewport.
            this._actualSize = actualSize.clone();
            this._contentRectangle = new Rect(left, top, right - left, bottom - top);
            _contentView()._updateRectangle(this._contentRectangle);
            render.restoreTransform();

            // The scroll container is always rebuilt from the new geometry. `_canScroll` reads the
            // values just set above.
            if (_scrollableContent != null)
            {
                _scrollableContent.dispose();
                _scrollableContent = null;
            }
            if (_canScroll())
            {
                _scrollableContent = new _ScrollableContainer(this);
            }
        }

        /// <summary>
        /// Width is the larger of the available and content widths, so the offset is never
        /// negative. `Left` alignment, any other value, or no alignment gives 0.
        /// </summary>
        private double _contentHorizontalOffset(ISize contentSize, ISize availableSize)
        {
            double width = availableSize.width;
            if (availableSize.width < contentSize.width)
            {
                width = contentSize.width;
            }
            var hAlign = _contentHAlign();
            if (!hAlign.HasValue)
            {
                return 0;
            }
            switch (hAlign.Value)
            {
                case GrapeCity.DataVisualization.Options.HAlign.Center:
                    return (width - contentSize.width) / 2;
                case GrapeCity.DataVisualization.Options.HAlign.Right:
                    return width - contentSize.width;
            }
            return 0;
        }

        /// <summary>
        /// Mirrors the horizontal offset: `Middle` centres, `Bottom` aligns to the end, and
        /// everything else gives 0.
        /// </summary>
        private double _contentVerticalOffset(ISize contentSize, ISize availableSize)
        {
            double height = availableSize.height;
            if (availableSize.height < contentSize.height)
            {
                height = contentSize.height;
            }
            var vAlign = _contentVAlign();
            if (!vAlign.HasValue)
            {
                return 0;
            }
            switch (vAlign.Value)
            {
                case GrapeCity.DataVisualization.Options.VAlign.Middle:
                    return (height - contentSize.height) / 2;
                case GrapeCity.DataVisualization.Options.VAlign.Bottom:
                    return height - contentSize.height;
            }
            return 0;
        }

        /// <summary>
        /// The transform begun here stays open across `drawGroup`. On the normal path it is closed
        /// by the callback's `restoreTransform`; on the empty path it is closed at the early
        /// return.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyBorderStyle(render);
            _applyBackgroundStyle(render);
            var layout = _getRectangle();
            // A scrollable legend draws only the part inside the parent list's rectangle.
            if (_scrollable())
            {
                layout = _RectangleUtility._intersectionOfRectangle(_legendListView()._getRectangle(), layout);
            }
            if ((layout.width <= 0) || (layout.height <= 0))
            {
                render.restoreTransform();
                return;
            }
            // The frame is drawn only when the fill is visible or a stroke is set. It is inset by
            // half the stroke on each side, so 100x50 at (0,0) with stroke 2 draws (1,1,98,48).
            if (!_ColorUtility._isTransparent(render.fill) || render.strokeWidth > 0)
            {
                var ll = render.strokeWidth.Value;
                render.drawRect(layout.left + ll / 2d, layout.top + ll / 2d, layout.width - ll, layout.height - ll, null, null);
            }
            // Computes the inner rectangle from the full, unclipped view rectangle using the
            // group's render, and closes the transform before the inner content renders.
            CallbackGroupContentDraw callback = delegate (IRender a)
            {
                IRectangle rect = _calculateInnerRectangle(a, _getRectangle());
                a.restoreTransform();
                _renderInnerContent(a, rect, context);
            };
            // The clipped layout becomes the group region, tagged with the legend's fixed class
            // name.
            IRegion region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(layout.left, layout.top, layout.width, layout.height);

            render.drawGroup(_cssClassName, region, null, callback);
        }

        /// <summary>
        /// Nothing renders for position `None` or for an empty rectangle. Otherwise the title
        /// renders before the content inside one transform.
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.LegendPosition.None:
                    return;
            }

            if(rectangle.height <= 0 || rectangle.width <= 0){
                return;
            }

            render.beginTransform();
            _renderLegendTitle(render, context);
            _renderLegendContent(render, context);
            render.restoreTransform();
        }

        protected void _renderLegendTitle(IRender render, IRenderContext context)
        {
            _titleView()._render(render, context);
        }

        /// <summary>
        /// Renders nothing by default; subclasses draw their items here.
        /// </summary>
        protected virtual void _renderLegendContent(IRender render, IRenderContext context)
        {
        }

        protected override void _applyBorderStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _getBorderStyle());
        }

        /// <summary>
        /// Starts from a copy of the default border style so the shared default is never changed.
        /// General line styles are applied from the broadest option to this legend's own. The
        /// dedicated `borderStyle` options are applied after all of them in the same order.
        /// </summary>
        protected IStyle _getBorderStyle()
        {
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ViewUtility._defaultBorderStyle());
            _OptionUtility._applyLineStyleFromStyleOption(style, _getPlotAreaView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _getPlotAreaView()._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _getPlotAreaView()._getDefinition()._dvConfigOption.legend.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _getPlotAreaView()._getDefinition()._plotAreaOption.legend.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _option.style);
            _OptionUtility._applyLineStyleOption(style, _getPlotAreaView()._getDefinition()._dvConfigOption.legend.borderStyle);
            _OptionUtility._applyLineStyleOption(style, _getPlotAreaView()._getDefinition()._plotAreaOption.legend.borderStyle);
            _OptionUtility._applyLineStyleOption(style, _option.borderStyle);
            return style;
        }

        /// <summary>
        /// Fill options are applied after the base background, from the global config through the
        /// plot area to this legend's own style.
        /// </summary>
        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.backgroundColor);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.backgroundColor);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.backgroundColor);
            _OptionUtility._applyFillOption(render, _option.style.backgroundColor);
        }

        /// <summary>
        /// Only a legend that is alone in its parent list scrolls.
        /// </summary>
        public virtual bool _scrollable()
        {
            return _legendList._legendViews().Count == 1;
        }

        /// <summary>
        /// Returns a copy so callers cannot change the stored extent.
        /// </summary>
        public ISize _getScrollContentSize()
        {
            return _actualSize.clone();
        }

        public void _internalParentView(ILegendListView parent)
        {
            _legendList = parent;
        }

        /// <summary>
        /// True only for a scrollable legend whose extent exceeds the viewport by at least 0.5 in
        /// width or height. For example, extent 300x120 against a 300x119.6 viewport differs by 0.4
        /// and gives false.
        /// </summary>
        public bool _canScroll()
        {
            if (!_scrollable())
            {
                return false;
            }
            IRectangle vr = _contentRectangle;
            ISize sz = _actualSize;
            if (sz.width - vr.width >= _tolarance)
            {
                return true;
            }
            return sz.height - vr.height >= _tolarance;
        }

        /// <summary>
        /// Only the scroll container is released; the title and content views are not touched here.
        /// </summary>
        public void dispose()
        {
            if (_scrollableContent != null)
            {
                _scrollableContent.dispose();
                _scrollableContent = null;
            }
        }

        /// <summary>
        /// A view on another z level returns null without asking the base class. Points outside the
        /// rectangle go to the base hit test. Inside, the title is tested first; otherwise the
        /// whole legend is hit, subject to the prediction when one is given.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            IRectangle cr = _getRectangle();
            if (cr == null || !cr.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            HitTestResult p = _titleView()._hitTest(point, currentZLevel, prediction);
            if (p != null)
            {
                return p;
            }

            p = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Legend);
            if (prediction == null)
            {
                return p;
            }
            if (prediction.predicate(p))
            {
                return p;
            }
            return null;
        }

        public GrapeCity.DataVisualization.Options.ILegendOption _option
        {
            get { return this._legendOption; }
            private set { this._legendOption = value; }
        }

        public ILegendListView _legendListView()
        {
            return _legendList;
        }

        public IPlotAreaView _getPlotAreaView()
        {
            return _ownerView;
        }

        public GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.Legend;
            }
        }

        /// <summary>
        /// The plot-area view is returned only when it also implements `IPlotAreaModel`; otherwise
        /// the result is null.
        /// </summary>
        public IViewModel parent
        {
            get
            {
                var pareat = _getPlotAreaView();
                if (pareat as IPlotAreaModel != null)
                {
                    return pareat as IPlotAreaModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a new one-element list from the current rectangle on each read.
        /// </summary>
        public List<IShape> shapes
        {
            get
            {
                return new List<IShape> { _shape() };
            }
        }

        /// <summary>
        /// Returns null when the chart view has no DOM element manager. Otherwise the scrollbar is
        /// built from the visible viewport and the measured content size.
        /// </summary>
        public IScrollbar _createScrollbar(Orientation orientation)
        {
            IDomElementManager manager = _DvViewUtility._domManager(_getPlotAreaView()._getDvView());
            if (manager != null)
            {
                return _ScrollUtility._buildScrollbar(orientation, _contentRectangle, _contentLogicSize, manager);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Scrolling is handled entirely by the content view.
        /// </summary>
        public void _scrollTo(double x, double y)
        {
            _contentView()._scrollTo(x, y);
        }

        /// <summary>
        /// Tests against the visible viewport from the last layout, not the whole legend rectangle.
        /// </summary>
        public bool _isHitTested(double x, double y)
        {
            return _contentRectangle.contains(new Point(x, y));
        }
    }
}
