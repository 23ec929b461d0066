namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;
    
    /// <summary>
    /// Provides header option.
    /// </summary>
    public class _HeaderOption 
        : _Option
        , IHeaderOption
    {
        private string _title;

        private IValueOption _width;
        private IValueOption _height;
        private IValueOption _maxHeight;

        private IPaddingOption _padding;

        private HAlign _hAlign;
        private VAlign _vAlign;

        private IStyleOption _style;
        private ITextStyleOption _textStyle;
        private ILineStyleOption _borderStyle;

        /// <summary>
        /// Specifies the width of the title.
        /// <para>
        /// type :  length | length percent | auto
        /// </para>
        /// <para>
        /// default : auto
        /// </para>
        /// </summary>
        [Validator(typeof(_ValueOptionWithPixelPercentageAutoValidator), false)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageAutoOrNullConverter), false, 0, 1, true, false)]
        public IValueOption width
        {
            get
            {
                return _width;
            }
            set
            {
                // The value is validated before it is compared and stored, so a width the
                // validator rejects never reaches the field. Unlike height, width also accepts
                // auto.
                value = validate(value);

                if (value != _width)
                {                    
                    _width = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the displayed text.
        /// <para>
        /// type :  string
        /// </para>
        /// <para>
        /// default : null
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value != _title)
                {                    
                    _title = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the height of the header.
        /// <para>
        /// type :  length | length percent | auto
        /// </para>
        /// <para>
        /// default : auto
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        public IValueOption height
        {
            get
            {
                return _height;
            }
            set
            {
                // Validation runs first, so a value the validator rejects is never stored. The
                // validator arguments 0 and 1 bound the accepted range.
                value = validate(value);

                if (value != _height)
                {                    
                    _height = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the maximum height of the header.
        /// <para>
        /// type :  length | length percent | null
        /// </para>
        /// <para>
        /// default : null
        /// </para>
        /// </summary>
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        public IValueOption maxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                // Validation follows the same rules as height. Null stays the default, meaning no
                // maximum is set.
                value = validate(value);

                if (value != _maxHeight)
                {                    
                    _maxHeight = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the margins between the text and the inside
        /// edge of the header.
        /// <para>
        /// type :  object
        /// </para>
        /// <para>
        /// default : null
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {
            get
            {
                return _padding;
            }
            set
            {
                if (value !=_padding)
                {                    
                    _padding = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the header horizontal alinment.
        /// <para>
        /// type :  <see cref="HAlign"/>
        /// </para>
        /// <para>
        /// default : center
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(HAlign), HAlign.Center)]
        public HAlign hAlign
        {
            get
            {
                return _hAlign;
            }
            set
            {
                if (value != _hAlign)
                {                    
                    _hAlign = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the header vertical alinment.
        /// <para>
        /// type :  <see cref="VAlign"/>
        /// </para>
        /// <para>
        /// default : middle
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(VAlign), VAlign.Middle)]
        public VAlign vAlign
        {
            get
            {
                return _vAlign;
            }
            set
            {
                if (value != _vAlign)
                {                    
                    _vAlign = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the header style.
        /// <para>
        /// type :  <see cref="IStyleOption"/>
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        public IStyleOption style
        {
            get
            {
                return _style;
            }
            set
            {
                if (value != _style)
                {
                    // Assigning null resets the style to a fresh default instead of clearing it,
                    // so readers of style never see null once it has been set.
                    if (value == null)
                        value = new _StyleOption();
                    _style = value;
                }
            }
        }

        /// <summary>
        /// Specifies the header text style.
        /// <para>
        /// type :  <see cref="ITextStyleOption"/>
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {
            get
            {
                return _textStyle;
            }
            set
            {
                if (value != _textStyle)
                {
                    // A null assignment becomes a new default text style, so the getter keeps
                    // returning a usable object.
                    if (value == null)
                        value = new _TextStyleOption();
                    _textStyle = value;
                }
            }
        }

        /// <summary>
        /// Specifies the border style.
        /// <para>
        /// type :  <see cref="ILineStyleOption"/>
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption borderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                if (value != _borderStyle)
                {
                    // A null assignment becomes a new default line style, so the border style
                    // never turns null through this setter.
                    if (value == null)
                        value = new _LineStyleOption();
                    _borderStyle = value;
                }
            }
        }

        ///<param name = "option"></param>
        ///<param name = "strictMode"></param>
        public _HeaderOption(JsonElement? option = null, bool strictMode = false)
            : base(null, strictMode)
        {   
            // Initializing members
            _title = null;

            // Null stands for an unset length. The converters are passed a flag that appears to
            // allow null, so JSON can clear these back to this state.
            _width = null;
            _height = null;
            _maxHeight = null;

            // Padding has no null replacement in its setter, so it can remain null and callers
            // must handle that.
            _padding = null;

            // These defaults match the defaults given to the enum converters, Center and Middle.
            _hAlign = HAlign.Center;
            _vAlign = VAlign.Middle;

            // The style objects start non-null so the header always has style settings even if the
            // JSON leaves them out.
            _style = new _StyleOption();
            _textStyle = new _TextStyleOption();
            _borderStyle = new _LineStyleOption();

            if (option != null)
            {
                // Deserializing runs last, so JSON values replace the defaults set above and pass
                // through the same validating setters.
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
