using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options {
public interface IGCESDonutFlippingDataLabelOption : IDataLabelOption {
    string offset {get; set;}
    Placement placement {get; set;}
    DataLabelShapeType? shape {get; set;}
    double? relativeAngle {get; set;}
    double? angle {get; set;}
    AnnotationPosition position {get; set;}
    ILineStyleOption connectingLine {get; set;}
}

/// <summary>
/// Donut data-label option that adds placement, shape, angles and a connecting line to the base
/// label settings, each read from JSON through its own converter.
/// </summary>
public class _BELROVANDonutFlippingDataLabelOption : _DataLabelOption, IGCESDonutFlippingDataLabelOption {
    private string @offset;
    [JsonConverter(typeof(_StringConverter), new object[] { false })]
    public string offset {
        get {
            return this.@offset;
        }
        set {
            if (this.@offset != value) {
                this.@offset = value;
            }
        }
    }

    private Placement @placement;
    /// <summary>
    /// Placement.Auto is passed to the converter as well as set in the constructor, so the
    /// converter and the object start from the same default.
    /// </summary>
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Placement), Placement.Auto })]
    public Placement placement {
        get {
            return this.@placement;
        }
        set {
            if (this.@placement != value) {
                this.@placement = value;
            }
        }
    }

    private DataLabelShapeType? @shape;
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(DataLabelShapeType) })]
    public DataLabelShapeType? shape {
        get {
            return this.@shape;
        }
        set {
            if (this.@shape != value) {
                this.@shape = value;
            }
        }
    }

    private double? @relativeAngle;
    [JsonConverter(typeof(_NumberConverter), new object[] { true })]
    public double? relativeAngle {
        get {
            return this.@relativeAngle;
        }
        set {
            if (this.@relativeAngle != value) {
                this.@relativeAngle = value;
            }
        }
    }

    private double? @angle;
    [JsonConverter(typeof(_NumberConverter), new object[] { true })]
    public double? angle {
        get {
            return this.@angle;
        }
        set {
            if (this.@angle != value) {
                this.@angle = value;
            }
        }
    }

    private AnnotationPosition @position;
    /// <summary>
    /// AnnotationPosition.Outside is passed to the converter as well as set in the constructor, so
    /// the converter and the object start from the same default.
    /// </summary>
    [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(AnnotationPosition), AnnotationPosition.Outside })]
    public AnnotationPosition position {
        get {
            return this.@position;
        }
        set {
            if (this.@position != value) {
                this.@position = value;
            }
        }
    }

    private ILineStyleOption @connectingLine;
    [JsonConverter(typeof(_LineStyleOptionConverter), new object[] { true })]
    public ILineStyleOption connectingLine {
        get {
            return this.@connectingLine;
        }
        set {
            if (this.@connectingLine != value) {
                this.@connectingLine = value;
            }
        }
    }

    /// <summary>
    /// The base receives null rather than the option, so JSON is applied only once, here, after
    /// this class's own defaults exist.
    /// </summary>
    public _BELROVANDonutFlippingDataLabelOption(
        JsonElement? option = null,
        bool strictMode = false
    ) : base(
        null,
        strictMode
    ) {
        // Defaults must be assigned before deserializing. Assigned afterwards, they would
        // overwrite values read from JSON. Fields the JSON omits keep these values: Auto
        // placement, Outside position, and null for everything else.
        this.@offset = null;
        this.@placement = Placement.Auto;
        this.@shape = null;
        this.@relativeAngle = null;
        this.@angle = null;
        this.@position = AnnotationPosition.Outside;
        this.@connectingLine = null;
        if (option != null) {
            OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
        }
    }
}

}
