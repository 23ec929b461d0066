/*
 * Describes a radial gradient colour: an extent keyword, a list of colour stops and a list of
 * positions, with type fixed to Radial. Only position goes through validate on assignment; the
 * other setters store any value, null included. The constructor gives both lists as empty and the
 * keyword as FarthestCorner before deserializing any supplied JSON into the instance.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;

public class _RadialGradientOption : _Option, IRadialGradientOption, IColorOption, IOption
{
	private GradientExtentKeyword _extentKeyword;

	private List<IColorStopOption> _colorStops;

	private List<IGradientPositionOption> _position;

	public ColorOptionType type
	{
		get
		{
			// The setter ignores input, so this class always reports its colour type as Radial.
			return ColorOptionType.Radial;
		}
		set
		{
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(GradientExtentKeyword), GradientExtentKeyword.FarthestCorner })]
	public GradientExtentKeyword extentKeyword
	{
		get
		{
			return _extentKeyword;
		}
		set
		{
			if (_extentKeyword != value)
			{
				_extentKeyword = value;
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ColorStopOptionConverter), new object[] { true })]
	public List<IColorStopOption> colorStops
	{
		get
		{
			return _colorStops;
		}
		set
		{
			if (_colorStops != value)
			{
				_colorStops = value;
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), new object[] { false, "_GradientPositionOption" })]
	[GrapeCity.DataVisualization.Chart.Validator(typeof(_GradientPositionsValidator), new object[] { true })]
	public List<IGradientPositionOption> position
	{
		get
		{
			return _position;
		}
		set
		{
			// The check runs on the validated list, so a replacement returned by validate is what
			// gets stored.
			value = validate(value);
			if (_position != value)
			{
				_position = value;
			}
		}
	}

	public _RadialGradientOption(JsonElement? option = null, bool strictMode = false)
		: base((JsonElement?)null, strictMode)
	{
		_colorStops = new List<IColorStopOption>();
		// FarthestCorner is the same default that the extentKeyword converter attribute names.
		_extentKeyword = GradientExtentKeyword.FarthestCorner;
		_position = new List<IGradientPositionOption>();
		if (option.HasValue)
		{
			OptionSerializer.deserialize<_RadialGradientOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
