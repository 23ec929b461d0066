/*
 * Reads a JSON value into a list of overlay options, with null input giving null, an array read
 * element by element, and a single non-array value wrapped as a one-item list when castAsArray is
 * set or otherwise ignored, giving an empty list.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _OverlayOptionsConverter : JsonConverter<List<IOverlayOption>>
    {
		private bool castAsArray;
		public _OverlayOptionsConverter(bool strictMode, bool castAsArray = true)
			: base(strictMode)
		{
			this.castAsArray = castAsArray;
		}

        public override List<IOverlayOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			List<JsonElement> jsonArray;
			if (_JsonElementUtility._isNull(json))
				return null;
			else if (_JsonElementUtility._isArray(json))
				jsonArray = _JsonElementUtility._getAsArray(json);
			else if (castAsArray)
				jsonArray = new List<JsonElement> { json };
			else
				jsonArray = new List<JsonElement>();
			var result = new List<IOverlayOption>();
			foreach (var el in jsonArray)
			{
				// Each element goes through the overlay option converter, which picks the concrete
				// derived option type.
				IOverlayOption arrayItem = OptionSerializer._deserializeToDerivedType<IOverlayOption>(el, settings, typeof(_OverlayOptionConverter), _strictMode, typeof(_OverlayOption));
				// Elements that come back null are dropped, so the result can be shorter than the
				// JSON array.
				if (arrayItem != null)
					result.push(arrayItem);
			}
			return result;
		}
    }
}
