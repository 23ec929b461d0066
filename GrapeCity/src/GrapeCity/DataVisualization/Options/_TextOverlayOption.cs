/*
 * Holds the settings of a text overlay (text, width, angle and text style) on top of the inherited
 * annotation settings. Properties start unset or at defaults and are filled either from a JSON
 * element in the constructor or from another option through _copy.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _TextOverlayOption :
_AnnotationOverlayOption, ITextOverlayOption
    {
        [JsonConverter(typeof(_StringConverter), true)]

        public string text{ get { return (field_text); } set { if (field_text != value) { field_text = value; } } } string field_text = null; 

        [JsonConverter(typeof(_NumberConverter), true)]
        

        public Nullable<Double> width{ get { return (field_width); } set { if (field_width != value) { field_width = value; } } } Nullable<Double> field_width = null; 

        [JsonConverter(typeof(_NumberConverter), true)]
        

        public Nullable<Double> angle{ get { return (field_angle); } set { if (field_angle != value) { field_angle = value; } } } Nullable<Double> field_angle = null; 

        /// <summary>
        /// The getter recreates a default style if the field is null and the setter ignores null,
        /// so reading textStyle never gives null.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        

        public ITextStyleOption textStyle{  get { if (field_textStyle == null) field_textStyle = new _TextStyleOption(); return (field_textStyle); } set { if (value!=null) { field_textStyle=value; } } } ITextStyleOption field_textStyle = new _TextStyleOption(); 
        public _TextOverlayOption(JsonElement? option = null, bool strictMode = false) :base(null, strictMode) 

        { 
            if (option != null)  OptionSerializer.deserialize(this, option);
        }

        /// <summary>
        /// Copies each property listed below from another option; a null source leaves this one
        /// unchanged.
        /// </summary>
        public void _copy(ITextOverlayOption option)
        {
            if (option == null) return;
            this.angle = option.angle;
            this.display = option.display;
            this.label = option.label;
            this.offset = option.offset;
            this.placement = option.placement;
            this.pointPath = option.pointPath;
            this.position = option.position;
            this.rules = option.rules;
            this.style = option.style;
            this.text = option.text;
            // A null textStyle in the source is ignored by the setter, which keeps the current
            // style.
            this.textStyle = option.textStyle;
            // On a _TextGroupOverlayOption the type setter discards this value, so the type stays
            // "Text".
            this.type = option.type;
            this.width = option.width;
        }
    }


}
