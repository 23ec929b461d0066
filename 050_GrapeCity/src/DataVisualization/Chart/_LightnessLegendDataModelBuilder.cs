/*
 * Builds lightness legend data models for numeric legend encodings. The lightness option given at
 * construction is kept and passed to each new model, together with the legend option picked for
 * the plot and the base builder's adopter.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// LightnessLegendDataModelBuilder。
    /// </summary>
    public class _LightnessLegendDataModelBuilder : _LegendDataModelBuilder
    {
        /// <summary>
        /// The same option instance is handed to every model this builder creates.
        /// </summary>
        readonly ILightnessLegendArgumentsOption m_lightnessLegendOption;

        /// <summary>
        /// 初始化LightnessLegendDataModelBuilder。
        /// </summary>
        /// <param name="adopter">图例适配器。</param>
        /// <param name="lightnessLegendOption">明度图例配置。</param>
        public _LightnessLegendDataModelBuilder(ILegendAdopter adopter, ILightnessLegendArgumentsOption lightnessLegendOption) : base(adopter)
        {
            m_lightnessLegendOption = lightnessLegendOption;
        }

        /// <summary>
        /// 构建图例数据模型。
        /// </summary>
        /// <param name="legendEncodingDefinition">图例编码定义。</param>
        /// <param name="legendOptionPickPolicy">图例配置选择器。</param>
        /// <returns>图例数据模型。</returns>
        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _NumbericLegendEncodingDefinition definition)
            {
                // The legend option is chosen by the plot's option name together with the
                // Lightness legend type.
                var legendOption = legendOptionPickPolicy._getOption(definition._plotDefinition._plotOption.name, LegendType.Lightness);
                return new _LightnessLegendDataModel(definition, legendOption, m_lightnessLegendOption, _adopter);
            }
            // Definitions that are not numeric encodings get no model.
            return null;
        }
    }
}
