/*
 * Holds the settings for a chart footer: title text, size limits, padding, alignment and three
 * nested style objects. The constructor first gives every field a default, and only then, if a
 * JSON element is supplied, hands this instance to OptionSerializer.deserialize. Values present in
 * the JSON therefore override the defaults, while absent ones keep them. Each setter skips the
 * assignment when the incoming value equals the current one. The size setters first pass the value
 * through validate, and the style setters swap a null for a fresh default object.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _FooterOption : _Option, IFooterOption
    {
        public _FooterOption(
            JsonElement? option = null,
            bool strictMode = false): base(null, strictMode)
        {

            // The defaults must be set before deserialization runs. Moving them after it would
            // overwrite values read from the JSON.
            this.a = null;
            this.b = null;
            this.c = null;
            this.d = null;
            // Center and Middle match the fallback values passed to the enum converters on hAlign
            // and vAlign.
            this.e = HAlign.Center;
            this.f = VAlign.Middle;
            // The three style objects start as new instances rather than null, and their setters
            // keep them that way by replacing null.
            this.g = new _StyleOption();
            this.h = new _TextStyleOption();
            this.i = new _LineStyleOption();
            this.j = null;

            if (option != null)
            {
                // The serializer fills this instance in place with the values read from option.
                OptionSerializer.deserialize<_FooterOption>(this, option, null);
            }
        }

        
        
        private string a;

        [JsonConverter(typeof(_StringConverter), true)]
        public string title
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

        private IValueOption b;

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        public IValueOption height
        {
            get => this.b;
            set
            {
                // The result of validate, not the raw argument, is compared and stored, so the
                // field may hold something other than what the caller assigned.
                value = validate(value);
                if (this.b != value)
                {
                    this.b = value;
                }
            }
        }

        private IValueOption c;

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        public IValueOption maxHeight
        {
            get => this.c;
            set
            {
                // maxHeight follows the same validate-then-store order as height.
                value = validate(value);
                if (this.c != value)
                {
                    this.c = value;
                }
            }
        }

        private IValueOption j;

        /// <summary>
        /// Unlike height and maxHeight, width uses the AutoOrNull converter and the Auto validator,
        /// and it starts as null.
        /// </summary>
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageAutoOrNullConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageAutoValidator), false)]
        public IValueOption width
        {
            get => this.j;
            set
            {
                value = validate(value);
                if (this.j != value)
                {
                    this.j = value;
                }
            }
        }
        
        private IPaddingOption d;

        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {
            get => this.d;
            set
            {
                if (this.d != value)
                {
                    this.d = value;
                }
            }
        }

        private HAlign e;

        [JsonConverter(typeof(_EnumConverter), true, typeof(HAlign), HAlign.Center)]
        public HAlign hAlign
        {
            get => this.e;
            set
            {
                if (this.e != value)
                {
                    this.e = value;
                }
            }
        }

        private VAlign f;

        [JsonConverter(typeof(_EnumConverter), true, typeof(VAlign), VAlign.Middle)]
        public VAlign vAlign
        {
            get => this.f;
            set
            {
                if (this.f != value)
                {
                    this.f = value;
                }
            }
        }

        private IStyleOption g;

        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        public IStyleOption style
        {
            get => this.g;
            set
            {
                if (this.g != value)
                {
                    // A null assignment becomes a new default _StyleOption, because null differs
                    // from the non-null current value. As a result, style stays non-null after
                    // construction.
                    if (value == null)
                    {
                        value = new _StyleOption();
                    }
                    this.g = value;
                }
            }
        }

        private ITextStyleOption h;

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {
            get => this.h;
            set
            {
                if (this.h != value)
                {
                    // This is the same null replacement as in style, here producing a default
                    // _TextStyleOption.
                    if (value == null)
                    {
                        value = new _TextStyleOption();
                    }
                    this.h = value;
                }
            }
        }

        private ILineStyleOption i;

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption borderStyle
        {
            get => this.i;
            set
            {
                if (this.i != value)
                {
                    // This is the same null replacement as in style, here producing a default
                    // _LineStyleOption.
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    this.i = value;
                }
            }
        }


    }
}
