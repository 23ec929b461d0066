/*
 * A line style extended with two lengths, length and length2.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface IBelrovanRadialPlotSmartDataLabelConnectingLineOption:ILineStyleOption {

        double length { get; set; }
        double length2 { get; set; }

    }

}
