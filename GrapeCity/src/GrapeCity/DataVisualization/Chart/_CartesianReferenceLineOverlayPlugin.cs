/*
 * Builds reference-line overlay definitions, but only for bar, line, scatter and area cartesian
 * plots. A typed reference-line option is used as is. A generic overlay option whose type is
 * "ReferenceLine" and which also carries JSON is wrapped in a new _ReferenceLineOverlayOption
 * first. Any other plot or option yields null. The plugin reports name and type "Overlay" with
 * priority 0, and it answers queries for its plugin interfaces with itself.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianReferenceLineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; it holds no state beyond the constant identity fields set in the
        /// constructor.
        /// </summary>
        public static readonly _CartesianReferenceLineOverlayPlugin _defaultPlugin = new _CartesianReferenceLineOverlayPlugin();

        public _CartesianReferenceLineOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            switch (true)
            {
                case bool _ when plotDefinition is _BarCartesianPlotDefinition ||
                                 plotDefinition is _LineCartesianPlotDefinition ||
                                 plotDefinition is _ScatterCartesianPlotDefinition ||
                                 plotDefinition is _AreaCartesianPlotDefinition:
                    {
                        switch (true)
                        {
                            // The typed option is checked first, so an option that is both typed
                            // and JSON-backed is never rewrapped.
                            case bool _ when option is IReferenceLineOverlayOption o:
                                {
                                    return new _ReferenceLineDefinition(plotDefinition, o);
                                }
                            // The type comparison is an exact, case-sensitive string match.
                            case bool _ when option is IOverlayOption overlayOption && overlayOption.type == "ReferenceLine" && option is IJsonOption o:
                                {
                                    return new _ReferenceLineDefinition(plotDefinition,
                                        new _ReferenceLineOverlayOption(o.json, false));
                                }
                        }

                        // Leaves the outer switch so a supported plot with an unmatched option
                        // also falls through to return null.
                        break;
                    }
            }

            return null;
        }

        private string name1;

        public string PluginName
        {
            get { return name1; }
            private set { name1 = value; }
        }

        private string type1;

        public string PluginType
        {
            get { return type1; }
            private set { type1 = value; }
        }

        private double priority1;

        public double priority
        {
            get { return priority1; }
            private set { priority1 = value; }
        }

        /// <summary>
        /// Lookup is by exact name; every other name, including the builder interface name, returns
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IOverlayPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }
}
