/*
 * Base for chart layout views that belong to a layout-list owner view and wrap a layout
 * definition. A layout pass goes from `_layout` to the overridable `_layoutContent`, which records
 * the rectangle that `_rectangle` then returns. Identity is built lazily from the owner's id and
 * this view's position in the owner's layout list. Plot traversal, data loading and disposal are
 * left to subclasses.
 */
#pragma warning disable 1591
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseLayoutView<TOwnerView, TDefinition> : GrapeCity.DataVisualization.Chart._BaseView<TOwnerView>, ILayoutView
        where TOwnerView : ILayoutListView
        where TDefinition : ILayoutDefinition
    {
        #region fields

        /// <summary>
        /// Cached by `_id` on first use and never recomputed, so later reordering of the owner's
        /// layout list does not change it.
        /// </summary>
        private string _identity;

        /// <summary>
        /// Starts as the shared read-only rectangle and is replaced only when a layout pass stores
        /// the rectangle it was given.
        /// </summary>
        private IRectangle _rectangle2 = Rect.ReadOnlyRect;

        protected readonly TDefinition _definition;
        #endregion

        #region ctor

        public _BaseLayoutView(TOwnerView ownerView, TDefinition definition)
            : base(ownerView)
        {
            _definition = definition;
        }

        #endregion
        #region overrides

        #region ILayoutView
        public abstract void dispose();

        #region properties

        public abstract GrapeCity.DataVisualization.Options.ElementType ElementKind { get; }

        public abstract IViewModel parent { get; }

        #endregion

        /// <summary>
        /// Hashes "layout" plus this view's index in the owner's layout-view list, so sibling
        /// layouts under the same owner get different identities.
        /// </summary>
        protected string _createIdentityContent()
        {
            var ownerView = _ownerView;
            return _Util.HashCode("layout" +
                ownerView._getLayoutViews().indexOf(this).toString());
        }

        public IRectangle _rectangle()
        {
            return _rectangle2;
        }

        protected void _updateRectangle(IRectangle value)
        {
            _rectangle2 = value;
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// Subclasses that override this should still store the rectangle, or `_rectangle` keeps
        /// returning the value from before the layout.
        /// </summary>
        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _updateRectangle(rectangle);
        }

        public abstract void _layoutData();

        public abstract bool _hasSelection();

        public ILayoutDefinition _getDefinition()
        {
            return _definition;
        }

        public abstract void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context);

        public IPlotAreaView _getPlotAreaView()
        {
            var ownerView = _ownerView;
            return ownerView._getPlotAreaView();
        }

        public abstract System.Collections.Generic.List<IPlotsPaneModel> _plotsPaneViews();

        public abstract System.Collections.Generic.List<IPlotView> _findAllPlotViews();

        public abstract void _loadDataSlices(IDataSlices dataSlices);
        #endregion

        #region IIdentityView
        /// <summary>
        /// The owner's id is prefixed so that identities stay distinct across owners that use the
        /// same layout indexes.
        /// </summary>
        public string _id()
        {
            if (_identity == null)
            {
                var ownerView = _ownerView;
                _identity = ownerView._id() + _createIdentityContent();
            }
            return _identity;
        }
        #endregion

        #region IQueryInterface
        /// <summary>
        /// Answers with this object for the four layout and model interface names and returns null
        /// for any other name, without consulting the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILayoutView": return this;
                case "IViewModel": return this;
                case "IModel": return this;
                case "ILayoutModel": return this;
                default: return null;
            }
        }
        #endregion
        #endregion
    }
}
#pragma warning restore 1591
