/*
 * Binds the point data label frame to ILabelShapePrototype shapes, forwarding point view and line
 * style.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class GeneralPointDataLabelFrame : _PointDataLabelFrame<ILabelShapePrototype>
    {
        public GeneralPointDataLabelFrame(IPointView pointView, ILineStyleOption lineOpion) : base(pointView, lineOpion) { }
    }
}
