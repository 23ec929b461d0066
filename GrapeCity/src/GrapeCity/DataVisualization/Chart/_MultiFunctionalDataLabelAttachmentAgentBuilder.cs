/*
 * Chooses the attachment agents for a data label's point view by its runtime type, then wraps them
 * in a proxy manager built from the label option.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _MultiFunctionalDataLabelAttachmentAgentBuilder.
    /// </summary>
    public class _MultiFunctionalDataLabelAttachmentAgentBuilder
    {
        /// <summary>
        /// Builds the specified point view.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        /// <param name="option">The option.</param>
        /// <returns>IAttachmentAgentManager.</returns>
        public static IAttachmentAgentManager _build(IPointView pointView, IMultiFunctionalDataLabelOption option) {
            AttachmentAgentManager annotationManager;
            // The type tests run in order, so a view matching several interfaces gets the agents
            // of the first match. The symbol case requires both ICartesianPointView and
            // ISymbolCartesianPointView.
            if (pointView is ICartesianPointView && pointView is ISymbolCartesianPointView) {
                ISymbolCartesianPointView cartesianPointView = pointView as ISymbolCartesianPointView;
                annotationManager = new AttachmentAgentManager(new AttachmentAgent[]{ new _CartesianRadialSymbolPointViewPointAttachmentAgent(cartesianPointView), new _CartesianRectangleViewPointAttachmentAgent(cartesianPointView) });
            } else if (pointView is IBarRadialCartesianPointView) {
                // Both the donut and the pie agents are registered. Their _filter overrides split
                // polygonal and radial plots by whether the axes are swapped.
                annotationManager = new AttachmentAgentManager(new AttachmentAgent[]{ new _DonutPointAttachmentAgent(pointView as IBarRadialCartesianPointView), new _PiePointAttachmentAgent(pointView as IBarRadialCartesianPointView) });
            } else if (pointView is ICartesianPointView) {
                annotationManager = new AttachmentAgentManager(new AttachmentAgent[]{ new _CartesianRectangleViewPointAttachmentAgent(pointView as ICartesianPointView) });
            } else if (pointView is ISunburstPointView) {
                annotationManager = new AttachmentAgentManager(new AttachmentAgent[]{ new _SunburstPointAttachmentAgent(pointView as ISunburstPointView) });
            } else {
                // Any other view type has no agents, and the builder returns null rather than an
                // empty manager.
                annotationManager = null;
            }

            if (annotationManager == null) {
                return null;
            }

            // The option reaches the attachment path only through _DataLabelAttachmentAgentProxy,
            // which is paired here with the chosen manager.
            return new ProxyAttachmentAgentManager(annotationManager, new _DataLabelAttachmentAgentProxy(option));
        }
    }
}
