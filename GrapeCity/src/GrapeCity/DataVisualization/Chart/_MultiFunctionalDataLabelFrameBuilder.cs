/*
 * Creates the frame for a point's label from the multi-functional option, copying its connecting
 * line, rotation settings and offset.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalDataLabelFrameBuilder : IDataLabelFrameBuilder
    {
        private readonly IPointView _point;
        private readonly IMultiFunctionalDataLabelOption _option;

        public _MultiFunctionalDataLabelFrameBuilder(IPointView point, IMultiFunctionalDataLabelOption option)
        {
            this._point = point;
            this._option = option;
        }

        public GeneralPointDataLabelFrame _build()
        {
            var option = this._option;
            // The connecting line setting goes into the constructor, so it is fixed when the frame
            // is created.
            var frame = new GeneralPointDataLabelFrame(this._point, this._option.connectingLine);
            frame.rotate = option.angle;
            frame.relativeRotate = option.relativeAngle;

            // If the offset does not parse to a coordinate, the frame keeps its own xOffset and
            // yOffset.
            var offset = AnnotationLib._parseCoordinateValue(this._option.offset);
            if (offset != null)
            {
                frame.xOffset = offset.x;
                frame.yOffset = offset.y;
            }

            return frame;
        }
    }
}
