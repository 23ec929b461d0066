using GrapeCity.DataVisualization.Common;
using GrapeCity.DataVisualization.Css;
using GrapeCity.DataVisualization.Layout;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _MultiFunctionalDataLabelOverlayView class.
    /// </summary>
    public class _MultiFunctionalDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView,IDataLabelDefinition>
    {
        /// <summary>
        /// Create a _MultiFunctionalDataLabelOverlayView.
        /// </summary>
        public _MultiFunctionalDataLabelOverlayView(IPlotView plotView, IDataLabelDefinition definition) : base(plotView,definition)
        {
        }
    }
}
