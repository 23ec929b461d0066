/*
 * Supplies the builder that turns a lightness legend data model into a _LightnessLegendView, and
 * returns null for any legend that fails one of four checks. It identifies itself to a plugin host
 * through a name, a type string and a priority of 1, all fixed in the constructor. It answers
 * interface queries for "IPlugin" and "ILegendViewBuilder" with itself.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Util;
using GrapeCity.DataVisualization.Util.Collection;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines a plugin for building legend view.
    /// </summary>
    public class LightnessLegendViewPlugin : ILegendViewBuilder
    {
        /// <summary>
        /// Shared instance; the plugin keeps no per-call state, so one object can serve every
        /// build.
        /// </summary>
        public static readonly LightnessLegendViewPlugin defaultPlugin = new LightnessLegendViewPlugin();

        public LightnessLegendViewPlugin()
        {
            this.name = "LightnessLegendView";
            this.type = "LegendViewBuilder";
            this.priority = 1;
        }

        public ILegendView _buildLegendView(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // Checks run in order: availability, legend type, visual type string, then the
            // concrete model class. The first failure yields null, so no view is built.
            if (!legend._getAvailable())
                return null;
            if (!_LegendUtility._isType(legend, LegendType.Lightness))
                return null;
            if (legend._visualType() != "Lightness")
                return null;
            // The cast below relies on this check; without it a model of another class would reach
            // the view as null.
            if (!(legend is _LightnessLegendDataModel))
                return null;

            return new _LightnessLegendView(plotAreaView, legend as _LightnessLegendDataModel);
        }

        /// <summary>
        /// Backing fields for the three properties, each set once in the constructor through its
        /// private setter.
        /// </summary>
        string umt;

        public string name
        {
            get
            {
                return this.umt;
            }

            private set
            {
                this.umt = value;
            }
        }

        string umu;

        public string type
        {
            get
            {
                return this.umu;
            }

            private set
            {
                this.umu = value;
            }
        }

        double c;

        public double priority
        {
            get
            {
                return this.c;
            }

            private set
            {
                this.c = value;
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return this;
            }
            else if (name == "ILegendViewBuilder")
            {
                return this;
            }

            // Any other interface name gets null.
            return null;
        }
    }
}
