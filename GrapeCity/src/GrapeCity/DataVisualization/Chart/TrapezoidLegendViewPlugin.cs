/*
 * Provides a plugin that turns a legend data model into a trapezoid legend view, registering as a
 * "LegendViewBuilder" with priority 1. _buildLegendView applies three checks in order and builds
 * the view only when all of them pass, returning null otherwise. queryInterface answers with this
 * same instance for the builder and plugin names.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <inherit/>
    public class TrapezoidLegendViewPlugin : ILegendViewBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Default instance of TrapezoidLegendViewPlugin.
        /// </summary>
        public static readonly TrapezoidLegendViewPlugin defaultPlugin = new TrapezoidLegendViewPlugin();

        /// <inherit/>
        public TrapezoidLegendViewPlugin()
        {
            this.PluginName = "TrapezoidLegendView";
            this.PluginType = "LegendViewBuilder";
            this.priority = 1;
        }

        /// <inherit/>
        public ILegendView _buildLegendView(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // An unavailable legend gets no view, and the type checks below are never reached for
            // it.
            if (!legend._getAvailable())
            {
                return null;
            }
            if (!_LegendUtility._isType(legend, LegendType.Size))
            {
                return null;
            }
            // A legend that passes the size-type check is still rejected unless it is the linear
            // variant, because the view's constructor requires ILinearSizeLegendDataModel.
            if (!(legend is ILinearSizeLegendDataModel))
            {
                return null;
            }
            // The as-cast cannot yield null here, since the check above has already confirmed the
            // type.
            return new _TrapezoidLegendView(plotAreaView, legend as ILinearSizeLegendDataModel);
        }

        /// <inherit/>
        public string PluginName { get; private set; }

        /// <inherit/>
        public string PluginType { get; private set; }

        /// <inherit/>
        public double priority { get; private set; }

        /// <inherit/>
        public IQueryInterface queryInterface(string name)
        {
            // Matching is exact and case-sensitive, and any other name yields null.
            if (name == "ILegendViewBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
