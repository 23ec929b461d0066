/*
 * Reads a color-range option as a list of IColorRangeOption. A single JSON value is treated as a
 * one-element array, each element is deserialized into a _ColorRangeOption, and the To values must
 * rise strictly from one element to the next.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{

    public  class _ColorRangeOptionConverter : JsonConverter<List<IColorRangeOption>>
    {
        
        public _ColorRangeOptionConverter( bool strictMode) : base(strictMode) { }

        public override List<IColorRangeOption> fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
        {
            List<System.Text.Json.JsonElement> jsonArr;

            if (_JsonElementUtility._isNull(json))
                return new List<IColorRangeOption>();

            if (json._isArray())
                jsonArr = json._getAsArray();
            else
                jsonArr = new List<System.Text.Json.JsonElement>() { json };


            // Holds the previous element's To. For To values 10, 20, 20 the third element fails
            // the check below, and if _processError returns, only the first two ranges come back.
            double? prevCustomValue = null;
            var cr = new List<IColorRangeOption>();
            foreach (var element in jsonArr)
            {
                var src = OptionSerializer.deserialize<_ColorRangeOption>(new _ColorRangeOption(),element,settings);
                if (src.To == null)
                {
                    _processError(element, ErrorCode.UnexpectedValue);
                    return cr;
                }

                if(prevCustomValue != null && src.To <= prevCustomValue)
                {
                    _processError(element, ErrorCode.UnexpectedValue);
                    return cr;
                }

                cr.push(src);

                prevCustomValue = src.To;
            }

            return cr;
        }

    }
}
