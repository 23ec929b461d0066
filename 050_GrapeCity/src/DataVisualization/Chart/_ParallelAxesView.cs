/*
 * Groups the owner's parallel value axes as one crosshair target. At construction it sets the
 * priority of each axis and colors each axis definition from the chart palette. Focusing a
 * category forwards the value and optional tick index to every value axis of the owner.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    internal class _ParallelAxesView : NamedModel, ICrosshair
    {
        #region fields

        private ChartModel _chart;

        private IParallelCoordinateSystemView _owner;

        #endregion

        #region constructors

        public _ParallelAxesView(IParallelCoordinateSystemView owner, List<IParallelAxisView> axisViews)
        {
            _owner = owner;
            _chart = owner._getPlotAreaView()._getChartView()._getChart();
            _AxesViewUtility._initPriority(axisViews);
            axisViews.ForEach(axisView=>axisView._getDefinition()._setColor(_chart._getPalette()));
        }

        #endregion


        public void _focusCategory(double catValue, int? tickIndex = null)
        {
            var axisViews = _owner._valueAxisViews;

            axisViews.ForEach(axisView => axisView._focusCategory(catValue, tickIndex));
        }

        /// <summary>
        /// Point focus is accepted but has no effect here; category focus goes through
        /// _focusCategory.
        /// </summary>
        void ICrosshair._setFocus(IPoint point)
        {
           
        }
    }
}
