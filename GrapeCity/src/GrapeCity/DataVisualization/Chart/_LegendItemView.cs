/*
 * Builds one entry of an itemized legend. It pairs a data model with a label view and a symbol,
 * sizes them in _measure, places them in _layout and draws them in _drawView. _measure must run
 * before _layout, because layout reads the symbolSize stored while measuring. Layout must in turn
 * run before drawing and hit testing, which use the item and symbol rectangles it stores.
 * Measuring, label layout and label rendering all apply the same layered label style: a cached
 * base text style, a faded style while the data is filtered out, and a hover style while hovered.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendItemView : _BaseView<IItemizedLegendContentView>, ILegendItemView, IView, IQueryInterface, IHoverView, ISelectingView, IRectangleViewMetrics, ILegendItemModel, IViewModel, IModel, IShapeModel
    {
        /// <summary>
        /// Built once in the constructor by the data's label view builder; measuring, layout,
        /// rendering, hit testing and hover updates all go through this one instance.
        /// </summary>
        private readonly ILegendItemLabelView _labelView;

        /// <summary>
        /// Symbol model for this item; hit testing asks it second, after the label.
        /// </summary>
        private readonly LegendItemSymbolModel _symbolModel;

        /// <summary>
        /// Whole-item rectangle, a read-only placeholder until _layoutContent stores the real one;
        /// hit testing and _createShape read it.
        /// </summary>
        private IRectangle _rect = Rect.ReadOnlyRect;

        private bool _selected;

        private bool _hovered;

        /// <summary>
        /// Symbol area set by _layoutContent and passed to the symbol view when drawing; it stays
        /// null until the first layout.
        /// </summary>
        private IRectangle _symbolRect;

        /// <summary>
        /// Text style used while the data is filtered out; created lazily by
        /// _setFilteredOutLabelStyleByOption or _updateFilteredLabelStyle, whichever runs first.
        /// </summary>
        private IStyle _filteredLabelStyle;

        private IStyle _filteredSymbolStyle;

        /// <summary>
        /// Cache for the merged base label text style; see _getLabelTextStyle.
        /// </summary>
        private IStyle _labelTextStyle;

        /// <summary>
        /// Cache for the merged hover text style, built on first use while hovered.
        /// </summary>
        private IStyle _hoverTextStyle;

        private IItemizedLegendItemDataModel _dataModel;

        /// <summary>
        /// Size stored by the last _measure call after clamping to the suggested size.
        /// </summary>
        private ISize _itemSize;

        /// <summary>
        /// Symbol size stored by _measure; _layoutContent reads and may adjust this same object.
        /// </summary>
        private ISize _symbolSize;

        public _LegendItemView(IItemizedLegendContentView ownerView, IItemizedLegendItemDataModel data) : base(ownerView)
        {
            // The data must be assigned first, because the label view builder is taken from it,
            // and the builder receives this item as the label's owner.
            this._data = data;
            this._labelView = data._getLegendItemLabelViewBuilder()._buildLegendItemLabelView(this);
            this._symbolModel = new LegendItemSymbolModel(this);
        }

        protected void _onHoverChanged()
        {
            // Pushes the current hover flag to the label view so the label can restyle itself;
            // called only when the flag actually changes.
            this._labelView._updateHover(this._isHover());
        }

        public ElementType ElementKind => ElementType.LegendItem;

        /// <summary>
        /// The parent model is the itemized legend view reached through the owner content view.
        /// </summary>
        public IViewModel parent => _legendView();

        public string title => this._data._title();

        public double? size => this._data._size;

        public IColor color => this._data._color();

        public string shape => this._data._shape;

        public ILegendItemLabelModel label
        {
            get => this._getLabelView();
        }

        public ILegendItemSymbolModel symbol
        {
            get => this._getSymbolModel();
        }

        public bool visible
        {
            get => this._visible;
            set
            {
                this._visible = value;
            }
        }

        public bool selected
        {
            get => this._isSelected();
            set
            {
                this._updateSelected(value);
            }
        }

        public bool hover
        {
            get => this._isHover();
            set
            {
                this._updateHover(value);
            }
        }

        public List<IViewModel> relatedModels()
        {
            // Only point-based legend items have related models: their point views are looked up
            // in the legend's plot area. Any other data kind yields a new empty list.
            if (this._data is _ItemizedPointLegendItemDataModel)
            {
                return ArrayExtension.asArray<IViewModel>((this._data as _ItemizedPointLegendItemDataModel)._getRelatedPointViews(this._legendView()._getPlotAreaView()));
            }
            return new List<IViewModel>();
        }

        public bool _isSelected()
        {
            return this._selected;
        }

        public void _updateSelected(bool value)
        {
            // Stores the new selection state only when it differs; no other member is notified.
            if (this._selected != value)
            {
                this._selected = value;
            }
        }

        public bool _isHover()
        {
            return this._hovered;
        }

        public void _updateHover(bool value)
        {
            // The change check keeps _onHoverChanged from firing when the value is set to what it
            // already is.
            if (this._hovered != value)
            {
                this._hovered = value;
                this._onHoverChanged();
            }
        }

        /// <summary>
        /// Builds a fresh single-shape list on every read, so it reflects the current _rect.
        /// </summary>
        public List<IShape> shapes => new List<IShape> { this._createShape() };

        public override IQueryInterface queryInterface(string name)
        {
            // Names handled here resolve to this instance; every other name goes to the base
            // implementation.
            switch (name)
            {
                case "ILegendItemModel":
                case "ILegendItemView":
                    return this;
                case "IShapeModel":
                    return this;
            }
            return base.queryInterface(name);
        }

        public IItemizedLegendItemDataModel _data
        {
            get => this._dataModel;
            private set
            {
                this._dataModel = value;
            }
        }

        public ISize itemSize
        {
            get => this._itemSize;
            set
            {
                this._itemSize = value;
            }
        }

        public ISize symbolSize { get => this._symbolSize; set => this._symbolSize = value; }


        public void _setFilteredOutLabelStyleByOption(GrapeCity.DataVisualization.Options.ITextStyleOption option)
        {
            // A null option leaves any existing filtered style untouched.
            if (option == null)
            {
                return;
            }
            // Creates the style on first use; later calls apply further options onto the same
            // style object.
            if (this._filteredLabelStyle == null)
            {
                this._filteredLabelStyle = _StyleUtility._buildStyle(null);
            }
            _OptionUtility._applyTextStyleOption(this._filteredLabelStyle, option);
        }

        public IStyle _getFilteredOutLabelStyle()
        {
            // Returns null whenever the data isn't filtered out, even if a filtered style was
            // already built, so _applyLegendItemLabelStyle then adds no faded layer.
            if (!this._data._filtered)
            {
                return null;
            }
            return this._filteredLabelStyle;

        }

        public IStyle _filteredOutSymbolStyle
        {
            get => this._filteredSymbolStyle;
            set
            {
                this._filteredSymbolStyle = value;
            }
        }

        public IRectangle _rectangle()
        {
            return this._rect;
        }

        public IRectangle _symbolRectangle()
        {
            return this._symbolRect;
        }

        public void _initWithOption(GrapeCity.DataVisualization.Options.ILegendItemOption option)
        {
            this._data._applyOption(option);
        }

        public GrapeCity.DataVisualization.Options.ITextStyleOption _textStyle()
        {
            // Reads the item's own text style from its option, or null when the item has no
            // option.
            if (this._data._getOption() != null)
            {
                return this._data._getOption().textStyle;
            }
            return null;
        }

        public _ItemizedLegendView _legendView()
        {
            return this._ownerView._itemizedLegendView();
        }

        public IMargin _itemMargin()
        {
            // Converts the resolved item padding into a margin in left, top, right, bottom order;
            // returns null when no level defines padding.
            GrapeCity.DataVisualization.Options.IPaddingOption padding = this._getItemPadding();
            if (padding == null)
            {
                return null;
            }
            return new _Margin(padding.left.value, padding.top.value, padding.right.value, padding.bottom.value);
        }

        private GrapeCity.DataVisualization.Options.IPaddingOption _getItemPadding()
        {
            // Padding is resolved from the most specific level outward: this legend's option, then
            // the plot area's legend option, then the configuration-wide legend option. The last
            // one is returned as is, possibly null.
            GrapeCity.DataVisualization.Options.IPaddingOption padding = this._data._legend._option.itemPadding;
            if (padding != null)
            {
                return padding;
            }
            IPlotAreaView plotAreaView = this._legendView()._getPlotAreaView();
            padding = plotAreaView._getDefinition()._plotAreaOption.legend.itemPadding;
            if (padding != null)
            {
                return padding;
            }
            return plotAreaView._getDefinition()._dvConfigOption.legend.itemPadding;
        }

        public GrapeCity.DataVisualization.Options.TextOverflow _textOverflow()
        {
            return this._getLabelView()._textOverflow();
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Items on another z-level never match, and their children are not consulted.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            HitTestResult result = null;
            IRectangle rectangle = this._rectangle();
            // Outside the item rectangle, the base implementation handles the point.
            if (rectangle == null || !rectangle.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }
            ILegendItemLabelView labelView = this._getLabelView();
            if (labelView != null)
            {
                // The label is tested first, then the symbol; the first non-null result wins.
                result = labelView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            LegendItemSymbolModel symbolModel = this._getSymbolModel();
            if (symbolModel != null)
            {
                result = symbolModel._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            // A point inside the item but on neither the label nor the symbol hits the item
            // itself, unless the prediction rejects that result.
            result = new HitTestResult(point, this, this, ElementType.LegendItem, null);
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }
            return null;
        }

        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The transform bracket restores the render state after label styles are applied
            // during measuring.
            render.beginTransform();
            // Creates the faded filtered style before any label style is applied, so the
            // measurements below use the same font state as layout and drawing.
            this._updateFilteredLabelStyle(render);
            // Works on a copy so the caller's size isn't reduced by the padding.
            suggestedSize = suggestedSize.clone();
            var margin = this._getContentPadding();
            if (margin != null)
            {
                suggestedSize.width -= margin.left.value + margin.right.value;
                suggestedSize.height -= margin.top.value + margin.bottom.value;
            }
            ISize measuredSize = new Size(0, 0);
            ISize textSize = new Size(0, 0);
            // Binds the symbol to this item before sizing it, since _calculateSymbolSize may ask
            // the symbol to measure itself.
            this._data._getSymbol()._bindLegendItem(this);
            ISize cellSize = this._measureCellSize(render);
            ISize measuredSymbolSize = this._calculateSymbolSize(render, cellSize);
            // When text overflow is not the enum's default value and the label sits beside the
            // symbol, the label gets only the width left after the symbol and the item spacing.
            // For example, a 100-wide slot with a 19.6-wide symbol and spacing 2 leaves 78.4 for
            // text.
            if (this._textOverflow() != default(GrapeCity.DataVisualization.Options.TextOverflow))
            {
                ISize availableSize = suggestedSize.clone();
                if (this._legendView()._labelPosition() == Position.Left || this._legendView()._labelPosition() == Position.Right)
                {
                    availableSize.width -= measuredSymbolSize.width + this._itemSpace();
                }
                textSize = this._measureLabel(this._labelView, render, availableSize);
            }
            else
            {
                textSize = this._measureLabel(this._labelView, render, suggestedSize);
            }
            // An empty label still takes one text line of height, so the item doesn't collapse
            // vertically.
            if (textSize.width == 0 && textSize.height == 0)
            {
                textSize.height = cellSize.height;
            }
            // For a label beside the symbol, widths add and the taller part sets the height. For
            // example, text 50×14 with symbol 19.6×9.8 and spacing 2 gives 71.6×14. For a label
            // above or below, heights add and the wider part sets the width.
            switch (this._legendView()._labelPosition())
            {
                case Position.Left:
                case Position.Right:
                    measuredSize.width += textSize.width + measuredSymbolSize.width + this._itemSpace();
                    measuredSize.height += measuredSymbolSize.height > textSize.height ? measuredSymbolSize.height : textSize.height;
                    break;
                case Position.Top:
                case Position.Bottom:
                    measuredSize.width += textSize.width > measuredSymbolSize.width ? textSize.width : measuredSymbolSize.width;
                    measuredSize.height += measuredSymbolSize.height + textSize.height + this._itemSpace();
                    break;
            }
            measuredSize.width += margin.left.value + margin.right.value;
            measuredSize.height += margin.top.value + margin.bottom.value;
            // The result is clamped to the padded suggested size, so an item never reports more
            // than it was offered.
            if (measuredSize.width > suggestedSize.width)
            {
                measuredSize.width = suggestedSize.width;
            }
            if (measuredSize.height > suggestedSize.height)
            {
                measuredSize.height = suggestedSize.height;
            }
            render.restoreTransform();
            // Copies are stored so later edits to the returned metrics don't change the sizes that
            // layout relies on.
            this.itemSize = measuredSize.clone();
            this.symbolSize = measuredSymbolSize.clone();
            return new _RectangleViewMetricsResult(measuredSize);
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        private void _setRectangle(IRectangle rectangle)
        {
            this._rect = rectangle;
        }

        private IShape _createShape()
        {
            // The shape is a rectangle centered on the item rectangle's center, with the same
            // width and height and a last argument of 0.
            return new _RectangleShape(this._rect.center.x, this._rect.center.y, this._rect.width, this._rect.height, 0);
        }

        protected override string _getClassName()
        {
            return "gcdv-label";
        }

        private ILegendItemLabelView _getLabelView()
        {
            return this._labelView;
        }

        private LegendItemSymbolModel _getSymbolModel()
        {
            return this._symbolModel;
        }

        private GrapeCity.DataVisualization.Options.IPaddingOption _getContentPadding()
        {
            // Passes zero for every side, so the content-padding arithmetic in _measure and
            // _layoutContent currently adds and subtracts nothing.
            return _PaddingUtility._buildPadding(new double?(0), new double?(0), new double?(0), new double?(0));
        }

        private IStyle _getLabelTextStyle()
        {
            // Built once on first use and then reused. Option text styles are applied in order
            // from broadest to narrowest: configuration, plot area, configuration legend,
            // plot-area legend, this legend view, and finally the item's own text style.
            if (this._labelTextStyle == null)
            {
                _labelTextStyle = _StyleUtility._buildStyle(null);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, _legendView()._option.textStyle);
                _OptionUtility._applyTextStyleOption(_labelTextStyle, this._textStyle());
            }
            return _labelTextStyle;
        }

        private IStyle _getHoverTextStyle()
        {
            // Returns null when the item isn't hovered, so no hover layer is applied then.
            if (!this._isHover())
            {
                return null;
            }
            if (this._hoverTextStyle == null)
            {
                // The hover style layers the configuration legend, the plot-area legend and this
                // legend view's hover styles, in that order, and is cached for later hovers.
                _hoverTextStyle = _StyleUtility._buildStyle(null);
                _OptionUtility._applyTextStyleOption(_hoverTextStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.hoverStyle);
                _OptionUtility._applyTextStyleOption(_hoverTextStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.hoverStyle);
                _OptionUtility._applyTextStyleOption(_hoverTextStyle, _legendView()._option.hoverStyle);
            }
            return _hoverTextStyle;
        }

        protected virtual double _itemSpace()
        {
            // Spacing between symbol and label is taken from the configuration legend first, then
            // the plot-area legend, then this legend's own option, and falls back to 2.
            if (this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.itemSpace != null)
            {
                return this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.itemSpace.value;
            }
            if (this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.itemSpace != null)
            {
                return this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.itemSpace.value;
            }
            if (this._data._legend._option.itemSpace != null)
            {
                return this._data._legend._option.itemSpace.value;
            }
            return 2;
        }

        private ISize _measureCellSize(IRender render)
        {
            render.beginTransform();
            this._applyLegendItemLabelStyle(render);
            // A single "A" in the current label style sets the reference cell. Its larger side
            // becomes a square; for example, an 8×14 measurement gives a 14×14 cell.
            var size = render.measureSingleLineString("A");
            render.restoreTransform();
            double num = GrapeCity.DataVisualization.TypeScript.Math.Max(size.width, size.height);
            return new Size(num, num);
        }

        private ISize _measureLabel(ILegendItemLabelView labelView, IRender render, ISize availableSize)
        {
            // The label is measured with the full layered label style applied, and the render
            // state is restored afterwards.
            render.beginTransform();
            this._applyLegendItemLabelStyle(render);
            var size = labelView._measure(render, availableSize).Size;
            render.restoreTransform();
            return size;
        }

        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            var margin = this._getContentPadding();
            // The plot rectangle is the item rectangle minus content padding; its copy keeps the
            // caller's rectangle unchanged.
            IRectangle plotRectangle = rectangle.clone();
            if (margin != null)
            {
                plotRectangle = new Rect(rectangle.left + margin.left.value, rectangle.top + margin.top.value, rectangle.width - margin.left.value - margin.right.value, rectangle.height - margin.top.value - margin.bottom.value);
            }
            ISize textSize = new Size(0, 0);
            ISize cellSize = this._measureCellSize(render);
            // This is the same object stored by _measure, so the width and height overrides below
            // also change the stored symbolSize.
            ISize itemSymbolSize = this.symbolSize;
            // The label is re-measured against the actual layout rectangle, narrowed by the symbol
            // width and spacing when the label is beside the symbol, just as in _measure.
            if (this._textOverflow() != default(GrapeCity.DataVisualization.Options.TextOverflow))
            {
                IRectangle labelRectangle = plotRectangle.clone();
                if (this._legendView()._labelPosition() == Position.Left || this._legendView()._labelPosition() == Position.Right)
                {
                    labelRectangle.width -= itemSymbolSize.width + this._itemSpace();
                }
                textSize = this._measureLabel(this._labelView, render, labelRectangle.size);
            }
            else
            {
                textSize = this._measureLabel(this._labelView, render, plotRectangle.size);
            }
            if (textSize.width == 0 && textSize.height == 0)
            {
                textSize.height = cellSize.height;
            }
            // A shared legend symbol size from the render context, when present, lets symbols line
            // up across items.
            ISize legendSymbolSize = context._legendSymbolSize;
            double lineHeight;
            double columnWidth;
            switch (this._legendView()._labelPosition())
            {
                case Position.Left:
                    // Label on the left and symbol flush right, each centered vertically in the
                    // line. In a horizontal legend the line takes the whole plot height. Otherwise
                    // a shared symbol width from the context replaces this item's width.
                    lineHeight = GrapeCity.DataVisualization.TypeScript.Math.Max(textSize.height, itemSymbolSize.height);
                    if (this._ownerView._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal)
                    {
                        lineHeight = plotRectangle.height;
                    }
                    else if (legendSymbolSize != null)
                    {
                        itemSymbolSize.width = legendSymbolSize.width;
                    }
                    this._symbolRect = new Rect(plotRectangle.right - itemSymbolSize.width, plotRectangle.top + (lineHeight - itemSymbolSize.height) / 2.0, itemSymbolSize.width, itemSymbolSize.height);
                    // Vertical centering example: with a line height of 14 and a text height of
                    // 10, the label starts 2 below the plot top.
                    this._layoutLabel(render, context, new Rect(plotRectangle.left, plotRectangle.top + (lineHeight - textSize.height) / 2.0, textSize.width, textSize.height));
                    this._setRectangle(new Rect(rectangle.left, rectangle.top, rectangle.width, lineHeight + margin.top.value + margin.bottom.value));
                    break;
                case Position.Right:
                    // Symbol at the left edge and label after it, separated by the item spacing.
                    // For example, with left 10, symbol width 19.6 and spacing 2, the label starts
                    // at 31.6.
                    lineHeight = GrapeCity.DataVisualization.TypeScript.Math.Max(textSize.height, itemSymbolSize.height);
                    if (this._ownerView._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal)
                    {
                        lineHeight = plotRectangle.height;
                    }
                    else if (legendSymbolSize != null)
                    {
                        itemSymbolSize.width = legendSymbolSize.width;
                    }
                    this._symbolRect = new Rect(plotRectangle.left, plotRectangle.top + (lineHeight - itemSymbolSize.height) / 2.0, itemSymbolSize.width, itemSymbolSize.height);
                    this._layoutLabel(render, context, new Rect(plotRectangle.left + itemSymbolSize.width + this._itemSpace(), plotRectangle.top + (lineHeight - textSize.height) / 2.0, textSize.width, textSize.height));
                    // Side positions keep the full given width and set the height to the line
                    // height plus vertical padding.
                    this._setRectangle(new Rect(rectangle.left, rectangle.top, rectangle.width, lineHeight + margin.top.value + margin.bottom.value));
                    break;
                case Position.Top:
                    // Label above symbol, both centered in a column. In a vertical legend the
                    // column takes the full plot width; in a horizontal legend a shared symbol
                    // height from the context replaces this item's height.
                    columnWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(textSize.width, itemSymbolSize.width);
                    if (this._ownerView._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal)
                    {
                        if (legendSymbolSize != null)
                        {
                            itemSymbolSize.height = legendSymbolSize.height;
                        }
                    }
                    else
                    {
                        columnWidth = plotRectangle.width;
                    }
                    // The symbol starts below the label by the text height plus spacing; centering
                    // uses half the leftover column width.
                    this._symbolRect = new Rect(plotRectangle.left + (columnWidth - itemSymbolSize.width) / 2.0, plotRectangle.top + textSize.height + this._itemSpace(), itemSymbolSize.width, itemSymbolSize.height);
                    this._layoutLabel(render, context, new Rect(plotRectangle.left + (columnWidth - textSize.width) / 2.0, plotRectangle.top, textSize.width, textSize.height));
                    // Stacked positions size the item rectangle to the column width and the summed
                    // heights plus padding.
                    this._setRectangle(new Rect(rectangle.left, rectangle.top, columnWidth + margin.left.value + margin.right.value, itemSymbolSize.height + textSize.height + this._itemSpace() + margin.top.value + margin.bottom.value));
                    break;
                case Position.Bottom:
                    // Mirror of the top case: the symbol sits at the plot top and the label below
                    // it, after the spacing.
                    columnWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(textSize.width, itemSymbolSize.width);
                    if (this._ownerView._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal)
                    {
                        if (legendSymbolSize != null)
                        {
                            itemSymbolSize.height = legendSymbolSize.height;
                        }
                    }
                    else
                    {
                        columnWidth = plotRectangle.width;
                    }
                    this._symbolRect = new Rect(plotRectangle.left + (columnWidth - itemSymbolSize.width) / 2.0, plotRectangle.top, itemSymbolSize.width, itemSymbolSize.height);
                    this._layoutLabel(render, context, new Rect(plotRectangle.left + (columnWidth - textSize.width) / 2.0, plotRectangle.top + itemSymbolSize.height + this._itemSpace(), textSize.width, textSize.height));
                    this._setRectangle(new Rect(rectangle.left, rectangle.top, columnWidth + margin.left.value + margin.right.value, itemSymbolSize.height + textSize.height + this._itemSpace() + margin.top.value + margin.bottom.value));
                    break;
            }
            render.restoreTransform();
        }

        private void _layoutLabel(IRender render, IRenderContext context, IRectangle rectangle)
        {
            render.beginTransform();
            // The label style is applied before the label view lays itself out, so its layout uses
            // the same font state as measuring and drawing.
            this._applyLegendItemLabelStyle(render);
            this._labelView._layout(render, rectangle, context);
            render.restoreTransform();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            // The label is drawn before the symbol, inside one transform bracket that restores
            // state afterwards.
            this._renderLabel(render, context);
            this._renderSymbol(render, context);
            render.restoreTransform();
        }

        private void _renderLabel(IRender render, IRenderContext context)
        {
            render.beginTransform();
            this._applyLegendItemLabelStyle(render);
            this._labelView._render(render, context);
            render.restoreTransform();
        }

        private void _renderSymbol(IRender render, IRenderContext context)
        {
            ILegendSymbolView symbolView = this._data._getSymbol();
            if (symbolView != null)
            {
                symbolView.render(render, this._symbolRectangle(), context);
            }
        }

        private void _updateFilteredLabelStyle(IRender render)
        {
            // Runs only for filtered-out data without an existing filtered style, so a style built
            // from options isn't replaced.
            if (!this._data._filtered || this._filteredLabelStyle != null)
            {
                return;
            }
            _filteredLabelStyle = _StyleUtility._buildStyle(null);
            IStyle labelStyle = this._getLabelTextStyle();
            // Falls back to the renderer's current fill when the label style sets none, then
            // derives the faded fill with the color utility and 0.5.
            string textFill = labelStyle.textFill != null ? labelStyle.textFill : render.textFill;
            string fadedFill = _ColorUtility._toStringColor(textFill, 0.5);
            if (fadedFill != null)
            {
                this._filteredLabelStyle.textFill = fadedFill;
            }
        }

        protected void _applyLegendItemLabelStyle(IRender render)
        {
            // The layers are applied in a fixed order: base style, then the filtered-out style
            // (only while filtered), then the hover style (only while hovered).
            IStyle labelStyle = this._getLabelTextStyle();
            IStyle filteredOut = this._getFilteredOutLabelStyle();
            IStyle hover = this._getHoverTextStyle();
            _StyleUtility._applyAllStyle(render, labelStyle);
            _StyleUtility._applyAllStyle(render, filteredOut);
            _StyleUtility._applyAllStyle(render, hover);
        }

        protected virtual ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            // A set data size with a visible symbol lets the symbol measure itself. Otherwise the
            // height is 0.7 of the label height and the width is twice that, at least 16. For
            // example, height 20 gives 28×14 and height 10 gives 16×7. A zero label height gives
            // 16×16.
            double symbolSize = 16;
            if (this._data._size.HasValue && this._data._getSymbol()._showSymbol())
            {
                return this._data._getSymbol()._measureSymbolSize(render, this._data._size.Value);
            }
            if (labelSize.height > 0)
            {
                symbolSize = labelSize.height * 0.7;
                return new Size(GrapeCity.DataVisualization.TypeScript.Math.Max(2 * symbolSize, 16), symbolSize);
            }
            return new Size(symbolSize, symbolSize);
        }
    }
}
