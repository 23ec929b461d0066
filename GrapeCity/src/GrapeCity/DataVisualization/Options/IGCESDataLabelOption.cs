/*
 * Data label that adds near, center or far placement on each axis, a position, an angle mode, a
 * connecting line type and style, an offset string and a label shape.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface IGCESDataLabelOption : IDataLabelOption{
        DataLabelAxisPlacement xPlacement { get; set; }
        DataLabelAxisPlacement yPlacement { get; set; }
        BELROVANPosition position { get; set; }
        DataLabelAngleType angle { get; set; }
        ConnectingLineType connectingLineType { get; set; }
        string offset { get; set; }
        IGCESShapeOption shape { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }

}
