/*
 * Builds the attachment agent manager for a data label by choosing agents from the point view's
 * runtime interfaces. It wraps the result in a ProxyAttachmentAgentManager that carries the label
 * option through a _DataLabelAttachmentAgentProxy. Returns null when the point view matches none
 * of the handled kinds.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalDataLabelAttachmentAgentBuilder
    {
        public static GrapeCity.DataVisualization.Chart.IAttachmentAgentManager _build(GrapeCity.DataVisualization.Chart.IPointView pointView, GrapeCity.DataVisualization.Options.IMultiFunctionalDataLabelOption option)
        {
            #region _managers
            GrapeCity.DataVisualization.Chart.AttachmentAgentManager _managers;
            ISymbolCartesianPointView _symbol;
            #endregion

            // Symbol views must also be cartesian to match here; they get a radial-symbol agent
            // followed by a rectangle agent.
            if (pointView is ICartesianPointView && pointView is ISymbolCartesianPointView)
            {
                _symbol = pointView as ISymbolCartesianPointView;
                _managers = new AttachmentAgentManager(new _CartesianRadialSymbolPointViewPointAttachmentAgent(_symbol), new _CartesianRectangleViewPointAttachmentAgent(_symbol));
            }
            else if (pointView is IBarRadialCartesianPointView)
            {
                // Donut and pie agents are both registered. Their _filter tests are opposite on
                // swapped axes, so in polygonal or radial mode exactly one of them accepts.
                _managers = new AttachmentAgentManager(new _DonutPointAttachmentAgent(pointView as IBarRadialCartesianPointView), new _PiePointAttachmentAgent(pointView as IBarRadialCartesianPointView));
            }
            else if (pointView is ICartesianPointView)
            {
                // Checked after the symbol and radial bar cases, so those win for any view that
                // also matches them.
                _managers = new AttachmentAgentManager(new _CartesianRectangleViewPointAttachmentAgent(pointView as ICartesianPointView));
            }
            else if (pointView is ISunburstPointView)
            {
                _managers = new AttachmentAgentManager(new _SunburstPointAttachmentAgent(pointView as ISunburstPointView));
            }
            else
            {
                _managers = null;
            }

            if (_managers == null)
                return null;

            return new ProxyAttachmentAgentManager(_managers, new _DataLabelAttachmentAgentProxy(option));
        }
    }
}
