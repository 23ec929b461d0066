/*
 * Holds a minimum and a maximum size for a size legend, starting at 1 and 5, and can fill itself
 * from a JSON element passed to the constructor. Each setter runs its value through validate
 * before storing it.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;
    using System.Text.Json;

    public class _BelrovanSizeLegendOption : _Option, IBelrovanSizeLegendOption, IOption
    {
        [JsonConverter(typeof(_NumberConverter), false, 1)]
        [Validator(typeof(_NumberValidator), false, 0, null, true)]
        public double minSize
        {
            get
            {
                return _minSize;
            }
            set
            {
                // The argument is replaced by whatever validate returns before the comparison, so
                // the setter stores only the validated value, never the raw one.
                value = this.validate(value);
                if (_minSize != value)
                {
                    _minSize = value;
                }
            }
        }
        private double _minSize;

        [JsonConverter(typeof(_NumberConverter), false, 5)]
        [Validator(typeof(_NumberValidator), false, 0, null, true)]
        public double maxSize
        {
            get
            {
                return _maxSize;
            }
            set
            {
                value = this.validate(value);
                if (_maxSize != value)
                {
                    _maxSize = value;
                }
            }
        }
        private double _maxSize;

        /// <summary>
        /// The defaults 1 and 5 are written before OptionSerializer.deserialize runs. They match
        /// the numbers given to each JsonConverter attribute, and a null option leaves them as they
        /// are.
        /// </summary>
        public _BelrovanSizeLegendOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _minSize = 1;
            _maxSize = 5;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
    }

}
