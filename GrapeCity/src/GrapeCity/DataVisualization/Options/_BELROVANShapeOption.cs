/*
 * Holds shape options made of two numeric lists and a text content string, each marked with a JSON
 * converter attribute. The constructor sets all three fields to null and then, when a JSON element
 * is supplied, fills them through OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
public class _BELROVANShapeOption : _Option, IGCESShapeOption {
    private List<double> _labelCenter;
    [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
    public List<double> labelCenter {
        get {
            return this._labelCenter;
        }
        set {
            // A null assignment is ignored, so once a list has been stored it cannot be cleared
            // through this property. A non-null list is stored as the result of value.slice(0, 2),
            // not as the list that was passed in.
            if (value != null) {
                this._labelCenter = value.slice(0, 2);
            }
        }
    }

    private List<double> _shapeScale;
    [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
    public List<double> shapeScale {
        get {
            return this._shapeScale;
        }
        set {
            // As with labelCenter, a null value leaves the previous list in place.
            if (value != null) {
                this._shapeScale = value.slice(0, 2);
            }
        }
    }

    private string _content;
    [JsonConverter(typeof(_StringConverter), new object[] { false })]
    public string content {
        get {
            return this._content;
        }
        set {
            if (this._content != value) {
                this._content = value;
            }
        }
    }

    public _BELROVANShapeOption(
        JsonElement? option = null,
        bool strictMode = false
    ) : base(
        null,
        strictMode
    ) {
        // The three fields start as null before deserialization, so any that the JSON does not set
        // stay null.
        this._content = null;
        this._shapeScale = null;
        this._labelCenter = null;
        if (option != null) {
            OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
        }
    }
}

}
