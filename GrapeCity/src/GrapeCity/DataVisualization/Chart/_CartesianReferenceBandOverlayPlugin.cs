/*
 * Builds reference-band overlay definitions for bar, line, scatter and area Cartesian plots, and
 * returns null for any other plot kind. It accepts two kinds of option: a typed reference-band
 * option, or a generic overlay option of type "ReferenceBand" that also carries JSON, which it
 * wraps in a new reference-band option. Either way, a definition is made only when both start and
 * end are non-null. The static constructor creates one shared default instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _CartesianReferenceBandOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _CartesianReferenceBandOverlayPlugin _defaultPlugin;
        static _CartesianReferenceBandOverlayPlugin()
        {
            _defaultPlugin = new _CartesianReferenceBandOverlayPlugin();
        }
        public _CartesianReferenceBandOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, IConfigPluginOption pluginOption)
        {
            // Any other plot definition gets no band, even when the option is valid.
            if (!((plotDefinition is _BarCartesianPlotDefinition) ||
                (plotDefinition is _LineCartesianPlotDefinition) ||
                (plotDefinition is _ScatterCartesianPlotDefinition) ||
                (plotDefinition is _AreaCartesianPlotDefinition)))
            {
                return null;
            }

            if (option is Options.IReferenceBandOverlayOption)
            {
                var option2 = option as Options.IReferenceBandOverlayOption;
                var start = option2.start;
                if (start != null && option2.end != null)
                {
                    return new _ReferenceBandDefinition(plotDefinition, option2);
                }
                // A typed option that lacks a bound stops here with null and never falls through
                // to the JSON path below.
                return null;
            }

            // The JSON path runs only when the option is not already a typed reference-band
            // option.
            if (option is IOverlayOption && (option as IOverlayOption).type == "ReferenceBand" && option is Options.IJsonOption)
            {
                var option2 = new Options._ReferenceBandOverlayOption((option as Options.IJsonOption).json, false);
                var start = option2.start;
                if (start != null && option2.end != null)
                {
                    return new _ReferenceBandDefinition(plotDefinition, option2);
                }
            }

            return null;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            // Both names return this same instance, and any other name returns null.
            if (name == "IOverlayPlugin") return this;
            if (name == "IPlugin") return this;
            return null;
        }
    }
}
