/*
 * Adds connector lines to waterfall charts, and only when the plot's bar configuration enables
 * them; the overlay gets the configured line style. Every other plot, or a waterfall plot with
 * connectors off, yields null. Its queryInterface answers only to the builder interface name.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultWaterfallOverlayDefinitionBuilder : IWaterfallOverlayDefinitionBuilder, IQueryInterface
    {

        public virtual IOverlayDefinition _buildWaterfallOverlayDefinition(IPlotDefinition plotDefinition)
        {
            if (plotDefinition is IWaterfallPlotDefinition)
            {
                if (plotDefinition._plotConfigOption.bar.connectorLines)
                {
                    return new _WaterfallConnectLineDefinition(plotDefinition, plotDefinition._plotConfigOption.bar.connectorLineStyle);
                }

            }
            return null;

        }

        /// <summary>
        /// Returns this object only for that exact name; any other name gives null.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IWaterfallOverlayDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
