/*
 * Builds one legend item view per data item when constructed, then renders, hit tests and checks
 * overlap by walking those views in list order and skipping invisible ones. Item views come from
 * _generateItemViews: a combined model is flattened by recursing into each available itemized
 * sub-legend, while a single model is inflated item by item, optionally sorted, and given
 * per-index custom options. Subclasses can pick which views count after layout by overriding
 * _layoutedLegendItemViews, and can pick the view type by overriding _createItemView.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Components;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendContentView : _LegendContentView, IItemizedLegendContentView
    {
        public _ItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data,
            IItmizedLegendViewSorter sorter = null) : base(itemizedLegendView)
        {
            // The views are built once here and the list is never reassigned; any _createItemView
            // override runs during this call, before the body of a subclass constructor.
            _legendItemViews_ = _generateItemViews(data, sorter);
        }
        public virtual void _init(ISize rect)
        {
        }

        public virtual ISize calcInnerContentSize()
        {
            return null;
        }

        public _ItemizedLegendView _itemizedLegendView()
        {
            return _ownerView as _ItemizedLegendView;
        }


        public List<ILegendItemView> _legendItemViews()
        {
            return _legendItemViews_;
        }

        /// <summary>
        /// Rendering, hit testing and _intersectWith all read this list, so an override that
        /// returns only the views that fit after layout changes all three at once.
        /// </summary>
        public virtual List<ILegendItemView> _layoutedLegendItemViews()
        {
            return _legendItemViews();
        }

        public override bool _intersectWith(_RectangleShape rotatedRectangle)
        {
            var views = _layoutedLegendItemViews();
            if (views != null)
            {
                foreach (var itemView in views)
                {
                    if (!itemView._isVisible())
                        continue;
                    var itemBounds = itemView._rectangle();
                    // Only the four corners are tested, so a rectangle that encloses an item
                    // without any corner inside it gives false for that item.
                    if (itemBounds.contains(rotatedRectangle.rightTop)
                        || itemBounds.contains(rotatedRectangle.rightBottom)
                        || itemBounds.contains(rotatedRectangle.leftTop)
                        || itemBounds.contains(rotatedRectangle.leftBottom))
                        return true;
                }
            }
            return false;
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._renderInnerContent(render, rectangle, context);
            var views = _layoutedLegendItemViews();
            if (views != null)
            {
                foreach (var itemView in views)
                {
                    if (!itemView._isVisible())
                        continue;
                    itemView._render(render, context);
                }
            }
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var views = _layoutedLegendItemViews();
            if (views != null)
            {
                foreach (var itemView in views)
                {
                    if (!itemView._isVisible())
                        continue;
                    // The first visible item with a non-null result wins, so list order decides
                    // precedence where items overlap; the base hit test runs only when no item is
                    // hit.
                    var result = itemView._hitTest(point, currentZLevel, prediction)
                        ;
                    if (result != null)
                        return result;
                }
            }

            return base._hitTestContent(point, currentZLevel, prediction);
        }

        private List<ILegendItemView> _inflateItemsFromDataModel(IItemizedLegendDataModel itemizedDataModel,
            IItmizedLegendViewSorter sorter)
        {
            var itemViews = new List<ILegendItemView>();
            foreach (var item in itemizedDataModel._items())
            {
                var itemView = _createItemView(item);
                if (itemView != null)
                    itemViews.push(itemView);
            }
            // Sorting runs after views that came back as null are dropped, and the sorter's
            // returned list replaces the original.
            if (sorter != null)
                itemViews = sorter.sort(itemViews);

            return itemViews;
        }

        private List<ILegendItemView> _inflateViewsFromCombinedDataModel(
            ICombinedLegendDataModel combinedDataModel, IItmizedLegendViewSorter sorter)
        {
            var itemViews = new List<ILegendItemView>();
            foreach (var legend in combinedDataModel._legends)
            {
                // Sub-legends that are not available add no views, and sub-legends that are not
                // itemized are skipped; each itemized one is sorted on its own, so order is not
                // mixed across sub-legends.
                if (!legend._getAvailable())
                    continue;
                if (legend is IItemizedLegendDataModel itemizedLegendDataModel)
                    itemViews.push(_generateItemViews(itemizedLegendDataModel, sorter).toArray());
            }
            return itemViews;
        }

        private List<ILegendItemView> _generateItemViews(IItemizedLegendDataModel dataModel,
            IItmizedLegendViewSorter sorter)
        {
            if (dataModel is ICombinedLegendDataModel combinedDataModel)
                return _inflateViewsFromCombinedDataModel(combinedDataModel, sorter);

            var itemViews = _inflateItemsFromDataModel(dataModel, sorter);
            // Options are matched by position after sorting, so option i goes to whichever view
            // landed in slot i; with 5 views and 3 options, views 3 and 4 get null.
            var items = dataModel._option.items;
            for (var i = 0; i < itemViews.Count; i++)
            {
                var customOption = i < items.Count ? items.get(i) : null;
                itemViews.get(i)._initWithOption(customOption);
            }
            return itemViews;
        }

        /// <summary>
        /// A null return leaves the item out of the legend entirely.
        /// </summary>
        protected virtual ILegendItemView _createItemView(_ItemizedLegendItemDataModel data)
        {
            return new _LegendItemView(this, data);
        }
        
        private readonly List<ILegendItemView> _legendItemViews_;
    }
}
