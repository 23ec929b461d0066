/*
 * Holds a set of data label options as nullable or enum-typed properties, each stored in a private
 * field and tagged with a JSON converter attribute that governs how it is read and written. The
 * constructor first assigns every field its default and then, if it is given a JSON element,
 * passes itself to OptionSerializer.deserialize to fill in the properties from that element. Each
 * setter stores a value only when it differs from the current one and has no other side effect.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options {
public class _BELROVANDonutFlippingDataLabelOption : _DataLabelOption, IGCESDonutFlippingDataLabelOption {
    private string _offset;
    /// <summary>
    /// The offset is kept as a string rather than a number, and it stays null unless it is set or
    /// deserialized.
    /// </summary>
    [JsonConverter(typeof(_StringConverter), new object[] { false })]
    public string offset {
        get {
            return this._offset;
        }
        set {
            if (this._offset != value) {
                this._offset = value;
            }
        }
    }

    private Placement _placement;
    /// <summary>
    /// The converter receives Placement.Auto, which matches the default the constructor assigns to
    /// _placement.
    /// </summary>
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Placement), Placement.Auto })]
    public Placement placement {
        get {
            return this._placement;
        }
        set {
            if (this._placement != value) {
                this._placement = value;
            }
        }
    }

    private DataLabelShapeType? _shape;
    /// <summary>
    /// Unlike placement and position, no default value is passed to this converter, and the field
    /// starts as null.
    /// </summary>
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(DataLabelShapeType) })]
    public DataLabelShapeType? shape {
        get {
            return this._shape;
        }
        set {
            if (this._shape != value) {
                this._shape = value;
            }
        }
    }

    private double? _relativeAngle;
    [JsonConverter(typeof(_NumberConverter), new object[] { true })]
    public double? relativeAngle {
        get {
            return this._relativeAngle;
        }
        set {
            if (this._relativeAngle != value) {
                this._relativeAngle = value;
            }
        }
    }

    private double? _angle;
    [JsonConverter(typeof(_NumberConverter), new object[] { true })]
    public double? angle {
        get {
            return this._angle;
        }
        set {
            if (this._angle != value) {
                this._angle = value;
            }
        }
    }

    private AnnotationPosition _position;
    /// <summary>
    /// AnnotationPosition.Outside is the same value the constructor assigns as the default for
    /// _position.
    /// </summary>
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(AnnotationPosition), AnnotationPosition.Outside })]
    public AnnotationPosition position {
        get {
            return this._position;
        }
        set {
            if (this._position != value) {
                this._position = value;
            }
        }
    }

    private ILineStyleOption _connectingLine;
    [JsonConverter(typeof(_LineStyleOptionConverter), new object[] { true })]
    public ILineStyleOption connectingLine {
        get {
            return this._connectingLine;
        }
        set {
            if (this._connectingLine != value) {
                this._connectingLine = value;
            }
        }
    }

    /// <summary>
    /// The base constructor gets null instead of option, so parsing the JSON happens only here,
    /// after this class has set its own defaults.
    /// </summary>
    public _BELROVANDonutFlippingDataLabelOption(
        JsonElement? option = null,
        bool strictMode = false
    ) : base(
        null,
        strictMode
    ) {
        // The defaults are assigned before deserialization, so values read from option land on top
        // of them and are not reset afterwards.
        this._offset = null;
        this._placement = Placement.Auto;
        this._shape = null;
        this._relativeAngle = null;
        this._angle = null;
        this._position = AnnotationPosition.Outside;
        this._connectingLine = null;
        if (option != null) {
            // The settings argument is passed as an explicit null.
            OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
        }
    }
}

}
