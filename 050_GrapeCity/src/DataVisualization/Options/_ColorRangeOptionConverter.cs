/*
 * Turns a JSON value into a list of color ranges whose "to" values must rise strictly. Null gives
 * an empty list, and a lone element is treated as a one-item array. Each element is deserialized
 * into a _ColorRangeOption and checked against the previous "to". The first range that breaks the
 * order is reported and ends the loop.
 */
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Handles the deserialization of an <see cref="IColorRangeOption"/>.
    /// </summary>
    public class _ColorRangeOptionConverter : JsonConverter<List<IColorRangeOption>>
    {
        public _ColorRangeOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <inheritdoc/>
        public override List<IColorRangeOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return new List<IColorRangeOption>();
            }

            List<JsonElement> colorRanges;
            if (_JsonElementUtility._isArray(json))
            {
                colorRanges = _JsonElementUtility._getAsArray(json);
            }
            else
            {
                // A single non-array value, whether object or not, is wrapped so the loop below
                // handles it the same way as an array entry.
                colorRanges = new List<JsonElement> { json };
            }

            double? lastValue = null;

            var result = new List<IColorRangeOption>();
            foreach (var cr in colorRanges)
            {
                var colorRange = OptionSerializer.deserialize<_ColorRangeOption>(new _ColorRangeOption(), cr, settings);

                double? colorRangeValue = colorRange.to;
                // A range is rejected when "to" is missing or not greater than the previous one,
                // so equal values fail too: for "to" values 10, 20, 20 the third entry fails.
                if (!colorRangeValue.HasValue || (lastValue.HasValue && lastValue.Value >= colorRangeValue.Value))
                {
                    _processError(cr, ErrorCode.UnexpectedValue);
                    // Returns the ranges accepted so far rather than an empty list, so the 10, 20,
                    // 20 example yields two ranges.
                    return result;
                }

                result.push(colorRange);
                lastValue = colorRange.to;
            }
            return result;
        }
    }
}
