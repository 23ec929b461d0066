/*
 * Holds the settings for a chart's data labels: scope, text template, number formatting, overlap
 * handling, box style and text style. Each public property reads and writes a private field. The
 * scope setter turns empty or 'Default' input into 'DataPoint', and the style setters replace null
 * with a fresh default object. The paired _get/_set methods read and write the same fields
 * directly and skip those rules. The constructor starts from the field defaults and, when a JSON
 * element is given, passes it to OptionSerializer.deserialize, which can overwrite them.
 */
using System.Runtime;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{	
    public class _DataLabelOption : _Option, IDataLabelOption, IInternalDataLabelOption
        {
        /**
         * Gets or sets how data labels come into context with the data.
         * An empty value or 'Default' falls back to 'DataPoint'.
         */
        [JsonConverter(typeof(_StringConverter), true)]
        public string scope  {
            get {
                return this.a;
            }

            set {
                // Normalizing here keeps null, "" and "Default" out of the field, so setting
                // "Default" or "" makes the getter return "DataPoint"; only _setScope can store
                // other values unchanged.
                if (value == null || value == "" || value == "Default")
                {
                    value = "DataPoint";
                }

                if (!(this.a == value))
                {
                    this.a = value;
                }
            }
        }
        private string a = "DataPoint";

        /**
         * Gets or sets string literal that represents the displayed text.
         */
        [JsonConverter(typeof(_StringConverter), true)]
        public string template  {
            get {
                return this.b;
            }

            set {
                if (!(this.b == value))
                {
                    this.b = value;
                }
            }
        }
        private string b = null;

        /**
         * Defines how to apply formatting to data labels.
         */
        [JsonConverter(typeof(_FormatOptionConverter), false)]
        public IFormatOption format  {
            get {
                return this.c;
            }

            set {
                // Unlike style and textStyle, this setter does no null substitution, so assigning
                // null leaves format null for later readers.
                if (this.c != value)
                {
                    this.c = value;
                }
            }
        }
        private IFormatOption c = new _FormatOption();

        /**
         * Gets or sets how data labels will be displayed when they overlap with other elements
         * in the chart.
         */
        [JsonConverter(typeof(_EnumConverter), true, typeof(OverlappingLabels), OverlappingLabels.Auto)]
        public OverlappingLabels overlappingLabels  {
            get {
                return this.d;
            }

            set {
                if (this.d != value)
                {
                    this.d = value;
                }
            }
        }
        private OverlappingLabels d = OverlappingLabels.Auto;
        
        /**
         * Gets or sets the style of data labels.
         */
        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        public IStyleOption style  {
          get {
              return this.e;
          }

          set {
              if (this.e == value) return;
              // Null is swapped for a new default _StyleOption, so this property reads non-null
              // unless _setStyle has stored null directly.
              if (value == null)
              {
                  value = new _StyleOption();
              }

              this.e = value;
          }
        }
        private IStyleOption e = new _StyleOption();

        /**
         * Gets or sets the text style of data labels.
         */
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle  {
          get {
              return this.f;
          }

          set {
              if (this.f == value) return;
              // Null becomes a new default _TextStyleOption, keeping the property non-null when
              // set through this setter.
              if (value == null)
              {
                  value = new _TextStyleOption();
              }

              this.f = value;
          }
        }
        private ITextStyleOption f = new _TextStyleOption();
        public string _getScope() {
          return this.a;
        }
        /// <summary>
        /// Writes the field as given, with no normalization, so null, "" or "Default" stay as they
        /// are, unlike the scope setter.
        /// </summary>
        public void _setScope(string value) {
          this.a = value;
        }
        public string _getTemplate() {
          return this.b;
        }
        public void _setTemplate(string value) {
          this.b = value;
        }
        public IFormatOption _getFormat() {
          return this.c;
        }
        public void _setFormat(IFormatOption value) {
          this.c = value;
        }
        public OverlappingLabels _getOverlappingLabels() {
          return this.d;
        }
        public void _setOverlappingLabels(OverlappingLabels value) {
          this.d = value;
        }
        public IStyleOption _getStyle() {
          return this.e;
        }
        /// <summary>
        /// Stores the value as is, including null, which the style property setter would have
        /// replaced with a default object.
        /// </summary>
        public void _setStyle(IStyleOption value) {
          this.e = value;
        }
        public ITextStyleOption _getTextStyle() {
          return this.f;
        }
        public void _setTextStyle(ITextStyleOption value) {
          this.f = value;
        }
        /// <summary>
        /// Field initializers run before this body, so every default is in place before deserialize
        /// runs. With no option, the object keeps those defaults, and the base is always given
        /// null.
        /// </summary>
        public _DataLabelOption(System.Text.Json.JsonElement? option = null, bool strictMode = false): base(null, strictMode) {
          if (option != null)
          OptionSerializer.deserialize(this, option);
        }
    }
}
