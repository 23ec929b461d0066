/*
 * Implements rubber-band selection on the design surface view. A left press records the start
 * point, and moving outside a drag-delay box begins drawing a dashed rectangle. On release,
 * controls crossing the rectangle are selected. If none are found, the first intersecting section
 * or the view itself is selected instead. Escape abandons the drag, and Cleanup resets all state.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelectionTypes = System.ComponentModel.Design.SelectionTypes;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DragSelectBehavior : BehaviorBase
	{
		private readonly DesignSurfaceView _designSurfaceView;
		private Point _ptStart, _ptEnd;
		private Rectangle _dragDelayStartBox;
		/// <summary>
		/// _captured means the behaviors group routes input here; _dragging means the pointer has
		/// left the drag-delay box.
		/// </summary>
		private bool _captured;
		private bool _dragging;
		private IDecorationLayer _layer;

		public DragSelectBehavior(DesignSurfaceView surfaceView, BehaviorsGroup group)
			: base(group)
		{
			_designSurfaceView = surfaceView;
		}

		#region IBehavior implementation

		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;
			if (e.Button == MouseButtons.Left)
			{
				// Releases the WinForms mouse capture; input routing is handled by the behaviors
				// group instead.
				_designSurfaceView.Capture = false;
				_ptStart = _ptEnd = _designSurfaceView.ScreenToDesigner(e.Location);
				// Built from the screen location; CheckStartDragging tests later screen locations
				// against it. An empty box means no press has been recorded.
				_dragDelayStartBox = BehaviorsImpl.GetDragDelayRect(e.Location);
				_dragging = false;
				e.Handled = true;
			}
		}

		public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;

			if (_captured)
			{
				if (!CheckStartDragging(e.Location))
					return;
				DrawRubberBand(_ptStart, _ptEnd);
				// The end is clamped to the client rectangle before conversion, so the band never
				// leaves the view.
				_ptEnd = _designSurfaceView.ScreenToDesigner(FitPointIntoBox(e.Location, _designSurfaceView.ClientRectangle));
				DrawRubberBand(_ptStart, _ptEnd);
			}
			else
			{
				// Capture is taken on the first left-button move after a press, because Cleanup
				// empties the box.
				if (e.Button.HasFlag(MouseButtons.Left) && _dragDelayStartBox != Rectangle.Empty)
				{
					Group.Capture(this, true);
					_captured = true;
				}
				_designSurfaceView.Cursor = Cursors.Default;
			}
			e.Handled = true;
		}

		public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (!_captured)
				return;

			PerformSelect();
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!_captured)
				return;

			if (e.KeyCode == Keys.Escape)
				Cleanup();
			e.Handled = true;
		}
		#endregion

		private void Cleanup()
		{
			if (_dragging)
				HideRubberBand();
			if (Group.IsCaptured(this))
				Group.Release(this);
			_ptEnd = _ptStart = Point.Empty;
			_dragDelayStartBox = Rectangle.Empty;
			_dragging = _captured = false;
		}

		/// <summary>
		/// Clamps each coordinate into the box. With box (0,0,100,100), the point (150,-20) becomes
		/// (100,0).
		/// </summary>
		private static Point FitPointIntoBox(Point point, Rectangle box)
		{
			point.X = Math.Min(Math.Max(box.Left, point.X), box.Right);
			point.Y = Math.Min(Math.Max(box.Top, point.Y), box.Bottom);
			return point;
		}

		private bool CheckStartDragging(Point location)
		{
			if (!_dragging)
			{
				// Once true, this stays true until Cleanup, so small moves back inside the box
				// keep drawing.
				_dragging = _dragDelayStartBox != Rectangle.Empty &&
							!_dragDelayStartBox.Contains(location);

				if (_dragging)
					DrawRubberBand(_ptStart, _ptEnd = location);
			}
			return _dragging;
		}

		private void PerformSelect()
		{
			var items = new List<IControlItem>();
			ISectionItem sectionItem = null;

			Rectangle rect = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);
			foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
			{
				if (item.Bounds.IntersectsWith(rect))
				{
					if (item is SectionSurface sectionSurface)
					{
						// The first intersecting section is kept as the fallback selection.
						sectionItem = sectionItem ?? sectionSurface;
						// A press without a drag gathers no controls, so it selects a section or
						// the view.
						if (_dragging)
						{
							// The overlap is converted to section-local coordinates before
							// querying controls.
							var intersection = sectionSurface.DesignerToLocal(Rectangle.Intersect(rect, item.Bounds));

							items.AddRange(sectionSurface.GetControlItemsCrossing(intersection));
						}
					}
				}
			}

			if (items.Count > 0)
			{
				// Shift or Ctrl selects with Primary; otherwise the selection is replaced.
				var how = ((Control.ModifierKeys & (Keys.Shift | Keys.Control))) == 0
							? SelectionTypes.Replace
							: SelectionTypes.Primary;
				_designSurfaceView.SelectionService.SetSelected(items, how);
			}
			else
				_designSurfaceView.SelectionService.SetSelected(new IReportItem[] { sectionItem ?? (IReportItem)_designSurfaceView }, SelectionTypes.Replace);
		}

		private void DrawRubberBand(Point start, Point end)
		{
			Rectangle rect = BehaviorsImpl.GetBoundingRectangle(start, end);
			// The layer is created lazily and then reused; each draw clears it and adds a single
			// dashed rectangle.
			if (_layer == null)
				_layer = _designSurfaceView.CreateDecorationLayer();
			HideRubberBand();
			_layer.Add(new DashedRectangle(rect));
		}

		private void HideRubberBand()
		{
			_layer?.Clear();
		}
	}
}
