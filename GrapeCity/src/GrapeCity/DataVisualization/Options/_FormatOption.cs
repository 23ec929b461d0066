/*
 * Holds a format description as two strings, type and value. Both start as null and are
 * overwritten from JSON when the constructor receives an option element. Each setter assigns only
 * when the new string differs from the stored one.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _FormatOption : _Option, IFormatOption
    {
        public _FormatOption(
            JsonElement? option = null,
            bool strictMode = false): base(null, strictMode)
        {

            this.a = null;
            this.b = null;

            // Deserialization runs after the null defaults are set, so only the fields present in
            // the JSON change.
            if (option != null)
            {
                OptionSerializer.deserialize<_FormatOption>(this, option, null);
            }
        }

        
        private string a;

        [JsonConverter(typeof(_StringConverter), true)]
        public string type
        {
            get => this.a;
            set
            {
                if (this.a != value)
                {
                    this.a = value;
                }
            }
        }

        private string b;

        [JsonConverter(typeof(_StringConverter), true)]
        public string value
        {
            get => this.b;
            set
            {
                if (this.b != value)
                {
                    this.b = value;
                }
            }
        }
    }
}
