/*
 * Horizontal variant of the XY parallel coordinate view, which chooses its layout policy, builds
 * its axis views and sets scrolling state from options. The layout policy comes from the built-in
 * plugin builders first and falls back to the default horizontal policy. Axis creation keeps only
 * horizontally oriented line parallel axes, returning null for the rest.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HorizontalXyParallelCoordinateSystemView : _BaseParallelCoordinateSystemView<ILineParallelAxisView>, IXyParallelCoordinateSystemView
    {
        public _HorizontalXyParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        protected override ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
        {
            var option = _definition._plotAreaOption;
            var plugins = option.plugins;
            var collection = _definition._pluginCollection;
            var builder = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection();
            // A policy from the plugin builders wins; the default is created only when they return
            // null.
            var policy = builder._coordinateSystemLayoutPolicy(this, plugins, collection);
            if (policy != null) return policy;

            return new _DefaultHorizontalXyParallelCoordinateSystemViewLayoutPolicy();
        }

        protected override ILineParallelAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            var axisViewBuilder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
            if (axisViewBuilder == null)
                return null;

            var axisView = axisViewBuilder.buildAxisView(coordinateSystemView, axisDefinition) as ILineParallelAxisView;
            if (axisView == null) return null;
            // Only horizontal axes are kept; other axes, and builders that cannot produce a line
            // parallel axis, give null.
            if (axisView._getDefinition()._orientation != Orientation.Horizontal)
                return null;
            return axisView as ILineParallelAxisView;
        }

        protected override void _initScroll()
        {
            base._initScroll();
            var parallelAxisOption = _definition._getParallelAxisOption();
            if (parallelAxisOption != null)
            {
                // `xDirectionViewSize` sets the vertical view size, and only when it is present.
                if (parallelAxisOption.xDirectionViewSize != null)
                    _verticalViewSize = (double)parallelAxisOption.xDirectionViewSize;
            }


            // Each axis overwrites the horizontal view size (only when its `viewSize` is set) and
            // always overwrites scrollbar visibility, so the last axis's settings win.
            foreach (var valueAxisView in _valueAxisViews)
            {
                var axisOption = valueAxisView._getDefinition()._option;
                if (axisOption.viewSize != null)
                    _horizontalViewSize = (double)axisOption.viewSize;
                _horizontalScrollbarVisible = axisOption.scrollbarVisible;
            }
        }
    }
}
