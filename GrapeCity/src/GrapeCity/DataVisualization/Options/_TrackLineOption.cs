/*
 * Holds a chart track line's settings (opacity, stroke width, color, dash pattern, tracker type),
 * with defaults set in the constructor. The numeric setters pass values through validate, guided
 * by each property's Validator attribute, before storing them. Construction sets the defaults
 * first and only then deserializes the optional JSON element, so any key the JSON leaves out keeps
 * its default.
 */
using System;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _TrackLineOption : _Option, ITrackLineOption
    {
        private double _opacity;
        private double _strokeWidth;
        private IColorOption _stroke;
        private string _strokeDasharray;
        private TrackerType _type;
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true, 1)]
        public double opacity { get { return _opacity; } set { value = validate(value); if (_opacity != value) { _opacity = validate(value); } } }
        [Validator(typeof(_NumberValidator), true, 0, null)]
        [JsonConverter(typeof(_NumberConverter), true, 1)]
        public double strokeWidth { get { return _strokeWidth; } set { value = validate(value); if (_strokeWidth != value) { _strokeWidth = validate(value); } } }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption stroke
        {
            get { return _stroke; }
            set
            {
                if (_stroke != value)
                {
                    // Null never reaches the field: it is swapped for a new #666666 color, the
                    // same default the constructor uses.
                    if (value != null)
                        _stroke = value;
                    else
                        _stroke = _CssColorOption._buildColorOption("#666666");
                }
            }
        }
        [JsonConverter(typeof(_EnumConverter), true, typeof(TrackerType), TrackerType.CrossY)]
        public TrackerType type { get { return _type; } set { if (_type != value) { _type = value; } } }
        [JsonConverter(typeof(_StringConverter), true)]
        public string strokeDasharray { get { return _strokeDasharray; } set { if (_strokeDasharray != value) { _strokeDasharray = value; } } }
        /// <summary>
        /// The base receives null rather than option, so deserialization happens once, here, after
        /// the defaults exist.
        /// </summary>
        public _TrackLineOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _opacity = 1.0;
            _stroke = _CssColorOption._buildColorOption("#666666");
            _strokeWidth = 1.0;
            _strokeDasharray = null;
            _type = TrackerType.CrossY;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }
    }
}
