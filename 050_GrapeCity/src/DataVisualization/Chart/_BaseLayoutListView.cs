/*
 * Keeps a lazily built list of child layout views for a bordered rectangle view. A subclass
 * supplies the list through _createLayoutViews, and the first call to _getLayoutViews caches it.
 * _layoutData passes the layout step on to each child, and dispose passes on disposal, but only to
 * children that have already been created.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseLayoutListView<TOwnerView> : _BorderedRectangleView<TOwnerView>, ILayoutListView where TOwnerView : IView
    {
        public _BaseLayoutListView(TOwnerView ownerView) : base(ownerView)
        {
        }

        /// <summary>
        /// Calling _getLayoutViews here builds the child list if it does not exist yet.
        /// </summary>
        public virtual void _layoutData()
        {
            var layoutViews = _getLayoutViews();

            foreach (var layoutView in layoutViews)
            {
                layoutView._layoutData();
            }
        }

        /// <summary>
        /// Returns null when the definition has no builder callback; otherwise the callback gets
        /// this list view as the owner.
        /// </summary>
        protected ILayoutView _createLayoutView(ILayoutListView ownerView, ILayoutDefinition definition)
        {
            return definition._layoutViewBuilderCallback != null ? definition._layoutViewBuilderCallback(ownerView, definition) : null;
        }

        protected abstract List<ILayoutView> _createLayoutViews();

        /// <summary>
        /// Stays null until the first _getLayoutViews call, and is reused after that.
        /// </summary>
        private List<ILayoutView> _layoutViews;

        public List<ILayoutView> _getLayoutViews()
        {
            if (this._layoutViews == null)
            {
                this._layoutViews = this._createLayoutViews();
            }

            return this._layoutViews;
        }

        public abstract IPlotAreaView _getPlotAreaView();

        /// <summary>
        /// Checks the field directly, so disposing never forces the children to be created. The
        /// cached list is not cleared.
        /// </summary>
        public virtual void dispose()
        {
            if (this._layoutViews != null)
            {
                foreach (var layoutView in this._layoutViews)
                {
                    layoutView.dispose();
                }
            }
        }

        public abstract string _id();
    }
}
