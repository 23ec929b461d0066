/*
 * Holds one data option, made of a name, a list of values and optional date formats, and fills it
 * from JSON when JSON is given. The constructor sets the defaults first and then hands the JSON to
 * OptionSerializer.deserialize. The base constructor receives null rather than the JSON, so the
 * JSON is applied only here, after the defaults are in place.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _DataOption : _Option, IDataOption
    {
        #region fields
        private string _name;
        private List<object> _values;
        private List<string> _dateFormats;
        #endregion

        #region constructors
        /// <summary>
        /// Defaults are assigned before deserialize runs, so they are already set whatever the JSON
        /// carries. With no option, the object keeps them: a null name, an empty value list and
        /// null date formats.
        /// </summary>
        public _DataOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _name = null;
            _values = new List<object>();
            _dateFormats = null;

            if (option.HasValue)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
        #endregion

        #region properties	
        [JsonConverter(typeof(_ArrayConverter), true, "object")]
        public List<object> values
        {
            get
            {
                return _values;
            }
            // A null value is swapped for a new empty list, so values is never null. This differs
            // from dateFormats and name, which may stay null.
            set
            {
                if (value == null)
                {
                    value = new List<object>();
                }
                if (_values != value)
                {
                    _values = value;
                }
            }
        }
        [JsonConverter(typeof(_DateFormatsConverter), true)]
        public List<string> dateFormats
        {
            get
            {
                return _dateFormats;
            }
            set
            {
                if (_dateFormats != value)
                {
                    _dateFormats = value;
                }
            }
        }
        [JsonConverter(typeof(_StringConverter), true)]
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                }
            }
        }
        #endregion
    }
}
