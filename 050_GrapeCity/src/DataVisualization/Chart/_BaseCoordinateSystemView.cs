/*
 * Base for coordinate system views: each holds its definition and a plot list view created by a
 * subclass, and forwards data layout, geometry layout, child rendering and hit testing to that
 * list. Its identity string is built once from the owner's identity plus a hash of the definition
 * type. Its horizontal and vertical view sizes are kept within (0, 1].
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;

    public abstract class _BaseCoordinateSystemView<TOwnerView, TDefinition, TPlotListView> : _BaseView<ILayoutView>, ICoordinateSystemView
        where TOwnerView : ILayoutView
        where TDefinition : ICoordinateSystemDefinition
        where TPlotListView : IPlotListView
    {
        /// <summary>
        /// Filled by _id on its first call and null until then.
        /// </summary>
        private string _identity;
        /// <summary>
        /// Starts as Rect.ReadOnlyRect and changes only through _updateRectangle; _layout does not
        /// set it.
        /// </summary>
        private IRectangle _rect;
        /// <summary>
        /// Fractions of the full view; the default 1.0 shows the whole extent, and the setters keep
        /// both within (0, 1].
        /// </summary>
        private double _hViewSize;
        private double _vViewSize;

        protected readonly TDefinition _definition;
        protected readonly TPlotListView _plotListView;

        /// <summary>
        /// Called from the base constructor after _definition is set, so an override can read
        /// _definition, but it runs before any derived constructor body.
        /// </summary>
        protected abstract TPlotListView _createPlotListView();

        public _BaseCoordinateSystemView(TOwnerView ownerView, TDefinition definition)
            : base(ownerView)
        {
            _rect = Rect.ReadOnlyRect;
            _hViewSize = 1.0;
            _vViewSize = 1.0;
            _definition = definition;
            _plotListView = _createPlotListView();
        }

        public IRectangle _rectangle()
        {
            return _rect;
        }

        protected void _updateRectangle(IRectangle value)
        {
            _rect = value;
        }

        /// <summary>
        /// Lays out the data of each plot view in the order the plot list returns them.
        /// </summary>
        public virtual void _layoutData()
        {
            IPlotView[] children = _getPlotViews();
            for (int i = 0, len = children.Length; i < len; ++i)
            {
                children[i]._layoutData();
            }
        }

        protected override string _getClassName()
        {
            return "gcdv-coordinate-system";
        }

        /// <summary>
        /// Geometry layout runs through the overridable steps _layoutContent and then
        /// _layoutPlotViews, which hands the whole rectangle to the plot list.
        /// </summary>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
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

        /// <summary>
        /// Computed once, so a later change to the owner's id or to the definition type is not
        /// reflected.
        /// </summary>
        public string _id()
        {
            if (_identity == null)
            {
                _identity = _getLayoutView()._id() + _createIdentityContent();
            }
            return _identity;
        }

        protected string _createIdentityContent()
        {
            string type = _definition._type;
            return _Util.HashCode("coordinate-system" + type);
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

        public double _horizontalViewSize
        {
            get { return _hViewSize; }
            set
            {
                // Out-of-range values are dropped silently: 0.5 is stored, while 0 or 1.5 keeps
                // the previous value.
                if (0 < value && value <= 1)
                {
                    _hViewSize = value;
                }
            }
        }

        public double _verticalViewSize
        {
            get { return _vViewSize; }
            set
            {
                if (0 < value && value <= 1)
                {
                    _vViewSize = value;
                }
            }
        }

        /// <summary>
        /// Only answers at this view's own z level, where the plot list is tested first and the
        /// base test runs only if no plot matched; at any other level it returns null.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel == currentZLevel)
            {
                HitTestResult result = _plotListView._hitTest(point, currentZLevel, prediction);
                if (result == null)
                {
                    return base._hitTest(point, currentZLevel, prediction);
                }
                return result;
            }
            return null;
        }

        public virtual void dispose()
        {
        }
    }
}
