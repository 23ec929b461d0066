/*
 * Holds the layout views for one point view. One child view is built per layout definition in the
 * inner plot area definition, and each child is handed the owner's data slices when this object is
 * constructed. Layout and render each build a new render context with empty label lists and pass
 * it to every child in turn, ignoring the context they receive. Hit testing offers the point to
 * the children from last to first, then falls back to the base test. The plot area and id both
 * come from the owning point view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointLayoutListView : _BaseLayoutListView<IPointView>, IPointLayoutListView
    {
        public IInnerPlotAreaDefinition _definition
        {
            get;
            private set;
        }

        /// <summary>
        /// _definition is assigned before the layout views are fetched, because _createLayoutViews
        /// reads _layoutDefinitions from it.
        /// </summary>
        public _PointLayoutListView(IPointView ownerView, IInnerPlotAreaDefinition definition) : base(ownerView)
        {
            this._definition = definition;
            foreach (var va in this._getLayoutViews())
                va._loadDataSlices(ownerView._dataSlices);
        }

        public IPlotAreaView _plotAreaView()
        {
            // Follows the same chain from the owner as _getPlotAreaView, since _pointView returns
            // _ownerView.
            return this._pointView()._getPlotView()._getLayoutView()._getPlotAreaView();
        }

        public IPointView _pointView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// Keeps definition order and skips definitions for which _createLayoutView returns null.
        /// With three definitions where one yields null, the list holds two views, and with no
        /// definitions it is empty.
        /// </summary>
        protected override List<ILayoutView> _createLayoutViews()
        {
            ILayoutView layoutView = null;
            var layoutViewList = new List<ILayoutView>();
            using (var enumerator = this._definition._layoutDefinitions.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    layoutView = this._createLayoutView(this, current);
                    if (layoutView != null)
                        ArrayExtension.push<ILayoutView>(layoutViewList, new ILayoutView[] { layoutView });
                }
            }
            return layoutViewList;
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Every child shares this one context during layout, so labels that one child records
            // are visible to the children after it in the list.
            var renderContext = new _RenderContext()
            {
                _headerLabels = new List<IRectangle>(),
                _footerLabels = new List<IRectangle>(),
                _labels = new List<_RectangleShape>(),
                _axisLabels = new List<_RectangleShape>(),
                _legendsLabels = new List<IRectangle>()
            };
            using (var enumerator = this._getLayoutViews().GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current._layout(render, rectangle, renderContext);
            }
            renderContext._footerLabels = new List<IRectangle>();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._legendsLabels = new List<IRectangle>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._labels = new List<_RectangleShape>();
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Render gets its own fresh context, so labels gathered during layout do not carry
            // into rendering.
            var renderContext = new _RenderContext()
            {
                _headerLabels = new List<IRectangle>(),
                _footerLabels = new List<IRectangle>(),
                _labels = new List<_RectangleShape>(),
                _axisLabels = new List<_RectangleShape>(),
                _legendsLabels = new List<IRectangle>()
            };
            using (var enumerator = this._getLayoutViews().GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current._render(render, renderContext);
            }
            renderContext._footerLabels = new List<IRectangle>();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._legendsLabels = new List<IRectangle>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._labels = new List<_RectangleShape>();
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult hitTestResult = null;
            // A z level other than this view's gives null at once, whatever the point.
            if (this._zLevel == currentZLevel)
            {
                hitTestResult = null;
                var rectangle = this._getRectangle();
                // A null rectangle or a point outside it skips the children and goes straight to
                // the base test.
                if (rectangle != null && rectangle.contains(point))
                {
                    // Children are visited from last to first, so a view later in the list takes
                    // precedence where views overlap.
                    using (var enumerator = ArrayExtension.reverse<ILayoutView>(ArrayExtension.slice<ILayoutView>(this._getLayoutViews())).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var current = enumerator.Current;
                            // Null entries are skipped, and the first non-null result is returned.
                            hitTestResult = current != null ? current._hitTest(point, currentZLevel, prediction) : null;
                            if (hitTestResult != null)
                                return hitTestResult;
                        }
                    }
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        public override IPlotAreaView _getPlotAreaView()
        {
            return this._ownerView._getPlotView()._getLayoutView()._getPlotAreaView();
        }

        public override string _id()
        {
            // Reports the owner's id, so this list and its point view share one id.
            return this._ownerView._id();
        }
    }
}
