/*
 * Names a pair of fields, lower and upper, that bound a range. Both start as null and are filled
 * only by assignment or by deserializing the supplied JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;

public class _RangeFieldOption : _Option, IRangeFieldOption, IOption
{
	private string _lower;

	private string _upper;

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
	public string lower
	{
		get
		{
			return _lower;
		}
		set
		{
			if (_lower != value)
			{
				_lower = value;
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
	public string upper
	{
		get
		{
			return _upper;
		}
		set
		{
			if (_upper != value)
			{
				_upper = value;
			}
		}
	}

	public _RangeFieldOption(JsonElement? option = null, bool strictMode = false)
		: base((JsonElement?)null, strictMode)
	{
		// A null bound means unset; the range-field value encoding rejects any field whose lower
		// or upper is still null.
		_lower = null;
		_upper = null;
		if (option.HasValue)
		{
			OptionSerializer.deserialize<_RangeFieldOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
