/*
 * Describes a grouped text overlay for charts, adding a group name, a symbol and three alignment
 * settings to the text overlay, each read and written by its JSON converter. The constructor fixes
 * the type to "Text" and then fills the properties from the optional JSON element.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _TextGroupOverlayOption :
_TextOverlayOption, ITextGroupOverlayOption
    {
        /// <summary>
        /// The setter discards every value, so neither JSON input nor _copy can change the type set
        /// in the constructor.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]

        override public string type { get { return __type; } set { } }  

        [JsonConverter(typeof(_StringConverter), true)]
        

        public string groupName{ get { return (field_groupName); } set { if (field_groupName != value) { field_groupName = value; } } } string field_groupName = null; 

        /// <summary>
        /// The setter swaps null for a new default symbol, so the field, which also starts with a
        /// default, never holds null.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TextPlotTextSymbolOption")]
        
        public ITextPlotTextSymbolOption symbol{  get { return (field_symbol); } set { if (field_symbol!=value) { if(value==null) value= new _TextPlotTextSymbolOption();field_symbol=value; } } } ITextPlotTextSymbolOption field_symbol = new _TextPlotTextSymbolOption(); 

        /// <summary>
        /// Unlike hAlign and vAlign, this has no default and stays null until set.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationAlign))]
        public Nullable<AnnotationAlign> groupAlign{ get { return (field_groupAlign); } set { if (field_groupAlign != value) { field_groupAlign = value; } } } Nullable<AnnotationAlign> field_groupAlign = null; 

        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationAlign), AnnotationAlign.Center)]
        
        public AnnotationAlign hAlign{ get { return (field_hAlign); } set { if (field_hAlign != value) { field_hAlign = value; } } } AnnotationAlign field_hAlign = AnnotationAlign.Center; 

        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationAlign), AnnotationAlign.Middle)]
        
        public AnnotationAlign vAlign{ get { return (field_vAlign); } set { if (field_vAlign != value) { field_vAlign = value; } } } AnnotationAlign field_vAlign = AnnotationAlign.Middle; 
        /// <summary>
        /// Passing null to the base keeps the base constructor from reading the JSON, so the option
        /// is deserialized only once, below.
        /// </summary>
        public _TextGroupOverlayOption(JsonElement? option = null, bool strictMode = false) :base(null, strictMode) 

        { 
            __type = "Text"; 

            if (option != null)  OptionSerializer.deserialize(this, option);
        }
    }


}
