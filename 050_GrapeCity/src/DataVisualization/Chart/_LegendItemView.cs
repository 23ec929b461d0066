/*
 * Represents one itemized legend entry, made of a label view and a symbol whose sizes come from
 * the item's data model and layered legend options. _measure computes the symbol and label sizes
 * and stores them in itemSize and symbolSize. _layout then reads the stored symbol size, places
 * the symbol and label rectangles around the label position and sets the item rectangle. Drawing
 * renders into those rectangles, so the three must run in that order. Hover and selection flags
 * live here, with hover changes passed to the label, and text styles are built lazily and cached.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using ElementType = GrapeCity.DataVisualization.Options.ElementType;

    public class _LegendItemView : _BaseView<IItemizedLegendContentView>, ILegendItemView, IView, IQueryInterface, IHoverView, ISelectingView, IRectangleViewMetrics, ILegendItemModel, IViewModel, IModel, IShapeModel
    {
        private bool _selected;
        private bool _hover;
        /// <summary>
        /// Stays the shared read-only rectangle until layout calls _setRectangle, so hit tests and
        /// shapes before layout use that placeholder.
        /// </summary>
        private IRectangle _rect = Rect.ReadOnlyRect;
        private IRectangle _symbolRect;

        /// <summary>
        /// Created either by _setFilteredOutLabelStyleByOption or by _initFilteredOutLabelStyle,
        /// whichever runs first; the other then builds on or keeps it.
        /// </summary>
        private IStyle _filteredOutStyle;
        private IStyle _filteredoutSymbolStyle;
        private IStyle _labelStyle;
        private IStyle _hoverStyle;

        private IItemizedLegendItemDataModel _dataModel;
        private ILegendItemLabelView _label;
        private _MeasurableView _symbol;

        private ISize _itemSize;
        private ISize _symbolSize;

        /// <summary>
        /// The label view comes from the data model's own builder, so each kind of legend item data
        /// can supply its label type.
        /// </summary>
        public _LegendItemView(IItemizedLegendContentView ownerView, IItemizedLegendItemDataModel data) : base(ownerView)
        {
            _data = data;
            _label = data._getLegendItemLabelViewBuilder()._buildLegendItemLabelView(this);
            _symbol = new _MeasurableView(this);
        }

        /// <summary>
        /// Keeps the label's hover state in step with the item; called only when the flag really
        /// changes.
        /// </summary>
        protected void _onHoverChanged()
        {
            _label._updateHover(_isHover());
        }

        public GrapeCity.DataVisualization.Options.ElementType type { get { return ElementType.LegendItem; } }

        public IViewModel parent { get { return _legendView(); } }

        public string title { get { return _data._title(); } }

        public double? size { get { return _data._size; } }

        public IColor color { get { return _data._color(); } }

        public string shape { get { return _data._shape; } }

        public ILegendItemLabelModel label { get { return _getLabelView(); } }

        public ILegendItemSymbolModel symbol { get { return _getSymbolView(); } }

        public bool visible { get { return _visible; } set { _visible = value; } }

        public bool selected
        {
            get
            {
                return _isSelected();
            }
            set
            {
                _updateSelected(value);
            }
        }
        public bool hover
        {
            get
            {
                return _isHover();
            }
            set
            {
                _updateHover(value);
            }
        }

        /// <summary>
        /// Only point-based legend items have related models: the point views they stand for in the
        /// legend's plot area. Any other data model yields an empty list.
        /// </summary>
        public List<IViewModel> relatedModels()
        {
            var data = _data;
            if (data is _ItemizedPointLegendItemDataModel)
            {
                return (data as _ItemizedPointLegendItemDataModel)._getRelatedPointViews(_legendView()._getPlotAreaView()).asArray<IViewModel>();
            }

            return new List<IViewModel>();
        }

        public bool _isSelected()
        {
            return _selected;
        }

        /// <summary>
        /// Unlike _updateHover, a selection change triggers no callback.
        /// </summary>
        public void _updateSelected(bool value)
        {
            if (_selected == value)
            {
                return;
            }

            _selected = value;
        }

        public bool _isHover()
        {
            return _hover;
        }

        /// <summary>
        /// Equal values return early, so the label is notified only on an actual change.
        /// </summary>
        public void _updateHover(bool value)
        {
            if (_hover == value)
            {
                return;
            }

            _hover = value;
            _onHoverChanged();
        }

        /// <summary>
        /// A new single-item list on every read, built from the current item rectangle.
        /// </summary>
        public List<IShape> shapes
        {
            get
            {
                return new List<IShape> { _getShape() };
            }
        }

        /// <summary>
        /// Answers with this view for the three legend and shape interface names; any other name
        /// goes to the base view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IShapeModel" || name == "ILegendItemModel" || name == "ILegendItemView")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        public IItemizedLegendItemDataModel _data
        {
            get { return _dataModel; }
            private set { _dataModel = value; }
        }
        public ISize itemSize
        {
            get { return _itemSize; }
            set { _itemSize = value; }
        }
        public ISize symbolSize
        {
            get { return _symbolSize; }
            set { _symbolSize = value; }
        }

        /// <summary>
        /// A null option leaves the style untouched. Repeated calls layer each option onto the same
        /// lazily created style.
        /// </summary>
        public void _setFilteredOutLabelStyleByOption(ITextStyleOption option)
        {
            if (option == null)
            {
                return;
            }

            if (_filteredOutStyle == null)
            {
                _filteredOutStyle = _StyleUtility._buildStyle();
            }

            _OptionUtility._applyTextStyleOption(_filteredOutStyle, option);
        }

        /// <summary>
        /// Yields the filtered-out style only while the data model is marked filtered, and null
        /// otherwise.
        /// </summary>
        public IStyle _getFilteredOutLabelStyle()
        {
            if (_data._filtered)
            {
                return _filteredOutStyle;
            }

            return null;
        }

        public IStyle _filteredOutSymbolStyle
        {
            get { return _filteredoutSymbolStyle; }
            set { _filteredoutSymbolStyle = value; }
        }

        public IRectangle _rectangle()
        {
            return _rect;
        }

        public IRectangle _symbolRectangle()
        {
            return _symbolRect;
        }

        public void _initWithOption(ILegendItemOption option)
        {
            _data._applyOption(option);
        }

        public ITextStyleOption _textStyle()
        {
            if (_data._getOption() != null)
            {
                return _data._getOption().textStyle;
            }

            return null;
        }

        public _ItemizedLegendView _legendView()
        {
            return _ownerView._itemizedLegendView();
        }

        /// <summary>
        /// Turns the first item padding found in the option chain into a margin, or returns null
        /// when no level sets one.
        /// </summary>
        public IMargin _itemMargin()
        {
            var padding = _itemMarginPaddingOption();
            if (padding == null)
            {
                return null;
            }

            return new _Margin(padding.left.value, padding.top.value, padding.right.value, padding.bottom.value);
        }

        /// <summary>
        /// Precedence, most specific first: this legend's option, then the plot area's legend
        /// option, then the config's legend option.
        /// </summary>
        private IPaddingOption _itemMarginPaddingOption()
        {
            IPaddingOption itemPadding = _data._legend._option.itemPadding;
            if (itemPadding != null)
            {
                return itemPadding;
            }

            var plotAreaView = _legendView()._getPlotAreaView();
            itemPadding = plotAreaView._getDefinition()._plotAreaOption.legend.itemPadding;
            if (itemPadding != null)
            {
                return itemPadding;
            }

            itemPadding = plotAreaView._getDefinition()._dvConfigOption.legend.itemPadding;
            if (itemPadding != null)
            {
                return itemPadding;
            }

            return null;
        }

        public TextOverflow _textOverflow()
        {
            return _getLabelView()._textOverflow();
        }

        /// <summary>
        /// A different z-level never hits. Points outside the item rectangle go to the base view.
        /// Inside, the label is tried first, then the symbol, and only if neither matches is the
        /// item itself reported, and then only when the prediction accepts it.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            IRectangle rect = _rectangle();
            if (rect == null || !rect.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            HitTestResult hitTestResult;
            ILegendItemLabelView label = _getLabelView();
            if (label != null)
            {
                hitTestResult = label._hitTest(point, currentZLevel, prediction);
                if (hitTestResult != null)
                {
                    return hitTestResult;
                }
            }

            var symbol = _getSymbolView();
            if (symbol != null)
            {
                hitTestResult = symbol._hitTest(point, currentZLevel, prediction);
                if (hitTestResult != null)
                {
                    return hitTestResult;
                }
            }

            hitTestResult = new HitTestResult(point, this, this, ElementType.LegendItem, null);
            if (prediction == null || prediction.predicate(hitTestResult))
            {
                return hitTestResult;
            }

            return null;
        }

        /// <summary>
        /// The caller's size is cloned before shrinking it, so the suggested size it passed stays
        /// unchanged. The results are kept in itemSize and symbolSize for _layoutContent.
        /// </summary>
        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            render.beginTransform();
            // Must run before any label measuring, because _applyLegendItemLabelStyle applies the
            // filtered-out style.
            _initFilteredOutLabelStyle(render);
            suggestedSize = suggestedSize.clone();

            // _getItemPadding builds an all-zero padding, so these subtractions and the later
            // additions leave the sizes as they are.
            IPaddingOption itemMargin = _getItemPadding();
            if (itemMargin != null)
            {
                suggestedSize.width -= itemMargin.left.value + itemMargin.right.value;
                suggestedSize.height -= itemMargin.top.value + itemMargin.bottom.value;
            }

            ISize itemSize = new Size(0, 0);
            ISize labelSize;
            // Binds the symbol to this item before its size is asked for in _calculateSymbolSize.
            _data._getSymbol()._bindLegendItem(this);
            // A square whose side is the larger of the width and height of a measured "A" under
            // the label style.
            ISize symbolFont = _getSymbolFont(render);
            ISize symbolSize = _calculateSymbolSize(render, symbolFont);

            if (_textOverflow() != TextOverflow.FontAutoAdjustment)
            {
                ISize labelAvailableSize = suggestedSize.clone();
                // With the label beside the symbol, the label loses the symbol width plus spacing.
                // For example, width 200, symbol 16 and space 2 leave 182.
                if (_legendView()._labelPosition() == Position.Left || _legendView()._labelPosition() == Position.Right)
                {
                    labelAvailableSize.width -= symbolSize.width + _itemSpace();
                }

                labelSize = _measureLabel(_label, render, labelAvailableSize);
            }
            else
            {
                // With font auto adjustment the label is given the whole suggested size.
                labelSize = _measureLabel(_label, render, suggestedSize);
            }

            // An empty label still takes one symbol-font height, so the item keeps a usable
            // height.
            if (labelSize.width == 0 && labelSize.height == 0)
            {
                labelSize.height = symbolFont.height;
            }

            // Beside means the widths add up and the taller part sets the height. For example, a
            // 50x12 label, a 16x8 symbol and space 2 give 68x12. Stacked means the heights add up
            // and the wider part sets the width.
            switch (_legendView()._labelPosition())
            {
                case Position.Left:
                case Position.Right:
                    itemSize.width += labelSize.width + symbolSize.width + _itemSpace();
                    itemSize.height += symbolSize.height > labelSize.height ? symbolSize.height : labelSize.height;
                    break;
                case Position.Top:
                case Position.Bottom:
                    itemSize.width += labelSize.width > symbolSize.width ? labelSize.width : symbolSize.width;
                    itemSize.height += symbolSize.height + labelSize.height + _itemSpace();
                    break;
            }

            // Uses itemMargin without a null check, relying on _getItemPadding always returning a
            // padding.
            itemSize.width += itemMargin.left.value + itemMargin.right.value;
            itemSize.height += itemMargin.top.value + itemMargin.bottom.value;

            // The result is clamped to the available size after padding, so a long label cannot
            // make the item exceed it.
            if (itemSize.width > suggestedSize.width)
            {
                itemSize.width = suggestedSize.width;
            }

            if (itemSize.height > suggestedSize.height)
            {
                itemSize.height = suggestedSize.height;
            }

            render.restoreTransform();
            // Clones are stored so that later changes to the returned metrics do not alter the
            // cached sizes.
            this.itemSize = itemSize.clone();
            this.symbolSize = symbolSize.clone();
            return new _RectangleViewMetricsResult(itemSize);
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
        }

        private void _setRectangle(IRectangle rectangle)
        {
            _rect = rectangle;
        }

        private IShape _getShape()
        {
            return new _RectangleShape(_rect.center.x, _rect.center.y, _rect.width, _rect.height, 0);
        }

        protected override string _getClassName()
        {
            return "gcdv-label";
        }

        private ILegendItemLabelView _getLabelView()
        {
            return _label;
        }

        private _MeasurableView _getSymbolView()
        {
            return _symbol;
        }

        private IPaddingOption _getItemPadding()
        {
            // Item padding is fixed at zero here, independent of the option-based _itemMargin.
            return _PaddingUtility._buildPadding(0, 0, 0, 0);
        }

        /// <summary>
        /// Cached after the first call. Text style options are applied from general to specific:
        /// config, plot area, config legend, plot area legend, this legend view, and finally the
        /// item's own option. Each later one is applied on top.
        /// </summary>
        private IStyle _getLabelStyleWithDefaultInitialize()
        {
            if (_labelStyle != null)
            {
                return _labelStyle;
            }

            _labelStyle = _StyleUtility._buildStyle();
            _OptionUtility._applyTextStyleOption(_labelStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(_labelStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(_labelStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(_labelStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(_labelStyle, _legendView()._option.textStyle);
            _OptionUtility._applyTextStyleOption(_labelStyle, _textStyle());

            return _labelStyle;
        }

        /// <summary>
        /// Returns null when the item is not hovered, so no hover style is applied. Otherwise the
        /// style is built once from config legend, plot area legend and legend view hover styles.
        /// </summary>
        private IStyle _getHoverStyleWithDefaultInitialize()
        {
            if (!_isHover())
            {
                return null;
            }

            if (_hoverStyle != null)
            {
                return _hoverStyle;
            }

            _hoverStyle = _StyleUtility._buildStyle();
            _OptionUtility._applyTextStyleOption(_hoverStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.hoverStyle);
            _OptionUtility._applyTextStyleOption(_hoverStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.hoverStyle);
            _OptionUtility._applyTextStyleOption(_hoverStyle, _legendView()._option.hoverStyle);

            return _hoverStyle;
        }

        /// <summary>
        /// Precedence here runs config legend, then plot area legend, then this legend's option.
        /// That is the reverse of the item padding lookup. Without any of them the default is 2.
        /// </summary>
        protected virtual double _itemSpace()
        {
            if (_legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.itemSpace != null)
            {
                return _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.itemSpace.value;
            }

            if (_legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.itemSpace != null)
            {
                return _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.itemSpace.value;
            }

            if (_data._legend._option.itemSpace != null)
            {
                return _data._legend._option.itemSpace.value;
            }

            return 2;
        }

        private ISize _getSymbolFont(IRender render)
        {
            ISize size;
            render.beginTransform();
            _applyLegendItemLabelStyle(render);
            size = render.measureSingleLineString("A");
            render.restoreTransform();
            var max = Math.max(size.width, size.height);
            return new Size(max, max);
        }

        /// <summary>
        /// Measures inside its own transform with the label style applied, so the sizes match the
        /// fonts used when drawing.
        /// </summary>
        private ISize _measureLabel(ILegendItemLabelView label, IRender render, ISize suggestedSize)
        {
            render.beginTransform();
            _applyLegendItemLabelStyle(render);
            ISize size = label._measure(render, suggestedSize)._size;

            render.restoreTransform();
            return size;
        }

        /// <summary>
        /// Relies on symbolSize stored by _measure; calling it before _measure leaves that value
        /// unset.
        /// </summary>
        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            IPaddingOption itemMargin = _getItemPadding();
            IRectangle contentRect = rectangle.clone();
            if (itemMargin != null)
            {
                contentRect = new Rect(rectangle.left + itemMargin.left.value, rectangle.top + itemMargin.top.value, rectangle.width - itemMargin.left.value - itemMargin.right.value, rectangle.height - itemMargin.top.value - itemMargin.bottom.value);
            }

            ISize labelSize;
            ISize symbolFont = _getSymbolFont(render);
            ISize symbolSize = this.symbolSize;

            // Mirrors _measure so the label is measured again against the actual content
            // rectangle.
            if (_textOverflow() != TextOverflow.FontAutoAdjustment)
            {
                IRectangle labelRect = contentRect.clone();
                if (_legendView()._labelPosition() == Position.Left || _legendView()._labelPosition() == Position.Right)
                {
                    labelRect.width -= symbolSize.width + _itemSpace();
                }

                labelSize = _measureLabel(_label, render, labelRect.size);
            }
            else
            {
                labelSize = _measureLabel(_label, render, contentRect.size);
            }

            if (labelSize.width == 0 && labelSize.height == 0)
            {
                labelSize.height = symbolFont.height;
            }

            ISize contextSymbolSize = context._legendSymbolSize;
            double crossMeasurement;
            switch (_legendView()._labelPosition())
            {
                // The symbol is at the right and the label at the left, both centred vertically
                // within crossMeasurement. For example, crossMeasurement 20 and symbol height 8
                // put the symbol 6 below the content top. A horizontal legend uses the full
                // content height. Otherwise the render context's shared symbol width is used, so
                // symbols line up across rows.
                case Position.Left:
                    crossMeasurement = Math.max(labelSize.height, symbolSize.height);
                    if (_ownerView._orientation() == LegendOrientation.Horizontal)
                    {
                        crossMeasurement = contentRect.height;
                    }
                    else if (contextSymbolSize != null)
                    {
                        symbolSize.width = contextSymbolSize.width;
                    }

                    _symbolRect = new Rect(contentRect.right - symbolSize.width, contentRect.top + (crossMeasurement - symbolSize.height) / 2, symbolSize.width, symbolSize.height);
                    _layoutLabel(render, context, new Rect(contentRect.left, contentRect.top + (crossMeasurement - labelSize.height) / 2, labelSize.width, labelSize.height));
                    // Width is kept from the given rectangle, while height shrinks to the cross
                    // measurement plus vertical padding.
                    _setRectangle(new Rect(rectangle.left, rectangle.top, rectangle.width, crossMeasurement + itemMargin.top.value + itemMargin.bottom.value));
                    break;
                // Same as Left, but the symbol is at the left edge and the label starts after the
                // symbol width plus item spacing.
                case Position.Right:
                    crossMeasurement = Math.max(labelSize.height, symbolSize.height);
                    if (_ownerView._orientation() == LegendOrientation.Horizontal)
                    {
                        crossMeasurement = contentRect.height;
                    }
                    else if (contextSymbolSize != null)
                    {
                        symbolSize.width = contextSymbolSize.width;
                    }

                    _symbolRect = new Rect(contentRect.left, contentRect.top + (crossMeasurement - symbolSize.height) / 2, symbolSize.width, symbolSize.height);
                    _layoutLabel(render, context, new Rect(contentRect.left + symbolSize.width + _itemSpace(), contentRect.top + (crossMeasurement - labelSize.height) / 2, labelSize.width, labelSize.height));
                    _setRectangle(new Rect(rectangle.left, rectangle.top, rectangle.width, crossMeasurement + itemMargin.top.value + itemMargin.bottom.value));
                    break;
                // Label above symbol, both centred horizontally within crossMeasurement. A
                // vertical legend uses the full content width, while a horizontal one takes the
                // context's shared symbol height.
                case Position.Top:
                    crossMeasurement = Math.max(labelSize.width, symbolSize.width);
                    if (_ownerView._orientation() != LegendOrientation.Horizontal)
                    {
                        crossMeasurement = contentRect.width;
                    }
                    else if (contextSymbolSize != null)
                    {
                        symbolSize.height = contextSymbolSize.height;
                    }

                    _symbolRect = new Rect(contentRect.left + (crossMeasurement - symbolSize.width) / 2, contentRect.top + labelSize.height + _itemSpace(), symbolSize.width, symbolSize.height);
                    _layoutLabel(render, context, new Rect(contentRect.left + (crossMeasurement - labelSize.width) / 2, contentRect.top, labelSize.width, labelSize.height));
                    // The final rectangle has the cross measurement as width and the stacked
                    // label, symbol and spacing as height, plus padding.
                    _setRectangle(new Rect(rectangle.left, rectangle.top, crossMeasurement + itemMargin.left.value + itemMargin.right.value, symbolSize.height + labelSize.height + _itemSpace() + itemMargin.top.value + itemMargin.bottom.value));
                    break;
                // Like Top, but the symbol is first and the label sits below it after the item
                // spacing.
                case Position.Bottom:
                    crossMeasurement = Math.max(labelSize.width, symbolSize.width);
                    if (_ownerView._orientation() != LegendOrientation.Horizontal)
                    {
                        crossMeasurement = contentRect.width;
                    }
                    else if (contextSymbolSize != null)
                    {
                        symbolSize.height = contextSymbolSize.height;
                    }

                    _symbolRect = new Rect(contentRect.left + (crossMeasurement - symbolSize.width) / 2, contentRect.top, symbolSize.width, symbolSize.height);
                    _layoutLabel(render, context, new Rect(contentRect.left + (crossMeasurement - labelSize.width) / 2, contentRect.top + symbolSize.height + _itemSpace(), labelSize.width, labelSize.height));
                    _setRectangle(new Rect(rectangle.left, rectangle.top, crossMeasurement + itemMargin.left.value + itemMargin.right.value, symbolSize.height + labelSize.height + _itemSpace() + itemMargin.top.value + itemMargin.bottom.value));
                    break;
            }

            render.restoreTransform();
        }

        private void _layoutLabel(IRender render, IRenderContext context, IRectangle rectangle)
        {
            render.beginTransform();
            _applyLegendItemLabelStyle(render);
            _label._layout(render, rectangle, context);
            render.restoreTransform();
        }

        /// <summary>
        /// Label first, then symbol, inside one transform so style changes do not leak to sibling
        /// views.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _drawLegendItemLabel(render, context);
            _drawLegendItemSymbol(render, context);
            render.restoreTransform();
        }

        private void _drawLegendItemLabel(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyLegendItemLabelStyle(render);
            _label._render(render, context);
            render.restoreTransform();
        }

        /// <summary>
        /// The symbol is drawn into the rectangle chosen during layout, and nothing is drawn when
        /// the data model has no symbol.
        /// </summary>
        private void _drawLegendItemSymbol(IRender render, IRenderContext context)
        {
            ILegendSymbolView legendSymbolView = _data._getSymbol();
            if (legendSymbolView != null)
            {
                legendSymbolView.render(render, _symbolRectangle(), context);
            }
        }

        /// <summary>
        /// Does nothing for unfiltered items or when a filtered-out style already exists, for
        /// example one set from an option. The text fill comes from the label style's fill or, if
        /// unset, the render's current fill, passed through _ColorUtility._toStringColor with 0.5.
        /// A null result leaves the fill unset.
        /// </summary>
        private void _initFilteredOutLabelStyle(IRender render)
        {
            if (!_data._filtered || _filteredOutStyle != null)
            {
                return;
            }

            _filteredOutStyle = _StyleUtility._buildStyle();
            IStyle labelStyle = _getLabelStyleWithDefaultInitialize();
            string fontColor = labelStyle.textFill != null ? labelStyle.textFill : render.textFill;
            string filteredOutColor = _ColorUtility._toStringColor(fontColor, 0.5d);
            if (filteredOutColor != null)
            {
                _filteredOutStyle.textFill = filteredOutColor;
            }
        }

        /// <summary>
        /// The three layers go on in a fixed order (base label style, filtered-out, then hover), so
        /// hover is applied last. The last two are null when not filtered or not hovered.
        /// </summary>
        protected void _applyLegendItemLabelStyle(IRender render)
        {
            _StyleUtility._applyAllStyle(render, _getLabelStyleWithDefaultInitialize());
            _StyleUtility._applyAllStyle(render, _getFilteredOutLabelStyle());
            _StyleUtility._applyAllStyle(render, _getHoverStyleWithDefaultInitialize());
        }

        /// <summary>
        /// An explicit data size with a visible symbol lets the symbol measure itself. Otherwise, a
        /// positive font height h gives a symbol 0.7h tall and at least 16 wide. For example, h 20
        /// gives 28x14 and h 10 gives 16x7. A zero height falls back to 16x16.
        /// </summary>
        protected virtual ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            double defaultSize = 16d;
            if (_data._size.HasValue && _data._getSymbol()._showSymbol())
            {
                return _data._getSymbol()._measureSymbolSize(render, _data._size.Value);
            }

            if (labelSize.height > 0)
            {
                double symbolHeight = labelSize.height * 0.7d;
                return new Size(Math.max(2d * symbolHeight, 16d), symbolHeight);
            }

            return new Size(defaultSize, defaultSize);
        }
    }
}
