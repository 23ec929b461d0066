/*
 * Donut data label that adds an offset, a placement, an optional bubble or balloon shape, an
 * optional angle and relative angle, a position and a connecting line style.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface IGCESDonutFlippingDataLabelOption : IDataLabelOption{
        string offset { get; set; }
        Placement placement {get; set;}
        DataLabelShapeType? shape { get; set; }
        double? angle { get; set; }
        double? relativeAngle { get; set; }
        AnnotationPosition position { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }

}
