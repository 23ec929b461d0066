/*
 * Two parameterless delegates, each of which returns a string when called.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public delegate string StringGetter();

    public delegate string LabelGetter();
}
