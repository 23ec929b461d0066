/*
 * Extends INativeColor with read-only red, green and blue channel values held as doubles.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRgbaNativeColor : INativeColor
    {
        double _red
        {
            get;
        }
        double _green
        {
            get;
        }
        double _blue
        {
            get;
        }
    }
}
