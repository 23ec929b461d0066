/*
 * Holds the settings for a power trendline overlay. The type string is fixed, and the forecast
 * sub-option is kept non-null. The constructor sets both before any supplied JSON is deserialized
 * onto the instance.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;

public class _PowerTrendlineOverlayOption : _TrendlineOverlayOption, IPowerTrendlineOverlayOption, ITrendlineOverlayOption, IOverlayOption, IOption
{
	private ITrendlineForecastOption _forecast;

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
	public override string type
	{
		get
		{
			// The setter discards assignments, so type reads whatever __type holds, which the
			// constructor sets.
			return __type;
		}
		set
		{
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TrendlineForecastOption" })]
	public ITrendlineForecastOption forecast
	{
		get
		{
			return _forecast;
		}
		set
		{
			if (_forecast != value)
			{
				// A null forecast is swapped for a fresh default forecast option, so callers never
				// get null back from this property.
				if (value == null)
				{
					value = new _TrendlineForecastOption((JsonElement?)null, false);
				}
				_forecast = value;
			}
		}
	}

	public _PowerTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false)
		: base((JsonElement?)null, strictMode)
	{
		__type = "PowerTrendline";
		_forecast = new _TrendlineForecastOption((JsonElement?)null, false);
		if (option.HasValue)
		{
			OptionSerializer.deserialize<_PowerTrendlineOverlayOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
