using System.Text.Json;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Holds a symbol shape by name and content, both strings that start as null.
    /// </summary>
    public class _SymbolShapeOption : _Option, ISymbolShapeOption
    {
        private string a = null;
        private string b = null;
        [JsonConverter(typeof(_StringConverter), true)]
        [Validator(typeof(_StringValidator), true, false, true)]
        public string name
        {
            set
            {
                // The name is checked by the validator declared on this property before it is
                // compared, so a rejected value never reaches the field.
                value = this.validate<string>(value);
                if (this.a != value)
                {
                    this.a = value;
                }
            } // End of property set name
            get
            {
                return this.a;
            } // End of property get name
        } // End of Property name

        /// <summary>
        /// Unlike name, content carries no validator, so any string or null is stored as given.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public string content
        {
            set
            {
                if (this.b != value)
                {
                    this.b = value;
                }
            } // End of property set content
            get
            {
                return this.b;
            } // End of property get content
        } // End of Property content

        //Constructor public SymbolShapeOption
        /// <summary>
        /// Constructs a symbol shape option class.
        /// </summary>
        public _SymbolShapeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Without a JSON element both name and content stay null.
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_SymbolShapeOption>(this, option, null);
            }
        } // End of constructor SymbolShapeOption
    } // End of class SymbolShapeOption
} // End of namespace GrapeCity.DataVisualization.Options
