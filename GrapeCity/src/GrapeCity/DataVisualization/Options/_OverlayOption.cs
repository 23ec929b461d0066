/*
 * Holds settings shared by overlay plugins: type, display, rules and the load, update and hover
 * animations, each kept in a backing field behind a property whose JSON converter attribute guides
 * OptionSerializer. The constructor passes no JSON to the base option, so option() and therefore
 * json stay null unless _setOption is called later. When JSON is given, it is deserialized
 * straight onto this instance after the defaults are set. Subclasses write the protected __type
 * field directly to fix their own type.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Provides APIs to configure common options of overlay plugin. See <see cref="IOverlayOption"/> for more information.
    /// </summary>
    public class _OverlayOption : _Option, IOverlayOption, IJsonOption
    {
        /// <summary>
        /// Create an instance of <see cref="IOverlayOption"/>
        /// </summary>
        public _OverlayOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false)
            : base(null, strictMode)
        {
            // Defaults are assigned before deserialization so that values from the JSON overwrite
            // them rather than the reverse.
            this.__rules = new System.Collections.Generic.List<IRuleOption>();
            this.__loadAnimation = null;
            this.__updateAnimation = null;
            this.__hoverAnimation = null;
            if (option != null)
            {
                OptionSerializer.deserialize<_OverlayOption>(this, option, null);
            }
        }

        /// <summary>
        /// Protected so subclasses can set a fixed type without going through the virtual type
        /// setter, which they may override.
        /// </summary>
        protected string __type = null;

        /// <see cref="IOverlayOption.rules"/>
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_RuleOption")]
        public System.Collections.Generic.List<IRuleOption> rules
        {
            get
            {
                return this.__rules;
            }
            set
            {
                // A null assignment becomes a new empty list, so rules is never null after
                // construction; assigning the same list instance changes nothing.
                if (value == null)
                {
                    this.__rules = new System.Collections.Generic.List<IRuleOption>();
                }
                else if (this.__rules != value)
                {
                    this.__rules = value;
                }
            }
        }

        /// <see cref="IOverlayOption.type"/>
        [JsonConverter(typeof(_StringConverter), true)]
        public virtual string type
        {
            get
            {
                return __type;
            }
            set
            {
                if (__type != value)
                {
                    __type = value;
                }
            }
        }

        private System.Nullable<OverlayDisplay> __display;

        /// <summary>
        /// Null means no display was set; the converter attribute carries Front as the enum
        /// default.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(OverlayDisplay), OverlayDisplay.Front)]
        public System.Nullable<OverlayDisplay> display
        {
            get
            {
                return this.__display;
            }
            set
            {
                if (this.__display != value)
                {
                    this.__display = value;
                }
            }
        }
        protected System.Collections.Generic.List<IRuleOption> __rules = null;
        private IAnimationOption __loadAnimation;

        /// <summary>
        /// Load animations use their own converter type, unlike updateAnimation, which uses
        /// _AnimationOptionConverter.
        /// </summary>
        [JsonConverter(typeof(_LoadingAnimationOptionConverter), true)]
        public IAnimationOption loadAnimation
        {
            get
            {
                return this.__loadAnimation;
            }
            set
            {
                if (this.__loadAnimation != value)
                {
                    if (this.__loadAnimation == null || value == null)
                    {
                        this.__loadAnimation = value;
                    }
                    else
                    {
                        this.__loadAnimation = value;
                    }
                }
            }
        }

        private IAnimationOption __updateAnimation;

        [JsonConverter(typeof(_AnimationOptionConverter), true)]
        public IAnimationOption updateAnimation
        {
            get
            {
                return this.__updateAnimation;
            }
            set
            {
                if (this.__updateAnimation != value)
                {
                    if (this.__updateAnimation == null || value == null)
                    {
                        this.__updateAnimation = value;
                    }
                    else
                    {
                        this.__updateAnimation = value;
                    }
                }
            }
        }

        private IHoverAnimationOption __hoverAnimation;

        [JsonConverter(typeof(_HoverAnimationOptionConverter), true)]
        [Validator(typeof(_HoverAnimationOptionValidator), true)]
        public IHoverAnimationOption hoverAnimation
        {
            get
            {
                return this.__hoverAnimation;
            }
            set
            {
                // The validator runs first and its result, not the raw value, is what gets
                // compared and stored; the object's strict mode is passed along to
                // ValidationRunner.
                value = validate(value);
                if (this.__hoverAnimation != value)
                {
                    this.__hoverAnimation = value;
                }
            }
        }

        /// <summary>
        /// Excluded from serialization; it exposes the raw JSON kept by the base option, which this
        /// class's constructor leaves null.
        /// </summary>
        [JsonIgnore]
        public System.Nullable<System.Text.Json.JsonElement> json
        {
            get
            {
                return option();
            }
        }

    }
}
