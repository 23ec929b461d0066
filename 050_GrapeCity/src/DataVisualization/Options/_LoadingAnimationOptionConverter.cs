/*
 * Reads a loading animation option. An object is deserialized onto a new _AnimationOption and true
 * builds a preset animation. False, null or any other kind yields null with no error reported.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _LoadingAnimationOptionConverter : JsonConverter<IAnimationOption>
    {
        public _LoadingAnimationOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IAnimationOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Kinds are tested in the order object, boolean, null, then everything else, giving
            // cases 0 to 3.
            switch(((Func<int>)(() => { if((_JsonElementUtility._isObject(json))) { 
                    return 0; }
                    if((_JsonElementUtility._isBoolean(json))) { 
                        return 1; }
                    if((_JsonElementUtility._isNull(json))) { 
                        return 2; }else { 
                        return 3; } }))() )
            {
                case 0:
                    return OptionSerializer.deserialize(new _AnimationOption(), json, settings);
                case 1:
                    switch (json.ValueKind)
                    {
                        case var _ when _JsonElementUtility._getAsBoolean(json):
                            // The preset sets mode Point, duration 1000, easing Linear and
                            // startDelay 1000. Strict mode is on only when settings.strictMode is
                            // exactly true.
                            return new _AnimationOption(null, settings.strictMode != null && settings.strictMode != false){mode=AnimationMode.Point,duration=1000,easing=AnimationEasing.Linear,startDelay=1000};
                        default:
                            return null;
                    }
                case 2:
                    return null;
                case 3:
                    return null;
            }

            return default;
        }
    }
}
