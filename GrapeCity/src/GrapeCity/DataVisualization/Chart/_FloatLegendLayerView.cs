/*
 * Holds the legend list views drawn over the plot area and passes layout, rendering, hit testing
 * and disposal on to them. The constructor groups the legend views: floating views whose legend
 * options compare equal share one list view, and each non-floating view gets its own. The list
 * views stay in construction order. Rendering walks them forward inside one group built on the
 * first list view's container, and hit testing walks them backward.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FloatLegendLayerView : _BaseView<IPlotAreaView>, ILegendLayerView
    {
        private readonly List<_FloatLegendListView> _legendLayerViews;
        public _FloatLegendLayerView(IPlotAreaView plotAreaView, List<ILegendView> legendViews) : base(plotAreaView)
        {
            var legendOptionsViews = new List<LegendGroup>();
            foreach (var view in legendViews)
            {
                if (view._position() == LegendPosition.Floating)
                {
                    // A linear search for a group with equal options, so each floating view costs
                    // one comparison per existing group.
                    var option = _Util.find(legendOptionsViews, (group) =>
                    {
                        return _LegendsOptionEqualityComparer._legendsOptionEqualityComparer._equalsWith(group.Options, view._legendsOption());
                    });
                    if (option != null)
                    {
                        option.LegendViews.push(view);
                    }
                    else
                    {
                        legendOptionsViews.push(new LegendGroup(view._legendsOption(), new List<ILegendView>() { view }));
                    }
                }
                else
                {
                    // Non-floating views are never merged, even when their options match another
                    // view's.
                    legendOptionsViews.push(new LegendGroup(view._legendsOption(), new List<ILegendView>() { view }));
                }
            }
            var result = new List<_FloatLegendListView>();
            foreach (var legendOptionsView in legendOptionsViews)
            {
                result.push(new _FloatLegendListView(this, legendOptionsView.LegendViews, legendOptionsView.Options));
            }
            _legendLayerViews = result;
        }

        public List<ILegendView> _getLegendViews()
        {
            var views = new List<ILegendView>();
            foreach (var view in _legendLayerViews)
            {
                // Flattens the legend views of every list view into one list, in group order.
                views.push(view._legendViews().toArray());
            }
            return views;
        }

        public IRectangle _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _FloatLegendListView view = null;
            // Every list view gets the same copy of the incoming rectangle, so floating legends
            // are placed independently rather than stacked, and that copy is what is returned.
            var containerRect = rectangle.clone();
            foreach (var item in _legendLayerViews)
            {
                view = item;
                if (view != null)
                {
                    view._layout(render, containerRect, context);
                }
            }
            return containerRect;
        }

        public override void _render(IRender render, IRenderContext context)
        {
            // Draws only on the pass whose z-level matches this layer.
            if (_zLevel != context._currentZLevel)
                return;

            if (_legendLayerViews.Count <= 0)
                return;
            // The first list view's container stands for the whole layer. A zero, negative or NaN
            // width or height skips drawing, because the negated > test is also true for NaN.
            var containerRect = _legendLayerViews.get(0)._containerRect();
            if (!(containerRect.width > 0))
                return;
            if (!(containerRect.height > 0))
                return;
            var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(containerRect.left, containerRect.top, containerRect.width, containerRect.height);
            // All list views render into one group, so they share the region built from that
            // rectangle.
            render.drawGroup(null, region, null, (groupRender) =>
            {
                foreach (var view in _legendLayerViews)
                {
                    view._render(groupRender, context);
                }
            });
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
                return null;
            HitTestResult result = null;
            // Views are tested in reverse of render order, so the view drawn last, which lies on
            // top, answers first; null comes back when none is hit.
            var reversedViews = _legendLayerViews.slice().reverse();
            foreach(var view in reversedViews)
            {
                var viewResult = view != null ? view._hitTest(point, currentZLevel, prediction) : null;
                if (viewResult != null)
                    return viewResult;
            }
            return result;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Only the ILegendLayerView name resolves to this layer; any other name gives null.
            if (name == "ILegendLayerView")
            {
                return this;
            }
            return null;
        }
        public IPlotAreaView _getPlotAreaView()
        {
            return _ownerView;
        }

        public void dispose()
        {
            // Disposes each non-null list view but leaves the list itself in place.
            foreach (var view in _legendLayerViews)
            {
                if (view != null)
                {
                    view.dispose();
                }
            }
        }
    }
}
