/*
 * Base for views that own a list of layout views. The subclass's factory builds the list on first
 * request, and the list is then cached and reused for layout and disposal.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    
    public abstract class _BaseLayoutListView<TOwnerView> : _BorderedRectangleView<TOwnerView>, ILayoutListView where TOwnerView : IView
    {
        private List<ILayoutView> _layoutViews;

        protected abstract List<ILayoutView> _createLayoutViews();
        public abstract IPlotAreaView _getPlotAreaView();
        public abstract string _id();

        public _BaseLayoutListView(
            TOwnerView ownerView) : base(ownerView)
        {
        }

        public virtual void _layoutData()
        {
            foreach (var view in _getLayoutViews())
            {
                view._layoutData();
            }
        }
        protected ILayoutView _createLayoutView(ILayoutListView ownerView, ILayoutDefinition definition)
        {
            // A definition without a builder callback yields null instead of a view.
            if (definition._layoutViewBuilderCallback == null)
            {
                return null;
            }

            return definition._layoutViewBuilderCallback(ownerView, definition);
        }

        public List<ILayoutView> _getLayoutViews()
        {
            // A null result from the factory is not cached, so the factory runs again on the next
            // call.
            if (this._layoutViews == null)
            {
                this._layoutViews = this._createLayoutViews();
            }

            return this._layoutViews;
        }

        public virtual void dispose()
        {
            // Views are disposed only if the list was ever created, so dispose does not trigger
            // creation. The cached list is kept afterwards.
            if (this._layoutViews != null)
            {
                foreach (var disposable in this._layoutViews)
                {
                    disposable.dispose();
                }
            }
        }
    }
}
