/*
 * Lets the user drag the right edge of the report's print area to change the report width, and
 * double-click that edge to fit the width to the controls. OnMouseDown over a narrow strip past
 * the width border stores the press point and a small threshold box. OnMouseMove with a button
 * held then takes the behavior group's capture, and once the pointer leaves the box the drag
 * becomes active and draws snap lines on a decoration layer. OnMouseUp converts the screen delta
 * to report units and applies it, and Cleanup then resets all drag state. Virtual hooks let a
 * subclass replace the hot area, threshold box, resize, cursor and preview.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using System;
using System.Drawing;
using System.Windows.Forms;
using DecoratorLayer = GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	partial class PaperWidthBehavior : BehaviorBase
	{
		// The drag state that SectionHeightBehavior shares.
		protected DesignSurfaceView _designSurfaceView;
		/// <summary>
		/// Created on the first UpdateDecoration of a drag and set back to null by
		/// RemoveDecoration, so it is null whenever no preview is shown.
		/// </summary>
		protected DecoratorLayer.IDecorationLayer _decorationLayer;
		/// <summary>
		/// Point.Empty means no press is recorded; OnDoubleClick and the mouse-up delta both read
		/// this value.
		/// </summary>
		protected Point _mouseDownPoint;
		/// <summary>
		/// A drag only becomes active after the pointer leaves this box; it is emptied on
		/// activation so the test runs once per drag.
		/// </summary>
		protected Rectangle _dragBox;
		/// <summary>
		/// Set when this behavior takes the group capture; only an active drag resizes on mouse up.
		/// </summary>
		protected bool _captured;
		protected bool _active;

		public PaperWidthBehavior(DesignSurfaceView surfaceView, BehaviorsGroup group)
			: base(group)
		{
			if (surfaceView == null)
			{
				throw new ArgumentNullException("surfaceView");
			}
			_designSurfaceView = surfaceView;
		}

		IActiveReportItem Report
		{
			get { return _designSurfaceView; }
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			base.OnMouseMove(g, e);

			if (e.Handled)
				return;

			if (_captured)
			{
				// If no press was recorded the box stays empty, so a captured move never activates
				// a drag.
				if (!_dragBox.IsEmpty && !_active && !_dragBox.Contains(e.Location) && _captured)
				{
					_active = true;
					_dragBox = Rectangle.Empty;
				}
			}
			else
			{
				// Capture needs a held button over the hot area and no pinned behavior, so
				// hovering alone only changes the cursor.
				if (e.Button != MouseButtons.None && IsOverHotArea(e.Location) && Group.PinnedBehavior == null)
				{
					Group.Capture(this, true);
					_captured = true;
				}
			}

			// While active the preview follows the pointer even outside the hot area; otherwise an
			// unhandled return leaves the event to other behaviors.
			if (_active)
			{
				UpdateDecoration(e.Location);
			}
			else if (!IsOverHotArea(e.Location))
			{
				return;
			}

			UpdateCursor();

			e.Handled = true;
		}

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(g, e);

			if (e.Handled)
				return;

			if (IsOverHotArea(e.Location))
			{
				// Only the press point and threshold box are stored here; the drag itself starts
				// later in OnMouseMove.
				_designSurfaceView.Capture = false;
				_dragBox = GetDragBox(e.Location);
				_mouseDownPoint = e.Location;

				e.Handled = true;
			}
		}

		public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
			base.OnDoubleClick(g, e);

			if (e.Handled)
				return;

			if (!_mouseDownPoint.IsEmpty)
			{
				if (IsOverHotArea(_mouseDownPoint))
				{
					// Takes the largest right edge of any control in any section, e.g. controls
					// ending at 3.5 and 5.25 set the width to 5.25; with no controls the width is
					// unchanged but the event is still handled.
					float maxX = 0f;
					foreach (ISectionItem section in Report.Sections)
					{
						foreach (IControlItem control in section.Controls)
						{
							float x = control.EffectiveBoundsWithinSection.Right;
							if (x > maxX)
							{
								maxX = x;
							}
						}
					}
					if (maxX > 0f)
					{
						Report.UpdateWidth(maxX);
					}

					e.Handled = true;
				}
			}
		}

		public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			base.OnMouseUp(g, e);

			if (_active)
			{
				// Screen-pixel offset from the press to the release; only its width part is used
				// by this class.
				var resizeSize = new Size(e.X, e.Y) - (Size)_mouseDownPoint;

				PerformResize(resizeSize);

				e.Handled = true;
			}

			// Runs on every mouse up, active or not, so the press point and capture never outlive
			// one gesture.
			Cleanup();
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!_active)
				return;

			// Escape drops the drag without resizing.
			if (e.KeyCode == Keys.Escape)
				Cleanup();

			// prevents from deselecting dragged sections
			e.Handled = true;
		}

		protected virtual Rectangle GetDragBox(Point dragPoint)
		{

			Rectangle dragBox = new Rectangle(dragPoint, Size.Empty);
			// A press at (100,50) gives (98,-50,4,200): moving to x 102 starts the drag, while
			// vertical moves up to 100 pixels do not.
			dragBox = Rectangle.Inflate(dragBox, 2, 100);
			return dragBox;
		}


		void Cleanup()
		{
			_active = false;
			_dragBox = Rectangle.Empty;
			_mouseDownPoint = Point.Empty;

			_captured = false;
			// Releasing only its own capture leaves another behavior's capture untouched.
			if (Group.IsCaptured(this))
				Group.Release(this);

			RemoveDecoration();
		}

		protected virtual void PerformResize(Size delta)
		{
			// The delta goes screen to designer to report units; a zero width change skips the
			// update.
			var resizeSize = _designSurfaceView.DesignerToReport(_designSurfaceView.ScreenToDesigner(delta));
			if (resizeSize.Width != 0)
			{
				Report.UpdateWidth(Report.PrintWidth + resizeSize.Width);
			}
		}

		protected virtual bool IsOverHotArea(Point location)
		{
			// The hit strip is designer X in (border, border+6] above LastVerticalPos; with the
			// border at 600, x 601 to 606 hit and 600 does not.
			int columnBorderX = _designSurfaceView.ReportToDesignerX(Report.PrintWidth);
			Point pointInDesigner = _designSurfaceView.ScreenToDesigner(location);
			return (pointInDesigner.X > columnBorderX)
				&& (pointInDesigner.X <= columnBorderX + 6)
				&& (pointInDesigner.Y < _designSurfaceView.LastVerticalPos);
		}

		protected virtual void UpdateCursor()
		{
			_designSurfaceView.Cursor = Cursors.SizeWE;
		}

		protected void UpdateDecorationItems(Point pointInDesign)
		{

			// Builds a horizontal line from (0,Y) to (X,Y) and a vertical line from (X,0) to
			// (X,Y), replacing any earlier lines.
			Point pointTopLeft = new Point(0, pointInDesign.Y);
			Point pointBottomLeft = new Point(pointInDesign.X, pointInDesign.Y);
			Point pointTopRight = new Point(pointInDesign.X, 0);
			Point pointBottomRight = new Point(pointInDesign.X, pointInDesign.Y);


			_decorationLayer.Clear();
			var line = new DecoratorLayer.SnapLine(SnapLineType.SizeBorder, pointTopLeft, pointBottomLeft, _designSurfaceView);
			_decorationLayer.Add(line);
			line = new DecoratorLayer.SnapLine(SnapLineType.SizeBorder, pointTopRight, pointBottomRight, _designSurfaceView);
			_decorationLayer.Add(line);
		}

		protected virtual void UpdateDecoration(Point ptCurrent)
		{
			if (_decorationLayer == null)
				_decorationLayer = _designSurfaceView.CreateDecorationLayer();

		  // Only X follows the pointer; Y is pinned to LastVerticalPos.
		  var newValue = _designSurfaceView.ScreenToDesigner(ptCurrent).X;

			UpdateDecorationItems(new Point(newValue, _designSurfaceView.LastVerticalPos));
		}

		 protected virtual void RemoveDecoration()
		{
			if (_designSurfaceView != null)
			{

				if (_decorationLayer != null)
				{
					_designSurfaceView.RemoveDecorationLayer(_decorationLayer);
					_decorationLayer = null;
				}
			}
		}
	}
}
