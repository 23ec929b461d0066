/*
 * Clones plot config text options, typed as data label options so that it fits
 * ICloneMaker<IDataLabelOption>.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PlotConfigTextOptionCloneMarker : ICloneMaker<IDataLabelOption>
	{
		public static readonly _PlotConfigTextOptionCloneMarker _plotConfigTextOptionCloneMarker = new _PlotConfigTextOptionCloneMarker();

		public IDataLabelOption _cloneOf(IDataLabelOption other)
		{
			var ret = new _PlotConfigTextOption(null, false);
			ret._setOption(other.option());
			// The source has to be an IPlotConfigTextOption; any other data label option makes
			// this cast throw InvalidCastException.
			_copy((IPlotConfigTextOption)other, ret);
			return ret;
		}
		/// <summary>
		/// Copies the shared data label members first through the data label clone maker, then the
		/// text-specific ones; of these, only the connecting line is cloned.
		/// </summary>
		void _copy(IPlotConfigTextOption a, IInternalPlotConfigTextOption b)
		{
			((_DataLabelOptionCloneMaker)_DataLabelOptionCloneMaker._dataLabelOptionCloneMaker)._copyToInternal(a, b);
			b._setPosition(a.position);
			b._setPlacement(a.placement);
			b._setOffset(a.offset);
			b._setLinePosition(a.linePosition);
			b._setMaxWidth(a.maxWidth);
			b._setAngle(a.angle);
			b._setConnectingLine(a.connectingLine == null ? null : _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(a.connectingLine));
		}
	}
}
