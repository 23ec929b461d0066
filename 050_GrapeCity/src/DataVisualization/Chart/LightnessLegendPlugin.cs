/*
 * Builds the legend definition for a lightness encoding, turning a numeric field of the plot's
 * data schema into a numeric legend whose data model comes from the lightness legend data model
 * builder. _buildLegendDefinition returns null on any case it does not handle, and queryInterface
 * exposes the instance under the two names a caller queries it by. The shared defaultPlugin
 * instance holds fixed name, type and priority values.
 */
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Represents the plugin builds lightness legend definition from option.
    /// </summary>
    public class LightnessLegendPlugin : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
    {
        ///<summary>
        /// Default instance.
        ///</summary>
        public static readonly LightnessLegendPlugin defaultPlugin = new LightnessLegendPlugin();

        ///<summary>
        ///Get the name of the plugin object.
        ///</summary>
        public string name { get; private set; } = "LightnessLegend";

        /// <inheritdoc />
        public string type { get; private set; } = "LegendDefinitionBuilder";

        /// <inheritdoc />
        public double priority { get; private set; } = 1;

        /// <inheritdoc />
        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            // A null legend type means the option does not ask for a legend, so no definition is
            // built.
            var legendType = _legendType(option);
            if (legendType == null)
            {
                return null;
            }
            switch (legendType.Value)
            {
                case LegendType.Lightness:
                    // Without a field there is nothing to scale lightness over, so the legend is
                    // skipped.
                    if (option.field == null)
                    {
                        return null;
                    }
                    var encodingOption = option as ILightnessEncodingOption;
                    // The field is resolved against the plot's data schema, with the option's
                    // label passed along.
                    var field = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(encodingOption.field, plotDefinition._dataSchema, encodingOption.label);
                    // Only numeric fields can drive a lightness legend; a field of any other kind
                    // yields null.
                    if (!(field is INumberDataFieldDefinition))
                    {
                        return null;
                    }
                    var argumentsOption = pluginOption?.arguments;
                    // Typed arguments are used as given; otherwise the raw option is wrapped in a
                    // new lightness arguments object, with false as its second argument.
                    var arguments = argumentsOption as ILightnessLegendArgumentsOption ?? new _LightnessLegendArgumentsOption(argumentsOption?.option(), false);
                    // The aggregate falls back to Aggregate.List when the option gives none, and
                    // the data model builder gets both the adopter and the resolved arguments.
                    return new _NumbericLegendEncodingDefinition(plotDefinition, legendType.Value, "Lightness", field as INumberDataFieldDefinition, encodingOption.aggregate._toNonNullEnum(Aggregate.List), null, new _LightnessLegendDataModelBuilder(adopter, arguments));
                default:
                    return null;
            }
        }

        /// <inheritdoc />
        public override IQueryInterface queryInterface(string name)
        {
            // The name "IPlugin" and the name "ILegendEncodingDefinitionBuilder" both resolve to
            // this instance; any other name gets null.
            switch (name)
            {
                case "IPlugin":
                case "ILegendEncodingDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }

    }
}
