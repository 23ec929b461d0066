/*
 * Data label extended with a two-length connecting line, a switch that hides overlapping labels,
 * and a label shape.
 */
namespace GrapeCity.DataVisualization.Options
{
    public interface IBelrovanRadialPlotSmartDataLabelOption: IDataLabelOption {
        IBelrovanRadialPlotSmartDataLabelConnectingLineOption connectingLine { get; set; }
        bool hideOverlap { get; set; }
        IBelrovanRadialPlotLabelShapeOption shape { get; set; }
    }

}
