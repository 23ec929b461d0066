/*
 * Defines data labels that draw no per-point label view, since _getDataLabelView always returns
 * null. Instead, labels are produced as one overlay placed in front of the plot. That overlay is
 * built only for stacked bar cartesian views, and each copy of the label options goes through the
 * shared _BELROVANDataLabelOptionCloneMarker.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BelrovanBarCartesianClusterDataLabelDefinition : _BaseDataLabelDefinition<IGCESDataLabelOption>, IBelrovanDataLabelDefinition
    {
        public _BelrovanBarCartesianClusterDataLabelDefinition(IPlotDefinition plotDefinition, IGCESDataLabelOption option) : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _BELROVANDataLabelOptionCloneMarker._belrovanDataLabelOptionCloneMarker;
            }
        }

        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            return null;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Unstacked bar views and non-bar views get no overlay, so no labels appear for them.
            if (plotView is ICartesianPlotView && plotView is IBarCartesianPlotView && (plotView as IBarCartesianPlotView)._isStack())
            {
                return new _BelrovanBarCartesianClusterDataLabelOverlayView(plotView as IBarCartesianPlotView, this);
            }

            return null;
        }
    }
}
