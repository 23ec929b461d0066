/*
 * Holds label position info, pie centre, view rectangle, a clockwise flag and layout options
 * together, with no behaviour.
 */
using GrapeCity.DataVisualization.Chart.Rectangles;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValidateInformation
    {
        public _LabelPositionInformation posInfo { get; set; }
        public IPoint pieCenter { get; set; }
        public IRectangle viewRect { get; set; }
        public bool clockwise { get; set; }
        public _LabelLayoutInfo layoutOption { get; set; }
    }
}
