/*
 * Tracks a mouse drag along a ruler's Y axis and reports the selected span to the ruler, tagged
 * with a caller-supplied band index. The constructor takes the cursor, in ruler client
 * coordinates, as a fixed anchor. Initialize makes a zero-size transparent control that captures
 * the mouse, so moves arrive at OnMouseMove. Each move clamps the cursor, rebuilds the span
 * between anchor and cursor, updates Ruler.Selection and raises the ruler's selection event with
 * the old and new screen rectangles. Mouse-up or Escape end tracking through HideSelection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Summary description for HandleSelectionTracking.
	/// </summary>
	sealed class HandleVSelectionTracking: Control
	{
		#region Data Members

		/// <summary>
		/// Band index given by the caller and passed unchanged with both ruler events.
		/// </summary>
		private readonly int _band = -1;
		/// <summary>
		/// _start and _end bound the cursor Y in ruler client coordinates, on top of the client
		/// rectangle limits.
		/// </summary>
		private readonly float _end;
		private readonly Ruler _ruler;
		private readonly float _start;
		/// <summary>
		/// Ruler client area with Y moved down by Corner, so the upper clamp skips the corner.
		/// Bottom moves by Corner too, and the clamp subtracts it back.
		/// </summary>
		RectangleF _clientRect;
		/// <summary>
		/// Set on the first change of span; only then does HideSelection clear the ruler and raise
		/// the hide event.
		/// </summary>
		bool _hasMoved;
		/// <summary>
		/// Drag anchor in ruler client coordinates; the span always has this point as one end.
		/// </summary>
		readonly Point _init;
		/// <summary>
		/// Current span: full ruler width less 5 on the left and 4 on the right (width reduced by
		/// 9), with Y and height following the drag.
		/// </summary>
		RectangleF _selection;

		#endregion

        public HandleVSelectionTracking(Ruler ruler, float start, float end, int band)
		{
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
            _selection.Width -= 9;

            _clientRect.Y += _ruler.Corner;

			Initialize();
		}

		private void Initialize()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
			BackColor = Color.Transparent;
			// Zero size and a transparent back color keep the control out of sight. Capturing the
			// mouse routes moves and the button release here during the drag.
			Size = new Size(0, 0);
			CreateControl();
			Capture = true;
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point pt = Cursor.Position;

            pt = _ruler.PointToClient(pt);

            // When capture has been lost, the tracker disposes itself without clearing
            // Ruler.Selection or raising the hide event.
            if (! Capture)
            {
                Cursor.Current = Cursors.Default;

                DestroyHandle(); Dispose();
                return;
            }

            // The span starts as a copy of the current one, so X and width carry over. With a
            // client rectangle 0..300, Corner 20 and bounds 0..400, the clamp below limits Y to
            // 20..300.
            RectangleF newSelection = _selection;

            // do not flow over the upper boundary
            if (pt.Y < Math.Max(_start, _clientRect.Top))
                pt.Y = (int)Math.Max(_start, _clientRect.Top);

            // do not flow over the lower boundary
            if (pt.Y > Math.Min(_end, _clientRect.Bottom - _ruler.Corner))
                pt.Y = (int)Math.Min(_end, _clientRect.Bottom - _ruler.Corner);

            // above the starting point
            if (pt.Y < _init.Y)
            {
                // Example: anchor 80 and cursor 50 give Y 50 and height 30. Cursor 120 takes the
                // else branch and gives Y 80 and height 40.
                newSelection.Y = pt.Y;
                newSelection.Height = _init.Y - pt.Y;
            }

            // below the starting point
            else
            {
                newSelection.Y = _init.Y;
                newSelection.Height = pt.Y - _init.Y;
            }

            // When the clamped cursor lands on the same Y, the span is unchanged and nothing is
            // repainted or raised.
            if (newSelection != _selection)
            {
                // src is the previous span, with Y clamped to 0 in client coordinates before
                // conversion to screen.
                Rectangle src = Rectangle.Round(_selection);

                // do not flow over the top, ruler follows the report
                if (src.Y < 0)
                    src.Y = 0;

                // convert to the screen coordinate for drawing
                src = _ruler.RectangleToScreen(src);

                // Each Selection assignment repaints the ruler synchronously. A zero height, as on
                // the first move, is not pushed.
                if (_selection.Height != 0f)
                    _ruler.Selection = _selection;

                // for new current selection
                Rectangle dst = Rectangle.Round(newSelection);

                // convert to the screen coordinate for drawing
                dst = _ruler.RectangleToScreen(dst);

                // do not flow over the top, ruler follows the report
                if (dst.Y < 0)
                    dst.Y = 0;

                // A zero-height span, with the cursor back on the anchor, leaves the previous
                // non-zero span on the ruler.
                if (newSelection.Height != 0f)
                    _ruler.Selection = newSelection;

                _hasMoved = true;

                // broadcast
                _ruler.OnRulerSelection(src, dst,  _band);

                _selection = newSelection;
            }
        }

        /// <summary>
        /// Releasing any mouse button ends tracking.
        /// </summary>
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

        /// <summary>
        /// Releases capture, resets the cursor and disposes this control. Only if a span was ever
        /// shown does it clear Ruler.Selection and raise the hide event with _band.
        /// </summary>
        private void HideSelection()
        {
            Capture = false;

            Cursor.Current = Cursors.Default;

            DestroyHandle(); Dispose();

            if (_hasMoved)
            {
                _ruler.Selection = RectangleF.Empty;
                _ruler.OnRulerSelectionHide( _band);
            }
        }
	}
}
