using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
	/// Represent the number corresponding to a unit shown on the axis.
	/// </summary>
    public class _UnitLabelOption : _Option, IUnitLabelOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_UnitLabelOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing Number corresponding to a unit shown on the axis configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _UnitLabelOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Text and angle default to null, meaning no label text and no tilt are set.
            _text = null;
            // The style objects are created up front so callers can read textStyle and style
            // without a null check.
            _textStyle = new _LabelStyleOption();
            _style = new _StyleOption();
            _labelAngle = null;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }

        private string _text;

        /// <summary>
        /// Corresponds to the description to be displayed on the axes.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public string text
        {
            get
            {


                return _text;
            }
            set
            {

                if (_text != value)
                    this._text = value;
            }
        }

        private ILabelStyleOption _textStyle;

        /// <summary>
		/// textStyle of text for numbers corresponding to a unit shown on the axis.
		/// </summary>
        [JsonConverter(typeof(_OptionConverter), false, nameof(_LabelStyleOption))]
        public ILabelStyleOption textStyle
        {
            get
            {
                return _textStyle;
            }
            set
            {

                // Reassigning the same instance is a no-op and keeps the existing object.
                if (ReferenceEquals(_textStyle, value))
                    return;
                // A null assignment is replaced with a fresh default style, so textStyle is never
                // null after construction.
                if (value == null)
                {
                    value = new _LabelStyleOption();
                }
                this._textStyle = value;
            }
        }

        private IStyleOption _style;

        [JsonConverter(typeof(_OptionConverter), false, nameof(_StyleOption))]
        public IStyleOption style
        {
            get
            {


                return _style;
            }
            set
            {

                if (ReferenceEquals(_style, value))
                    return;
                // As with textStyle, null becomes a new default style object, so style is never
                // null.
                if (value == null)
                {
                    value = new _StyleOption();
                }
                this._style = value;
            }
        }

        private double? _labelAngle;

        /// <summary>
        /// Tilt display angle of a numeric field in a chart.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, -90, 90, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? labelAngle
        {
            get
            {


                return _labelAngle;
            }
            set
            {


                // Validation runs before the comparison, so the stored angle is always the
                // validated result, bounded by the -90 to 90 validator range.
                value = validate(value);
                if (_labelAngle != value)
                    this._labelAngle = value;
            }
        }


    }

}
