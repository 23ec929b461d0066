/*
 * Option classes for chart animation, axis units and field encodings, each keeping its settings in
 * private fields behind properties. Each constructor first writes hard-coded defaults into those
 * fields and, only when a JsonElement is supplied, then calls OptionSerializer.deserialize on the
 * finished object. JSON reading and writing goes through the JsonConverter attribute on each
 * property, while numeric setters first pass the incoming value through validate. The base
 * constructor always receives null instead of the element, so deserialization runs once per
 * object, after all defaults are in place.
 */
using GrapeCity.DataVisualization.Chart;
using System.Linq;
using System.Text.Json;
using GrapeCity.Common;

namespace GrapeCity.DataVisualization.Options
{
    public class _AnimationOption : _Option, IAnimationOption
    {
        AnimationMode _mode;
        /// <summary>
        /// The default given to the converter (All) matches the one the constructor assigns; keep
        /// the two in step when changing either.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnimationMode), AnimationMode.All)]
        public AnimationMode mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (this._mode != value)
                {
                    this._mode = value;
                }
            }
        }
        double _duration;
        /// <summary>
        /// The 200 here and the 200 assigned in the constructor are separate copies of the same
        /// default.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 200d)]
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        public double duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // The stored value is whatever validate returns, so the caller's value may be
                // replaced before the comparison below.
                value = validate(value);
                if (this._duration != value)
                {
                    this._duration = value;
                }
            }
        }
        AnimationEasing _easing;
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnimationEasing), AnimationEasing.Linear)]
        public AnimationEasing easing
        {
            get
            {
                return _easing;
            }
            set
            {
                if (this._easing != value)
                {
                    this._easing = value;
                }
            }
        }
        /// <summary>
        /// Unlike the other fields this one is protected and its property virtual, so subclasses
        /// can read the field directly or override the accessors.
        /// </summary>
        protected double __startDelay;
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        [JsonConverter(typeof(_NumberConverter), true, 0d)]
        public virtual double startDelay
        {
            get
            {
                return __startDelay;
            }
            set
            {
                // As with duration, the value is validated before it is compared and stored.
                value = validate(value);
                if (__startDelay != value)
                {
                    __startDelay = value;
                }
            }
        }
        protected double __endDelay;
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        [JsonConverter(typeof(_NumberConverter), true, 0d)]
        public virtual double endDelay
        {
            get
            {
                return __endDelay;
            }
            set
            {
                value = validate(value);
                if (__endDelay != value)
                {
                    __endDelay = value;
                }
            }
        }
        bool _staggering;
        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool staggering
        {
            get
            {
                return _staggering;
            }
            set
            {
                if (this._staggering != value)
                {
                    this._staggering = value;
                }
            }
        }
        /// <summary>
        /// The option argument is not forwarded to the base constructor, so the base cannot
        /// deserialize before this constructor has set its defaults.
        /// </summary>
        public _AnimationOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._mode = AnimationMode.All;
            this._duration = 200;
            this._easing = AnimationEasing.Linear;
            this.__startDelay = 0;
            this.__endDelay = 0;
            this._staggering = false;
            // With no element the object keeps only the defaults above, e.g. duration 200, easing
            // Linear and both delays 0.
            if (option != null)
            {
                OptionSerializer.deserialize(this, option.Value, null);
            }
        }
    }

    public class _AxisUnitOption : _Option, IAxisUnitOption
    {
        double? _value;
        /// <summary>
        /// A nullable number whose converter default is null, so an absent value stays null rather
        /// than becoming zero.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, null, false, ErrorCode.PositiveNumberExpected)]
        [Validator(typeof(_AxisUnitValidator), true)]
        public double? value
        {
            get
            {
                return _value;
            }
            set
            {
                value = validate(value);
                // Comparison on double? is lifted: null equals null, and null differs from any
                // number, so clearing to null is stored.
                if (_value != value)
                {
                    _value = value;
                }
            }
        }
        DateMode? _dateMode;
        [JsonConverter(typeof(_EnumConverter), true, typeof(DateMode))]
        public DateMode? dateMode
        {
            get
            {
                return _dateMode;
            }
            set
            {
                if (_dateMode != value)
                {
                    _dateMode = value;
                }
            }
        }
        public _AxisUnitOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._value = null;
            this._dateMode = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option.Value, null);
            }
        }
    }

    /// <summary>
    /// The base class contributes field and label; this class adds aggregation and sorting.
    /// </summary>
    public class _BackgroundColorEncodingOption : _EncodingOption, IBackgroundColorEncodingOption
    {
        Aggregate? _aggregate;
        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
        public Aggregate? aggregate
        {
            get
            {
                return _aggregate;
            }
            set
            {
                if (this._aggregate != value)
                {
                    this._aggregate = value;
                }
            }
        }
        ISortEncodingOption _sort;
        [JsonConverter(typeof(_SortEncodingOptionConverter), true)]
        public ISortEncodingOption sort
        {
            get
            {
                return _sort;
            }
            set
            {
                // The property type is an interface, so != compares references, and a distinct but
                // equal sort object still replaces the stored one.
                if (this._sort != value)
                {
                    this._sort = value;
                }
            }
        }
        /// <summary>
        /// Passing null to the base makes _EncodingOption set field and label to null and skip its
        /// own deserialize call, leaving the single call below to read the element after every
        /// default is in place.
        /// </summary>
        public _BackgroundColorEncodingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._aggregate = null;
            this._sort = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option.Value, null);
            }
        }
    }

    public class _EncodingOption : _Option, IEncodingOption
    {
        string _field;
        [JsonConverter(typeof(_StringConverter), true)]
        public string field
        {
            get
            {
                return _field;
            }
            set
            {
                if (this._field != value)
                {
                    this._field = value;
                }
            }
        }
        string _label;
        [JsonConverter(typeof(_StringConverter), true)]
        public string label
        {
            get
            {
                return _label;
            }
            set
            {
                if (this._label != value)
                {
                    this._label = value;
                }
            }
        }
        /// <summary>
        /// When used as a base, this constructor receives null and only sets defaults; a standalone
        /// instance deserializes the element itself.
        /// </summary>
        public _EncodingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._field = null;
            this._label = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option.Value, null);
            }
        }
    }

}
