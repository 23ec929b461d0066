/*
 * Clones options of the swapped-bar floating data label. A fresh option is created, given the
 * source's raw option, and then filled by the shared data label clone maker with the base fields,
 * followed by the three fields specific to this label.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker类
    /// </summary>
    public class _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
    {
        /// <summary>
        /// _belroVanSwappedBarFloatingDataLabelOptionCloneMarker
        /// </summary>
        public static readonly _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker _belroVanSwappedBarFloatingDataLabelOptionCloneMarker = new _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker();

        /// <summary>
        /// _cloneOf函数
        /// </summary>
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            var option = new _BELROVANSwappedBarFloatingDataLabelOption(null, false);
            option._setOption(other.option());
            // The cast throws InvalidCastException when other lacks this option interface, so this
            // maker fits only options of this label kind.
            this._copy((IGCESSwappedBarFloatingDataLabelOption)other, option);
            return option;
        }

        /// <summary>
        /// _copy函数
        /// </summary>
        /// <param name="source">source参数</param>
        /// <param name="target">target参数</param>
        private void _copy(IGCESSwappedBarFloatingDataLabelOption source, IGCESSwappedBarFloatingDataLabelOption target)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(source, target);
            
            target.minPaddingInside = source.minPaddingInside;
            target.paddingOutside = source.paddingOutside;
            // A null connecting line stays null. Otherwise the line goes through the line style
            // clone maker instead of being assigned directly.
            target.connectingLine = source.connectingLine == null ? null : _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(source.connectingLine);
        }
    }
}
