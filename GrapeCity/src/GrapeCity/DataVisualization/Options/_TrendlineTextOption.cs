/*
 * Holds a trendline label's text settings: whether to show the equation and the R-squared value,
 * where to position and place it, and its text style. The defaults set in the constructor match
 * the defaults named in each property's converter attribute, and the optional JSON element is
 * deserialized over them afterwards. _TrendlineEquationOption passes null here and deserializes
 * only once its own fields are set.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _TrendlineTextOption : _Option, ITrendlineTextOption
    {
        private Boolean _equation;
        private Boolean _rSquaredValue;
        private AnnotationPosition _position;
        private ITextStyleOption _textStyle;
        private LinePlacement _placement;
        [JsonConverter(typeof(_EnumConverter), true, typeof(LinePlacement), LinePlacement.End)]
        public LinePlacement placement { get { return _placement; } set { if (_placement != value) { _placement = value; } } }
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle { get { return _textStyle; } set { if (_textStyle != value) { if (value == null) value = new _TextStyleOption(); _textStyle = value; } } }
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationPosition), AnnotationPosition.Center)]
        public AnnotationPosition position { get { return _position; } set { if (_position != value) { _position = value; } } }
        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public Boolean equation { get { return _equation; } set { if (_equation != value) { _equation = value; } } }
        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public Boolean rSquaredValue { get { return _rSquaredValue; } set { if (_rSquaredValue != value) { _rSquaredValue = value; } } }
        [JsonIgnore]
        public JsonElement? json { get { return option(); } }
        public _TrendlineTextOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _equation = false;
            _rSquaredValue = false;
            _position = AnnotationPosition.Center;
            _textStyle = new _TextStyleOption();
            _placement = LinePlacement.End;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }
    }
}
