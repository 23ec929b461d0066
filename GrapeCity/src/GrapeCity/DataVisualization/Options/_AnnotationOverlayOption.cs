/*
 * Holds the settings of an annotation overlay (placement, position, point path, style, label and
 * offset), sets defaults in the constructor, then optionally overwrites them from a JSON element.
 * Each setter returns early when the new value equals the current one. The style setter never
 * stores null. The JSON attributes name the converter for each member, and for the enums they also
 * give the default value.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _AnnotationOverlayOption : _OverlayOption, IAnnotationOverlayOption, IOverlayOption, IOption
    {
        private string _offset;
        private string _label;
        private IOverlayStyleOption _style;
        private string _pointPath;
        private Placement _placement;
        private AnnotationPosition _position;

        /// <summary>
        /// The converter is given Auto as the default, the same value the constructor assigns.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(Placement), Placement.Auto)]
        public Placement placement
        {
            get
            {
                return this._placement;
            }
            set
            {
                if (this._placement == value) return;
                this._placement = value;
            }
        }
        /// <summary>
        /// Outside is passed as the default here, matching the constructor's initial position.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationPosition), AnnotationPosition.Outside)]
        public AnnotationPosition position
        {
            get
            {
                return this._position;
            }
            set
            {
                if (this._position == value) return;
                this._position = value;
            }
        }
        [JsonConverter(typeof(_StringConverter), true)]
        public string pointPath
        {
            get
            {
                return this._pointPath;
            }
            set
            {
                if (this._pointPath == value) return;
                this._pointPath = value;
            }
        }
        [JsonConverter(typeof(_OptionConverter), false, "_OverlayStyleOption")]
        public IOverlayStyleOption style
        {
            get
            {
                return this._style;
            }
            set
            {
                if (this._style == value) return;
                // Assigning null resets the style to a new default style object instead of
                // clearing it, so readers of style need no null check after such an assignment.
                if (value == null)
                    value = new _OverlayStyleOption();
                this._style = value;
            }
        }
        [JsonConverter(typeof(_StringConverter), true)]
        public string label
        {
            get
            {
                return this._label;
            }
            set
            {
                if (this._label == value) return;
                this._label = value;
            }
        }
        [JsonConverter(typeof(_StringConverter), true)]
        public string offset
        {
            get
            {
                return this._offset;
            }
            set
            {
                if (this._offset == value) return;
                this._offset = value;
            }
        }

        public _AnnotationOverlayOption(JsonElement? option = null, bool strictMode = false)
          : base(new JsonElement?(), strictMode)
        {
            this._offset = null;
            this._label = null;
            this._style = new _OverlayStyleOption();
            this._pointPath = null;
            this._placement = Placement.Auto;
            this._position = AnnotationPosition.Outside;
            // With no option element, the object keeps exactly the defaults set above.
            if (!option.HasValue)
                return;
            // Deserialization runs last, so any values present in the JSON override the defaults.
            OptionSerializer.deserialize<_AnnotationOverlayOption>(this, option, (JsonSerializerSettings) null);
        }
    }
}
