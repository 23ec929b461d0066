/*
 * Holds the layout views that belong to one point view, one per layout definition in the plot-area
 * definition. The constructor loads the owner point's data slices into each layout view. Layout
 * and render passes give every layout view, in list order, one shared context built fresh for that
 * pass. Hit testing tries the layout views from last to first. The plot-area view and id both come
 * from the owning point view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public interface IPointLayoutListView:ILayoutListView
        
    {
        IInnerPlotAreaDefinition _definition { get; }
        IPointView _pointView();
        IPlotAreaView _plotAreaView();
    }



    public class _PointLayoutListView:_BaseLayoutListView<IPointView>, IPointLayoutListView
    {

        IInnerPlotAreaDefinition m_definition;
        public IInnerPlotAreaDefinition _definition
        {
            get
            {
                return m_definition;
            }
            private set
            {
                m_definition = value;
            }
        }

        public IPlotAreaView _plotAreaView()
        {
            // This follows the same chain as _getPlotAreaView below, because _pointView returns
            // _ownerView.
            return _pointView()._getPlotView()._getLayoutView()._getPlotAreaView();
        }

        public IPointView _pointView()
        {
            return _ownerView;
        }

        public _PointLayoutListView(IPointView ownerView, IInnerPlotAreaDefinition definition):base(ownerView)
        {
            _definition = definition;

            // Each layout view receives the owner's data slices directly, not through _definition.
            foreach (var layoutView in _getLayoutViews())
            {
                layoutView._loadDataSlices(ownerView._dataSlices);
            }
        }


        /// <summary>
        /// Creates one layout view per layout definition, in definition order. Null results from
        /// _createLayoutView are dropped, so the list can be shorter than the definitions, and it
        /// is empty when there are none.
        /// </summary>
        protected override List<ILayoutView> _createLayoutViews()
        {
            List<ILayoutView> layoutViews = new List<ILayoutView>();

            ILayoutView layoutView = null;

            foreach (var layoutDefinition in _definition._layoutDefinitions)
            {
                layoutView = _createLayoutView(this, layoutDefinition);

                if (layoutView != null)
                {
                    layoutViews.push(layoutView);
                }
            }

            return layoutViews;
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {

            // The passed-in context is not used. Instead a new context is built, so all layout
            // views in this pass share the same five label lists, and each call starts them empty.
            var renderContext = new _RenderContext();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._footerLabels = new List<IRectangle>();
            renderContext._labels = new List<_RectangleShape>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._legendsLabels = new List<IRectangle>();

            foreach (var layout in _getLayoutViews())
            {
                layout._layout(render, rectangle, renderContext);
            }

            renderContext._footerLabels = new List<IRectangle>();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._legendsLabels = new List<IRectangle>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._labels = new List<_RectangleShape>();
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {

            // Rendering builds its own context in the same way, so no label lists carry over from
            // the layout pass.
            var renderContext = new _RenderContext();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._footerLabels = new List<IRectangle>();
            renderContext._labels = new List<_RectangleShape>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._legendsLabels = new List<IRectangle>();


            foreach (var layout in _getLayoutViews())
            {
                layout._render(render, renderContext);
            }

            renderContext._footerLabels = new List<IRectangle>();
            renderContext._headerLabels = new List<IRectangle>();
            renderContext._legendsLabels = new List<IRectangle>();
            renderContext._axisLabels = new List<_RectangleShape>();
            renderContext._labels = new List<_RectangleShape>();
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only the view's own z level is tested. Any other level returns null at once, without
            // trying the base test.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            var rectangle = _getRectangle();

            if (rectangle != null)
            {
                if (rectangle.contains(point))
                {

                    // slice() is taken before reverse() so the stored list is not reordered. The
                    // last layout view is tried first, and the first non-null result wins.
                    foreach (var layoutView in _getLayoutViews().slice().reverse())
                    {
                        var hitResult = layoutView != null ? layoutView._hitTest(point, currentZLevel, prediction) : null;

                        if (hitResult != null)
                        {
                            return hitResult;
                        }
                    }
                }
            }

            // This is reached when the rectangle is null, the point is outside it, or no layout
            // view reports a hit.
            return base._hitTest(point, currentZLevel, prediction);
        }


        public override IPlotAreaView _getPlotAreaView()
        {
            return _ownerView._getPlotView()._getLayoutView()._getPlotAreaView();
        }

        public override string _id()
        {
            // The list shares its owner's id instead of having its own.
            return _ownerView._id();
        }
    }
}
