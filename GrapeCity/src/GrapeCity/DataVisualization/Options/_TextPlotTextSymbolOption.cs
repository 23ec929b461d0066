/*
 * Describes the symbol drawn beside text in a text plot: the text to show, its overlay style, and
 * a width and height that both default to 15. The constructor assigns these defaults through the
 * setters before optionally deserializing JSON onto the same instance. The size setters validate
 * their input and store 15 when it is null. The style setter ignores null writes, and its getter
 * creates a default _OverlayStyleOption when none is set.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options
{
    public class _TextPlotTextSymbolOption : _Option, ITextPlotTextSymbolOption
    {
        public _TextPlotTextSymbolOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            shape = null;
            // The setter drops this null, so _style stays null until the getter first creates a
            // default.
            style = null;
            width = 15;
            height = 15;
    
            if (option != null)
            {
                OptionSerializer.deserialize<_TextPlotTextSymbolOption>(this, option);
            }
        }
    
        private double? _height;
        /// <summary>
        /// height of symbol
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double? height
        {
            get
            {
                return _height;
            }
            set
            {
                value = this.validate(value);
                // Before the constructor's first assignment, _height is null, so a null input
                // returns here and leaves it null. After that, the value is 15 or higher.
                if (_height == value)
                {
                    return;
                }
                // Null, for example from deserialization, resets the height to 15 rather than
                // clearing it.
                if (value.HasValue)
                {
                    _height = value.Value;
                }
                else
                {
                    _height = 15;
                }
            }
        }
    
        private double? _width;
        /// <summary>
        /// width of symbol
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double? width
        {
            get
            {
                return _width;
            }
            set
            {
                value = this.validate(value);
                // Same guard as height: a null input only returns early while _width is still
                // null.
                if (_width == value)
                {
                    return;
                }
                if (value.HasValue)
                {
                    _width = value.Value;
                }
                else
                {
                    // A null width falls back to 15, matching the constructor default.
                    _width = 15;
                }
            }
        }
    
        private IOverlayStyleOption _style;
        /// <summary>
        /// style of symbol
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_OverlayStyleOption")]
        public IOverlayStyleOption style
        {
            get
            {
                // Lazy creation means reading style always yields an object, even though the
                // constructor assigned null.
                if (_style is null)
                {
                    _style = new _OverlayStyleOption();
                }
                return _style;
            }
            set
            {
                // A null write is dropped, so once a style is set it can only be replaced, not
                // cleared.
                if (value is null)
                {
                    return;
                }
                if (_style == value)
                {
                    return;
                }
                _style = value;
            }
        }
    
        private string _shape;
        /// <summary>
        /// text to show
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public string shape
        {
            get
            {
                return _shape;
            }
            set
            {
                // shape is stored as given, including null; no validation applies.
                if (_shape != value)
                {
                    _shape = value;
                }
            }
        }
    }
}
