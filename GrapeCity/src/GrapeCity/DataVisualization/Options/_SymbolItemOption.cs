using System;


using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Holds one data point symbol setting: a data value, a shape and a kind, each filled from JSON
    /// or left at its default.
    /// </summary>
    public class _SymbolItemOption : _Option, ISymbolItemOption
    {
        private DataValueType a = null;
        private ISymbolShapeOption b = null;
        private SymbolItemType c = SymbolItemType.Index;
        /// <summary>
        /// Null until set, since no data value is given by default.
        /// </summary>
        [JsonConverter(typeof(_DataValueTypeConverter), false)]
        public DataValueType data
        {
            set
            {
                if (this.a != value)
                {
                    this.a = value;
                }
            } // End of property set data
            get
            {
                return this.a;
            } // End of property get data
        } // End of Property data

        public ISymbolShapeOption shape
        {
            set
            {
                if (this.b != value)
                {
                    this.b = value;
                }
            } // End of property set shape
            get
            {
                return this.b;
            } // End of property get shape
        } // End of Property shape

        /// <summary>
        /// Defaults to Index both here and in the converter, so an absent or unmatched value keeps
        /// the same kind.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(SymbolItemType), SymbolItemType.Index)]
        public SymbolItemType type
        {
            set
            {
                // The guard only writes on a real change; assigning an equal value leaves the
                // field untouched.
                if (this.c != value)
                {
                    this.c = value;
                }
            } // End of property set type
            get
            {
                return this.c;
            } // End of property get type
        } // End of Property type

        //Constructor public SymbolItemOption
        /// <summary>
        /// Constructs a symbol item option class.
        /// </summary>
        public _SymbolItemOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // With no JSON element the option keeps its field defaults: null data, null shape and
            // Index kind.
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_SymbolItemOption>(this, option, null);
            }
        } // End of constructor SymbolItemOption
    } // End of class SymbolItemOption
} // End of namespace GrapeCity.DataVisualization.Options
