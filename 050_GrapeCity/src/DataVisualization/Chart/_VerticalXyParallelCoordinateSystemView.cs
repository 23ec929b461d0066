/*
 * Drives the vertical form of the parallel XY coordinate system view: it picks a layout policy,
 * creates the axis views, and sets up scrolling from the axis options. Plugin-supplied layout
 * policies take precedence over the built-in default. Only vertical line parallel axes are
 * accepted as axis views, and scroll sizes are read from the parallel axis option and from each
 * value axis option after the base setup has run.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VerticalXyParallelCoordinateSystemView : _BaseParallelCoordinateSystemView<ILineParallelAxisView>,
        IXyParallelCoordinateSystemView
    {
        public _VerticalXyParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        protected override ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
        {
            var plugins = _definition._plotAreaOption.plugins;
            var customLayoutPolicyBuilderCollection = _definition._pluginCollection;

            // The built-in collection is consulted with both the plot area's plugin list and the
            // definition's custom plugin collection, so a registered plugin policy replaces the
            // default.
            var builderCollection = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection();
            var layoutPolicy = builderCollection._coordinateSystemLayoutPolicy(this, plugins, customLayoutPolicyBuilderCollection);
            if (layoutPolicy != null)
            {
                return layoutPolicy;
            }

            // default layout policy
            return new _DefaultVerticalXyParallelCoordinateSystemViewLayoutPolicy();
        }

        protected override ILineParallelAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            // Axis definitions that do not expose a view builder through queryInterface yield no
            // axis view.
            var axisViewBuilder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
            if (axisViewBuilder == null)
                return null;

            var axis = axisViewBuilder.buildAxisView(coordinateSystemView, axisDefinition);
            // A view is returned only when it is a line parallel axis with vertical orientation;
            // horizontal or other axis kinds give null.
            if (axis is ILineParallelAxisView)
            {
                if (axis._getDefinition()._orientation == Orientation.Vertical)
                {
                    return axis as ILineParallelAxisView;
                }
            }
            return null;
        }

        protected override void _initScroll()
        {
            // Base setup runs first so the values assigned below overwrite whatever it set.
            base._initScroll();

            var axisOption = _definition._getParallelAxisOption();

            if (axisOption != null)
            {
                // The horizontal view size changes only when the option gives one, otherwise the
                // base value stays.
                if (axisOption.xDirectionViewSize != null)
                {
                    _horizontalViewSize = axisOption.xDirectionViewSize.Value;
                }
            }

            // Each value axis writes the same two fields, so later axes overwrite earlier ones:
            // with view sizes 200 then null, the size stays 200, while scrollbar visibility always
            // comes from the last axis.
            foreach (var valueAxisView in _valueAxisViews)
            {
                var axisDefinition = valueAxisView._getDefinition();
                var option = axisDefinition._option;
                if (option.viewSize != null)
                {
                    _verticalViewSize = option.viewSize.Value;
                }

                _verticalScrollbarVisible = option.scrollbarVisible;
            }
        }
    }
}
