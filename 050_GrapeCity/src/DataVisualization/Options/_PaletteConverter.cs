/*
 * Reads a color palette as a list of strings. The JSON value can be an array of strings or one
 * comma-separated string.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PaletteConverter : JsonConverter<List<string>>
    {
        public _PaletteConverter(bool strictMode)
		   : base(strictMode) { }

        public override List<string> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			// Null input gives an empty palette, not null.
			if (_JsonElementUtility._isNull(json))
				return new List<string>();
			else if (_JsonElementUtility._isArray(json))
			{
				var palette = new List<string>();
				foreach (var el in _JsonElementUtility._getAsArray(json))
				{
					if (_JsonElementUtility._isNull(el))
						palette.push(new string[] { null });
					else if (_JsonElementUtility._isString(el))
						palette.push(_JsonElementUtility._getAsString(el));
					else
						return null;
				}
				return palette;
			}
			else if (_JsonElementUtility._isString(json))
				return _JsonElementUtility._getAsString(json).split(",");
			// Numbers, booleans and objects at the top level give an empty palette.
			return new List<string>();
		}
    }
}
