/*
 * Clones plot-config text options, which are data labels with extra positioning values. The
 * private helper first reuses the data-label maker's _copyToInternal for the shared label fields.
 * It then sets position, placement, offset, line position, connecting line, max width and angle,
 * and only the connecting line is cloned through another maker.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTextOptionCloneMarker : ICloneMaker<IDataLabelOption>
    {
        public static readonly _PlotConfigTextOptionCloneMarker _plotConfigTextOptionCloneMarker = new _PlotConfigTextOptionCloneMarker();
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            var o = new _PlotConfigTextOption();
            o._setOption(other.option());
            // Although the method accepts any IDataLabelOption, other must also implement
            // IPlotConfigTextOption, or this cast throws InvalidCastException.
            _cloneOf((IPlotConfigTextOption)other, o);
            return o;
        }
        void _cloneOf(IPlotConfigTextOption from, IInternalPlotConfigTextOption to)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copyToInternal(from, to);
            to._setPosition(from.position);
            to._setPlacement(from.placement);
            to._setOffset(from.offset);
            to._setLinePosition(from.linePosition);
            to._setConnectingLine(from.connectingLine != null ? _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(from.connectingLine) : null);
            to._setMaxWidth(from.maxWidth);
            to._setAngle(from.angle);
        }
    }
}
