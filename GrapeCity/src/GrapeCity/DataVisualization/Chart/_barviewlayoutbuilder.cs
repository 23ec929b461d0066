/*
 * Default layout objects for bar data points, found through string-named queryInterface lookups.
 * The base classes return the donut or rectangle unchanged. The default subclasses also act as
 * view-layout builders. They return themselves only when the owner resolves to a bar cartesian
 * plot and the plot fits their shape. Otherwise they return null, so a builder collection can go
 * on to the next builder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseBarDonutDataPointViewLayout
        : IBarDonutDataPointViewLayout
    {
        /// <summary>
        /// Identity layout: swap is ignored and the shape comes back as passed; subclasses override
        /// this to reshape it.
        /// </summary>
        public virtual IDonutShape layout(IDonutShape donut, bool swap)
        {
            return donut;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            // Lookup needs an exact, case-sensitive name; any other name gives null.
            if (name == "IBarDonutDataPointViewLayout")
            {
                return this;
            }
            return null;
        }
    }

    public class _DefaultBarDonutDataPointViewLayout
        : _BaseBarDonutDataPointViewLayout,
        IViewLayoutBuilder
    {
        public IQueryInterface buildViewLayout(IViewModel owner)
        {
            var plot = _PlotViewModelUtility._toPlotView(owner);
            AxisMode axisMode;
            switch (plot)
            {
                case IBarCartesianPlotView _:
                    axisMode = (plot as IBarCartesianPlotView)
                        ._getCartesianPlotDefinition()
                        ._getAxisMode();
                    switch (axisMode)
                    {
                        // Polygonal and Radial axis modes share the donut layout; every other mode
                        // declines.
                        case AxisMode.Polygonal:
                        case AxisMode.Radial: return this;
                        default: return null;
                    }
                default: return null;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers the builder name first and then defers to the base, so one instance serves
            // both interface names.
            if (name == "IViewLayoutBuilder")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }

    public class _BaseBarRectangleDataPointViewLayout
        : IBarRectangleDataPointViewLayout
    {
        public virtual IRectangle layout(IRectangle rectangle, bool swap)
        {
            return rectangle;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IBarRectangleDataPointViewLayout")
            {
                return this;
            }
            return null;
        }
    }

    public class _DefaultBarRectangleDataPointViewLayout
        : _BaseBarRectangleDataPointViewLayout,
        IViewLayoutBuilder
    {
        public IQueryInterface buildViewLayout(IViewModel owner)
        {
            var plot = _PlotViewModelUtility._toPlotView(owner);
            switch (plot)
            {
                case IBarCartesianPlotView _:
                    var barPlot = plot as IBarCartesianPlotView;
                    // Only rectangle bars get this layout; other bar plots fall through to null.
                    if (barPlot._isRectangleBar())
                    {
                        return this;
                    }
                    return null;
                default: return null;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IViewLayoutBuilder")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
