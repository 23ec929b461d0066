/*
 * Holds chart option objects for layout encoding, legend gradients, legend item encoding and
 * legend items. Each constructor first sets default field values, then, when a JSON element is
 * supplied, passes itself to OptionSerializer.deserialize, so values read from JSON land on top of
 * those defaults. Each property wraps a private field, and its JsonConverter attribute names the
 * converter used for that property. The unit and palette setters run the incoming value through
 * validate, guided by their Validator attributes, before comparing and storing it.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options {
    public class _LayoutEncodingOption : _EncodingOption, ILayoutEncodingOption {
        public _LayoutEncodingOption(JsonElement? option = null, bool strictMode = false)
                : base(null, strictMode) {
            this.type_ = null;
            // Deserializing only after the defaults are set means any property the deserializer
            // does not assign keeps its default value.
            if (option != null) {
                OptionSerializer.deserialize<_LayoutEncodingOption>(this, option);}
        }

        private string type_;
        [JsonConverter(typeof(_StringConverter), true)]
        public string type {
            get { return this.type_; }
            set { if (this.type_ != value) { this.type_ = value; } }
        }
    }
    public class _LegendGradientOption : _Option, ILegendGradientOption {
        public _LegendGradientOption(JsonElement? option = null, bool strictMode = false)
                : base(null, strictMode) {
            // Gradients start enabled, with open min and max bounds and no unit. The palette
            // starts as an empty list rather than null.
            this.enabled_ = true;
            this.min_ = null;
            this.max_ = null;
            this.unit_ = null;
            this.palette_ = new List<string>();
            if (option != null) {
                // The generic argument names this concrete class, so the class's own properties
                // and their converters are used.
                OptionSerializer.deserialize<_LegendGradientOption>(this, option);}
        }

        private bool enabled_;
        [JsonConverter(typeof(_BooleanConverter), false, true)]
        public bool enabled {
            get { return this.enabled_; }
            set { if (this.enabled_ != value) { this.enabled_ = value; } }
        }
        private double? min_;
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? min {
            get { return this.min_; }
            set { if (this.min_ != value) { this.min_ = value; } }
        }
        private double? max_;
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? max {
            get { return this.max_; }
            set { if (this.max_ != value) { this.max_ = value; } }
        }
        private double? unit_;
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0, null)]
        public double? unit {
            get { return this.unit_; }
            // The value is replaced by the validated result before the comparison, so the stored
            // value is whatever validate returns, which may differ from the caller's input.
            set { value = this.validate(value); if (this.unit_ != value) { this.unit_ = value; } }
        }
        private List<string> palette_;
        [JsonConverter(typeof(_PaletteConverter), true)]
        [Validator(typeof(_PaletteValidator), true)]
        public List<string> palette {
            get { return this.palette_; }
            // The comparison checks list references, so assigning a different list with the same
            // colors still replaces the stored list.
            set { value = this.validate(value); if (this.palette_ != value) { this.palette_ = value; } }
        }
    }
    public class _LegendItemEncodingOption : _Option, ILegendItemEncodingOption {
        public _LegendItemEncodingOption(JsonElement? option = null, bool strictMode = false)
                : base(null, strictMode) {
            this.title_ = null;
            this.ruleType_ = null;
            if (option != null) {
                OptionSerializer.deserialize<_LegendItemEncodingOption>(this, option);}
        }

        private string title_;
        [JsonConverter(typeof(_StringConverter), true)]
        public string title {
            get { return this.title_; }
            set { if (this.title_ != value) { this.title_ = value; } }
        }
        private string ruleType_;
        [JsonConverter(typeof(_StringConverter), true)]
        public string ruleType {
            get { return this.ruleType_; }
            set { if (this.ruleType_ != value) { this.ruleType_ = value; } }
        }
    }
    public class _LegendItemOption : _Option, ILegendItemOption {
        public _LegendItemOption(JsonElement? option = null, bool strictMode = false)
                : base(null, strictMode) {
            this.text_ = null;
            this.textStyle_ = new _TextStyleOption(null, false);
            if (option != null) {
                OptionSerializer.deserialize<_LegendItemOption>(this, option);}
        }

        private string text_;
        [JsonConverter(typeof(_StringConverter), true)]
        public string text {
            get { return this.text_; }
            // Null assignments are ignored. For example, setting text to "A" and then to null
            // leaves "A", so text is null only until a non-null value is set.
            set { if (this.text_ != value && value != null) { this.text_ = value; } }
        }
        private ITextStyleOption textStyle_;
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle {
            get { return this.textStyle_; }
            set {
                if (this.textStyle_ != value) {
                    // A null assignment is replaced by a fresh default text style. As a result,
                    // setting null resets the style instead of storing null, and textStyle never
                    // becomes null through this setter.
                    if (value == null) { value = new _TextStyleOption(null, false); }
                    this.textStyle_ = value;
                }
            }
        }
    }
}
