/*
 * Builds the legend's item views once, when the object is constructed, from an itemized legend
 * data model. Combined models are flattened by recursing into each available sub-legend, and plain
 * models turn their items into views through the overridable _createItemView. Within each plain
 * model the views are then optionally sorted and matched to the model's per-item options by
 * position. Rendering, hit testing and intersection all walk the list returned by
 * _layoutedLegendItemViews and skip items that are not visible, so a subclass that narrows that
 * list changes all three.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendContentView : _LegendContentView, IItemizedLegendContentView
    {
        /// <summary>
        /// Assigned once in the constructor, and _legendItemViews hands out this same list, so
        /// changes made by a caller are seen by rendering and hit testing.
        /// </summary>
        private readonly List<ILegendItemView> _legendItemViewsField;

        public _ItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data, IItmizedLegendViewSorter sorter = null)
            : base(itemizedLegendView)
        {
            // This calls the virtual _createItemView before a derived constructor's body has run,
            // so an override must not depend on state that body sets.
            _legendItemViewsField = this._createLegendItemViews(data, sorter);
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
			// The as-cast returns null if the owner view is not an _ItemizedLegendView.
			return this._ownerView as _ItemizedLegendView;
        }

        public List<ILegendItemView> _legendItemViews()
        {
            return this._legendItemViewsField;
        }

        /// <summary>
        /// By default every created item counts as laid out; overrides can return a subset or null,
        /// and null makes render, hit test and intersection do nothing.
        /// </summary>
        public virtual List<ILegendItemView> _layoutedLegendItemViews()
        {
            return this._legendItemViews();
        }

        public override bool _intersectWith(_RectangleShape rotatedRectangle)
        {
            var layoutedLegendItemViews = this._layoutedLegendItemViews();
            if (layoutedLegendItemViews == null)
            {
                return false;
            }
            foreach (var itemView in layoutedLegendItemViews)
            {
                if (!itemView._isVisible())
                {
                    continue;
                }
                var itemViewRect = itemView._rectangle();
                // Only the four corners of the given rectangle are tested against each visible
                // item's rectangle, and the first match returns true.
                if (itemViewRect.contains(rotatedRectangle.leftTop) ||
                    itemViewRect.contains(rotatedRectangle.rightTop) ||
                    itemViewRect.contains(rotatedRectangle.leftBottom) ||
                    itemViewRect.contains(rotatedRectangle.rightBottom))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base content is drawn first, so the items are painted on top of it.
            base._renderInnerContent(render, rectangle, context);

            var layoutedLegendItemViews = this._layoutedLegendItemViews();
            if (layoutedLegendItemViews == null)
            {
                return;
            }

            foreach (var itemView in layoutedLegendItemViews)
            {
                if (!itemView._isVisible())
                {
                    continue;
                }

                itemView._render(render, context);
            }
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var layoutedLegendItemViews = this._layoutedLegendItemViews();
            if (layoutedLegendItemViews != null)
            {
                foreach (var itemView in layoutedLegendItemViews)
                {
                    if (!itemView._isVisible())
                        continue;

                    // Items are tried in list order and the first non-null result wins; the base
                    // hit test runs only when no visible item is hit.
                    var hitTestResult = itemView._hitTest(point, currentZLevel, prediction);
                    if (hitTestResult != null)
                    {
                        return hitTestResult;
                    }
                }
            }

            return base._hitTestContent(point, currentZLevel, prediction);
        }

        private List<ILegendItemView> _createLegendItemViews(IItemizedLegendDataModel data, IItmizedLegendViewSorter sorter)
        {
            List<ILegendItemView> legendItemViews;

            // This branch returns early, so sorting and option mapping happen inside each
            // recursive call for its own sub-legend, not across the combined list.
            if (data is ICombinedLegendDataModel)
            {
                legendItemViews = new List<ILegendItemView>();

                foreach (var legend in (data as ICombinedLegendDataModel)._legends)
                {
                    IItemizedLegendDataModel d = legend as IItemizedLegendDataModel;
                    if (d != null && legend._getAvailable())
                        legendItemViews.push(this._createLegendItemViews(d, sorter).toArray());
                }

                return legendItemViews;
            }
            else
            {

                legendItemViews = new List<ILegendItemView>();
                // Items whose view comes back null are dropped, so option indices below refer to
                // the filtered list, not to the model's item positions.
                using (var enumerator = data._items().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var itemData = enumerator.Current;

                        ILegendItemView itemView = this._createItemView(itemData);
                        if (itemView != null)
                            legendItemViews.push(itemView);
                    }
                }
            }


            if (sorter != null)
            {
                // Sorting happens before options are applied, so each option binds to a view's
                // sorted position.
                legendItemViews = sorter.sort(legendItemViews);
            }
            var options = data._option.items;
            var index = 0;
            while (index < legendItemViews.Count)
            {
                // Views beyond the option count get null; for example, with 3 views and 2 options,
                // views 0 and 1 get options 0 and 1 and view 2 gets null.
                var option = index < options.Count ? options.get(index) : null;
                legendItemViews.get(index)._initWithOption(option);
                index++;
            }

            return legendItemViews;
        }

        /// <summary>
        /// Default factory; an override that returns null leaves that item out of the legend.
        /// </summary>
        protected virtual ILegendItemView _createItemView(_ItemizedLegendItemDataModel data)
        {
            return new _LegendItemView(this, data);
        }
    }
}
