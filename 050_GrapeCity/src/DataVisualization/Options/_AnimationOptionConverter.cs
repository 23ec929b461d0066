/*
 * Turns a JSON animation setting into an animation option: null or false give no option, true
 * gives a default one, and an object is deserialized into a fresh one.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;

namespace GrapeCity.DataVisualization.Options;

public class _AnimationOptionConverter : _BaseOptionConverter<IAnimationOption>
{
	public _AnimationOptionConverter(bool strictMode) : base(strictMode)
	{
	}

	public override IAnimationOption? fromJson(JsonElement json, JsonSerializerSettings settings)
	{
		if (_isNull(json))
		{
			return null;
		}
		else if (_isBoolean(json))
		{
			if (_getAsBoolean(json))
			{
				// The true case takes strict mode from settings, while the object branch below
				// starts from a non-strict instance.
				return new _AnimationOption(null, settings.strictMode == true);
			}
			return null;
		}
		else if (_isObject(json))
		{
			return OptionSerializer.deserialize<_AnimationOption>(new _AnimationOption(null, false), json, settings);
		}
		else
		{
			// Any other kind of value, such as a number or string, is reported as UnexpectedValue.
			_processError(json, ErrorCode.UnexpectedValue);
			return null;
		}
	}
}
