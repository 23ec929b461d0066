/*
 * Attachment agent that ties overlay items to the bounding rectangle of a Cartesian point view. It
 * records each attached overlay on that point view.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianPointViewRectangleAttachmentAgent : _RectAttachmentAgent
	{
		private readonly ICartesianPointView _attachedPointView;

		public _CartesianPointViewRectangleAttachmentAgent(ICartesianPointView pointView)
		{
			this._attachedPointView = pointView;
		}

		protected ICartesianPointView _pointView()
		{
			return _attachedPointView;
		}

		public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
		{
			// Yields null here, so no rectangle is offered; the symbol subclass overrides this.
			return default;
		}

		public override void _onAttached(IOverlayItemView overlayItemView)
		{
			// Pushes the overlay onto the point view's own list.
			_pointView()._overlayItemViews().push(overlayItemView);
		}
	}
}
