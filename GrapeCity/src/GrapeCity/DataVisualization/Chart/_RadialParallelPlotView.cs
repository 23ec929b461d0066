/*
 * Lays out a parallel plot whose axes radiate from a common center. Each radial axis view gets the
 * same center and radius and its own evenly spaced angle. Each then lays out inside the largest
 * square centered in the plot area, and the base content layout runs last. Axis views are created
 * as radial axis views.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <RadialParallelPlotView/>
    public abstract class _RadialParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel>
        : _BaseParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel>,
        IRadialParallelPlotView
        where TOwnerView : IPlotListLayoutView
        where TSeriesView : IParallelSeriesView
        where TPlotDefinition : IParallelPlotDefinition
        where TPlotDataModel : IParallelPlotDataModel
    {
        public _RadialParallelPlotView(
            TOwnerView layoutView,
            TPlotDefinition definition,
            TPlotDataModel plotData
        ) : base(layoutView, definition, plotData) { }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            //layout axis views again, for radius for all axises should be same.
            _dirtyLayout();

            base._layout(render, rectangle, context);
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var axisViews = _axisViews().asArray<IRadialParallelAxisView>();
            // With no radial axis views, it falls back to the base content layout and does no
            // radial setup.
            if ((axisViews.Count < 1))
            {
                base._layoutContent(render, rectangle, context);
                return;
            }
            var center = new Point((rectangle.left + rectangle.right) / 2d, (rectangle.top + rectangle.bottom) / 2d);
            // The radius is half the shorter side. For example, a 400x300 rectangle gives r = 150
            // and a 300x300 square centered in it.
            var r = Math.Min(rectangle.width / 2d, rectangle.height / 2d);
            var rect = new Rect(center.x - r, center.y - r, r * 2, r * 2);

            // Axes are spaced evenly starting at 0 degrees, so four axes sit at 0, 90, 180 and
            // 270.
            var angle = 360d / axisViews.Count;
            var degree = 0d;
            foreach (var axisView in axisViews)
            {
                axisView._center = center;
                axisView._radius = r;
                axisView._degree = degree;
                // The scale is initialized only after center, radius and degree are assigned, and
                // before the axis lays out.
                axisView._initScale();
                axisView._layout(render, rect, context);

                degree += angle;
            }

            // Base content layout runs only after every axis has its geometry.
            base._layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// This override makes the base class build radial axis views.
        /// </summary>
        protected override IParallelAxisView1 _createAxisView(IParallelCategoryValueModel categoryValue, IAxisOption option, IDimension dimension)
        {
            return new _RadialParallelAxisView(this, option, categoryValue, dimension);
        }
    }
}
