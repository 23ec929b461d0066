/*
 * Holds a legend range's optional title and numeric upper bound, both null until set. The
 * constructor resets both fields and, when given a JSON element, hands it to
 * OptionSerializer.deserialize to populate this instance.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    public class _LegendRangeOption : _Option, ILegendRangeOption
    {
        private string __title;
        [JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string title
        {
            get
            {
                return this.__title;
            }
            set
            {
                // Equal values, two nulls included, return without a write; every other path
                // stores value, so the setter acts as a plain assignment that skips unchanged
                // values.
                if (this.__title == value)
                {
                    return;
                }
                if ((this.__title == null) || (value == null))
                {
                    this.__title = value;
                    return;
                }
                this.__title = value;
            }
        }

        private double? __to;
        [JsonConverter(typeof(_NumberConverter), new object[] { true })]
        public double? to
        {
            get
            {
                return this.__to;
            }
            set
            {
                if (this.__to == value)
                {
                    return;
                }
                if ((this.__to == null) || (value == null))
                {
                    this.__to = value;
                    return;
                }
                this.__to = value;
            }
        }
        /// <summary>
        /// The base receives null rather than option, and the element is deserialized only after
        /// both fields are reset, so values read from it are not cleared afterward.
        /// </summary>
        public _LegendRangeOption(
            JsonElement? option = null,
            bool strictMode = false
            ) : base
            (
                option: null,
           strictMode: strictMode
            )
        {
            this.__title = null;
            this.__to = null;

            if (option == null)
                return;
            OptionSerializer.deserialize(this, option);
        }
    }
}
