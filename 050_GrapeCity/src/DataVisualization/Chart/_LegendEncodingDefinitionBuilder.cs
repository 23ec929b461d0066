/*
 * Abstract base for legend definition builders. Subclasses implement _buildLegendDefinition, and
 * can call _legendType to map an encoding option to its LegendType.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _LegendEncodingDefinitionBuilder : ILegendDefinitionBuilder
    {
        public abstract ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption);

        /// <summary>
        /// Checks run in fixed order and the first match wins, so an option implementing both the
        /// color and shape interfaces maps to Color. Any other option yields null.
        /// </summary>
        protected LegendType? _legendType(IEncodingOption option)
        {
            if (option is IColorEncodingOption)
            {
                return LegendType.Color;
            }
            else if (option is IShapeEncodingOption)
            {
                return LegendType.Shape;
            }
            else if (option is ISizeEncodingOption)
            {
                return LegendType.Size;
            }
            else if (option is IBackgroundColorEncodingOption)
            {
                return LegendType.BackgroundColor;
            }
            else if (option is ILightnessEncodingOption)
            {
                return LegendType.Lightness;
            }
            return null;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            // Answers only the builder name; subclasses override this to answer further names.
            if (name == "ILegendEncodingDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
