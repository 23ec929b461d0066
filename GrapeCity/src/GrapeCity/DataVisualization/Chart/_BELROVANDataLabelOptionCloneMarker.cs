/*
 * Copies a data label option: _cloneOf creates an empty _BELROVANDataLabelOption, carries over
 * other.option() and passes both to _copy. _copy runs the base label copy of
 * _DataLabelOptionCloneMaker first, then assigns the extended fields, sending nested shape and
 * connecting-line options through their own singleton clone markers.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANDataLabelOptionCloneMarker: ICloneMaker<IDataLabelOption>
    {
        /// <summary>
        /// Singleton instance, created once by the static constructor below.
        /// </summary>
        public static readonly _BELROVANDataLabelOptionCloneMarker _belrovanDataLabelOptionCloneMarker;

        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            var r = new _BELROVANDataLabelOption(null, false);

            r._setOption(other.option());
            // The cast throws if other does not implement IGCESDataLabelOption.
            _copy((IGCESDataLabelOption)other, r);

            return r;
        }

        private void _copy(IGCESDataLabelOption a, IGCESDataLabelOption b)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(a, b);
            b.offset = a.offset;
            b.position = a.position;
            // A null shape or connecting line stays null in the copy, and any other value is
            // cloned rather than shared by reference.
            b.shape = (a.shape == null ? null : _BELROVANShapeOptionCloneMarker._belrovanShapeOptionCloneMarker._cloneOf(a.shape));
            b.yPlacement = a.yPlacement;
            b.xPlacement = a.xPlacement;
            b.angle = a.angle;
            b.connectingLineType = a.connectingLineType;
            b.connectingLine = a.connectingLine == null ? null :_LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(a.connectingLine);
        }

        static _BELROVANDataLabelOptionCloneMarker()
        {
            _belrovanDataLabelOptionCloneMarker = new _BELROVANDataLabelOptionCloneMarker();
        }
    }
}
