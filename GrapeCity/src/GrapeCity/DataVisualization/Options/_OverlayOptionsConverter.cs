/*
 * Turns a JSON value into a list of overlay options. Null gives null, and an array is read item by
 * item. A single non-array value is either wrapped as a one-item list or ignored, depending on the
 * constructor flag. Each item is resolved to a concrete option type through the shared option
 * serializer, and items that resolve to null are dropped.
 */
using global::System.Collections;
using System.Collections.Generic;
using global::System.Linq;
using global::System.Text.Json;
using global::GrapeCity.DataVisualization.Chart;
using global::GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _OverlayOptionsConverter : JsonConverter<List<IOverlayOption>>
    {
        private bool _castAsArray;
        public _OverlayOptionsConverter(bool strictMode, bool castAsArray = true) : base(strictMode)
        {
            _castAsArray = castAsArray;
        }

        public override List<IOverlayOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json)) return null;

            // With castAsArray false, a lone object yields an empty list rather than null, so
            // callers cannot tell it apart from an empty array.
            var jsonArray = _JsonElementUtility._isArray(json) ? _JsonElementUtility._getAsArray(json) : (_castAsArray ? new List<JsonElement>() { json } : new List<JsonElement>());

            var options = new List<IOverlayOption>();
            foreach (var jObj in jsonArray)
            {
                IOverlayOption opt = null;
                opt = (IOverlayOption)OptionSerializer._deserializeToDerivedType<IOverlayOption>(jObj, settings, typeof(_OverlayOptionConverter), _strictMode, typeof(_OverlayOption));

                if (opt != null) options.push(opt);
            }

            return options;
        }
    }
}
