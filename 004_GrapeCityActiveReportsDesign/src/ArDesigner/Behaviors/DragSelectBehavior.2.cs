/*
 * Rubber-band selection on the design surface view. Mouse-down records the start point in designer
 * coordinates and a drag-delay box around the pointer. Moving with the left button held takes
 * capture, and once the pointer leaves the delay box, a dashed rectangle on a decoration layer
 * follows it. Mouse-up selects the controls crossing the rectangle, or else the first section
 * under it or the view itself; Escape cancels. `_captured`, `_dragging`, the two points and the
 * delay box are cleared together in `Cleanup`.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed partial class DragSelectBehavior : BehaviorBase
	{
		public DragSelectBehavior(DesignSurfaceView designSurfaceView, BehaviorsGroup group)
			: base(group)
		{
			_designSurfaceView = designSurfaceView;
		}
		#region behavior methods
		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			if (e.Button == MouseButtons.Left)
			{
				_designSurfaceView.Capture = false;
				_ptStart = _ptEnd = _designSurfaceView.ScreenToDesigner(e.Location);
				// Small pointer moves inside this box do not count as a drag, so a plain click
				// selects a section rather than controls.
				_dragDelayStartBox = BehaviorsImpl.GetDragDelayRect(e.Location);
				_dragging = false;
				e.Handled = true;
			}
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			if (_captured)
			{
				// Nothing is drawn until the pointer leaves the delay box.
				if (!CheckStartDragging(e.Location))
				{
					return;
				}

				DrawRubberBand(_ptStart, _ptEnd);
				// The pointer is clamped to the view's client area before conversion, so the band
				// cannot extend past the visible area.
				_ptEnd = _designSurfaceView.ScreenToDesigner(FitPointIntoBox(e.Location, _designSurfaceView.ClientRectangle));
				DrawRubberBand(_ptStart, _ptEnd);
			}
			else
			{
				// Capture begins only while the left button is held and a mouse-down has set the
				// delay box.
				if (((e.Button & MouseButtons.Left) == MouseButtons.Left) && _dragDelayStartBox != Rectangle.Empty)
				{
					Group.Capture(this, true);
					_captured = true;
				}
				_designSurfaceView.Cursor = Cursors.Default;
			}
			e.Handled = true;
		}


		public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			if (!_captured)
			{
				return;
			}
			PerformSelect();
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!_captured)
			{
				return;
			}
			if (e.KeyCode == Keys.Escape)
			{
				Cleanup();
			}
			e.Handled = true;
		}
		#endregion

		#region methods
		private void Cleanup()
		{
			if (_dragging)
			{
				HideRubberBand();
			}

			if (Group.IsCaptured(this))
			{
				Group.Release(this);
			}
			_ptEnd = _ptStart = Point.Empty;
			_dragDelayStartBox = Rectangle.Empty;
			_dragging = _captured = false;
		}

		/// <summary>
		/// For example, r = (0,0,100,50) and p = (120,-5) give (100,0); the bounds are inclusive on
		/// the right and bottom.
		/// </summary>
		private static Point FitPointIntoBox(Point p, Rectangle r)
		{
			p.X = System.Math.Min(System.Math.Max(r.Left, p.X), r.Right);
			p.Y = System.Math.Min(System.Math.Max(r.Top, p.Y), r.Bottom);
			return p;
		}

		private bool CheckStartDragging(Point ptLoc)
		{
			if (!_dragging)
			{
				// An empty delay box means no mouse-down was recorded, so dragging never starts.
				_dragging = (_dragDelayStartBox != Rectangle.Empty) && !_dragDelayStartBox.Contains(ptLoc);
				if (_dragging)
				{
					DrawRubberBand(_ptStart, _ptEnd = ptLoc);
				}
			}
			return _dragging;
		}

		private void PerformSelect()
		{
			List<IControlItem> controlItems = new List<IControlItem>();
			ISectionItem ds = null;
			// The first section hit is remembered for the fallback. Controls are collected only
			// after a real drag, using the part of the band that overlaps each section, converted
			// to that section's local coordinates.
			Rectangle boundary = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);
			foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
			{
				if (item.Bounds.IntersectsWith(boundary))
				{
					if (item is SectionSurface itemIn)
					{
						ds = ds ?? itemIn;
						if (_dragging)
						{
							Rectangle localBoundary = itemIn.DesignerToLocal(Rectangle.Intersect(boundary, item.Bounds));
							controlItems.AddRange(itemIn.GetControlItemsCrossing(localBoundary));
						}
					}
				}
			}
			if (controlItems.Count > 0)
			{
				// With Ctrl or Shift held, the controls become the primary selection instead of
				// replacing the current selection.
				SelectionTypes st = ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
					? SelectionTypes.Primary
					: SelectionTypes.Replace;
				_designSurfaceView.SelectionService.SetSelected(controlItems, st);
			}
			else
			{
				// With no controls, the first section hit is selected, or the whole view if the
				// band touched no section.
				_designSurfaceView.SelectionService.SetSelected(new IReportItem[] { (IReportItem)ds ?? _designSurfaceView }, SelectionTypes.Replace);
			}
		}

		private void DrawRubberBand(Point ptStart, Point ptEnd)
		{
			Rectangle r = BehaviorsImpl.GetBoundingRectangle(ptStart, ptEnd);
			// The layer is created on first use, and each draw clears the previous rectangle
			// before adding the new one.
			if (_layer == null)
			{
				_layer = _designSurfaceView.CreateDecorationLayer();
			}
			HideRubberBand();
			_layer.Add(new DashedRectangle(r));
		}

		private void HideRubberBand()
		{
			if (_layer != null)
			{
				_layer.Clear();
			}
		}
		#endregion
	}
}
