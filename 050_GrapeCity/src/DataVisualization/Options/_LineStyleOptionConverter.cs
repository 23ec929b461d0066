/*
 * Maps JSON to a line style option by kind. An object is deserialized onto a new _LineStyleOption
 * and true gives a default style. False, null or any other kind gives null without reporting an
 * error.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _LineStyleOptionConverter : _BaseOptionConverter<ILineStyleOption>
    {
        public _LineStyleOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override ILineStyleOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
// The lambda ranks the kind as 0 object, 1 boolean, 2 null, 3 anything else, tested in that order.
switch(((Func<int>)(() => { if((_JsonElementUtility._isObject(json))) { 
return 0; }
if((_JsonElementUtility._isBoolean(json))) { 
return 1; }
if((_JsonElementUtility._isNull(json))) { 
return 2; }else { 
return 3; } }))() )
{
case 0:
    return OptionSerializer.deserialize(new _LineStyleOption(),json,settings);
case 1:
    switch (json.ValueKind)
                            {
                                case var _ when _JsonElementUtility._getAsBoolean(json):
                                    // The style for true has a null stroke and a strokeWidth of 1.
                                    // Strict mode applies only when settings.strictMode is exactly
                                    // true.
                                    return new _LineStyleOption(null, settings.strictMode != null && settings.strictMode != false){stroke=null,strokeWidth=1};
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
