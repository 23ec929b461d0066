using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// <see cref="JsonConverter"/> to convert to/from tooltip option.
	/// </summary>
	public class _ToolTipConverter : _BaseOptionConverter<IPlotConfigTooltipOption>
	{
		/// <summary>
		/// Type converter constructor.
		/// </summary>
		/// <param name="strictMode">
		/// True to deserialize option strictly.
		/// </param>
		public _ToolTipConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Converts json element into typescript object.
		/// </summary>
		/// <param name="json">
		/// <see cref="JsonElement"/> to convert.
		/// </param>
		/// <param name="settings">
		/// <see cref="JsonSerializerSettings"/> parameter for nested converters.
		/// </param>
		/// <returns>
		/// Converted typescript object.
		/// </returns>
		public override IPlotConfigTooltipOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			{
				IPlotConfigTooltipOption tooltip = null;
				if (_JsonElementUtility._isObject(json))
				{
					// Scope is applied separately after the general deserialization, through the
					// string converter, so it follows the converter's strict mode.
					tooltip = OptionSerializer.deserialize<_PlotConfigTooltipOption>(new _PlotConfigTooltipOption(null, false), json, settings);
					if (_JsonElementUtility._hasProperty(json, "scope"))
					{
						tooltip.scope = new _StringConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "scope"), settings);
					}
					return tooltip;
				}
				else
				{
					if (_JsonElementUtility._isNull(json))
					{
						return null;
					}
				}
				// Non-object, non-null values give null without reporting an error, unlike the
				// other option converters.
				return null;
			}
		}
	}
}
