using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Represents a field encoding with properties to specify data values in charting visuals.
    /// </summary>
    public class _FieldsValueEncodingOption : _ValueEncodingOption, IFieldsValueEncodingOption
    {
        private string _field;
        private string _label;
        private Aggregate? _aggregate;
        private bool _excludeNulls;
        private List<ISortEncodingOption> _sort;

        /// <summary>
        /// Gets the value of type property.
        /// </summary>
        public override string type
        { 
            // This type name is fixed and has no setter, so JSON input cannot change it.
            get { return "IFieldsValueEncodingOption";}
        }

        /// <summary>
        /// Gets or sets the field specify data values in charting visuals.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string field
        { 
            get { return _field;}
            set 
            {
                // Null is a valid value here, and it is also the default until JSON or a caller
                // sets one.
                if(_field != value)
                {
                    _field = value;
                }    
            }
        }

        /// <summary>
        /// Gets or sets the label of encoding field. 
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string label
        { 
            get { return _label;}
            set 
            {
                if(_label != value)
                {
                    _label = value;
                }    
            }
        }

        /// <summary>
        /// Gets or sets the aggregation method to apply to data field that will only display aggregate values.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
        public Aggregate? aggregate
        { 
            get { return _aggregate;}
            set 
            {
                // A null aggregate is allowed and is the default, meaning no aggregation method
                // has been chosen.
                if(_aggregate != value)
                {
                    _aggregate = value;
                }    
            }
        }

        /// <summary>
        /// Gets or sets the whether to exclude records where this field value is null.
        /// </summary>
        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool excludeNulls
        { 
            get { return _excludeNulls;}
            set 
            {
                if(_excludeNulls != value)
                {
                    _excludeNulls = value;
                }    
            }
        }

        /// <summary>
        /// Gets or sets the a sort based on another field(s).
        /// </summary>
        [JsonConverter(typeof(_SortEncodingOptionsConverter), true)]
        public List<ISortEncodingOption> sort
        { 
            get { return _sort;}
            set 
            {
                // This stores the caller's list reference rather than a copy, so later changes to
                // that list show through this property, and null may be assigned.
                if(_sort != value)
                {
                    _sort = value;
                }    
            }
        }

        /// <summary>
        /// Create a new instance of JSON serializable class for _FieldsValueEncodingOption option.
        /// </summary>
        public _FieldsValueEncodingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _field = null;
            _label = null;
            _aggregate = null;
            _excludeNulls = false;
            // The sort list starts empty rather than null, so it can be read and added to before
            // any JSON is applied.
            _sort = new List<ISortEncodingOption>();
            if(option != null)
            {        
                // This runs after the defaults so that JSON values replace them, and any property
                // absent from the JSON keeps its default.
                OptionSerializer.deserialize(this, option.Value);
            }
        }
    }
}
