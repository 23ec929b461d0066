using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
	/// Represent ValueScale settings.
	/// </summary>
    public class _ValueScaleOption : _Option, IValueScaleOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_ValueScaleOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing ValueScale configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _ValueScaleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // A null type means no value scale type has been chosen; the nullable enum keeps that
            // apart from any real member.
            _type = null;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }

        private ValueScaleType? _type;

        /// <summary>
		/// Indicates the ValueScale type.
		/// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(ValueScaleType))]
        public ValueScaleType? type
        {
            get
            {
                return _type;
            }
            set
            {
                // Assigning the current type again leaves the field untouched.
                if (value != _type)
                    this._type = value;
            }
        }


    }

}
