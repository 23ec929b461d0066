/*
 * Represents one node of a tree map as a rectangle and lays out its child nodes inside that
 * rectangle. Layout starts in _layoutContent: the node records its rectangle, reserves a header
 * strip for its label when it has children, sorts the children by visual value (largest first) and
 * hands the visible ones to _layoutChildren. _layoutChildren repeatedly asks _normalizedLayout for
 * one strip of child rectangles and removes that strip from the remaining space. Drawing rescales
 * each node against its parent's current rectangle and then paints either a single filled box or a
 * header, an outline and the children. Visual value, visibility and label text are cached per
 * instance.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Rendering;

namespace GrapeCity.DataVisualization.Chart
{

    public class _TreeMapPointView : _BaseHierarchicalPointView<ITreeMapPlotView, ITreeMapPointView>, ITreeMapPointView
    {
        /// <summary>
        /// Holds only this view. Drawing flushes it and hit testing uses its containment test, and
        /// queryInterface exposes it.
        /// </summary>
        private readonly DisplayablePipeLine _displayablePipeLine;

        /// <summary>
        /// Cache for _getVisualValue. It is filled on first call and never cleared here.
        /// </summary>
        private double? _visualValueInternal = null;
        /// <summary>
        /// Cache for _getVisible. _layoutContent resets it to null so the visibility policy is
        /// asked again after each layout.
        /// </summary>
        private bool? _visible = null;
        /// <summary>
        /// Cache for _getLabel, which _setLabel can overwrite directly.
        /// </summary>
        private string? _labelCached = null;
        /// <summary>
        /// True when the node is painted as one filled rectangle with its label, without a header
        /// or its children. Layout sets it for leaves, for nodes whose header does not fit, and for
        /// nodes whose visible children sum to zero.
        /// </summary>
        private bool _rectangleChanged = false;
        /// <summary>
        /// Built by _afterApplyConditionFormattingRules. A non-null label on a node with children
        /// is what makes a header.
        /// </summary>
        private ITreeMapLabelView? _label = null;

        /// <summary>
        /// Current drawn geometry, stored as a center point and a size; _calcShape may replace it
        /// at draw time.
        /// </summary>
        public _RectangleShape _internalShape { get; set; }
        /// <summary>
        /// Rectangle received at the last layout. Header scaling and _calcShape use it as the
        /// reference frame.
        /// </summary>
        public IRectangle _rectInfo { get; set; }
        /// <summary>
        /// Header height in the same units as _rectInfo: 1.5 times the measured label height.
        /// </summary>
        public double _headerHeight { get; set; }
        public bool _hiddenHeader { get; set; }
        public IStyleOption _labelStyle { get; set; }

        public _TreeMapPointView(
            ITreeMapPlotView plotView,
            ITreeMapPointView? parentPointView,
            IBaseHierarchicalPointDataModel data,
            IPointStyleBuilder? pointStyleBuilder
        ) : base(plotView, parentPointView, data, pointStyleBuilder)
        {
            this._headerHeight = 0;
            this._hiddenHeader = false;
            this._internalShape = new _RectangleShape(0d, 0d, 0d, 0d, 0d);
            this._rectInfo = new Rect(0d, 0d, 0d, 0d);
            this._labelStyle = new _StyleOption(null, false);
            this._displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }

        /// <summary>
        /// Returns a copy so callers cannot change the stored shape; when no shape is set, the null
        /// value is returned. The loop runs at most once.
        /// </summary>
        public override IShape _shape()
        {
            while (true)
            {
                if (_internalShape != null)
                {
                    return _internalShape.clone()!;
                }
                break;
            }

            return _internalShape!;
        }

        /// <summary>
        /// Children share this view's owner plot and get this node as their parent, with no style
        /// builder.
        /// </summary>
        protected override IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel)
        {
            return new _TreeMapPointView(this._ownerView, this, dataModel, null);
        }

        /// <summary>
        /// An empty or null label text yields no label view, and so no header for a parent node.
        /// </summary>
        protected ITreeMapLabelView? _createLabelView()
        {
            var template = this._getLabel();
            if (template == null || template == "")
            {
                return null;
            }

            return new _TreeMapLabelView(this, template);
        }

        /// <summary>
        /// The copy has no parent and carries over only the shape (cloned) and the cached
        /// visibility. Label, layout rectangle and header values start from the constructor
        /// defaults.
        /// </summary>
        public ITreeMapPointView _clone()
        {
            return new _TreeMapPointView(this._ownerView, null, this._getHierarchicalPointDataModel(), null)
            {
                _internalShape = (this._internalShape.clone() as _RectangleShape)!,
                _visible = this._visible,

            };
        }

        /// <summary>
        /// Converts center and size into a left/top rectangle, e.g. center (50, 30) and size 40×20
        /// give left 30, top 20.
        /// </summary>
        public override IRectangle _rectangle()
        {
            return new Rect(
                this._internalShape.center.x - this._internalShape.size.width * 0.5,
                this._internalShape.center.y - this._internalShape.size.height * 0.5,
                this._internalShape.size.width,
                this._internalShape.size.height
            );
        }

        public override List<IPoint> _getAdornerLocations()
        {
            return this._createAdornerLocations();
        }

        /// <summary>
        /// Builds one strip of the layout, starting at containerStartIndex. A wide rectangle gets a
        /// column along its left edge, and a tall or square one gets a row along its top. Items are
        /// added one at a time; the strip's thickness is its summed value times areaPerValue
        /// divided by the rectangle's long side. The strip stops growing as soon as the first
        /// item's aspect ratio no longer gets closer to 1, and the last accepted layout is
        /// returned. Example: a 100×50 rectangle with areaPerValue 500 and values 4, 3: the first
        /// item gives a 40×50 column (ratio 1.25). Adding the second gives width 70, first height
        /// ≈28.6 and ratio ≈2.45, which is worse, so only the 40×50 column is returned.
        /// </summary>
        private List<IRectangle> _normalizedLayout(
            IRectangle rect,
            double areaPerValue,
            int containerStartIndex,
            List<ITreeMapPointView> container
        )
        {
            var result = new List<IRectangle>();

            var sum = 0d;
            var aspectRatio = 0d;

            for (var crsEnd = containerStartIndex; crsEnd < container.Count; crsEnd++)
            {
                var current = container[crsEnd];

                if (rect.height < rect.width)
                {
                    sum += current._getVisualValue();
                    var colWidth = sum * areaPerValue / rect.height;
                    var firstHeight = container[containerStartIndex]._getVisualValue() * areaPerValue / colWidth;
                    var ratio = firstHeight > colWidth ? firstHeight / colWidth : colWidth / firstHeight;

                    // The first item is always accepted because aspectRatio starts at 0. Later
                    // items are accepted only on a strict improvement; an equal ratio ends the
                    // strip.
                    if (aspectRatio != 0d && !(System.Math.Abs(ratio - 1d) < System.Math.Abs(aspectRatio - 1d)))
                    {
                        return result;
                    }

                    aspectRatio = ratio;
                    // The whole strip is rebuilt on each pass, because adding an item changes the
                    // column width and therefore every height in it.
                    result.Clear();

                    for (var k = containerStartIndex; k <= crsEnd; k++)
                    {
                        if (k == containerStartIndex)
                        {
                            result.Add(new Rect(rect.left, rect.top, colWidth, firstHeight));
                        }
                        else
                        {
                            // Each item is stacked directly below the previous one in the column.
                            var prev = result[k - containerStartIndex - 1];
                            var height = container[k]._getVisualValue() * areaPerValue / colWidth;
                            result.Add(new Rect(prev.left, prev.bottom, colWidth, height));
                        }
                    }
                }
                else
                {
                    sum += current._getVisualValue();
                    var rowHeight = sum * areaPerValue / rect.width;
                    var firstWidth = container[containerStartIndex]._getVisualValue() * areaPerValue / rowHeight;
                    var ratio = rowHeight > firstWidth ? rowHeight / firstWidth : firstWidth / rowHeight;

                    if (aspectRatio != 0d && !(System.Math.Abs(ratio - 1d) < System.Math.Abs(aspectRatio - 1d)))
                    {
                        return result;
                    }

                    aspectRatio = ratio;
                    result.Clear();

                    for (var k = containerStartIndex; k <= crsEnd; k++)
                    {
                        if (k == containerStartIndex)
                        {
                            result.Add(new Rect(rect.left, rect.top, firstWidth, rowHeight));
                        }
                        else
                        {
                            // Each item is placed directly to the right of the previous one in the
                            // row.
                            var prev = result[k - containerStartIndex - 1];
                            var width = container[k]._getVisualValue() * areaPerValue / rowHeight;
                            result.Add(new Rect(prev.right, prev.top, width, rowHeight));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when the node has children and a label view. Hover highlighting in
        /// _renderNormalState and its reset depend on this.
        /// </summary>
        public bool _hasHeader()
        {
            switch (this._children.Count > 0)
            {
                case true:
                    while (true)
                    {
                        if (this._label != null)
                        {
                            break;
                        }

                        return false;
                    }

                    return this._children.Count > 0;
                default:
                    return false;
            }
        }

        private double _estimateHeaderHeight(ISize labelSize)
        {
            return 1.5 * labelSize.height;
        }

        /// <summary>
        /// Scales the header to a rectangle that may differ from the laid-out one, keeping the
        /// header's share of the height. Example: _rectInfo height 200, _headerHeight 20 and a
        /// parentRect height of 100 give a header 10 high. A zero layout height yields 0 instead of
        /// dividing by zero.
        /// </summary>
        public IRectangle _calcHeaderRectBy(IRectangle parentRect)
        {
            var headerRect = parentRect.@clone()!;
            headerRect.height = this._rectInfo.height switch
            {
                0 => 0,
                _ => this._headerHeight * headerRect.height / this._rectInfo.height
            };
            return headerRect;
        }

        /// <summary>
        /// Called with the rectangle assigned by the parent, or by the plot for the root. This
        /// node's shape is always stored first, even when the rest of the layout is skipped.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._rectInfo = rectangle.clone();
            this._internalShape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(rectangle)!;
            this._rectangleChanged = this._children.Count <= 0;
            this._visible = null;

            // Under an invisible parent the children are not laid out and _afterShapeChanged is
            // not called.
            if (this._parentPointView != null && !this._parentPointView._isVisible())
            {
                return;
            }

            if (this._children.Count > 0)
            {
                // Descending order by visual value, so _normalizedLayout puts the largest children
                // first and hit testing visits them first.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<IHierarchicalPointView>(this._children, (a, b) => (b as ITreeMapPointView)!._getVisualValue() - (a as ITreeMapPointView)!._getVisualValue());
                var contentRect = rectangle.clone();

                if (this._label != null && this._children.Count > 0)
                {
                    var labelSize = this._label._measureSize(render, rectangle.width);
                    this._headerHeight = this._estimateHeaderHeight(labelSize);
                    // If the header is taller than the node, _rectangleChanged is set below and
                    // the node is drawn as a single box.
                    this._hiddenHeader = this._headerHeight > rectangle.height;
                    contentRect = new Rect(
                        rectangle.left,
                        rectangle.top + this._headerHeight,
                        rectangle.width,
                        rectangle.height - this._headerHeight
                    );
                }

                if (this._hiddenHeader)
                {
                    this._rectangleChanged = true;
                }

                if (!this._rectangleChanged)
                {
                    var pointVisibilityPolicy = this._ownerView._getPointVisibilityPolicy();

                    var visibleChildren = new List<ITreeMapPointView>();
                    var totalVisualValue = 0d;

                    using (var enumerator = this._children.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var childPointView = (enumerator.Current as ITreeMapPointView)!;

                            // Children the policy hides take no area: they are neither laid out
                            // nor counted in the total.
                            if (!pointVisibilityPolicy._shouldVisible(childPointView))
                            {
                                continue;
                            }
                            visibleChildren.Add(childPointView);
                            totalVisualValue += childPointView._getVisualValue();
                        }
                    }

                    // A total of zero would make areaPerValue infinite, so in that case the node
                    // is drawn as a single box instead, with no header.
                    if (!(totalVisualValue <= 0d))
                    {
                        this._layoutChildren(render, context, visibleChildren, contentRect, totalVisualValue);
                    }
                    else
                    {
                        this._rectangleChanged = true;
                        if (this._label != null && this._children.Count > 0)
                        {
                            this._hiddenHeader = true;
                        }
                    }
                }
            }

            this._afterShapeChanged();
        }

        /// <summary>
        /// areaPerValue is fixed from the full content rectangle, so each child's area is its value
        /// times that factor. Each child is laid out from its own strip rectangle after spacing is
        /// applied against the full content rectangle. The loop also ends early when _Util.isNil
        /// reports the remaining rectangle.
        /// </summary>
        private void _layoutChildren(IRender render, IRenderContext context, List<ITreeMapPointView> visibleChildren, IRectangle rect, double totalVisualValue)
        {
            var remainRect = rect.clone();
            var areaPerValue = remainRect.width * remainRect.height / totalVisualValue;
            var index = 0;

            while (index < visibleChildren.Count)
            {
                if (_Util.isNil(remainRect))
                {
                    return;
                }

                var normalizedLayout = this._normalizedLayout(remainRect, areaPerValue, index, visibleChildren);
                foreach (var childRect in normalizedLayout)
                {
                    var newPointRect = this._boundsRect(childRect, rect);
                    // One child is consumed per returned rectangle. This keeps index in step with
                    // the strip that _normalizedLayout built from the same position.
                    visibleChildren[index]._layout(render, newPointRect, context);
                    index++;
                }

                var usedRect = _RectangleUtility._unionOfRectangles(normalizedLayout.ToArray());
                remainRect = this._subRectangles(usedRect, remainRect);
            }
        }

        /// <summary>
        /// Removes a used strip from the remaining rectangle. If the strip spans the full width
        /// (within 0.0001) it was a top row, so what remains lies below it; otherwise it was a left
        /// column, so what remains lies to its right. Example: a 40×50 column inside 100×50 at the
        /// origin leaves (40, 0, 60, 50).
        /// </summary>
        private IRectangle _subRectangles(IRectangle a, IRectangle b)
        {
            if (System.Math.Abs(a.width - b.width) <= 0.0001)
            {
                return new Rect(
                    a.left,
                    a.bottom,
                    a.width,
                    b.bottom - a.bottom
                );
            }

            return new Rect(
                a.right,
                a.top,
                b.right - a.right,
                a.height
            );
        }

        /// <summary>
        /// Without a spacing policy the strip rectangle is used unchanged.
        /// </summary>
        private IRectangle _boundsRect(IRectangle rectangle, IRectangle parentRect)
        {
            var pointSpacePolicy = (this._getPlotView() as ITreeMapPlotView)!._getPointSpacePolicy();
            if (pointSpacePolicy == null)
            {
                return rectangle;
            }

            return pointSpacePolicy._calcTreeMapPointLayoutRectangleWithSpace(rectangle, parentRect);
        }

        /// <summary>
        /// The label template comes from the custom data label template, or from the default
        /// template built from the text encodings. With no text encodings the template stays null
        /// and is still evaluated. The resulting lines are joined with "\n" and cached until
        /// _setLabel replaces the text.
        /// </summary>
        public string _getLabel()
        {
            if (this._labelCached != null)
            {
                return this._labelCached;
            }

            var encodingsDefinitionTextEncodingDefinitions = this._ownerView._getHierarchicalPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string? template = null;

            if (encodingsDefinitionTextEncodingDefinitions != null && encodingsDefinitionTextEncodingDefinitions.Count > 0)
            {
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(encodingsDefinitionTextEncodingDefinitions);
                }
            }

            var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expression = templateSyntaxEngine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var @object = new _HierarchicalPointViewTokenProxy(this, encodingsDefinitionTextEncodingDefinitions, this._ownerView._stringFormatting(), this);
            var text = templateSyntaxEngine.evaluate(expression, new _TemplateProxyAgent(@object, this, this), plugins, pluginCollection);
            this._labelCached = GrapeCity.DataVisualization.TypeScript.ArrayExtension.join<string>(this._toLines(text), "\n");
            return this._labelCached;
        }

        public void _setLabel(string value)
        {
            this._labelCached = value;
        }

        /// <summary>
        /// Sets flags on the shared context before this node and its children draw. Hover is set
        /// only for nodes with a header. Selection is set when this node is selected or an ancestor
        /// already set it, so children drawn inside a selected node inherit it.
        /// </summary>
        private void _renderNormalState(IRenderContext renderContext)
        {
            if (this._isHover() && this._hasHeader())
            {
                renderContext._hovered = true;
            }

            if (renderContext.hasSelectionInPlotArea && (this._isSelected() || renderContext.selected))
            {
                renderContext.selected = true;
            }
        }

        /// <summary>
        /// Clears only what this node set. A selected flag raised by an ancestor stays up for the
        /// ancestor's remaining children.
        /// </summary>
        private void _clearNormalState(IRenderContext renderContext)
        {
            if (this._hasHeader())
            {
                renderContext._hovered = false;
            }

            if (this._isSelected())
            {
                renderContext.selected = false;
            }
        }

        public void _draw(IRender render, IRenderContext context)
        {
            this._renderNormalState(context);
            var ownerView = this._ownerView;
            // Each non-root node is re-placed relative to its parent's current rectangle, unless
            // it is hovered. Parents draw before children, so the parent's shape is already
            // updated when this runs.
            if (!this._isHover() && ownerView._getRootTreeMapPointView() != null && this._parentPointView != null)
            {
                this._calcShape();
            }

            this._drawInternal(render, context, this._rectangle(), true);
            this._clearNormalState(context);
        }

        public void _drawInternal(IRender render, IRenderContext context, IRectangle rect, bool applyExternalStyle = true)
        {
            if (!this._isVisible())
            {
                return;
            }

            // A node with zero or negative size draws nothing, including its children.
            if (this._internalShape.size.width <= 0d || this._internalShape.size.height <= 0d)
            {
                return;
            }

            // Single-box mode fills the whole rectangle and places the label inside it. Children
            // are not drawn.
            if (this._rectangleChanged)
            {
                _StyleUtility._applyAllStyle(render, this._getAppliedStyle(context, applyExternalStyle));
                render.drawRect(rect.left, rect.top, rect.width, rect.height, null, null);
                if (this._label != null)
                {
                    this._label.renderByPointRect(render, rect);
                }
                return;
            }

            if (this._label != null && this._children.Count > 0 && !this._hiddenHeader)
            {
                _StyleUtility._applyAllStyle(render, this._getAppliedStyle(context, applyExternalStyle));
                var headerRect = this._calcHeaderRectBy(rect);

                // The header is drawn with stroke set to none, so only its fill shows. The outline
                // below is drawn with fill set to none, so only the border shows over the
                // children's area.
                render.beginTransform();
                render.stroke = new _CssColor("none");
                render.drawRect(headerRect.left, headerRect.top, headerRect.width, headerRect.height, null, null);
                render.restoreTransform();

                render.beginTransform();
                render.fill = new _CssColor("none");
                render.drawRect(rect.left, rect.top, rect.width, rect.height, null, null);
                render.restoreTransform();

                this._label.renderByHeaderRect(render, headerRect);
            }

            using (var childs_ = this._children.GetEnumerator())
            {
                while (childs_.MoveNext())
                {
                    childs_.Current._render(render, context);
                }
            }
        }

        public bool _contains(IPoint point)
        {
            if (this._internalShape == null)
            {
                return false;
            }

            return _ShapeUtil._shapeContainsPoint(this._internalShape, point);
        }

        public bool _cutOff()
        {
            return false;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (this._getHierarchicalPointDataModel()._root() == null)
            {
                return;
            }

            if (!this._isVisible())
            {
                return;
            }

            // Selected, hovered or floated nodes are not drawn when the context marks them as
            // ignored.
            if (context._ignored && (this._isSelected() || this._isHover() || this._floated))
            {
                return;
            }

            render.beginTransform();
            this._displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }

        /// <summary>
        /// Hit testing requires a matching z-level and a point inside this node. Children are
        /// tested first in their sorted order, so the deepest hit wins. Only when no child matches
        /// is this node reported, and then only if the optional prediction accepts it.
        /// </summary>
        public override HitTestResult? _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult>? prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            if (!this._displayablePipeLine.contains(point))
            {
                return null;
            }

            using (var enumerator = this._children.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var hitTestResult = enumerator.Current._hitTest(point, currentZLevel, prediction);
                    if (hitTestResult != null)
                    {
                        return hitTestResult;
                    }
                }
            }

            var result = new HitTestResult(point, this, this, ElementType.DataPoint, null);
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Maps the layout rectangle from the parent's recorded frame into the parent's current
        /// rectangle. Example: parent _rectInfo (0, 0, 200, 100), parent shape now (0, 0, 100, 50),
        /// and this node at (100, 0, 100, 100). That gives width 50, height 50, left 50 and top 0,
        /// so the center is (75, 25).
        /// </summary>
        public _RectangleShape _calcShape()
        {
            var parentPointView = this._parentPointView;
            var orginRect = parentPointView._rectInfo;
            var newRect = parentPointView._rectangle();

            var newW = this._rectInfo.width * newRect.width / orginRect.width;
            var newH = this._rectInfo.height * newRect.height / orginRect.height;
            var top = (this._rectInfo.top - orginRect.top) * newRect.height / orginRect.height + newRect.top;
            var newX = (this._rectInfo.left - orginRect.left) * newRect.width / orginRect.width + newRect.left + newW * 0.5;
            var newY = top + newH * 0.5;

            // With a zero-sized parent frame, a zero-sized node gives 0/0 = NaN; the previous
            // shape is kept.
            if (double.IsNaN(newW) || double.IsNaN(newH))
            {
                return this._internalShape;
            }

            this._internalShape = new _RectangleShape(newX, newY, newW, newH, 0d);
            return this._internalShape;
        }

        private IStyle _getAppliedStyle(IRenderContext renderContext, bool applyExternalStyle = true)
        {
            var appliedStyle = this._calculateStyle(renderContext);
            if (applyExternalStyle)
            {
                _StyleUtility._applyAllStyle(appliedStyle, this._externalStyle);
            }

            return appliedStyle;
        }

        /// <summary>
        /// A missing visibility policy means the node counts as visible.
        /// </summary>
        private bool _getVisible()
        {
            if (!this._visible.HasValue)
            {
                var pointVisibilityPolicy = this._ownerView._getPointVisibilityPolicy();
                this._visible = new bool?(pointVisibilityPolicy == null || pointVisibilityPolicy._shouldVisible(this));
            }

            return this._visible.Value;
        }

        public ITreeMapPointView? _getParentPointView()
        {
            return this._parentPointView;
        }

        /// <summary>
        /// Missing values become 0 and negative values are clamped to 0, so -5 gives 0. The layout
        /// therefore never receives a negative area.
        /// </summary>
        public double _getVisualValue()
        {
            if (!this._visualValueInternal.HasValue)
            {
                var num = _NativeExtension._toNonNullNumber(this._value(), 0d);
                this._visualValueInternal = new double?(num < 0d ? 0d : num);
            }

            return this._visualValueInternal.Value;
        }

        /// <summary>
        /// This rectangle matches the content area used in layout when a header was reserved; with
        /// _headerHeight 0 it is the whole _rectInfo.
        /// </summary>
        public IRectangle _calculateContentRectangle()
        {
            var rectInfo = this._rectInfo;
            var headerHeight = this._headerHeight;

            return new Rect(
                rectInfo.left,
                rectInfo.top + headerHeight,
                rectInfo.width,
                rectInfo.height - headerHeight
            );
        }

        /// <summary>
        /// Rebuilt after formatting rules are applied, because the label view decides whether the
        /// node has a header.
        /// </summary>
        public override void _afterApplyConditionFormattingRules()
        {
            this._label = this._createLabelView();
        }

        /// <summary>
        /// Visibility is checked up the ancestor chain, so hiding a parent hides its whole subtree.
        /// </summary>
        public override bool _isVisible()
        {
            if (this._parentPointView != null && !this._parentPointView._isVisible())
            {
                return false;
            }

            if (!this._getVisible())
            {
                return false;
            }

            return base._isVisible();
        }

        public override IDataLabelModel? dataLabel
        {
            get
            {
                return this._label as IDataLabelModel;
            }
        }

        public override IQueryInterface? queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return this._displayablePipeLine;
            }

            return base.queryInterface(name);
        }
    }
}
