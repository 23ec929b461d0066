using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Represent Value Option.
    /// </summary>
    public class _ValueOption : _Option, IValueOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_ValueOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing Value Option configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _ValueOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // A new value option means zero pixels until JSON supplies something else.
            _value = 0;
            _type = ValueOptionType.Pixel;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }

        private double _value;

        /// <summary>
        /// Gets or sets the value. The value indicated by the <c>type</c> can be specified with the value of this property.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double value
        {
            get
            {


                return _value;
            }
            set
            {

                // The new value is stored only when it differs from the current one.
                if (_value != value)
                    this._value = value;
            }
        }

        private ValueOptionType _type;

        /// <summary>
		/// Value type.
		/// </summary>
        public ValueOptionType type
        {
            get
            {



                return _type;
            }
            // Unlike value, type has no converter attribute and is assigned without a change
            // check.
            set
            {

                this._type = value;
            }
        }

    }

}
