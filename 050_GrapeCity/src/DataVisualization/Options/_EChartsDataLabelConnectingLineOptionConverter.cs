/*
 * Reads the connecting-line setting for smart data labels into an
 * _EChartsSmartDataLabelConnectingLineOption. true yields an option with a null stroke and a
 * strokeWidth of 1, and an object is deserialized into a fresh option. false, null and any other
 * value yield null, and no error is reported for any of them.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
public class _EChartsDataLabelConnectingLineOptionConverter : _BaseOptionConverter<IBelrovanRadialPlotSmartDataLabelConnectingLineOption>
{
public _EChartsDataLabelConnectingLineOptionConverter(bool strictMode) : base(strictMode)
{
}
public override IBelrovanRadialPlotSmartDataLabelConnectingLineOption fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings
)
{
	if(_JsonElementUtility._isBoolean(json))
	{
		if(_JsonElementUtility._getAsBoolean(json))
		{
			// Only a strictMode equal to true makes this option strict.
			return new _EChartsSmartDataLabelConnectingLineOption(null, settings.strictMode == true){stroke = null, strokeWidth = 1};
		}
		else {
			return null;
		}
	}
	else if(_JsonElementUtility._isObject(json))
	{
		JsonElement? dxProperties = null;
		return OptionSerializer.deserialize<_EChartsSmartDataLabelConnectingLineOption>(new _EChartsSmartDataLabelConnectingLineOption(dxProperties, false), json, settings);
	}
	else if(_JsonElementUtility._isNull(json))
	{
		return null;
	}
	else
	{
		return null;
	}
}
}
}
