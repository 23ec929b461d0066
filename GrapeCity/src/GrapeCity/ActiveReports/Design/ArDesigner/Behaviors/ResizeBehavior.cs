/*
 * Resizes the selected report controls when a left-button drag starts on a resize handle. It does
 * nothing while the designer has LockControls set. On mouse down it records the start point in
 * report coordinates, collects the controls to change, begins a move on the container surface and
 * takes the group capture. Moves only count once the pointer leaves the drag-delay rectangle. The
 * delta, limited to the handle's axis and adjusted by the surface, is used to redraw the
 * decorations and ruler highlight. Mouse up applies the last delta in one designer transaction.
 * Escape drops the drag without applying it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class ResizeBehavior : SectionBehaviorBase
	{
		private IDecorationLayer _decorationLayer;
		private bool _captured;
		private IControlItem _primaryControl;
		private HitTestPoints _hitTestPoints;
		private SizeF _delta;
		private PointF _startPoint;
		private bool _dragging;
		private Rectangle _dragBoxFromMouseDown;
		private IList<IControlItem> _updatedControls = null;
		private IDesignSurface _surfaceConstraints = null;

		public ResizeBehavior(SectionSurface surface) : base(surface) { }

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			if(e.Handled)
			{
				return;
			}

			var host = DesignerHost;
			// While controls are locked, no resize can start, and hovering sets no cursor.
			bool lockControls = ((ReportDesigner.ReportDesigner)host.GetDesigner(host.RootComponent)).LockControls;
			if(lockControls)
				return;

			var section = (SectionSurface)SurfaceItem;
			var hitTestInfo = section.GetHitTest(new Point(e.X, e.Y));
			bool iscontrolSelected = HostControl.SelectionService.IsSelected(hitTestInfo.ControlItem);

			if(e.Button == MouseButtons.Left && iscontrolSelected && BehaviorsImpl.IsResize(hitTestInfo.HitPoint))
			{
				_decorationLayer = HostControl.CreateDecorationLayer();
				_primaryControl = hitTestInfo.ControlItem;
				_hitTestPoints = hitTestInfo.HitPoint;
				_delta = SizeF.Empty;
				_dragging = false;
				// Small moves inside this rectangle are ignored, so a click does not resize by
				// accident.
				_dragBoxFromMouseDown = BehaviorsImpl.GetDragDelayRect(e.Location);

				// Report coordinates match the space that OnMouseMove converts the pointer into,
				// so the two points can be subtracted directly.
				_startPoint = section.LocalToReport(new Point(e.X, e.Y));
				_updatedControls =
					BehaviorsImpl.PrepareSelectionList(host, HostControl.SelectionService, hitTestInfo.ControlItem,
							true).Where(cg => cg == null || true).ToList();

				_surfaceConstraints = HostControl.ContainerSurface;
				// This needs _decorationLayer, _updatedControls, _primaryControl and
				// _hitTestPoints set above, or it fails.
				RefreshDecorationBounds(_delta);
				var surface = _updatedControls.SelectMany(ch => HostControl.GetControlViews(ch),
						(ci, cp) => cp).ToList();
				// BeginMove comes before any MoveControls call; Cleanup ends it with EndMove.
				_surfaceConstraints.BeginMove(surface, _hitTestPoints);

				Group.Capture(this, true);
				_captured = true;
				e.Handled = true;
			}
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			if(e.Handled)
			{
				return;
			}

			var host = DesignerHost;
			bool lockControls = ((ReportDesigner.ReportDesigner)host.GetDesigner(host.RootComponent)).LockControls;
			if(lockControls)
				return;

			if(_captured)
			{
				if(!_dragging)
				{
					// If the rectangle is Empty, dragging never starts and every move is
					// swallowed.
					_dragging = _dragBoxFromMouseDown != Rectangle.Empty && !_dragBoxFromMouseDown.Contains(e.Location);
					if(!_dragging)
					{
						e.Handled = true;
						return;
					}
				}
				var newPoint = SurfaceItem.LocalToReport(e.Location);
				_delta = new SizeF(newPoint) - new SizeF(_startPoint);
				_delta = Normalize(_delta, _hitTestPoints);
				// Holding Alt sends DisableRulersOffset to both the move and the decoration
				// painting.
				MoveControlsOptions options = (Control.ModifierKeys & Keys.Alt) == Keys.Alt
					? MoveControlsOptions.DisableRulersOffset
					: MoveControlsOptions.None;
				// The surface may return a different delta from the one requested. That result is
				// kept in _delta, so mouse up applies exactly what was drawn.
				var resizeDelta = _surfaceConstraints.MoveControls(_delta, options);
				RefreshDecorationBounds(resizeDelta);
				_surfaceConstraints.PaintDecoration(resizeDelta, options);
				e.Handled = true;
				_delta = resizeDelta;
				return;
			}

			var sectionSurface = (SectionSurface)SurfaceItem;
			// Without a capture this only sets a resize cursor while the pointer hovers over a
			// handle of a selected control.
			var hitTestInfo = sectionSurface.GetHitTest(new Point(e.X, e.Y));

			if(HostControl.SelectionService.IsSelected(hitTestInfo.ControlItem) && BehaviorsImpl.IsResize(hitTestInfo.HitPoint))
			{
				if(hitTestInfo.ControlItemView != null)
					sectionSurface.DesignSurfaceView.Cursor = hitTestInfo.ControlItemView.GetCursor(hitTestInfo.HitPoint);
				e.Handled = true;
			}
		}

		public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			if(!_captured)
			{
				return;
			}
			// The stored delta is applied before Cleanup ends the surface move and releases the
			// capture.
			PerformResizeControls(_updatedControls, _hitTestPoints, _delta);
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if(!_captured)
			{
				return;
			}
			if(e.KeyCode == Keys.Escape)
			{
				// Escape cancels without applying the resize. Every other key is swallowed while a
				// resize is captured.
				Cleanup();
			}
			e.Handled = true;
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			if(_captured)
			{
				e.Handled = true;
			}
		}
		/// <summary>
		/// Each step is guarded, so a second call after cancelling does nothing more than clear the
		/// ruler highlight again.
		/// </summary>
		private void Cleanup()
		{
			if(_decorationLayer != null)
			{
				HostControl.RemoveDecorationLayer(_decorationLayer);
				_decorationLayer = null;
			}
			BehaviorsImpl.HideRulersHighlight(HostControl);
			if(_surfaceConstraints != null)
			{
				_surfaceConstraints.EndMove();
				_surfaceConstraints = null;
			}
			if(_captured)
			{
				Group.Release(this);
				_captured = false;
			}
		}
		/// <summary>
		/// All changes go into one undoable transaction. Items without a ReportItem, or whose
		/// ReportItem has no Site, are skipped. The view is invalidated before and after.
		/// </summary>
		private void PerformResizeControls(IEnumerable<IControlItem> items, HitTestPoints hitPoint, SizeF delta)
		{
			var controls = items;
			HostControl.Invalidate(controls);

			BehaviorsImpl.DoTransaction(DesignerHost, CommonResources.ControlResized,
				by =>
				{
					foreach(var controlItem in controls)
					{
						if(controlItem.ReportItem == null)
							continue;
						if(((System.ComponentModel.IComponent)controlItem.ReportItem).Site == null)
							continue;
						controlItem.UpdateBounds(hitPoint, delta);
					}
				});
			HostControl.Invalidate(controls);
		}
		/// <summary>
		/// Rebuilds the whole decoration layer for the delta. The first listed control is drawn
		/// with OnlyResizeable; every control gets nudging and snap markers. The ruler highlight
		/// follows the new bounds of the control that was clicked.
		/// </summary>
		private void RefreshDecorationBounds(SizeF delta)
		{
			_decorationLayer.Clear();
			var items = _updatedControls
					.Select(by => new
					{
						control = by,
						firstControl = _updatedControls.First()
					})
					.Select(cd => new
					{
						control = cd,
						decorationViewOptions = (cd.firstControl == cd.control
								? DecorationViewOptions.OnlyResizeable
								: DecorationViewOptions.None) | DecorationViewOptions.EnableNudging |
												DecorationViewOptions.EnableSnapMarkers
					})
					.Select(ce => new
					{
						item = ce,
						controlView = HostControl.GetSectionSurface(ce.control.control.Section)
								.GetControlView(ce.control.control)
					})
					.SelectMany(cg => cg.controlView.GetDecorations(_hitTestPoints, delta,
							cg.item.decorationViewOptions), (ci, b) => b);
			foreach(var decorationItem in items)
			{
				_decorationLayer.Add(decorationItem);
			}
			var firstControl = _primaryControl;
			var bounds = firstControl.AdjustNewBounds(_hitTestPoints, delta);
			BehaviorsImpl.ShowRulersHighlight((SectionSurface)SurfaceItem, bounds);
		}

		/// <summary>
		/// Edge handles change only one axis: HitTop with delta (5, 8) gives (0, 8), and HitLeft
		/// gives (5, 0). Other hit points, such as corners, keep both values.
		/// </summary>
		private static SizeF Normalize(SizeF resizeDelta, HitTestPoints hitPoint)
		{
			var result = resizeDelta;
			switch(hitPoint)
			{
				case HitTestPoints.HitTop:
				case HitTestPoints.HitBottom:
					result = new SizeF(0, resizeDelta.Height);
					break;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitRight:
					result = new SizeF(resizeDelta.Width, 0);
					break;
			}
			return result;
		}


		/// <summary>
		/// Applies a resize directly through the same transaction path, with no mouse tracking,
		/// surface constraints or decorations.
		/// </summary>
		internal void Simulate(IEnumerable<ARControl> targetControls, HitTestPoints hitPoint, SizeF delta)
		{
			var section = (SectionSurface)SurfaceItem;
			var sectionControls =
				targetControls.Select(a => section.GetControlItem(a)).ToList();
			PerformResizeControls(sectionControls, hitPoint, delta);
		}
	}
}
