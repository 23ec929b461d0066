using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <para>
    ///     The lightness legend plugin.
    /// </para>
    /// </summary>
    public class LightnessLegendPlugin : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
    {
        /// <summary>
        /// <para>
        ///     The default lightness legend plugin.
        /// </para>
        /// </summary>
        public static readonly LightnessLegendPlugin defaultPlugin = new LightnessLegendPlugin();

        /// <summary>
        /// <para>
        ///     The constructor.
        /// </para>
        /// </summary>
        public LightnessLegendPlugin()
        {
            this.PluginName = "LightnessLegend";
            this.PluginType = "LegendDefinitionBuilder";
            this.priority = 1;
        }

        /// <summary>
        /// <para>
        ///     Builds the lightness legend definition.
        /// </para>
        /// </summary>
        /// <param name="plotDefinition">
        ///     The parent plot definition.
        /// </param>
        /// <param name="option">
        ///     The encoding option.
        /// </param>
        /// <param name="adopter">
        ///     The adopter.
        /// </param>
        /// <param name="context">
        ///     The encodings definition context object.
        /// </param>
        /// <param name="pluginOption">
        ///     The plugin option.
        /// </param>
        /// <returns>
        ///     The legend definition for lightness.
        /// </returns>
        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            // Every guard below returns null rather than throwing, so a missing type, a
            // non-lightness legend, an absent field or a non-numeric field simply yields no
            // legend.
            var legendType = this._legendType(option);
            if (legendType == null) return null;
            if (legendType.Value != LegendType.Lightness) return null;
            if (option.field == null) return null;

            // The cast uses "as", so an option that is not an ILightnessEncodingOption leaves this
            // null and the next line would dereference it.
            var lightnessOption = option as ILightnessEncodingOption;
            var dataFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(lightnessOption.field, plotDefinition._dataSchema, lightnessOption.label);
            if (dataFieldDefinition == null) return null;
            // Only a numeric field can drive a lightness scale; any other field definition
            // produces no legend.
            if (!(dataFieldDefinition is INumberDataFieldDefinition)) return null;

            IOption argumentsOption = null;
            if (pluginOption != null)
            {
                argumentsOption = pluginOption.arguments;
            }

            ILightnessLegendArgumentsOption legendOption;
            // Typed arguments are used as they are; anything else is re-read from its JSON form,
            // and a null pluginOption or arguments passes a null element to the parser.
            if (argumentsOption is ILightnessLegendArgumentsOption)
            {
                legendOption = (ILightnessLegendArgumentsOption)argumentsOption;
            }
            else
            {
                JsonElement? arguments = argumentsOption?.option();

                legendOption = new _LightnessLegendArgumentsOption(arguments, false);
            }

            // A missing aggregate falls back to Aggregate.List, and the shared adopter and parsed
            // arguments go into the data model builder.
            return new _NumbericLegendEncodingDefinition(plotDefinition, legendType.Value, "Lightness", dataFieldDefinition as INumberDataFieldDefinition, _NativeExtension._toNonNullEnum(lightnessOption.aggregate, Aggregate.List), null, new _LightnessLegendDataModelBuilder(adopter, legendOption));
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// <para>
        ///     Queries interface.
        /// </para>
        /// </summary>
        /// <param name="name">
        ///     The name of the interface.
        /// </param>
        /// <returns>
        ///     The query interface object.
        /// </returns>
        public override IQueryInterface queryInterface(string name)
        {
            // Both names return this same instance; any other name returns null, so callers must
            // check the result.
            if (name == "ILegendEncodingDefinitionBuilder")
            {
                return this;
            }
            else if (name == "IPlugin")
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }
}
