/*
 * A zero-size, transparent control that takes mouse capture as soon as it is built and tracks a
 * horizontal drag on a Ruler. The constructor records the starting cursor position in ruler
 * coordinates and a selection band. Each mouse move clamps the cursor, rebuilds the span between
 * the start and the cursor, and reports the old and new screen rectangles through OnRulerSelection
 * with band -1. Mouse-up or Escape ends tracking and disposes the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal sealed partial class HandleHSelectionTracking : Control
	{
		public HandleHSelectionTracking(Ruler ruler, float start, float end)
		{
			_ruler = ruler;
			_init = Cursor.Position;
			_init = _ruler.PointToClient(_init);
			_start = start;
			_end = end;
			_clientRect = _ruler.ClientRectangle;
			_selection = _clientRect;
			_selection.X = _init.X;
			_selection.Width = 0;
			// The band is inset 5 pixels from the ruler top and 4 from its bottom, so for a
			// 20-pixel-high ruler it runs from Y 5 with height 11.
			_selection.Y += 5;
			_selection.Height -= 9;
			// Moving X shifts Left and Right together, so Right - Corner in OnMouseMove is still
			// the ruler's own right edge.
			_clientRect.X += _ruler.Corner;
			Initialize();
		}

		#region Private Methods

		private void Initialize()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
			BackColor = Color.Transparent;
			Size = new Size(0, 0);
			CreateControl();
			// With zero size this control only gets mouse and key events through capture.
			Capture = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point mpos = Cursor.Position;
			mpos = _ruler.PointToClient(mpos);

			// Get out if mouse is not captured
			if (!Capture)
			{
				Cursor.Current = Cursors.Default;
				DestroyHandle();
				Dispose();
				return;
			}

			RectangleF newRect = _selection;
			// check boundaries
			if (mpos.X < Math.Max(_start, _clientRect.Left))
			{
				mpos.X = (int)Math.Max(_start, _clientRect.Left);
			}
			if (mpos.X > Math.Min(_end, _clientRect.Right - _ruler.Corner))
			{
				mpos.X = (int)Math.Min(_end, _clientRect.Right - _ruler.Corner);
			}

			// calculate selection rectangle
			if (mpos.X < _init.X)
			{
				newRect.X = mpos.X;
				newRect.Width = _init.X - mpos.X;
			}
			else
			{
				newRect.X = _init.X;
				newRect.Width = mpos.X - _init.X;
			}

			// only if selection changed
			if (newRect != _selection)
			{
				var old = Rectangle.Round(_selection);
				if (old.X < 0)
				{
					old.X = 0;
				}
				old = _ruler.RectangleToScreen(old);

				if (0f != _selection.Width)
				{
					_ruler.Selection = _selection;
				}

				var rect = Rectangle.Round(newRect);
				rect = _ruler.RectangleToScreen(rect);
				if (rect.X < 0)
				{
					rect.X = 0;
				}

				if (0f != newRect.Width)
				{
					_ruler.Selection = newRect;
				}
				_hasMoved = true;
				_ruler.OnRulerSelection(old, rect, -1);
				_selection = newRect;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			HideSelection();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (Keys.Escape == e.KeyData)
			{
				HideSelection();
			}
		}

		private void HideSelection()
		{
			Capture = false;
			Cursor.Current = Cursors.Default;
			DestroyHandle();
			Dispose();
			// Hide is raised only if at least one change was reported, so a click without a drag
			// leaves the ruler selection untouched.
			if (_hasMoved)
			{
				_ruler.Selection = RectangleF.Empty;
				_ruler.OnRulerSelectionHide(-1);
			}
		}

		#endregion
	}
}
