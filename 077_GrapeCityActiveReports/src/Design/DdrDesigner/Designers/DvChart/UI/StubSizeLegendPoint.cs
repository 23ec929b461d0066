/*
 * A size-legend point whose value cycles through the sizes 5, 10, 15 and 20, picked by the value
 * index modulo 4. Index 6 gives 6 % 4 = 2, so 15. The point has no action.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    public class StubSizeLegendPoint : IPlotLegendPoint
    {
        private IPlot _plot;
        private LegendSeries _definition;
        private int _value;

        private int[] sizeRanges = new int[]
        {
            5,
            10,
            15,
            20
        };

        public StubSizeLegendPoint(IPlot plot, int value)
        {
            _plot = plot;
            _definition = _plot.Definition.SizeSeries;
            _value = value;
        }

        public IAction Action => null;

        public object Value => sizeRanges[_value % 4];
    }
}
