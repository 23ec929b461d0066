/*
 * Configures the BarLine overlay: the constructor fixes the inherited type to BarLine and leaves
 * style null, then, when JSON is given, has OptionSerializer fill the other properties onto this
 * instance. The base overlay constructor receives no JSON, so all deserialization happens through
 * this class's own call.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Provides APIs to configure common options of the BarLine plugin.<br/>
    /// See <see cref="IBarLineOverlayOption"/> for more information.
    /// </summary>
    public class _BarLineOverlayOption : _OverlayOption, IBarLineOverlayOption
    {

        /// <summary>
        /// Create an instance of <see cref="_BarLineOverlayOption"/>
        /// </summary>
        public _BarLineOverlayOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false)
            : base(null, strictMode)
        {
            // Written straight to the inherited field because the type setter below ignores
            // assignments.
            this.__type = "BarLine";
            this.__style = null;

            if (option != null)
            {
                OptionSerializer.deserialize<_BarLineOverlayOption>(this, option, null);
            }

        }

        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        {
            get
            {
                return this.__type;
            }
            // Assignments are discarded, so type keeps reading BarLine even when deserialized JSON
            // names another type.
            set
            {
            }
        }

        private ILineStyleOption __style;

        /// <see cref="IBarLineOverlayOption.style"/>
        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption style
        {
            get
            {
                return this.__style;
            }
            set
            {
                if (this.__style != value)
                {
                    // Assigning null stores a fresh default line style, so only the constructor
                    // leaves style null.
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    this.__style = value;
                }
            }
        }

    }
}
