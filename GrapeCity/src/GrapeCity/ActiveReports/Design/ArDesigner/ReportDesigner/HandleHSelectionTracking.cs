/*
 * Tracks a mouse drag along a ruler's X axis and reports the selected span to the ruler. The
 * constructor takes the cursor, in ruler client coordinates, as a fixed anchor. Initialize then
 * makes a zero-size transparent control that captures the mouse, so moves arrive at OnMouseMove.
 * Each move clamps the cursor, rebuilds the span between anchor and cursor, updates
 * Ruler.Selection and raises the ruler's selection event with the old and new screen rectangles.
 * Mouse-up or Escape end tracking through HideSelection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Summary description for HandleSelectionTracking.
	/// </summary>
	sealed class HandleHSelectionTracking: Control
	{
		#region Data Members

		/// <summary>
		/// Fixed band index passed with both ruler events raised by this tracker.
		/// </summary>
		private const int Band = -1;
		/// <summary>
		/// _start and _end bound the cursor X in ruler client coordinates, on top of the client
		/// rectangle limits.
		/// </summary>
		private readonly float _end;
		private readonly Ruler _ruler;
		private readonly float _start;
		/// <summary>
		/// Ruler client area with X moved right by Corner, so the lower clamp skips the corner.
		/// Right moves by Corner as well, and the clamp subtracts it back.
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
		/// Current span: full ruler height less 5 at the top and 4 at the bottom (height reduced by
		/// 9), with X and width following the drag.
		/// </summary>
		RectangleF _selection;

		#endregion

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

            _selection.Y += 5;
            _selection.Height -= 9;

            _clientRect.X += _ruler.Corner;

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
            
            pt = _ruler.PointToClient( pt);

            // When capture has been lost, the tracker disposes itself without clearing
            // Ruler.Selection or raising the hide event.
            if (!Capture)
            {
                Cursor.Current = Cursors.Default;

                DestroyHandle();
                Dispose();
                return;
            }


            // The span starts as a copy of the current one, so Y and height carry over. With a
            // client rectangle 0..500, Corner 20 and bounds 0..600, the clamp below limits X to
            // 20..500.
            RectangleF newSelection = _selection;


            // do not flow over the left boundary
            if (pt.X < Math.Max(_start, _clientRect.Left))
                pt.X = (int)Math.Max(_start, _clientRect.Left);

            // do not flow over the right boundary
            if (pt.X > Math.Min(_end, _clientRect.Right - _ruler.Corner))
                pt.X = (int)Math.Min(_end, _clientRect.Right - _ruler.Corner);

            // on the left of starting point
            if (pt.X < _init.X)
            {
                // Example: anchor 100 and cursor 60 give X 60 and width 40. Cursor 150 takes the
                // else branch and gives X 100 and width 50.
                newSelection.X = pt.X;
                newSelection.Width = _init.X - pt.X;
            }

            // on the right of starting point
            else
            {
                newSelection.X = _init.X;
                newSelection.Width = pt.X - _init.X;
            }


            // When the clamped cursor lands on the same X, the span is unchanged and nothing is
            // repainted or raised.
            if (newSelection != _selection)
            {
                // src is the previous span, with X clamped to 0 in client coordinates before
                // conversion to screen.
                Rectangle src = Rectangle.Round(_selection);

                // do not flow over the left, ruler follows the report
                if (src.X < 0)
                    src.X = 0;

                // convert to the screen coordinate for drawing
                src = _ruler.RectangleToScreen(src);

                // Each Selection assignment repaints the ruler synchronously. A zero width, as on
                // the first move, is not pushed.
                if( 0f != _selection.Width )
                    _ruler.Selection = _selection;


                // for new current selection
                Rectangle dst = Rectangle.Round(newSelection);

                // convert to the screen coordinate for drawing
                dst = _ruler.RectangleToScreen(dst);

                // do not flow over the left, ruler follows the report
                if (dst.X < 0)
                    dst.X = 0;

                // A zero-width span, with the cursor back on the anchor, leaves the previous
                // non-zero span on the ruler.
                if( 0f != newSelection.Width )
                    _ruler.Selection = newSelection;

                _hasMoved = true;

                // broadcast
                _ruler.OnRulerSelection(src, dst, Band);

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
        /// shown does it clear Ruler.Selection and raise the hide event with this tracker's band
        /// index.
        /// </summary>
        private void HideSelection()
        {
            Capture = false;

            Cursor.Current = Cursors.Default;

            DestroyHandle(); Dispose();

            if (_hasMoved)
            {
                _ruler.Selection = RectangleF.Empty;
                _ruler.OnRulerSelectionHide(Band);
            }
        }
	}
}
