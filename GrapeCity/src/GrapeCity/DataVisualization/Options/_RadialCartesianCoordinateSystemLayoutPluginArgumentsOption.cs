/*
 * Holds one radius argument for a radial Cartesian layout plugin, with a default of 0.75. Every
 * assignment passes through validate before it is stored, and supplied JSON is deserialized onto
 * the instance after the default is set.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;

public class _RadialCartesianCoordinateSystemLayoutPluginArgumentsOption : _Option, IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption, IOption
{
	private double _radius;

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true, 0.75 })]
	[GrapeCity.DataVisualization.Chart.Validator(typeof(_NumberValidator), new object[] { true, 0, 1 })]
	public double radius
	{
		get
		{
			return _radius;
		}
		set
		{
			// validate may change the incoming value, so the change check compares its result
			// rather than the raw input.
			value = validate(value);
			if (_radius != value)
			{
				_radius = value;
			}
		}
	}

	public _RadialCartesianCoordinateSystemLayoutPluginArgumentsOption(JsonElement? option = null, bool strictMode = false)
		: base((JsonElement?)null, strictMode)
	{
		// 0.75 matches the default carried by the radius converter attribute.
		_radius = 0.75;
		if (option.HasValue)
		{
			OptionSerializer.deserialize<_RadialCartesianCoordinateSystemLayoutPluginArgumentsOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
