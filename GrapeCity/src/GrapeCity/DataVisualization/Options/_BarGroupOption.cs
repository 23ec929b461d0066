/*
 * Holds the settings for a grouped bar: the field values are read from, a key, a width and a
 * cluster name, each behind a setter that stores only a changed value. The constructor first
 * resets every field to null, then, if a JSON element is given, hands this instance and the
 * element to OptionSerializer.deserialize. The JsonConverter and Validator attributes tie each
 * property to a converter and validator type.
 */
namespace GrapeCity.DataVisualization.Options
{
    using Chart;
    public class _BarGroupOption : _Option, IBarGroupOption
    {
        #region output options field
        private string _valueField;
        private DataValueType _key;
        private double? _width;
        private string _cluster;
        public string valueField
        {
            get
            { 
                return _valueField;
            }
            set
            {
                if(_valueField !=value)
                {
                    _valueField=value;
                }
            }
        }
        [JsonConverter(typeof(_DataValueTypeConverter),true)]
        public DataValueType key
        {
            get
            { 
                return _key;
            }
            set
            {
                if(_key !=value)
                {
                    _key=value;
                }
            }
        }
        [JsonConverter(typeof(_NumberConverter),true)]
        [Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),true,0,1,true)]
        public double? width
        {
            get
            { 
                return _width;
            }
            set
            {
                // The value goes through validate first; if that yields null the setter returns,
                // so once set, width cannot be cleared back to null through this property.
                value=validate(value);
                if(value==null)
                {
                    return;
                }
                if(_width.GetValueOrDefault() != value.GetValueOrDefault() || (_width.HasValue != value.HasValue))
                {
                    _width=value;
                }
            }
        }
        [JsonConverter(typeof(_StringConverter),true)]
        public string cluster
        {
            get
            { 
                return _cluster;
            }
            set
            {
                // The null check adds no extra case: a null field with a null value stores null
                // again, the same end state.
                if(_cluster==null || _cluster!=value)
                {
                    _cluster=value;
                }
            }
        }
        #endregion
        public _BarGroupOption(System.Text.Json.JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Defaults are set before deserialization so that values written by OptionSerializer
            // are not overwritten; the base constructor receives null rather than the option.
            _valueField=null;_key=null;_width =default(double?);_cluster=null;

            if(option != null)OptionSerializer.deserialize<_BarGroupOption>(this,option);
    }
    }
}
