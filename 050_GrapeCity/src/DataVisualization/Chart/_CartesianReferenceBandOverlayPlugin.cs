/*
 * Builds reference-band overlay definitions for line, area, bar and scatter cartesian plots, and
 * returns null for any other plot or option. A typed reference-band option is used directly. A
 * generic overlay option whose type is "ReferenceBand" and which carries JSON is first wrapped in
 * a _ReferenceBandOverlayOption. In both cases a definition is made only when start and end are
 * both set. The plugin also answers interface queries, and a shared default instance is created by
 * the static constructor.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianReferenceBandOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition,
            GrapeCity.DataVisualization.Options.IOption option,
            GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            // Any other plot kind skips both branches and ends at return null, so no band overlay
            // is built for it.
            if (plotDefinition is _LineCartesianPlotDefinition ||
                plotDefinition is _AreaCartesianPlotDefinition ||
                plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition)
            {
                // The typed check runs first, so a JSON overlay option that also implements
                // IReferenceBandOverlayOption takes this branch and never reaches the JSON
                // wrapping below.
                if (option is IReferenceBandOverlayOption)
                {
                    var axisOption = (IReferenceBandOverlayOption)option;
                    var startValue = axisOption.start;
                    var endValue = axisOption.end;
                    // A band needs both bounds; if either is null, control falls through to return
                    // null.
                    if (startValue != null && endValue != null)
                    {
                        return new _ReferenceBandDefinition(plotDefinition, axisOption);
                    }
                }
                else if (option is IOverlayOption && ((IOverlayOption)option).type == "ReferenceBand" &&
                    option is IJsonOption)
                {
                    // The raw json is wrapped so that its start and end can be read the same way
                    // as on a typed option.
                    var jsonOption = new _ReferenceBandOverlayOption(((IJsonOption)option).json, false);
                    var startJson = jsonOption.start;
                    var endJson = jsonOption.end;
                    if (startJson != null && endJson != null)
                    {
                        return new _ReferenceBandDefinition(plotDefinition, jsonOption);
                    }
                }
            }

            return null;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Only "IPlugin" and "IOverlayPlugin" resolve to this instance; every other name,
            // including "IOverlayDefinitionBuilder", returns null.
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "IOverlayPlugin":
                    return this;
                default:
                    return null;
            }
        }

        static _CartesianReferenceBandOverlayPlugin()
        {
            _defaultPlugin = new _CartesianReferenceBandOverlayPlugin();
        }

        public _CartesianReferenceBandOverlayPlugin()
        {
            // The setters are private, so name and type stay "Overlay" and priority stays 0 after
            // construction.
            name = "Overlay";
            type = "Overlay";
            priority = 0;
        }

        public static readonly _CartesianReferenceBandOverlayPlugin _defaultPlugin;
    }
}
