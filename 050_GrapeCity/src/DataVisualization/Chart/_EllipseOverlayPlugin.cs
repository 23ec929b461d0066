/*
 * Builds ellipse overlay definitions for cartesian line, area, bar and scatter plots, and answers
 * interface queries as a plugin. _buildOverlayDefinition accepts an overlay option whose type is
 * "Ellipse" and wraps it, or a JSON form of it, in an _EllipseAnnotationDefinition. For any other
 * plot or option it returns null. A shared default instance is exposed, and every instance reports
 * the name and type "Overlay" with priority 0.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// The default implementation of an ellipse as overlay plugin.
    /// </summary>
    public class _EllipseOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// The default instance.
        /// </summary>
        public static readonly _EllipseOverlayPlugin _defaultPlugin = new _EllipseOverlayPlugin();

        /// <inheritdoc/>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            if (plotDefinition is _LineCartesianPlotDefinition ||
                plotDefinition is _AreaCartesianPlotDefinition ||
                plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition
                )
            {
                // The type string must equal "Ellipse" exactly; an overlay option with any other
                // type falls through to the null return.
                if (option is IOverlayOption @overlayOption && @overlayOption.type == "Ellipse")
                {
                    if (option is IEllipseOverlayOption @ellipseOption)
                    {
                        return new _EllipseAnnotationDefinition(plotDefinition, @ellipseOption);
                    }
                    else if (option is IJsonOption @jsonOption)
                    {
                        // An option that is only JSON is first turned into an
                        // _EllipseOverlayOption built from its raw json.
                        return new _EllipseAnnotationDefinition(plotDefinition, new _EllipseOverlayOption(@jsonOption.json, false));
                    }
                }
            }

            return null;
        }

        /// <inheritdoc/>
        public string name { get; private set; }

        /// <inheritdoc/>
        public string type { get; private set; }

        /// <inheritdoc/>
        public double priority{ get; private set; }

        /// <inheritdoc/>
        public IQueryInterface queryInterface(string name)
        {
            // Both "IPlugin" and "IOverlayPlugin" resolve to this same object; any other name
            // yields null.
            switch (name)
            {
                case "IPlugin":
                case "IOverlayPlugin":
                    return this;
            }

            return null;
        }

        /// <summary />
        public _EllipseOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }
    }
}
