/*
 * Holds the settings of a trendline overlay: its style, label, field names, detail level and key,
 * density and text settings. The constructor fills every field with a default and then, if JSON is
 * given, passes it to OptionSerializer.deserialize. The base constructor receives null, so the
 * JSON is applied only here, after the defaults. The style and text sub-options are kept non-null
 * both at construction and in their setters, while label, field, detailKey and density may be
 * null.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _TrendlineOverlayOption : _OverlayOption, ITrendlineOverlayOption
    {
        #region fields	
        private IDataPointStyleOption _style;
        private string _label;
        private List<string> _field;
        private DetailLevel _detailLevel;
        private List<DataValueType> _detailKey;
        private double? _density;
        private ITrendlineTextOption _text;
        #endregion
        #region constructors
        /// <summary>
        /// The defaults are a fresh _DataPointStyleOption and _TrendlineTextOption,
        /// DetailLevel.Total, and null for label, field, detailKey and density. A call with no
        /// option returns an object in exactly this state.
        /// </summary>
        public _TrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _style = new _DataPointStyleOption();
            _label = null;
            _field = null;
            _detailLevel = DetailLevel.Total;
            _detailKey = null;
            _density = null;
            _text = new _TrendlineTextOption();

            if (option.HasValue)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
        #endregion
        #region properties
        [JsonConverter(typeof(_OptionConverter), false, "_TrendlineTextOption")]
        public ITrendlineTextOption text
        {
            get
            {
                return _text;
            }
            // Null is replaced with a new _TrendlineTextOption, so callers can read the members of
            // text without a null check.
            set
            {
                if (value == null)
                {
                    value = new _TrendlineTextOption();
                }
                if (_text != value)
                {
                    _text = value;
                }
            }
        }
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? density
        {
            get
            {
                return _density;
            }
            // Null means no density was set, and any value is stored as given, with no range
            // check.
            set
            {
                if (_density != value)
                {
                    _density = value;
                }
            }
        }
        [JsonConverter(typeof(_DataValueTypesConverter), true)]
        public List<DataValueType> detailKey
        {
            get
            {
                return _detailKey;
            }
            set
            {
                if (_detailKey != value)
                {
                    _detailKey = value;
                }
            }
        }
        /// <summary>
        /// The converter's default of DetailLevel.Total matches the constructor's default for
        /// _detailLevel.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(DetailLevel), DetailLevel.Total)]
        public DetailLevel detailLevel
        {
            get
            {
                return _detailLevel;
            }
            set
            {
                if (_detailLevel != value)
                {
                    _detailLevel = value;
                }
            }
        }
        [JsonConverter(typeof(_FieldNameConverter), true)]
        public List<string> field
        {
            get
            {
                return _field;
            }
            // The list reference is stored as given, not copied, so later changes to the caller's
            // list show here too.
            set
            {
                if (_field != value)
                {
                    _field = value;
                }
            }
        }
        [JsonConverter(typeof(_OptionConverter), false, "_DataPointStyleOption")]
        public IDataPointStyleOption style
        {
            get
            {
                return _style;
            }
            // As with text, a null style becomes a new _DataPointStyleOption instead of being
            // stored.
            set
            {
                if (value == null)
                {
                    value = new _DataPointStyleOption();
                }
                if (_style != value)
                {
                    _style = value;
                }
            }
        }
        [JsonConverter(typeof(_StringConverter), true)]
        public string label
        {
            get
            {
                return _label;
            }
            set
            {
                if (_label != value)
                {
                    _label = value;
                }
            }
        }

        #endregion

    }
}
