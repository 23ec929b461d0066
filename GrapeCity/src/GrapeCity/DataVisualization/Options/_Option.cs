using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Provides the base APIs to configure the option.<br/>
    /// See <see cref="IOption"/> for more information.
    /// </summary>
    public class _Option : IOption, IOptionStrictMode
    {
        private System.Nullable<System.Text.Json.JsonElement> __option;
        
        private bool __strictMode;

        /// <summary>
        /// Create an instance of <see cref="IOption"/>
        /// </summary>
        public _Option(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false)
        {
            // Strict mode is stored first because deserializing below may run validators that read
            // it.
            this.__strictMode = strictMode;
            // The raw JSON is kept so option() can return it later; derived classes pass null here
            // and deserialize themselves.
            this._setOption(option);
            if (option != null)
            {
                // Deserializes as _Option, so only members declared on the base are read here, not
                // derived properties.
                OptionSerializer.deserialize<_Option>(this, option, null);
            }
        }

        /// <summary>
        /// Set the custom value to <see cref="IOption"/>.
        /// </summary>
        public virtual void _setOption(System.Nullable<System.Text.Json.JsonElement> option)
        {
            this.__option = option;
        }

        /// <summary>
        /// Get the custom value of <see cref="IOption"/>.
        /// </summary>
        public System.Nullable<System.Text.Json.JsonElement> option()
        {
            return this.__option;
        }

        [JsonIgnore]
        public bool _strictMode
        {
            get
            {
                return this.__strictMode;
            }
        }
        
        protected T validate<T>(T value)
        {
            // Strict mode is passed through so the runner decides whether an invalid value is
            // rejected or tolerated.
            return ValidationRunner.ValidateCaller<T>(value, this, this.__strictMode);
        }
    }
}
