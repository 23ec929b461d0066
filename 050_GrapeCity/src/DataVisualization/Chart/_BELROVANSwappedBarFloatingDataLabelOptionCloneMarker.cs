/*
 * Copies a data-label option into a new swapped-bar floating option. The copy is seeded from the
 * source's option() data, then the shared data-label copier fills the common fields, and the
 * padding values and connecting line are copied on top. One instance is kept in a static field.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
	{
		public static readonly _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker _belroVanSwappedBarFloatingDataLabelOptionCloneMarker;

		public IDataLabelOption _cloneOf(IDataLabelOption other)
		{
			_BELROVANSwappedBarFloatingDataLabelOption _belroVanSwappedBarFloatingDataLabelOption;

			_belroVanSwappedBarFloatingDataLabelOption = new _BELROVANSwappedBarFloatingDataLabelOption(null, false);
			_belroVanSwappedBarFloatingDataLabelOption._setOption(other.option());
			// The cast requires other to implement the swapped-bar option interface; any other
			// data-label option throws InvalidCastException here.
			_copy((IGCESSwappedBarFloatingDataLabelOption)other, _belroVanSwappedBarFloatingDataLabelOption);
			return _belroVanSwappedBarFloatingDataLabelOption;
		}

		private void _copy(IGCESSwappedBarFloatingDataLabelOption src, IGCESSwappedBarFloatingDataLabelOption dst)
		{
			_DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(src, dst);
			dst.minPaddingInside = src.minPaddingInside;
			dst.paddingOutside = src.paddingOutside;
			// The connecting line gets its own clone from the line-style cloner, and a null line
			// stays null.
			dst.connectingLine = ((src.connectingLine != null) ? _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(src.connectingLine) : null);
		}

		static _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker()
		{
			_belroVanSwappedBarFloatingDataLabelOptionCloneMarker = new _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker();
		}
	}
}
