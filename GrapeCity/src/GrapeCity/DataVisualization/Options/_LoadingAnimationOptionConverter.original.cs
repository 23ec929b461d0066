/*
 * Reads the loading animation setting into an IAnimationOption. JSON null or false gives null,
 * meaning no animation object. True builds a preset animation. An object is deserialized into an
 * _AnimationOption.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LoadingAnimationOptionConverter : JsonConverter<IAnimationOption>
    {
        public _LoadingAnimationOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IAnimationOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;
            if (_JsonElementUtility._isBoolean(json))
            {
                bool enabled = _JsonElementUtility._getAsBoolean(json);
                if (!enabled)
                    return null;
                JsonElement? mustache = null;
                // The preset for true animates by point, lasting 1000 with linear easing and a
                // start delay of 1000.
                return new _AnimationOption(mustache, settings.strictMode == true)
                {
                    mode = AnimationMode.Point,
                    duration = 1000,
                    easing = AnimationEasing.Linear,
                    startDelay = 1000
                };
            }
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_AnimationOption>(new _AnimationOption(), json, settings);
            // Numbers, strings and arrays return null without a call to _processError.
            return null;
        }
    }
}
