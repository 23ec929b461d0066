/*
 * Holds four mutable float offsets, one per edge, as public fields with no behaviour.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class PlotInsets
    {
        public float Top;
        public float Left;
        public float Bottom;
        public float Right;
    }
}
