/*
 * Copies a data label option into a new _MultiFunctionalDataLabelOverlayOption. The raw option
 * object is set first, then the base data label fields are copied through the shared data label
 * clone maker, then the multi-functional fields. Only the connecting line goes through its own
 * clone maker; the other fields are assigned directly.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _MultiFunctionalDataLabelOption clone marker.
    /// </summary>
    public class _MultiFunctionalDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
    {
        /// <summary>
        /// Singleton of _MultiFunctionalDataLabelOptionCloneMarker.
        /// </summary>
        public static readonly _MultiFunctionalDataLabelOptionCloneMarker _multiFunctionalDataLabelOptionCloneMarker = new _MultiFunctionalDataLabelOptionCloneMarker();

        /// <summary>
        /// Clone another IDataLabelOption.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            var v = new _MultiFunctionalDataLabelOverlayOption(null, false);
            v._setOption(other.option());
            // The cast throws InvalidCastException when other does not implement
            // IMultiFunctionalDataLabelOption; a null other fails earlier, at the option() call.
            _copy((IMultiFunctionalDataLabelOption)other, v);
            return v;
        }

        private void _copy(IMultiFunctionalDataLabelOption a, IMultiFunctionalDataLabelOption b)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(a, b);
            b.offset = a.offset;
            b.position = a.position;
            b.placement = a.placement;
            b.angle = a.angle;
            b.relativeAngle = a.relativeAngle;
            b.shape = a.shape;
            // A null connecting line stays null instead of being passed to the line style clone
            // maker.
            b.connectingLine = a.connectingLine != null ? _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(a.connectingLine) : null;
        }
    }
}
