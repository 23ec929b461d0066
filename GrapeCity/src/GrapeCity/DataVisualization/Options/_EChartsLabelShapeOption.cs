/*
 * Holds a label shape's text content plus two number lists, a shape scale and a label center, each
 * starting as null. The list setters run the value through validate and keep the previous list
 * whenever that returns null, so such an assignment is ignored rather than clearing the field. A
 * JSON element passed to the constructor is deserialized into this instance.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
    public class _EChartsLabelShapeOption : _Option, IBelrovanRadialPlotLabelShapeOption
    {
        private string _content;
        private List<double> _shapeScale;
        private List<double> _labelCenter;

        [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
        [Validator(typeof(_NumberArrayValidator), new object[] { true, 2 })]
        public List<double> labelCenter { get => this._labelCenter; 
            set {
                value = validate<List<double>>(value);
                // Unlike the padding sides elsewhere, no default is substituted here; a null
                // result leaves _labelCenter unchanged, which may still be null from the
                // constructor.
                if (value != null) { this._labelCenter = value; }
            } }

        [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
        [Validator(typeof(_NumberArrayValidator), new object[] { true, 2, 0 })]
        public List<double> shapeScale { get => this._shapeScale; 
            set {
                value = validate<List<double>>(value);
                if (value != null) { this._shapeScale = value; }
            } }

        [JsonConverter(typeof(_StringConverter), new object[] { false })]
        public string content { get => this._content; 
            set { 
                if(_content != value) {
                    _content = value;
                    }
            } 
        }

        public _EChartsLabelShapeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._content = null;
            this._shapeScale = null;
            this._labelCenter = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_EChartsLabelShapeOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
