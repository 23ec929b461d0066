/*
 * Overlay view base for annotations on a cartesian plot. _buildOverlayItemViews walks the owner
 * plot's cartesian group views and wraps each one in a _CartesianOverlayGroupView, replacing any
 * earlier list. useData then initializes every item view and runs its conditional format rules.
 * The view reports its bounds as the union of the bounds of its items that expose IBoxBounded, and
 * supplies a range policy built on itself.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianAnnotationOverlayView<TPlotView> : _BaseAnnotationOverlayView<TPlotView, IAnnotationOverlayDefinition, IAnnotationOverlayItemView>, ICartesianAnnotationOverlayView, IBoxBounded, IOverlayRangeBuilder where TPlotView : ICartesianPlotView
    {
        private readonly List<IAnnotationOverlayItemView> _annotationOverlayItemViews;
        public _CartesianAnnotationOverlayView(TPlotView ownerView, IAnnotationOverlayDefinition definition) : base(ownerView, definition)
        {
            // Both lists start empty so the getters never return null before
            // _buildOverlayItemViews runs.
            _annotationOverlayItemViews = new List<IAnnotationOverlayItemView>();
            this._cartesianOverlayGroupViews = new List<ICartesianOverlayGroupView>();
        }
        public override void useData()
        {
            // Each item is initialized before its conditional format rules run, so the rules see
            // initialized state.
            foreach (var itemView in _getAnnotationOverlayItemViews())
            {
                itemView.initialize();
                itemView._runConditionalFormatRules();
            }
        }
        public List<ICartesianOverlayGroupView> _getGroupViews()
        {
            return this._cartesianOverlayGroupViews.asArray<ICartesianOverlayGroupView>();
        }
        //IAnnotationOverlayView
        public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
        {
            return this._annotationOverlayItemViews;
        }
        public override void _buildOverlayItemViews()
        {
            // The result replaces the whole previous group list rather than adding to it, so
            // calling this again rebuilds the list from the plot's current groups.
            this._cartesianOverlayGroupViews = this._createCartesianOverlayGroupViews();
        }
        private List<ICartesianOverlayGroupView> _cartesianOverlayGroupViews;
        protected List<ICartesianOverlayGroupView> _createCartesianOverlayGroupViews()
        {
            var views = new List<ICartesianOverlayGroupView>();
            // The traversal calls the callback once per cartesian group view of the owner plot and
            // passes a null context. Groups for which no overlay group view is created are left
            // out.
            this._ownerView._traverseCartesianGroupView<ITraverseContext>(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>((ICartesianGroupView groupView, ITraverseContext context) =>
                {
                    var overlayGroupView = this._createOverlayGroupView(groupView);
                    if (overlayGroupView != null)
                    {
                        views.push(overlayGroupView);
                    }
                }), null);
            return views;
        }
        protected ICartesianOverlayGroupView _createOverlayGroupView(ICartesianGroupView cartesianGroupView)
        {
            return new _CartesianOverlayGroupView(this, cartesianGroupView);
        }
        //IBoxBounded
        public IRectangle CloneRectangle()
        {
            // Items that do not expose IBoxBounded are skipped. For example, with three items
            // where only two are boxed, the result is the union of those two rectangles.
            List<IRectangle> rectangleList = new List<IRectangle>();
            using (List<IAnnotationOverlayItemView>.Enumerator enumerator = _getAnnotationOverlayItemViews().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IBoxBounded boxBounded;
                    if ((boxBounded = enumerator.Current.queryInterface("IBoxBounded") as IBoxBounded) != null)
                    {
                        rectangleList.push(boxBounded.CloneRectangle());
                    }
                }
            }
            if (rectangleList.Count > 0)
                return _RectangleUtility._unionOfRectangles(rectangleList.toArray());
            // No boxed items gives null instead of an empty rectangle, so callers must check for
            // it.
            return null;
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Only the name IBoxBounded is answered here; every other name goes to the base
            // implementation.
            if (name == "IBoxBounded")
                return BoxBounded.Pack(this);
            return base.queryInterface(name);
        }
        public ICartesianPlotView _getCartesianPlotView()
        {
            return (ICartesianPlotView)_ownerView;
        }
        public IOverlayRangePolicy buildRangePolicy()
        {
            return new _CartesianAnnotationOverlayRangePolicy(this);
        }
    }
}
