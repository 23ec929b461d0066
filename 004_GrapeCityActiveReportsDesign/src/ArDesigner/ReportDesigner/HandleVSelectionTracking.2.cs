/*
 * A zero-size transparent control that captures the mouse on creation and follows a vertical drag
 * on a Ruler for one band. Each mouse move clamps the cursor Y, rebuilds the span between the
 * starting Y and the cursor, and passes the old and new screen rectangles plus the band number to
 * OnRulerSelection. Mouse-up or Escape releases capture and disposes the control. If any change
 * was reported, it also clears the ruler selection and raises the hide event for the same band.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal sealed partial class HandleVSelectionTracking : Control
	{
		public HandleVSelectionTracking(Ruler ruler, float start, float end, int band)
		{
			_band = -1;
			_ruler = ruler;
			_band = band;
			_init = Cursor.Position;
			_init = _ruler.PointToClient(_init);
			_start = start;
			_end = end;
			_selection = RectangleF.Empty;

			_clientRect = _ruler.ClientRectangle;
			_selection = _clientRect;
			_selection.Y = _init.Y;
			_selection.Height = 0;
			_selection.X += 5;
			// The selection column is inset 5 pixels from the ruler's left and 4 from its right,
			// so a 25-pixel-wide ruler yields X 5 and width 16.
			_selection.Width -= 9;
			_clientRect.Y += _ruler.Corner;
			Initialize();
		}

		#region Private Methods

		private void Initialize()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
			BackColor = Color.Transparent;
			Size = new Size(0, 0);
			CreateControl();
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
			if (mpos.Y < Math.Max(_start, _clientRect.Top))
			{
				mpos.Y = (int)Math.Max(_start, _clientRect.Top);
			}
			// The lower clamp is the smaller of the caller's end and the ruler bottom; Bottom
			// moved with Y in the constructor, so subtracting Corner gives the unshifted bottom.
			if (mpos.Y > Math.Min(_end, _clientRect.Bottom - _ruler.Corner))
			{
				mpos.Y = (int)Math.Min(_end, _clientRect.Bottom - _ruler.Corner);
			}

			// calculate selection rectangle
			if (mpos.Y < _init.Y)
			{
				newRect.Y = mpos.Y;
				newRect.Height = _init.Y - mpos.Y;
			}
			else
			{
				newRect.Y = _init.Y;
				newRect.Height = mpos.Y - _init.Y;
			}

			// only if selection changed
			if (newRect != _selection)
			{
				var old = Rectangle.Round(_selection);
				if (old.Y < 0)
				{
					old.Y = 0;
				}
				old = _ruler.RectangleToScreen(old);

				// Each Selection assignment invalidates and updates the ruler at once, so the
				// previous span is applied before the new one; zero-height spans are skipped.
				if (_selection.Height != 0)
				{
					_ruler.Selection = _selection;
				}

				var rect = Rectangle.Round(newRect);
				rect = _ruler.RectangleToScreen(rect);
				if (rect.Y < 0)
				{
					rect.Y = 0;
				}

				if (newRect.Height != 0)
				{
					_ruler.Selection = newRect;
				}
				_hasMoved = true;
				_ruler.OnRulerSelection(old, rect, _band);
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
			if (_hasMoved)
			{
				_ruler.Selection = RectangleF.Empty;
				_ruler.OnRulerSelectionHide(_band);
			}
		}

		#endregion
	}
}
