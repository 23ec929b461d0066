/*
 * Chart color option made of a list of color ranges plus a color for values outside them. It is
 * built with an empty list and then filled from an optional JSON element through OptionSerializer.
 */
using System; using JsonElement = System.Text.Json.JsonElement;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PiecewisePlotColorOption : _Option, IPiecewisePlotColorOption
    {
        [JsonConverter(typeof(_ColorRangeOptionConverter), false)]
        public List<IColorRangeOption> ranges { get { return _ranges; } set { _ranges = value; } }
        private List<IColorRangeOption> _ranges;

        [JsonConverter(typeof(_ColorOptionConverter), false)]
        [Validator(typeof(_PiecewiseColorValidator), false)]
        public IColorOption outOfRangeColor { get => _outOfRangeColor; set => _outOfRangeColor = validate(value); }
        private IColorOption _outOfRangeColor;

        public _PiecewisePlotColorOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The list starts empty rather than null, so it exists even when no JSON element is
            // given.
            _ranges = new List<IColorRangeOption>();
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
