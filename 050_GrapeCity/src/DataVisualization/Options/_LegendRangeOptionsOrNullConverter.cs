/*
 * Reads a list of legend range options from null, a single value or an array. A value that is not
 * an array is wrapped as a one-element list, and each element is deserialized onto a new
 * _LegendRangeOption in order.
 */
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendRangeOptionsOrNullConverter : JsonConverter<List<ILegendRangeOption>>
    {
        public _LegendRangeOptionsOrNullConverter(bool strictMode) : base(strictMode)
        {
        }

        public override List<ILegendRangeOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (json)
            {
                // A top-level null gives null, not an empty list.
                case var _ when _JsonElementUtility._isNull(json):
                    return null;
            }

            var jsonArray = _JsonElementUtility._isArray(json) ? _JsonElementUtility._getAsArray(json) : new List<JsonElement>(){json};

            var ret=new List<ILegendRangeOption>();

	foreach(var subJson in jsonArray)
	{
	    // A null element ends the loop, so later elements are dropped: [a, null, b] yields one
	    // option.
	    if(_JsonElementUtility._isNull(subJson))
	    {
	        break;        
	    }
	
	    var legendRangeOption= OptionSerializer.deserialize(new _LegendRangeOption(), subJson, settings);
	    (ret).push( legendRangeOption);
	}

	return ret;
        }
    }
}
