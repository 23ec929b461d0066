/*
 * Lays out, draws and hit-tests one node of a tree map, recursing into child nodes of the same
 * type. Layout stores the node's rectangle, reserves a header strip for the label when the node
 * has children, and splits the rest among the visible children with a squarified layout, calling
 * each child's _layout on its slice. Label text is built from a template and cached. The label
 * view that controls whether a header exists is only created in
 * _afterApplyConditionFormattingRules, so that must run before layout. Drawing and hit testing go
 * through a display pipeline holding this view, and descend into children.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using _TS = GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// tree map 的 point view
    /// </summary>
    public class _TreeMapPointView : _BaseHierarchicalPointView<ITreeMapPlotView, ITreeMapPointView>, ITreeMapPointView, IDisplayable
    {
        /// <summary>
        /// Pipeline built in the constructor over this view alone; _drawView flushes it and
        /// _hitTest asks it for containment.
        /// </summary>
        private readonly DisplayablePipeLine _displayablePipeLine;

        /// <summary>
        /// 缓存的视觉值
        /// </summary>
        private double? _visualValueCache;

        /// <summary>
        /// 判断显示与隐藏
        /// </summary>
        private bool? _policyVisibleCache;

        /// <summary>
        /// Cached label text; null means not yet evaluated, so an empty string is cached too and
        /// not evaluated again.
        /// </summary>
        private string _labelCache;

        /// <summary>
        /// 是否是叶子节点
        /// </summary>
        private bool _leaf;

        /// <summary>
        /// Label view, or null when the label text is null or empty; a node with children gets a
        /// header only when this is set.
        /// </summary>
        private ITreeMapLabelView _treeMapLabelView;

        /// <summary>
        /// 初始化一个新的<see cref="_TreeMapPointView"/>类
        /// </summary>
        public _TreeMapPointView(ITreeMapPlotView plotView, ITreeMapPointView parentPointView, IBaseHierarchicalPointDataModel data, IPointStyleBuilder pointStyleBuilder)
            : base(plotView, parentPointView, data, pointStyleBuilder)
        {
            _labelCache = null;

            _leaf = false;

            _headerHeight = 0;

            _hiddenHeader = false;

            _internalShape = new _RectangleShape(0, 0, 0, 0, 0);

            _rectInfo = new Rect(0, 0, 0, 0);

            _labelStyle = new _StyleOption(null, false);

            // The pipeline wraps only this instance, so it is built last, after every field it may
            // read has been given its starting value.
            _displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }

        /// <summary>
        /// 形状
        /// </summary>
        public _RectangleShape _internalShape { get; set; }

        /// <summary>
        /// 矩形信息
        /// </summary>
        public IRectangle _rectInfo { get; set; }

        /// <summary>
        /// header的高度
        /// </summary>
        public double _headerHeight { get; set; }

        /// <summary>
        /// 是否隐藏header
        /// </summary>
        public bool _hiddenHeader { get; set; }

        /// <summary>
        /// label 的样式
        /// </summary>
        public IStyleOption _labelStyle { get; set; }

        /// <summary>
        /// 形状
        /// </summary>
        public override IShape _shape()
        {
            // Returns a clone so callers cannot change the stored shape; a null shape is returned
            // as null.
            return _internalShape == null ? _internalShape : _internalShape.clone();
        }

        /// <summary>
        /// 创造子视图
        /// </summary>
        protected override IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel)
        {
            // Children share the owner plot view and take this node as parent; the null style
            // builder is passed as-is.
            return new _TreeMapPointView(_ownerView, this, dataModel, null);
        }

        /// <summary>
        /// 创建LabelView
        /// </summary>
        protected ITreeMapLabelView _createLabelView()
        {
            var label = _getLabel();

            // No label text means no label view, and so no header strip during layout.
            if (label == null || label == "")
            {
                return null;
            }

            return new _TreeMapLabelView(this, label);
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public ITreeMapPointView _clone()
        {
            // The copy has no parent, and only the cloned shape and _visible are set explicitly on
            // it.
            return new _TreeMapPointView(_ownerView, null, _getHierarchicalPointDataModel(), null)
            {
                _internalShape = _internalShape.clone() as _RectangleShape,

                _visible = _visible
            };
        }

        /// <summary>
        /// 矩形
        /// </summary>
        public override IRectangle _rectangle()
        {
            // Converts the center-based shape to a left/top rectangle, e.g. center (50,30) with
            // size 20x10 gives Rect(40,25,20,10).
            return new Rect(_internalShape.center.x - _internalShape.size.width * 0.5, _internalShape.center.y - _internalShape.size.height * 0.5, _internalShape.size.width, _internalShape.size.height);
        }

        /// <summary>
        /// 获取adorner的位置信息
        /// </summary>
        public override List<IPoint> _getAdornerLocations()
        {
            return _createAdornerLocations();
        }

        /// <summary>
        /// 计算矩形数组
        /// </summary>
        private List<IRectangle> _squarify(IRectangle rectangle, double scale, int startIndex, List<ITreeMapPointView> pointViews)
        {
            // Builds one row (or column) of rectangles starting at startIndex, adding items while
            // the first item's aspect ratio gets closer to 1. The first pass is always accepted
            // because bestRatio starts at 0, so a valid startIndex yields at least one rectangle.
            var rects = new List<IRectangle>();
            double sum = 0, bestRatio = 0;
            int index = startIndex;

            while (index < pointViews.Count)
            {
                ITreeMapPointView pointView = pointViews[index];
                double width = 0, height = 0;
                // When the area is wider than tall, items stack as a column along the left edge
                // with a shared width; otherwise they form a row along the top with a shared
                // height.
                bool vertical = rectangle.height < rectangle.width;

                if (vertical)
                {
                    sum += pointView._getVisualValue();

                    width = sum * scale / rectangle.height;

                    // The shared width follows from the running value sum, e.g. a 10x4 area with
                    // scale 4 and first value 6 gives width 6*4/4=6 and height 6*4/6=4.
                    height = pointViews[startIndex]._getVisualValue() * scale / width;
                }
                else
                {
                    sum += pointView._getVisualValue();

                    height = sum * scale / rectangle.width;

                    width = pointViews[startIndex]._getVisualValue() * scale / height;
                }

                // Only the first item of the row is measured; the ratio is always 1 or more.
                double ratio = height > width ? height / width : width / height;

                // Stops once adding the next item no longer improves the ratio. In the 10x4
                // example, adding value 3 gives width 9, height 2.67, ratio 3.375, which is worse
                // than 1.5, so only the 6x4 rectangle is returned.
                if (bestRatio != 0 && !(_TS.Math.abs(ratio - 1) < _TS.Math.abs(bestRatio - 1)))
                {
                    return rects;
                }

                bestRatio = ratio;

                // Clears the previous attempt; the rectangles are rebuilt for the whole row every
                // time an item is added.
                _TS.ArrayExtension.setLength(rects, 0);

                if (vertical)
                {
                    for (int itemIndex = startIndex; itemIndex <= index; itemIndex++)
                    {
                        double itemHeight = pointViews[itemIndex]._getVisualValue() * scale / width;

                        if (itemIndex == startIndex)
                        {
                            rects.Add(new Rect(rectangle.left, rectangle.top, width, itemHeight));
                        }
                        else
                        {
                            // Each later item sits directly below the previous one in the column.
                            IRectangle previous = rects[itemIndex - startIndex - 1];

                            rects.Add(new Rect(previous.left, previous.bottom, width, itemHeight));
                        }
                    }
                }
                else
                {
                    for (int itemIndex = startIndex; itemIndex <= index; itemIndex++)
                    {
                        double itemWidth = pointViews[itemIndex]._getVisualValue() * scale / height;

                        if (itemIndex == startIndex)
                        {
                            rects.Add(new Rect(rectangle.left, rectangle.top, itemWidth, height));
                        }
                        else
                        {
                            // Each later item sits directly to the right of the previous one in
                            // the row.
                            IRectangle previous = rects[itemIndex - startIndex - 1];

                            rects.Add(new Rect(previous.right, previous.top, itemWidth, height));
                        }
                    }
                }

                index += 1;
            }

            return rects;
        }

        /// <summary>
        /// 是否存在header
        /// </summary>
        public bool _hasHeader()
        {
            // True only when a label view exists and the node has children; this matches the
            // header condition used in layout and drawing.
            return this._treeMapLabelView != null ? _children.Count > 0 : false;
        }

        private double _calcHeaderHeight(ISize labelSize)
        {
            // Header strip is 1.5 times the label height, e.g. a 12-unit label gives an 18-unit
            // header.
            return labelSize.height * 1.5;
        }

        /// <summary>
        /// 计算header的矩形
        /// </summary>
        public IRectangle _calcHeaderRectBy(IRectangle parentRect)
        {
            // Scales the header height from layout space into the given rectangle's space, e.g.
            // header 18 in a 90-high layout rect drawn at 45 high gives 9; a zero layout height
            // gives 0.
            var by = parentRect.clone();

            by.height = _rectInfo.height != 0 ? _headerHeight * by.height / _rectInfo.height : 0;

            return by;
        }

        /// <summary>
        /// 布局
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Keeps the layout-space rectangle; _calcShape and the header scaling use it as the
            // reference for later mapping.
            _rectInfo = rectangle.clone();

            _internalShape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(rectangle);

            // Leaf status is recomputed every layout and may be forced on below when the header
            // does not fit or no child has value.
            _leaf = _children.Count <= 0;

            // Clears the cached policy result so visibility is checked again against the new
            // layout.
            _policyVisibleCache = null;

            // Under an invisible parent the children are not laid out and _afterShapeChanged is
            // not called.
            if (_parentPointView != null && _parentPointView._isVisible() == false)
            {
                return;
            }

            if (_children.Count > 0)
            {
                // Sorts children by descending visual value; the squarified rows rely on larger
                // items coming first.
                _TS.ArrayExtension.sort<IHierarchicalPointView>(_children, (x, y) => (y as ITreeMapPointView)._getVisualValue() - (x as ITreeMapPointView)._getVisualValue());

                IRectangle contentRect = rectangle.clone();

                if (this._treeMapLabelView != null && _children.Count > 0)
                {
                    // The label is measured against the full width, and its height decides how
                    // much space the header takes from the top.
                    ISize labelSize = this._treeMapLabelView._measureSize(render, rectangle.width);

                    _headerHeight = this._calcHeaderHeight(labelSize);

                    // A header taller than the whole node cannot fit, so it is hidden and the node
                    // is treated as a leaf.
                    _hiddenHeader = _headerHeight > rectangle.height;

                    contentRect = new Rect(rectangle.left, rectangle.top + _headerHeight, rectangle.width, rectangle.height - _headerHeight);
                }

                if (_hiddenHeader)
                {
                    _leaf = true;
                }

                if (_leaf == false)
                {
                    var visibleChildren = new List<ITreeMapPointView>();

                    double total = 0;

                    // Only children accepted by the owner's visibility policy take part in the
                    // split, and only their values count toward the total.
                    IPointVisibilityPolicy policy = _ownerView._getPointVisibilityPolicy();

                    foreach (IHierarchicalPointView item in _children)
                    {
                        var child = item as ITreeMapPointView;

                        if (policy._shouldVisible(child) == false)
                        {
                            continue;
                        }

                        visibleChildren.Add(child);

                        total += child._getVisualValue();
                    }

                    // With no positive value to share, the node is drawn as a leaf and its header
                    // is hidden.
                    if (total <= 0)
                    {
                        _leaf = true;

                        if (this._treeMapLabelView != null && _children.Count > 0)
                        {
                            _hiddenHeader = true;
                        }
                    }
                    else
                    {
                        this._layoutChildren(render, context, visibleChildren, contentRect, total);
                    }
                }
            }

            _afterShapeChanged();
        }

        /// <summary>
        /// 布局子视图
        /// </summary>
        private void _layoutChildren(IRender render, IRenderContext context, List<ITreeMapPointView> pointViews, IRectangle contentRect, double total)
        {
            IRectangle remaining = contentRect.clone();
            // Area per unit of value, e.g. a 10x4 area with a total of 10 gives 4, so a child of
            // value 6 receives 24 square units.
            double scale = remaining.width * remaining.height / total;
            int index = 0;

            while (index < pointViews.Count)
            {
                // Stops placing children once the remaining area is nil, so any children not yet
                // placed keep their previous layout.
                if (_Util.isNil(remaining))
                {
                    return;
                }

                // Each pass fills one row or column, lays its children out in order, then shrinks
                // the remaining area to what the row left unused.
                List<IRectangle> rects = this._squarify(remaining, scale, index, pointViews);

                foreach (IRectangle rect in rects)
                {
                    // Rows are computed without gaps; point spacing is applied only to the
                    // rectangle each child receives.
                    IRectangle layoutRect = this._applyPointSpace(rect, contentRect);

                    pointViews[index]._layout(render, layoutRect, context);

                    index += 1;
                }

                // In the example, the 6x4 column leaves Rect(6,0,4,4). A 4x4 area gives a 4x3 row
                // for value 3, leaving Rect(6,3,4,1) for the last value 1.
                IRectangle union = _RectangleUtility._unionOfRectangles(_TS.ArrayExtension.toArray(rects));

                remaining = this._calcRemainingRectangle(union, remaining);
            }
        }

        /// <summary>
        /// 计算剩余的矩形
        /// </summary>
        private IRectangle _calcRemainingRectangle(IRectangle used, IRectangle available)
        {
            // A row that spans the full width, within 0.0001, leaves the strip below it.
            if (_TS.Math.abs(used.width - available.width) <= 0.0001)
            {
                return new Rect(used.left, used.bottom, used.width, available.bottom - used.bottom);
            }

            // Otherwise the used column leaves the strip to its right, with the column's height.
            return new Rect(used.right, used.top, available.right - used.right, used.height);
        }

        private IRectangle _applyPointSpace(IRectangle rect, IRectangle contentRect)
        {
            // Without a point space policy the computed rectangle is used unchanged; otherwise the
            // policy derives it from the rectangle and the whole content area.
            IPointSpacePolicy c = (_getPlotView() as ITreeMapPlotView)._getPointSpacePolicy();

            return c == null ? rect : c._calcTreeMapPointLayoutRectangleWithSpace(rect, contentRect);
        }

        /// <summary>
        /// 获取数据标签的模版解析结果
        /// </summary>
        public string _getLabel()
        {
            // Once computed or set through _setLabel, the text is reused until replaced.
            if (this._labelCache != null)
            {
                return this._labelCache;
            }

            List<IContentEncodingDefinition> textEncodings = _ownerView._getHierarchicalPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string template = null;

            // A template is only chosen when text encodings exist, preferring a custom data label
            // template over the default one; otherwise a null template is parsed.
            if (textEncodings != null && textEncodings.Count > 0)
            {
                template = _customDataLabelTemplate();

                if (template == null)
                {
                    template = _defaultDataLabelTemplate(textEncodings);
                }
            }

            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            // The template is parsed and evaluated against this point's tokens, the plot's string
            // formatting and the configured plugins.
            ITemplateSyntaxExpression expression = engine.parse(template);
            List<IConfigPluginOption> plugins = _getDefinition()._plotConfigOption.plugins;
            PluginCollection pluginCollection = _getDefinition()._pluginCollection;
            var tokenProxy = new _HierarchicalPointViewTokenProxy(this, textEncodings, _ownerView._stringFormatting(), this);
            string text = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);

            // The evaluated text is split into lines and rejoined with newline characters before
            // caching.
            this._labelCache = _TS.ArrayExtension.join(_toLines(text), "\n");

            return this._labelCache;
        }

        /// <summary>
        /// 设置数据标签的模版解析结果
        /// </summary>
        public void _setLabel(string value)
        {
            // Overrides the cached text; a non-null value stops template evaluation in _getLabel.
            this._labelCache = value;
        }

        private void _beforeDraw(IRenderContext context)
        {
            // A hovered node with a header marks the context as hovered. Children are rendered
            // inside _drawInternal before _afterDraw runs, so they see the flag.
            if (_isHover() && this._treeMapLabelView != null && _children.Count > 0)
            {
                context._hovered = true;
            }

            // Selection is only propagated when something in the plot area is selected, and a
            // selected ancestor keeps the flag set for its subtree.
            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected() || context.selected)
                {
                    context.selected = true;
                }
            }
        }

        private void _afterDraw(IRenderContext context)
        {
            // Clears exactly the flags that a header node or a selected node may have set in
            // _beforeDraw.
            if (this._hasHeader())
            {
                context._hovered = false;
            }

            if (_isSelected())
            {
                context.selected = false;
            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            this._beforeDraw(context);

            ITreeMapPlotView ownerView = _ownerView;

            // Unless hovered, a child's shape is remapped from its parent's current rectangle, so
            // children follow changes to the parent's shape.
            if (_isHover() == false && ownerView._getRootTreeMapPointView() != null && _parentPointView != null)
            {
                _calcShape();
            }

            this._drawInternal(render, context, _rectangle(), true);

            this._afterDraw(context);
        }

        /// <summary>
        /// 绘制
        /// </summary>
        public void _drawInternal(IRender render, IRenderContext context, IRectangle rect, bool applyExternalStyle = true)
        {
            if (!_isVisible())
            {
                return;
            }

            // A node with zero or negative width or height draws nothing, children included.
            if (_internalShape.size.width <= 0)
            {
                return;
            }
            else if (_internalShape.size.height <= 0)
            {
                return;
            }

            // Leaves draw a filled rectangle with the label inside it and do not render children.
            if (_leaf)
            {
                _StyleUtility._applyAllStyle(render, this._getStyle(context, applyExternalStyle));

                render.drawRect(rect.left, rect.top, rect.width, rect.height, null, null);

                if (this._treeMapLabelView != null)
                {
                    this._treeMapLabelView.renderByPointRect(render, rect);
                }

                return;
            }

            // A visible header is drawn as a filled strip with no stroke, then the whole node is
            // outlined with no fill, and the label goes into the strip.
            if (this._treeMapLabelView != null && _children.Count > 0 && _hiddenHeader == false)
            {
                _StyleUtility._applyAllStyle(render, this._getStyle(context, applyExternalStyle));

                IRectangle headerRect = _calcHeaderRectBy(rect);

                render.beginTransform();

                render.stroke = new _CssColor("none");

                render.drawRect(headerRect.left, headerRect.top, headerRect.width, headerRect.height, null, null);

                render.restoreTransform();

                render.beginTransform();

                render.fill = new _CssColor("none");

                render.drawRect(rect.left, rect.top, rect.width, rect.height, null, null);

                render.restoreTransform();

                this._treeMapLabelView.renderByHeaderRect(render, headerRect);
            }

            // Children are rendered after the header so they appear on top of it.
            foreach (IHierarchicalPointView item in _children)
            {
                item._render(render, context);
            }
        }

        /// <summary>
        /// 测试点是否在矩形内
        /// </summary>
        public bool _contains(IPoint point)
        {
            // A node without a shape never contains a point.
            switch (_internalShape != null)
            {
                case true:
                    return _ShapeUtil._shapeContainsPoint(_internalShape, point);
                default:
                    return false;
            }
        }

        /// <summary>
        /// 用于表示该节点是否被遮挡
        /// </summary>
        public bool _cutOff()
        {
            return false;
        }

        /// <summary>
        /// 绘制point视图
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing is drawn when the data model has no root.
            if (_getHierarchicalPointDataModel()._root() == null)
            {
                return;
            }

            if (_isVisible() == false)
            {
                return;
            }

            // When the context is marked as ignored, selected, hovered and floated nodes are
            // skipped.
            if (context._ignored)
            {
                if (_isSelected() || _isHover() || _floated)
                {
                    return;
                }
            }

            render.beginTransform();

            // The flush runs inside a begin/restore transform pair, so transforms set while
            // drawing do not leak to later views.
            _displayablePipeLine._flush(render, context);

            render.restoreTransform();
        }

        /// <summary>
        /// 命中检测
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only nodes on the current z-level can be hit.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            if (_displayablePipeLine.contains(point) == false)
            {
                return null;
            }

            // Children are tested first, so the deepest node under the point wins; if none
            // matches, this node is reported as a data point when the prediction accepts it.
            foreach (IHierarchicalPointView item in this._children)
            {
                HitTestResult childResult = item._hitTest(point, currentZLevel, prediction);

                if (childResult != null)
                {
                    return childResult;
                }
            }

            var by = new HitTestResult(point, this, this, ElementType.DataPoint, null);

            if (prediction == null || prediction.predicate(by))
            {
                return by;
            }

            return null;
        }

        /// <summary>
        /// 计算形状矩形
        /// </summary>
        public _RectangleShape _calcShape()
        {
            ITreeMapPointView parentView = this._parentPointView;
            IRectangle parentRectInfo = parentView._rectInfo;
            IRectangle parentRect = parentView._rectangle();
            // Maps the layout rectangle proportionally from the parent's layout rectangle onto the
            // parent's current rectangle. For example, a parent laid out at (0,0,100,100) and now
            // at (50,50,200,200) moves the child (10,20,30,40) to size 60x80 with top 90 and
            // center (100,130).
            double width = _rectInfo.width * parentRect.width / parentRectInfo.width;
            double height = _rectInfo.height * parentRect.height / parentRectInfo.height;
            double top = (_rectInfo.top - parentRectInfo.top) * parentRect.height / parentRectInfo.height + parentRect.top;
            double centerX = (_rectInfo.left - parentRectInfo.left) * parentRect.width / parentRectInfo.width + parentRect.left + width * 0.5;
            double centerY = top + height * 0.5;

            // If the ratios give NaN, for example zero over zero, the previous shape is kept.
            if (_TS.Functions.isNaN(width) == false && _TS.Functions.isNaN(height) == false)
            {
                _internalShape = new _RectangleShape(centerX, centerY, width, height, 0);
            }

            return _internalShape;
        }

        private IStyle _getStyle(IRenderContext context, bool applyExternalStyle = true)
        {
            // External style is merged over the calculated style only when requested.
            IStyle by = this._calculateStyle(context);

            if (applyExternalStyle)
            {
                _StyleUtility._applyAllStyle(by, _externalStyle);
            }

            return by;
        }

        private bool _isVisibleByPolicy()
        {
            // The policy is asked once per layout; with no policy the node counts as visible.
            switch (this._policyVisibleCache == null)
            {
                case true:
                    IPointVisibilityPolicy by = _ownerView._getPointVisibilityPolicy();
                    this._policyVisibleCache = by == null || by._shouldVisible(this);

                    break;
            }

            return _policyVisibleCache.GetValueOrDefault();
        }

        /// <summary>
        /// 获取父级视图
        /// </summary>
        public ITreeMapPointView _getParentPointView()
        {
            return _parentPointView;
        }

        /// <summary>
        /// 获取视觉值
        /// </summary>
        public double _getVisualValue()
        {
            switch (_visualValueCache == null)
            {
                case true:
                    // A missing or non-numeric value becomes 0, and negative values are clamped to
                    // 0, so the value is never negative.
                    double by = _NativeExtension._toNonNullNumber(_value(), 0);

                    _visualValueCache = by < 0 ? 0 : by;

                    break;
            }

            return (double)_visualValueCache;
        }

        /// <summary>
        /// 计算content矩形
        /// </summary>
        public IRectangle _calculateContentRectangle()
        {
            IRectangle by = _rectInfo;
            double cb = _headerHeight;

            // The layout rectangle with the header strip removed from its top.
            return new Rect(by.left, by.top + cb, by.width, by.height - cb);
        }

        /// <summary>
        /// 应用条件格式规则后重新创建标签视图
        /// </summary>
        public override void _afterApplyConditionFormattingRules()
        {
            // Rebuilds the label view from the current label text, which decides whether the node
            // gets a header in the next layout.
            this._treeMapLabelView = _createLabelView();
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public override bool _isVisible()
        {
            // A node is visible only when its parent is visible, the visibility policy accepts it,
            // and the base check passes.
            if (_parentPointView == null)
            {
            }
            else if (_parentPointView._isVisible() == false)
            {
                return false;
            }

            if (this._isVisibleByPolicy() == false)
            {
                return false;
            }

            return base._isVisible();
        }

        /// <summary>
        /// 数据标签
        /// </summary>
        public override IDataLabelModel dataLabel
        {
            get
            {
                // Exposes the label view as the data label, which is null when the node has no
                // label.
                return this._treeMapLabelView as IDataLabelModel;
            }
        }

        /// <summary>
        /// 查询接口类型
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            // Gives access to the display pipeline by name; other names go to the base class.
            switch (name == "IDisplayablePipeLine")
            {
                case true:
                    return _displayablePipeLine;

                default:
                    return base.queryInterface(name);
            }
        }
    }
}
