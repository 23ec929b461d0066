/*
 * Extends the trendline text settings with an equation's text, style and optional left/top
 * position. Its constructor passes null to the base, so the base only sets its own defaults. It
 * then sets these fields and deserializes the JSON once over the whole object, base properties
 * included.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _TrendlineEquationOption : _TrendlineTextOption, ITrendlineEquationOption
    {
        private String _equationText;
        private IStyleOption _style;
        /// <summary>
        /// Left and top stay null until they are given, leaving the position unset rather than at
        /// zero.
        /// </summary>
        private Double? _left;
        private Double? _top;
        [JsonConverter(typeof(_StringConverter), true)]
        public String equationText { get { return _equationText; } set { if (_equationText != value) { _equationText = value; } } }
        /// <summary>
        /// Unlike the base textStyle setter, this setter stores null as given.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        public IStyleOption style { get { return _style; } set { if (_style != value) { _style = value; } } }
        [JsonConverter(typeof(_NumberConverter), true)]
        public Double? left { get { return _left; } set { if (_left != value) { _left = value; } } }
        [JsonConverter(typeof(_NumberConverter), true)]
        public Double? top { get { return _top; } set { if (_top != value) { _top = value; } } }
        public _TrendlineEquationOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _equationText = null;
            _style = new _StyleOption();
            _left = null;
            _top = null;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }
    }
}
