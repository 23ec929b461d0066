/*
 * Base class for a chart coordinate-system view. It owns a plot list view and hands data layout,
 * geometry layout, child rendering, plot lookup and hit testing to that list. A subclass supplies
 * the list through _createPlotListView. The constructor stores the definition before it asks for
 * the list, so the factory can read _definition. The view id is built lazily from the owner layout
 * view's id and a hash of the definition type.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseCoordinateSystemView<TOwnerView, TDefinition, TPlotListView>
        : _BaseView<ILayoutView>, ICoordinateSystemView
        where TOwnerView : ILayoutView
        where TDefinition : ICoordinateSystemDefinition
        where TPlotListView : IPlotListView
    {
        /// <summary>
        /// Its _type feeds the identity hash used by _id.
        /// </summary>
        protected readonly TDefinition _definition;
        protected readonly TPlotListView _plotListView;

        private string _idValue;

        /// <summary>
        /// Holds Rect.ReadOnlyRect until a derived class calls _updateRectangle.
        /// </summary>
        private IRectangle _rectangleValue = Rect.ReadOnlyRect;
        public IRectangle _rectangle()
        {
            return _rectangleValue;
        }

        protected void _updateRectangle(IRectangle value)
        {
            _rectangleValue = value;
        }

        private double _horizontalViewSizeValue = 1;
        /// <summary>
        /// Only values in (0, 1] are stored, and others are silently ignored. For example, 0.5 is
        /// kept, while 0, 1.5 or NaN leave the previous value in place.
        /// </summary>
        public double _horizontalViewSize
        {
            get
            {
                return _horizontalViewSizeValue;
            }
            set
            {
                if (0 < value && value <= 1)
                {
                    _horizontalViewSizeValue = value;
                }
            }
        }

        private double _verticalViewSizeValue = 1;
        /// <summary>
        /// Uses the same (0, 1] rule as _horizontalViewSize.
        /// </summary>
        public double _verticalViewSize
        {
            get
            {
                return _verticalViewSizeValue;
            }
            set
            {
                if (0 < value && value <= 1)
                {
                    _verticalViewSizeValue = value;
                }
            }
        }

        protected abstract TPlotListView _createPlotListView();

        public _BaseCoordinateSystemView(TOwnerView ownerView, TDefinition definition)
            : base(ownerView)
        {
            _definition = definition;
            // This call runs the subclass override before the subclass constructor body has run.
            // The override can rely only on _definition and base-class state.
            _plotListView = _createPlotListView();
        }

        public virtual void _layoutData()
        {
            // Each plot view lays out its own data, in the order the plot list returns them.
            var plotViews = _getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                plotViews[i]._layoutData();
            }
        }

        protected override string _getClassName()
        {
            return "gcdv-coordinate-system";
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Goes through the virtual _layoutContent so that subclasses can lay out extra content
            // besides the plot views.
            _layoutContent(render, rectangle, context);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutPlotViews(render, rectangle, context);
        }

        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            _plotListView._render(render, context);
        }

        protected virtual void _layoutPlotViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _plotListView._layout(render, rectangle, context);
        }

        public string _id()
        {
            // The id is computed once and cached. A later change to the owner's id does not update
            // it.
            if (_idValue == null)
            {
                _idValue = _getLayoutView()._id() + _createIdentityContent();
            }
            return _idValue;
        }

        protected string _createIdentityContent()
        {
            return _Util.HashCode("coordinate-system" + _definition._type);
        }

        public ICoordinateSystemDefinition _getDefinition()
        {
            return _definition;
        }

        public ILayoutView _getLayoutView()
        {
            return _ownerView;
        }

        public IPlotListView _getPlotListView()
        {
            return _plotListView;
        }

        public IPlotView[] _getPlotViews()
        {
            return _plotListView._getPlotViews();
        }

        public void _addPlotView(IPlotView plotView)
        {
            _plotListView._addPlotView(plotView);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Hit testing only answers at this view's own z-level and returns null at any other
            // level. The plot list is tried first, and the view's own base hit test is the
            // fallback.
            if (this._zLevel == currentZLevel)
            {
                var plotListResult = _plotListView._hitTest(point, currentZLevel, prediction);
                if (plotListResult != null)
                {
                    return plotListResult;
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        public virtual void dispose()
        {

        }
    }
}
