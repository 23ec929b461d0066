using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
public interface IGCESShapeOption : IOption {
    List<double> labelCenter {get; set;}
    List<double> shapeScale {get; set;}
    string content {get; set;}
}

/// <summary>
/// Custom label shape, with a centre and a scale pair plus text content.
/// </summary>
public class _BELROVANShapeOption : _Option, IGCESShapeOption {
    private List<double> @labelCenter;
    [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
    public List<double> labelCenter {
        get {
            return this.@labelCenter;
        }
        // A null assignment is ignored and leaves the previous centre in place, so this setter
        // cannot clear the value. Only the first two entries are kept: [0.5, 0.4, 9] stores [0.5,
        // 0.4].
        set {
            if (value != null) {
                this.@labelCenter = value.slice(0, 2);
            }
        }
    }

    private List<double> @shapeScale;
    [JsonConverter(typeof(_NumberArrayConverter), new object[] { true })]
    public List<double> shapeScale {
        get {
            return this.@shapeScale;
        }
        // Follows the same rule as labelCenter: null is ignored and at most two entries are kept.
        set {
            if (value != null) {
                this.@shapeScale = value.slice(0, 2);
            }
        }
    }

    private string @content;
    [JsonConverter(typeof(_StringConverter), new object[] { false })]
    public string content {
        get {
            return this.@content;
        }
        set {
            if (this.@content != value) {
                this.@content = value;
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
        // Defaults are set before deserializing so JSON values override them. A missing array
        // stays null, because the setters never store null themselves.
        this.@content = null;
        this.@shapeScale = null;
        this.@labelCenter = null;
        if (option != null) {
            OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
        }
    }
}

}
