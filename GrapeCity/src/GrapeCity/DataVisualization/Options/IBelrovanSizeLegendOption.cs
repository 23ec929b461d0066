/*
 * Size legend bounds, given as a minimum size and a maximum size.
 */
namespace GrapeCity.DataVisualization.Options
{
    public interface IBelrovanSizeLegendOption : IOption{
        double minSize { get; set; }
        double maxSize { get; set; }

    }
}
