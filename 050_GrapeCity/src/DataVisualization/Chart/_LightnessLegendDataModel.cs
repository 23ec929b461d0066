/*
 * Maps a data point's aggregated numeric value to a lightness between two configured bounds. The
 * constructor registers the encoding's label and copies both lightness bounds from the option.
 * _minimum and _maximum start null and are set from outside; the lightness initializer writes
 * them. Until both are set, _getLightnessByPoint yields null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// LightnessLegend数据模型
    /// </summary>
    public class _LightnessLegendDataModel : _SingleLegendDataModel, ILinearLightnessLegendDataModel
    {
        /// <summary>
        /// 最大值。
        /// </summary>
        public double? _maximum { get; set; } = null;

        /// <summary>
        /// 最小值。
        /// </summary>
        public double? _minimum { get; set; } = null;

        /// <summary>
        /// 最小明度。
        /// </summary>
        public double _minLightness { get; private set; }

        /// <summary>
        /// 最大明度。
        /// </summary>
        public double _maxLightness { get; private set; }

        /// <summary>
        /// 初始化LightnessLegendDataModel。
        /// </summary>
        /// <param name="encodingDefinition">图例编码定义。</param>
        /// <param name="legendOption">图例配置。</param>
        /// <param name="lightnessLegendOption">明度图例配置。</param>
        /// <param name="adopter">图例适配器。</param>
        public _LightnessLegendDataModel(_NumbericLegendEncodingDefinition encodingDefinition, ILegendOption legendOption, ILightnessLegendArgumentsOption lightnessLegendOption, ILegendAdopter adopter = null) : base(encodingDefinition, legendOption, adopter)
        {
            _labelBuilder._addLabel(encodingDefinition._label);
            // The bounds are copied as numbers here, so this model keeps the option's values as
            // they were at construction.
            _minLightness = lightnessLegendOption.minLightness;
            _maxLightness = lightnessLegendOption.maxLightness;
        }

        /// <summary>
        /// 根据数据取得LightnessLegend的值。
        /// </summary>
        /// <param name="pointView">数据。</param>
        /// <returns>LightnessLegend的值。</returns>
        public double? _getLightnessByPoint(IPointView pointView)
        {
            double? value;
            if (_definition is _NumbericLegendEncodingDefinition definition)
            {
                // Reads the same field and aggregate that the initializer used to compute the
                // range, so the value sits on the same scale as _minimum and _maximum.
                value = pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate());
                if (value == null || Functions.isNaN(value) || _minimum == null || _maximum == null)
                {
                    return null;
                }
                // Linear interpolation without clamping. With range 0 to 100 and lightness 0.2 to
                // 0.8, a value of 25 gives 0.25 * 0.6 + 0.2 = 0.35. A value outside the range maps
                // outside the lightness bounds.
                return (value.Value - _minimum.Value) / (_maximum.Value - _minimum.Value) * (_maxLightness - _minLightness) + _minLightness;
            }
            // Any definition other than a numeric encoding produces no lightness.
            return null;
        }
    }
}
